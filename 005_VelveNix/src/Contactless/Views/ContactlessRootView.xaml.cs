using System.Windows.Controls;

namespace VelveNix.Contactless.Views
{
    /// <summary>
    /// Interaction logic for ContactlessRootView.xaml
    /// </summary>
    public partial class ContactlessRootView : UserControl
    {
        public ContactlessRootView()
        {
            InitializeComponent();
        }
    }
}
