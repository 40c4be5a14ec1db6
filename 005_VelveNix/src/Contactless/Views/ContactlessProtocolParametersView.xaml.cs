/*
 * Code-behind of a WPF user control; its constructor only calls InitializeComponent, which loads
 * the control's markup-defined content.
 */
using System.Windows.Controls;

namespace VelveNix.Contactless.Views
{
    /// <summary>
    /// Interaction logic for ContactlessProtocolParametersView.xaml
    /// </summary>
    public partial class ContactlessProtocolParametersView : UserControl
    {
        public ContactlessProtocolParametersView()
        {
            InitializeComponent();
        }
    }
}
