/*
 * Code-behind for a WPF user control whose constructor only loads the layout defined in its XAML.
 */
using System.Windows.Controls;

namespace VelveNix.Views
{
    /// <summary>
    /// Interaction logic for LoaderSecurityProtocolView.xaml
    /// </summary>
    public partial class LoaderSecurityProtocolView : UserControl
    {
        public LoaderSecurityProtocolView()
        {
            // Loads the control's XAML; elements named in the markup stay null until this has run.
            InitializeComponent();
        }
    }
}
