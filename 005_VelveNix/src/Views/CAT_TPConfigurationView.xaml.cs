using System.Windows.Controls;

namespace VelveNix.Views
{
    /// <summary>
    /// Interaction logic for CAT_TPConfigurationView.xaml
    /// </summary>
    public partial class CAT_TPConfigurationView : UserControl
    {
        public CAT_TPConfigurationView()
        {
            InitializeComponent();
        }
    }
}
