// Stand-in for the Windows API Code Pack's Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog as the program
// uses it, a folder picker (every caller sets IsFolderPicker), handing on to the Windows Forms FolderBrowserDialog.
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
        Ok = 1,
        Cancel = 2
    }

    /// <summary>
    /// Picks one folder; FileName holds the choice.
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
            using (var dialog = new Forms.FolderBrowserDialog { Description = this.Title, ShowNewFolderButton = true })
            {
                if (dialog.ShowDialog(owner) != Forms.DialogResult.OK)
                {
                    return CommonFileDialogResult.Cancel;
                }

                this.FileName = dialog.SelectedPath;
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
