using System.Windows.Controls;

namespace VelveNix.Views
{
    /// <summary>
    /// Interaction logic for SCP03Parameters.xaml
    /// </summary>
    public partial class SCP03Parameters : UserControl
    {
        public SCP03Parameters()
        {
            InitializeComponent();
        }
    }
}
