/*
 * Code-behind of a WPF user control; the constructor just runs InitializeComponent, loading the
 * content declared in markup.
 */
using System.Windows.Controls;

namespace VelveNix.Contactless.Views
{
    /// <summary>
    /// Interaction logic for GroupAuthorizationListView.xaml
    /// </summary>
    public partial class GroupAuthorizationListView : UserControl
    {
        public GroupAuthorizationListView()
        {
            InitializeComponent();
        }
    }
}
