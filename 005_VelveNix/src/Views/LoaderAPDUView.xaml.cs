using System.Windows.Controls;

namespace VelveNix.Views
{
    /// <summary>
    /// Interaction logic for LoaderAPDUView.xaml
    /// </summary>
    public partial class LoaderAPDUView : UserControl
    {
        public LoaderAPDUView()
        {
            InitializeComponent();
        }
    }
}
