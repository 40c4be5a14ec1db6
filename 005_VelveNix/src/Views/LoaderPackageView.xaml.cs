using System.Windows.Controls;

namespace VelveNix.Views
{
    /// <summary>
    /// Interaction logic for LoaderPackageView.xaml
    /// </summary>
    public partial class LoaderPackageView : UserControl
    {
        public LoaderPackageView()
        {
            InitializeComponent();
        }
    }
}
