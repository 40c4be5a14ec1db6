using System.Windows.Controls;

namespace VelveNix.Views
{
    /// <summary>
    /// Interaction logic for CompilationView.xaml
    /// </summary>
    public partial class CompilationView : UserControl
    {
        public CompilationView()
        {
            InitializeComponent();
        }
    }
}
