using System.Windows.Controls;

namespace VelveNix.Views
{
    /// <summary>
    /// Interaction logic for LoaderScriptView.xaml
    /// </summary>
    public partial class LoaderScriptView : UserControl
    {
        public LoaderScriptView()
        {
            InitializeComponent();
        }
    }
}
