/*
 * Code-behind of a WPF user control that does nothing beyond loading its XAML.
 */
using System.Windows.Controls;

namespace VelveNix.Views
{
    /// <summary>
    /// Interaction logic for LoaderComunicationProtocolView.xaml
    /// </summary>
    public partial class LoaderComunicationProtocolView : UserControl
    {
        public LoaderComunicationProtocolView()
        {
            InitializeComponent();
        }
    }
}
