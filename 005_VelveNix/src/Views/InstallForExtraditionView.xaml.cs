using System.Windows;

namespace VelveNix.Views
{
    /// <summary>
    /// Interaction logic for InstallForExtraditionView.xaml
    /// </summary>
    public partial class InstallForExtraditionView : Window
    {
        /// <summary>
        /// No DataContext is set here; whoever opens the window supplies it.
        /// </summary>
        public InstallForExtraditionView()
        {
            InitializeComponent();
        }
    }
}
