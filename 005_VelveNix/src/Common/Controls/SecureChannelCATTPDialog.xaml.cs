/*
 * WPF user control code-behind; the constructor builds its markup-defined visual tree.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelveNix.Common.Controls
{
    public partial class SecureChannelCATTPDialog : UserControl
    {
        public SecureChannelCATTPDialog()
        {
            // Loads the XAML; named elements stay null until this runs.
            this.InitializeComponent();
        }
    }
}
