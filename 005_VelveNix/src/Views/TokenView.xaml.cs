using System.Windows;
using System.Windows.Controls;

namespace VelveNix.Views
{
    /// <summary>
    /// Interaction logic for TokenView.xaml
    /// </summary>
    public partial class TokenView : Window
    {
        /// <summary>
        /// No DataContext is set here; whoever opens the window supplies it.
        /// </summary>
        public TokenView()
        {
            InitializeComponent();
        }
    }
}
