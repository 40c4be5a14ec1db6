using System.Windows.Controls;

namespace VelveNix.Views
{
    /// <summary>
    /// Interaction logic for ConfigurationsView.xaml
    /// </summary>
    public partial class ConfigurationsView : UserControl
    {
        public ConfigurationsView()
        {
            InitializeComponent();
        }
    }
}
