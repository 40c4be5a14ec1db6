using System.Windows.Controls;

namespace VelveNix.Views
{
    /// <summary>
    /// Interaction logic for SCP02Parameters.xaml
    /// </summary>
    public partial class SCP02Parameters : UserControl
    {
        public SCP02Parameters()
        {
            InitializeComponent();
        }
    }
}
