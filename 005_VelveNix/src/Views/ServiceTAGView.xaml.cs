/*
 * Code-behind for a WPF window that loads its XAML, then binds it to a ServiceTAGViewModel.
 */
using System.Windows;
using VelveNix.ViewModels;

namespace VelveNix.Views
{
    /// <summary>
    /// Interaction logic for ServiceTAGView.xaml
    /// </summary>
    public partial class ServiceTAGView : Window
    {
        public ServiceTAGView()
        {
            InitializeComponent();
            // The view model is handed this window instance.
            DataContext = new ServiceTAGViewModel(this);
        }
    }
}
