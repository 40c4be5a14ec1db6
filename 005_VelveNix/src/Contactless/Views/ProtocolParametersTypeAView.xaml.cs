/*
 * Code-behind of a WPF user control; its constructor only calls InitializeComponent to load the
 * markup-defined content.
 */
using System.Windows.Controls;

namespace VelveNix.Contactless.Views
{
    /// <summary>
    /// Interaction logic for ProtocolParametersTypeAView.xaml
    /// </summary>
    public partial class ProtocolParametersTypeAView : UserControl
    {
        public ProtocolParametersTypeAView()
        {
            InitializeComponent();
        }
    }
}
