// Stand-in for the Windows API Code Pack's Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog: a file or
// folder picker, handing on to the Windows Forms OpenFileDialog and FolderBrowserDialog.
namespace Microsoft.WindowsAPICodePack.Dialogs
{
    using System;
    using System.Windows.Interop;
    using Forms = System.Windows.Forms;

    /// <summary>
    /// How the dialog was closed.
    /// </summary>
    public enum CommonFileDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2
    }

    /// <summary>
    /// Picks one file, or one folder when IsFolderPicker is set; FileName holds the choice.
    /// </summary>
    public class CommonOpenFileDialog : IDisposable
    {
        public bool IsFolderPicker { get; set; }

        public string Title { get; set; }

        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            return this.Show(null);
        }

        /// <summary>
        /// Shows the dialog modal over the given WPF window.
        /// </summary>
        public CommonFileDialogResult ShowDialog(System.Windows.Window ownerWindow)
        {
            return this.Show(ownerWindow == null ? null : new Owner(new WindowInteropHelper(ownerWindow).Handle));
        }

        public void Dispose()
        {
        }

        private CommonFileDialogResult Show(Forms.IWin32Window owner)
        {
            Forms.CommonDialog dialog;
            if (this.IsFolderPicker)
            {
                dialog = new Forms.FolderBrowserDialog { Description = this.Title, ShowNewFolderButton = true };
            }
            else
            {
                dialog = new Forms.OpenFileDialog { Title = this.Title, CheckFileExists = true };
            }

            using (dialog)
            {
                if (dialog.ShowDialog(owner) != Forms.DialogResult.OK)
                {
                    return CommonFileDialogResult.Cancel;
                }

                Forms.FolderBrowserDialog folderDialog = dialog as Forms.FolderBrowserDialog;
                this.FileName = folderDialog != null ? folderDialog.SelectedPath : ((Forms.OpenFileDialog)dialog).FileName;
                return CommonFileDialogResult.Ok;
            }
        }

        /// <summary>
        /// A window handle as Windows Forms wants an owner.
        /// </summary>
        private sealed class Owner : Forms.IWin32Window
        {
            public Owner(IntPtr handle)
            {
                this.Handle = handle;
            }

            public IntPtr Handle { get; private set; }
        }
    }
}
