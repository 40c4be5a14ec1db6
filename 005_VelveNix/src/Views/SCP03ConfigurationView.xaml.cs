using System.Windows.Controls;

namespace VelveNix.Views
{
    /// <summary>
    /// Interaction logic for SCP03ConfigurationView.xaml
    /// </summary>
    public partial class SCP03ConfigurationView : UserControl
    {
        public SCP03ConfigurationView()
        {
            InitializeComponent();
        }
    }
}
