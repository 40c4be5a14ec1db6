/*
 * Code-behind of a WPF window that only loads its XAML markup.
 */
using System.Windows;

namespace VelveNix.Views
{
    /// <summary>
    /// Interaction logic for LoaderAccessApplicationParametersView.xaml
    /// </summary>
    public partial class LoaderAccessApplicationParametersView : Window
    {
        public LoaderAccessApplicationParametersView()
        {
            // Builds the controls declared in the window's XAML.
            InitializeComponent();
        }
    }
}
