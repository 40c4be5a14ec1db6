/*
 * A view model for the service tag window: it keeps the view it was created with, and its OK
 * command simply closes that window.
 */
using VelveNix.ViewModel.Base;
using System.Windows.Input;

namespace VelveNix.ViewModels
{
    class ServiceTAGViewModel
    {
        ICommand mOKCommand;

        VelveNix.Views.ServiceTAGView serviceTAGView;

        public ServiceTAGViewModel(VelveNix.Views.ServiceTAGView serviceTAGView)
        {
            this.serviceTAGView = serviceTAGView;
        }

        public ICommand OKCommand
        {
            get
            {
                // Created on first read and reused afterwards; it has no can-execute condition.
                return mOKCommand ??
                    (mOKCommand = new RelayCommand(
                    () => ExecuteOKCommand()));
            }
        }

        private void ExecuteOKCommand()
        {
            this.serviceTAGView.Close();
        }
    }
}
