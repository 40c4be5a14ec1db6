using System.Windows;
using VelveNix.ViewModels;

namespace VelveNix.Views
{
    /// <summary>
    /// Interaction logic for AboutView.xaml
    /// </summary>
    public partial class AboutView : Window
    {
        public AboutView()
        {
            InitializeComponent();
            DataContext = new AboutViewModel(this);
        }

        /// <summary>
        /// The version is read when the window is shown.
        /// </summary>
        private void AboutView_Loaded(object sender, RoutedEventArgs e)
        {
            ((AboutViewModel)DataContext).LoadCommand.Execute(null);
        }
    }
}
