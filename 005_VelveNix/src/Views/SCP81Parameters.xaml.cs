using System.Windows;
using System.Windows.Controls;

namespace VelveNix.Views
{
    /// <summary>
    /// Interaction logic for SCP81Parameters.xaml
    /// </summary>
    public partial class SCP81Parameters : UserControl
    {
        /// <summary>
        /// No DataContext is set here; bindings use whatever the host provides.
        /// </summary>
        public SCP81Parameters()
        {
            this.InitializeComponent();
        }
    }
}
