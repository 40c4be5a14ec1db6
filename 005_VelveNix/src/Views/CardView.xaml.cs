using System.Windows;
using System.Windows.Controls;
using VelveNix.ViewModels;

namespace VelveNix.Views
{
    /// <summary>
    /// Interaction logic for CardView.xaml
    /// </summary>
    public partial class CardView : UserControl
    {
        public CardView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loading scans the card and builds the tree; unloading releases the session and the
        /// main window's menu events.
        /// </summary>
        private void CardView_Loaded(object sender, RoutedEventArgs e)
        {
            CardViewModel cardViewModel = this.DataContext as CardViewModel;
            if (cardViewModel != null)
                cardViewModel.LoadedCommand.Execute(null);
        }

        private void CardView_Unloaded(object sender, RoutedEventArgs e)
        {
            CardViewModel cardViewModel = this.DataContext as CardViewModel;
            if (cardViewModel != null)
                cardViewModel.UnloadedCommand.Execute(null);
        }

        /// <summary>
        /// The tree holds TreeViewItems, so the selected item is the TreeViewItem whose Tag is the
        /// card item.
        /// </summary>
        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            CardViewModel cardViewModel = this.DataContext as CardViewModel;
            if (cardViewModel != null)
                cardViewModel.SelectedItemChangedCommand.Execute(e.NewValue);
        }
    }
}
