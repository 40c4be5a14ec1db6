/*
 * Backs the About window: on load it fills ToolVersion from the first loaded assembly whose full
 * name contains "VelveNix", and its commands open a modal service-tag dialog, open the user manual
 * or release note PDF from the ResourceManager.UserDocs folder, or close the AboutView passed to
 * the constructor. Both PDF commands check that the file exists before opening it, and send a
 * missing file or any exception to ServiceLocator messages. ToolVersion raises change
 * notification, so the displayed version updates once DoLoad has run.
 */
using VelveNix.Common;
using VelveNix.Service;
using VelveNix.ViewModel.Base;
using VelveNix.Views;
using Prism.Commands;
using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Input;

namespace VelveNix.ViewModels
{
    public class AboutViewModel : BaseViewModel
    {
        /// <summary>
        /// Held only so CancelCommand can close the same window this view model was created for.
        /// </summary>
        private AboutView aboutView;

        public AboutViewModel(AboutView aboutView)
        {
            this.aboutView = aboutView;
            LoadCommand = new DelegateCommand(DoLoad);
            OpenReleaseNoteCommand = new DelegateCommand(DoOpenReleaseNote);
            OpenServiceTAGWindow = new DelegateCommand(OpenServiceTAG);
            OpenUserManualCommand = new DelegateCommand(DoOpenUserManual);
        }

        #region Load Command
        public DelegateCommand LoadCommand
        {
            get;
            set;
        }

        private void DoLoad()
        {
            // The empty check makes DoLoad do nothing after the first successful lookup, so
            // repeated Load events do not rescan the assemblies.
            if (String.IsNullOrEmpty(ToolVersion))
            {
                if (System.AppDomain.CurrentDomain.GetAssemblies() != null)
                {
                    foreach (System.Reflection.Assembly assembly in System.AppDomain.CurrentDomain.GetAssemblies())
                    {
                        // The first loaded assembly whose full name contains "VelveNix" supplies
                        // the version; if none matches, ToolVersion stays empty.
                        if (assembly.FullName.Contains("VelveNix"))
                        {
                            Version ver = assembly.GetName().Version;
                            this.ToolVersion = ver.ToString();
                            return;
                        }
                    }
                }
            }
        }
        #endregion Load Command

        #region Open ServiceTAGWindow

        public DelegateCommand OpenServiceTAGWindow
        {
            get; set;
        }

        private void OpenServiceTAG()
        {
            // ShowDialog blocks until the service-tag window closes; its result is not used, so
            // every outcome ends the command the same way.
            ServiceTAGView serviceTAGWindow = new ServiceTAGView();
            if (serviceTAGWindow.ShowDialog() == true)
            {
                return;
            }
        }

        #endregion

        #region Open User Manual

        public DelegateCommand OpenUserManualCommand
        {
            get;
            set;
        }

        private void DoOpenUserManual()
        {
            try
            {
                // Path.Combine throws if UserDocs is null, so that case reaches the catch below
                // and shows an error instead of the not-available message.
                string pathOfUserDocs = ResourceManager.UserDocs;
                string pdfFileName = "User_Manual_TCA_Loader.pdf";
                string pdfFilePath = Path.Combine(pathOfUserDocs, pdfFileName);
                if (File.Exists(pdfFilePath))
                {
                    // Process.Start is given the PDF path itself, so the shell opens it with
                    // whatever viewer is associated with the file type.
                    Process.Start(pdfFilePath);
                }
                else
                {
                    ServiceLocator.ShowMessage("User Manual not available at the moment.", null);
                }
            }
            catch (Exception exe)
            {
                ServiceLocator.ShowError(exe.Message, null);
            }
        }

        #endregion

        #region Open ReleaseNote
        public DelegateCommand OpenReleaseNoteCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Open current release note of VelveNix.
        /// </summary>
        private void DoOpenReleaseNote()
        {
            try
            {
                // Same lookup as the user manual, differing only in the file name and message; a
                // change to the docs folder affects both commands.
                string pathOfUserDocs = ResourceManager.UserDocs;
                string pdfFileName = "Release_Note_TCA_Loader.pdf";
                string pdfFilePath = Path.Combine(pathOfUserDocs, pdfFileName);

                //if file exits then only we shall open it.
                if (File.Exists(pdfFilePath))
                {
                    Process.Start(pdfFilePath);
                }
                else
                {
                    ServiceLocator.ShowMessage("Release Note not available at the moment.", null);
                }
            }
            catch (Exception exe)
            {
                ServiceLocator.ShowError(exe.Message, null);
            }
        }
        #endregion

        #region Cancel Command

        private ICommand mCancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                // The RelayCommand is created on first access and reused afterwards.
                return mCancelCommand ?? (mCancelCommand = new RelayCommand(ExecuteCancelCommand));
            }
        }

        private void ExecuteCancelCommand()
        {
            aboutView.Close();
        }
        #endregion

        #region Properties

        private string mToolVersion = string.Empty;
        public string ToolVersion
        {
            get
            {
                return mToolVersion;
            }
            set
            {
                // Notification fires only on an actual change, so assigning the same version twice
                // causes no extra UI update.
                if (mToolVersion != value)
                {
                    mToolVersion = value;
                    OnPropertyChanged("ToolVersion");
                }
            }
        }

        public string PageTitle
        {
            get
            {
                return "About";
            }
        }
        #endregion Properties
    }
}
