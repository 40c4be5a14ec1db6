/*
 * Code-behind for a WPF window that only loads its XAML; no data context is set here.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelveNix.Views
{
    /// <summary>
    /// Interaction logic for UICCAppletAccessConditionView.xaml
    /// </summary>
    public partial class UICCAppletAccessConditionView : Window
    {
        public UICCAppletAccessConditionView()
        {
            InitializeComponent();
        }
    }
}
