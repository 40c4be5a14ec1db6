using System.Windows;

namespace VelveNix.Views
{
    /// <summary>
    /// Interaction logic for AppletAccessConditionView.xaml
    /// </summary>
    public partial class AppletAccessConditionView : Window
    {
        /// <summary>
        /// No DataContext is set here; whoever opens the window supplies it.
        /// </summary>
        public AppletAccessConditionView()
        {
            InitializeComponent();
        }
    }
}
