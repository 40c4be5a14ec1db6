/*
 * Code-behind of a WPF user control; the constructor only calls InitializeComponent to load markup
 * content.
 */
using System.Windows.Controls;

namespace VelveNix.Contactless.Views
{
    /// <summary>
    /// Interaction logic for ReaderModeParametersView.xaml
    /// </summary>
    public partial class ReaderModeParametersView : UserControl
    {
        public ReaderModeParametersView()
        {
            InitializeComponent();
        }
    }
}
