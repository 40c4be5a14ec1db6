/*
 * Code-behind of a WPF user control whose constructor just calls InitializeComponent to load its
 * markup content.
 */
using System.Windows.Controls;

namespace VelveNix.Contactless.Views
{
    /// <summary>
    /// Interaction logic for ProtocolParametersTypeBView.xaml
    /// </summary>
    public partial class ProtocolParametersTypeBView : UserControl
    {
        public ProtocolParametersTypeBView()
        {
            InitializeComponent();
        }
    }
}
