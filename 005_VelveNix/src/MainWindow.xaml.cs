using System.Windows;
using VelveNix.ViewModel;

namespace VelveNix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            DataContext = new MainWindowViewModel();
        }

        /// <summary>
        /// The Logs menu enables its items for the log of the current screen when it opens.
        /// </summary>
        private void LogsMenu_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            ((MainWindowViewModel)DataContext).LogsCommand.Execute(null);
        }

        /// <summary>
        /// The Actions menu enables its items for the card items checked when it opens.
        /// </summary>
        private void ActionsMenu_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            ((MainWindowViewModel)DataContext).ActionsCommand.Execute(null);
        }
    }
}
