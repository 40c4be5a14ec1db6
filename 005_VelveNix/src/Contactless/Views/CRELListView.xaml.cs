using System.Windows.Controls;

namespace VelveNix.Contactless.Views
{
    /// <summary>
    /// Interaction logic for CRELListView.xaml
    /// </summary>
    public partial class CRELListView : UserControl
    {
        public CRELListView()
        {
            InitializeComponent();
        }
    }
}
