/*
 * Code-behind of a WPF user control whose constructor only calls InitializeComponent to load its
 * markup content.
 */
using System.Windows.Controls;

namespace VelveNix.Contactless.Views
{
    /// <summary>
    /// Interaction logic for UserInteractionParametersView.xaml
    /// </summary>
    public partial class UserInteractionParametersView : UserControl
    {
        public UserInteractionParametersView()
        {
            InitializeComponent();
        }
    }
}
