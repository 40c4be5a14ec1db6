/*
 * Code-behind of a WPF user control whose constructor only runs InitializeComponent to load its
 * markup-defined content.
 */
using System.Windows.Controls;

namespace VelveNix.Contactless.Views
{
    /// <summary>
    /// Interaction logic for PolicyRestrictedApplicationView.xaml
    /// </summary>
    public partial class PolicyRestrictedApplicationView : UserControl
    {
        public PolicyRestrictedApplicationView()
        {
            InitializeComponent();
        }
    }
}
