/*
 * Code-behind for a WPF user control whose layout and behavior come entirely from its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelveNix.Views
{
    /// <summary>
    /// Interaction logic for SCP81ConfigurationView.xaml
    /// </summary>
    public partial class SCP81ConfigurationView : UserControl
    {
        public SCP81ConfigurationView()
        {
            this.InitializeComponent();
        }
    }
}
