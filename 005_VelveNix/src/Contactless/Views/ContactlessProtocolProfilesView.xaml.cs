/*
 * Code-behind of a WPF user control whose constructor only calls InitializeComponent to build the
 * markup-defined content.
 */
using System.Windows.Controls;

namespace VelveNix.Contactless.Views
{
    /// <summary>
    /// Interaction logic for ContactlessProtocolProfilesView.xaml
    /// </summary>
    public partial class ContactlessProtocolProfilesView : UserControl
    {
        public ContactlessProtocolProfilesView()
        {
            InitializeComponent();
        }
    }
}
