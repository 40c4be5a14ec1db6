using System.Windows.Controls;

namespace VelveNix.Common.Controls
{
    /// <summary>
    /// Interaction logic for SecureChannel80Dialog.xaml
    /// </summary>
    public partial class SecureChannel80Dialog : UserControl
    {
        public SecureChannel80Dialog()
        {
            InitializeComponent();
        }
    }
}
