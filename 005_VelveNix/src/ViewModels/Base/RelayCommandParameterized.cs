/*
 * An ICommand that passes the binding's command parameter to both of its delegates, so one
 * instance can act on whichever item it is invoked with. CanExecuteChanged is forwarded to
 * CommandManager.RequerySuggested, which means WPF re-runs CanExecute during its own requery
 * passes and the command never raises the event itself.
 */
using System;
using System.Windows.Input;

namespace VelveNix.ViewModels.Base
{
    public class RelayCommandParameterized : ICommand
    {
        #region Attributes

        private Action<object> mAction;
        private Func<object, bool> _canexecutemethod;

        #endregion //Attributes

        #region CTor

        public RelayCommandParameterized(Action<object> executemethod, Func<object, bool> canexecutemethod)
        {
            // Both delegates are stored without checks; a null execute delegate fails only when
            // Execute is called.
            mAction = executemethod;
            _canexecutemethod = canexecutemethod;
        }

        #endregion //CTor

        #region ICommand Members

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            mAction(parameter);
        }

        public bool CanExecute(object parameter)
        {
            // With no can-execute delegate, the command can always run.
            if (_canexecutemethod != null)
                return _canexecutemethod(parameter);

            return true;
        }

        #endregion //ICommand Members
    }
}
