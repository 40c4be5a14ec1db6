using System.Windows;
using VelveNix.ViewModels;

namespace VelveNix.Views
{
    /// <summary>
    /// Interaction logic for CardReadersView.xaml
    /// </summary>
    public partial class CardReadersView : Window
    {
        /// <summary>
        /// The main window subscribes to the view model's selection event after construction.
        /// </summary>
        public CardReadersView()
        {
            InitializeComponent();
            DataContext = new CardReadersViewModel();
        }
    }
}
