using System.Windows;
using VelveNix.Contactless.ViewModels;

namespace VelveNix.Contactless.Views
{
    /// <summary>
    /// Interaction logic for ContactlessConfigurationsView.xaml
    /// </summary>
    public partial class ContactlessConfigurationsView : Window
    {
        public ContactlessConfigurationsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A tree selection is handed to the view model, which builds the editor for the node.
        /// </summary>
        private void contactlessTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ContactlessConfigurationsViewModel viewModel = DataContext as ContactlessConfigurationsViewModel;
            if (viewModel != null)
            {
                viewModel.SelectedItemChangedCommand.Execute(e.NewValue);
            }
        }
    }
}
