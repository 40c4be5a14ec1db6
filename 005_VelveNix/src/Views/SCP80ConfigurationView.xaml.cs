using System.Windows.Controls;

namespace VelveNix.Views
{
    /// <summary>
    /// Interaction logic for SCP80ConfigurationView.xaml
    /// </summary>
    public partial class SCP80ConfigurationView : UserControl
    {
        public SCP80ConfigurationView()
        {
            InitializeComponent();
        }
    }
}
