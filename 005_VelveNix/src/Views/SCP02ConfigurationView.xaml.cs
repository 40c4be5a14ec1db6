using System.Windows.Controls;

namespace VelveNix.Views
{
    /// <summary>
    /// Interaction logic for SCP02ConfigurationView.xaml
    /// </summary>
    public partial class SCP02ConfigurationView : UserControl
    {
        public SCP02ConfigurationView()
        {
            InitializeComponent();
        }
    }
}
