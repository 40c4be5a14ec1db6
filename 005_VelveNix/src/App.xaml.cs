using System.Windows;
using System.Windows.Threading;
using VelveNix.Service;

namespace VelveNix
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// An error that no screen handled (the Generate error menu throws one on purpose) is
        /// shown to the user, and the program goes on.
        /// </summary>
        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            ServiceLocator.ShowError(e.Exception.Message, MainWindow);
            e.Handled = true;
        }
    }
}
