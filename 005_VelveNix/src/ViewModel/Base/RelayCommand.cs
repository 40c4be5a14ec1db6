using System;
using System.Windows.Input;

namespace VelveNix.ViewModel.Base
{
    /// <summary>
    /// ICommand that runs an action without parameter; it can always execute.
    /// </summary>
    public class RelayCommand : ICommand
    {
        #region Attributes

        private readonly Action mAction;

        #endregion //Attributes

        #region CTor

        public RelayCommand(Action executemethod)
        {
            mAction = executemethod;
        }

        #endregion //CTor

        #region ICommand Members

        public event EventHandler CanExecuteChanged
        {
            // Routed to the static RequerySuggested, which WPF holds weakly, so handlers must stay
            // referenced elsewhere.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            // A null action fails here, not at construction.
            mAction();
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        #endregion //ICommand Members
    }
}
