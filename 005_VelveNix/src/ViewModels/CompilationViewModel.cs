/*
 * Opens the compilation screen by filling the main window's content area with a loader package
 * view configured for Java files, instead of showing a view of its own. The constructor receives
 * the main window view model and builds a LoaderPackageViewModel over a new LoaderItemPackage. It
 * then sets that model's visibility, enablement, title and width flags, and clears the main
 * window's IsUiChange flag. The close command later reads that flag, and the static
 * ConfirmCloseViewModel.ConfirmClose answer, to decide whether to go back to the home view.
 */
namespace VelveNix.ViewModels
{
    using VelveNix.Common;
    using VelveNix.Enums;
    using VelveNix.Loader;
    using VelveNix.Models;
    using VelveNix.ViewModel;
    using VelveNix.ViewModel.Base;
    using VelveNix.Views;
    using Prism.Commands;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// View model for compiling
    /// </summary>
    #region View model for compiling

    public class CompilationViewModel : BaseViewModel
    {
        /// <summary>
        /// Shared main window view model; the close command replaces its content view and reads its
        /// IsUiChange flag.
        /// </summary>
        private MainWindowViewModel mainWindowViewModel;

        /// <summary>
        /// Close command
        /// </summary>
        #region Close command

        private ICommand mCloseCommand;

        public ICommand CloseCommand
        {
            get
            {
                // Built on first read and cached; CanExecuteCloseCommand returns true, so the
                // command is never disabled.
                return mCloseCommand ?? (mCloseCommand = new DelegateCommand(ExecuteCloseCommand, CanExecuteCloseCommand));
            }
        }

        private bool CanExecuteCloseCommand()
        {
            return true;
        }

        private void ExecuteCloseCommand()
        {
            // The constructor sets IsUiChange to false, so the prompt is only considered once
            // something else sets it back to true.
            if (mainWindowViewModel.IsUiChange )
            {
              
                // When the user has earlier chosen not to be prompted again, the else branch goes
                // home without a dialog.
                if (!ResourceManager.IsDoNotPromptAgain)
                {
                    ConfirmCloseView confirmCloseView = new ConfirmCloseView();
                    // ShowDialog blocks until the dialog closes, so ConfirmClose below holds the
                    // answer given in this dialog.
                    confirmCloseView.ShowDialog();
                    // If the user did not confirm, nothing changes and the current view stays.
                    if (ConfirmCloseViewModel.ConfirmClose)
                    {
                        // The view is assigned first because the DataContext is then set on
                        // whatever ContentControlView now holds; swapping the two lines would give
                        // the old view the home model.
                        mainWindowViewModel.ContentControlView = new HomeView();
                        mainWindowViewModel.ContentControlView.DataContext = new HomeViewModel();
                    }
                }
                else
                {
                    mainWindowViewModel.ContentControlView = new HomeView();
                    mainWindowViewModel.ContentControlView.DataContext = new HomeViewModel();
                }
            }
            else
            {
                mainWindowViewModel.ContentControlView = new HomeView();
                mainWindowViewModel.ContentControlView.DataContext = new HomeViewModel();
            }
        }
        #endregion
        #region Constructor
        /// <summary>
        /// constructor of the Compilation view model and intialize all comand bindings described in view
        /// this contructor set the intial setting and details of the packages information. and finall sent 
        /// the detailt to the LoaderPackageViewModel.
        /// </summary>
        /// <param name="mainWindowViewModel"></param>
        public CompilationViewModel(MainWindowViewModel mainWindowViewModel)
        {
            this.mainWindowViewModel = mainWindowViewModel;
            LoaderItemPackage LoaderPackage = null;
            // A new, empty package is handed to the loader view model.
            LoaderPackage = new LoaderItemPackage();

            // Same view-then-DataContext order as in the close command; the casts below read the
            // model back from the freshly assigned view.
            mainWindowViewModel.ContentControlView = new LoaderPackageView();
            mainWindowViewModel.ContentControlView.DataContext = new LoaderPackageViewModel(LoaderPackage, mainWindowViewModel);
            (mainWindowViewModel.ContentControlView.DataContext as LoaderPackageViewModel).LoaderFileType = LoaderFileType.JAVAFiles;
            (mainWindowViewModel.ContentControlView.DataContext as LoaderPackageViewModel).IsRadioButtonVisible = false;
            (mainWindowViewModel.ContentControlView.DataContext as LoaderPackageViewModel).IsRowVisible = false;
            (mainWindowViewModel.ContentControlView.DataContext as LoaderPackageViewModel).IsButtonVisible = true;
            (mainWindowViewModel.ContentControlView.DataContext as LoaderPackageViewModel).IsButtonEnabled = true;
            (mainWindowViewModel.ContentControlView.DataContext as LoaderPackageViewModel).IsCloseButtonEnabled = true;
            (mainWindowViewModel.ContentControlView.DataContext as LoaderPackageViewModel).TitleHeading = "Compilation and Generation of Cap file";
            (mainWindowViewModel.ContentControlView.DataContext as LoaderPackageViewModel).IjcWidthSet = "Auto";
            // Reset so that closing right after opening goes home without a prompt.
            mainWindowViewModel.IsUiChange = false;
        }
        #endregion
    }
    #endregion
}
