/*
 * A window whose data grid DRAddJarFIle limits its second displayed column to hexadecimal text.
 * The PreviewKeyDown handler filters keystrokes in that column and sends Ctrl+X and Ctrl+V to the
 * cut and paste handlers. Cut, copy and paste all act on the TextBox found by
 * GetGridCellTextObject and do nothing when it returns null. Paste cleans the clipboard text the
 * same way the key handler does and rejects it unless it is hexadecimal. LoadingRow commits any
 * pending new row and stops further additions once the grid holds two items.
 */
using VelveNix.Service;
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VelveNix.Views
{
    /// <summary>
    /// Interaction logic for LoaderPopUpToAddJarAndClassInfoView.xaml
    /// </summary>
    public partial class LoaderPopUpToAddJarAndClassInfoView : Window
    {

        /// <summary>
        /// The * quantifier means an empty string also matches.
        /// </summary>
        private Regex regex = new Regex("^[A-Fa-f0-9]*$"); //regex that matches allowed hexadecimal text
        public LoaderPopUpToAddJarAndClassInfoView()
        {
            InitializeComponent();
        }
        private void DRAddJarFIle_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var dataGrid = sender as DataGrid;

            if (dataGrid != null)
            {
                // DisplayIndex 1 is the second column in display order, so other columns accept
                // any key.
                if (dataGrid.CurrentCell.Column != null && dataGrid.CurrentCell.Column.DisplayIndex == 1)
                {                   
                    // Numpad digit key names such as "NumPad7" fail the regex, so this flag lets
                    // them through explicitly.
                    bool key = e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9;//numpad 0 to 9

                    if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control && e.Key == Key.X)
                    {
                        MenuItem_Cut(this,null);
                    }                
                    else if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control && e.Key == Key.V)
                    {
                        string text = (string)System.Windows.Clipboard.GetDataObject().GetData(DataFormats.Text);
                        // Upper-casing and stripping spaces lets "0a 1b" pass as "0A1B". This only
                        // validates the clipboard text; valid text is inserted in its cleaned form.
                        text = (text ?? string.Empty).ToUpper().Replace(" ", "");
                        // An empty result also matches; the key is then consumed and
                        // MenuItem_Paste inserts nothing.
                        if (!regex.IsMatch(text))
                        {
                            ServiceLocator.ShowMessage("Only hexadecimal values are allowed.", null);

                            e.Handled = true;
                        }
                        else if (GetGridCellTextObject() != null)
                        {
                            MenuItem_Paste(this, null);
                            e.Handled = true;
                        }
                    }
                    else if (!regex.IsMatch(e.Key.ToString()) && e.Key != Key.Left && e.Key != Key.Right && e.Key != Key.Back && e.Key != Key.Delete && e.Key != Key.Home && e.Key != Key.End && !key && e.Key != Key.Tab
                            || e.Key == Key.Add
                            || ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift && e.Key >= Key.D0 && e.Key <= Key.D9))//Restricted characters
                    {
                        e.Handled = true;
                    }
                }               
            }
        }
        private void MenuItem_Cut(object sender, RoutedEventArgs e)
        {
            TextBox tb = GetGridCellTextObject();
            if (tb != null)
            {
                // The selection is placed on the clipboard before it is cleared, so the cut text
                // is not lost.
                Clipboard.SetDataObject(tb.SelectedText);
                tb.SelectedText = string.Empty;
            }
        }
        private void MenuItem_Copy(object sender, RoutedEventArgs e)
        {
            TextBox tb = GetGridCellTextObject();
            if (tb != null)
            {
                Clipboard.SetDataObject(tb.SelectedText);
            }
        }
        private void MenuItem_Paste(object sender, RoutedEventArgs e)
        {
            TextBox tb = GetGridCellTextObject();
            if (tb != null)
            {
                string text = (string)System.Windows.Clipboard.GetDataObject().GetData(DataFormats.Text);
                text = (text ?? string.Empty).ToUpper().Replace(" ", "");
                // The caret position is captured before any selection is removed and is used to
                // place the caret after the inserted text.
                int selectIndex = tb.CaretIndex;
                if (!string.IsNullOrEmpty(text))
                {
                    if (!regex.IsMatch(text))
                    {
                        ServiceLocator.ShowMessage("Only hexadecimal values are allowed.", this);
                        return;
                    }
                    else if (tb.SelectedText != "")
                    {
                        tb.SelectedText = string.Empty;
                        // Insertion happens at the caret position after the selected text has been
                        // deleted.
                        tb.Text = tb.Text.Insert(tb.CaretIndex, text);
                        tb.CaretIndex = selectIndex + text.Length;
                    }
                    else
                    {
                        tb.Text = tb.Text.Insert(tb.CaretIndex, text);
                        tb.CaretIndex = selectIndex + text.Length;
                    }
                }
            }
        }
        private TextBox GetGridCellTextObject()
        {
            // With fewer than two selected cells there is nothing to edit, and every caller treats
            // null as a no-op.
            if (DRAddJarFIle.SelectedCells.Count < 2)
            {
                return null;
            }
            var currentCell = DRAddJarFIle.SelectedCells[1];
            if (currentCell != null)
            {
                var cellContent = currentCell.Column.GetCellContent(currentCell.Item);
                // Only TextBox content is returned; any other element, or no realized content,
                // yields null.
                if (cellContent != null && cellContent is TextBox)
                {
                    return (TextBox)cellContent;
                }
            }
            return null;
        }

        private void DRAddJarFIle_LoadingRow(object sender, DataGridRowEventArgs e)
        {

            var itemList = DRAddJarFIle.Items;
            // Items can include the new-item placeholder. Committing the pending item before
            // turning off CanUserAddRows keeps an entered row from being discarded.
            if (DRAddJarFIle.Items.Count >= 2)
            {
                ((IEditableCollectionView)itemList).CommitNew();
                DRAddJarFIle.CanUserAddRows = false;
            }
        }
    }
}
