namespace VelveNix.ViewModels
{
    using VelveNix.Common;
    using VelveNix.ViewModel.Base;
    using System.Windows.Input;
    using VelveNix.Views;

    /// <summary>
    /// Confirm Close ViewModel
    /// </summary>
    public class ConfirmCloseViewModel : BaseViewModel
    {
        /// <summary>
        /// Do not prompt message
        /// </summary>
        #region Do not prompt message

        private bool mIsDoNotPromptAgain = false;

        public bool IsDoNotPromptAgain
        {
            get { return mIsDoNotPromptAgain; }
            set
            {
                mIsDoNotPromptAgain = value;
                OnPropertyChanged("IsDoNotPromptAgain");
            }
        }

        /// <summary>
        /// The "do not prompt again" option is shown unless a caller hides it.
        /// </summary>
        private bool mIsDoNotPromptAgainVisible = true;

        public bool IsDoNotPromptAgainVisible
        {
            get { return mIsDoNotPromptAgainVisible; }
            set
            {
                mIsDoNotPromptAgainVisible = value;
                OnPropertyChanged("IsDoNotPromptAgainVisible");
            }
        }

        #endregion

        /// <summary>
        /// Ok Cancel Button
        /// </summary>
        #region Ok Cancel Button

        private ICommand mOKCommand;

        /// <summary>
        /// This is static so the caller can read the result after ShowDialog without a reference to
        /// this instance. Each new dialog resets it, and OK or Cancel sets it.
        /// </summary>
        public static bool ConfirmClose;

        public ICommand OKCommand
        {
            get
            {
                return mOKCommand ?? (mOKCommand = new RelayCommand(ExecuteOKCommand));
            }
        }

        ConfirmCloseView confirmCloseView;

        /// <summary>
        /// Constructor to get confirm close view
        /// </summary>
        /// <param name="confirmCloseView"></param>
        public ConfirmCloseViewModel(ConfirmCloseView confirmCloseView)
        {
            this.confirmCloseView = confirmCloseView;
            // A dialog closed by its window button counts as Cancel, not as the previous answer.
            ConfirmClose = false;
        }

        /// <summary>
        /// Execute ok command
        /// </summary>
        private void ExecuteOKCommand()
        {
            // The preference is stored only on OK. Cancel leaves the saved preference unchanged
            // even if the box was ticked.
            ResourceManager.IsDoNotPromptAgain = mIsDoNotPromptAgain;
            ConfirmClose = true;
            // Closing the view ends the caller's ShowDialog, after which ConfirmClose is read.
            confirmCloseView.Close();
        }

        private ICommand mCancelCommand;

        public ICommand CancelCommand
        {
            get
            {
                return mCancelCommand ?? (mCancelCommand = new RelayCommand(ExecuteCancelCommand));
            }
        }

        /// <summary>
        /// Execute cancel command
        /// </summary>
        private void ExecuteCancelCommand()
        {
            // Setting false before closing means the caller keeps the current view.
            ConfirmClose = false;
            confirmCloseView.Close();
        }
        #endregion

    }
}
