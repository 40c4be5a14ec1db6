using System.Windows;
using VelveNix.ViewModels;

namespace VelveNix.Views
{
    /// <summary>
    /// Interaction logic for ConfirmCloseView.xaml
    /// </summary>
    public partial class ConfirmCloseView : Window
    {
        /// <summary>
        /// Callers read the answer from ConfirmCloseViewModel.ConfirmClose after ShowDialog.
        /// </summary>
        public ConfirmCloseView()
        {
            InitializeComponent();
            DataContext = new ConfirmCloseViewModel(this);
        }
    }
}
