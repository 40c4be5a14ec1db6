using System.Windows;

namespace VelveNix.Views
{
    /// <summary>
    /// Interaction logic for LoaderConsistencyCheckerView.xaml
    /// </summary>
    public partial class LoaderConsistencyCheckerView : Window
    {
        public LoaderConsistencyCheckerView()
        {
            InitializeComponent();
        }
    }
}
