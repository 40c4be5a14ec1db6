/*
 * Code-behind for a user control that loads its XAML layout and lets a click on a text block open
 * the cipher suite combo box's drop-down list, while the combo box's own open and close events set
 * the same property to match.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VelveNix.Common.Controls
{
    /// <summary>
    /// Interaction logic for SecureChannel81Dialog.xaml
    /// </summary>
    public partial class SecureChannel81Dialog : UserControl
    {
        public SecureChannel81Dialog()
        {
            InitializeComponent();
        }

        private void CmdKICAlgo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void CmdKIDAlgo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A click only ever opens the list and never closes one that is already open.
            if (!CipherSuiteComboBox.IsDropDownOpen)
            {
                CipherSuiteComboBox.IsDropDownOpen = true;
            }
        }

        private void CipherSuiteComboBox_DropDownClosed(object sender, EventArgs e)
        {
            CipherSuiteComboBox.IsDropDownOpen = false;
        }

        private void CipherSuiteComboBox_DropDownOpened(object sender, EventArgs e)
        {
            CipherSuiteComboBox.IsDropDownOpen = true;
        }
    }
}
