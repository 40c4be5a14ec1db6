using System.Windows;
using System.Windows.Controls;

namespace VelveNix.Views
{
    /// <summary>
    /// Interaction logic for SCP80Parameters.xaml
    /// </summary>
    public partial class SCP80Parameters : UserControl
    {
        /// <summary>
        /// InitializeComponent builds the XAML-defined tree; named elements exist only after it.
        /// </summary>
        public SCP80Parameters()
        {
            this.InitializeComponent();
        }
    }
}
