/*
 * Code-behind for a WPF user control that shows a tree of items, a collapsible panel in a grid row
 * resized by a splitter, and drag-and-drop of tree items. Load, unload and tree-selection events
 * go to commands on a LoaderViewModel found through the DataContext, and nothing is sent when the
 * DataContext is not one. A drag stores the selected item in draggedItem, which the item DragOver
 * and Drop handlers pass to the view model's IsValidDragDrop and DoDragDrop. The expander handlers
 * and the splitter handler share the row heights of mainGrid.
 */
#region Using Directives
using VelveNix.ViewModels;
using CoreBaseUtility.LogControl;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
#endregion

namespace VelveNix.Views
{
    /// <summary>
    /// Interaction logic for LoaderView.xaml
    /// </summary>
    public partial class LoaderView : UserControl
    {
        #region Private Variables
        /// <summary>
        /// Set from the tree's SelectedItem when a drag starts, and compared against the target
        /// item's DataContext while dragging and on drop.
        /// </summary>
        private object draggedItem;
        /// <summary>
        /// One slot per grid row, but only the expander's row is read or written; it keeps the
        /// row's height from before a collapse so that expanding can restore it.
        /// </summary>
        private GridLength[] starHeight;
        #endregion

        #region Constructor
        public LoaderView(params ObservableCollection<Object>[] TreeObject)
        {
            InitializeComponent();
            starHeight = new GridLength[mainGrid.RowDefinitions.Count];
            // Row 3's declared height is stored first because the call below, if the expander
            // starts expanded, copies starHeight[row] back into the row instead of an empty
            // default.
            starHeight[3] = mainGrid.RowDefinitions[3].Height;
            // Applies the expander's starting state once, before the event subscriptions cover
            // later changes.
            ExpandedOrCollapsed(expander);
            expander.Expanded += ExpandedOrCollapsed;
            expander.Collapsed += ExpandedOrCollapsed;
            horizontalSplitter.DragDelta += HorizontalSplitter_DragDelta;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// The view model's Loaded and Unloaded commands tie the main window's loader menus to
        /// this tree while the view is shown.
        /// </summary>
        private void LoaderView_Loaded(object sender, RoutedEventArgs e)
        {
            // Using as means a missing or different DataContext just skips the command.
            LoaderViewModel loaderViewModel = this.DataContext as LoaderViewModel;
            if (loaderViewModel != null)
                ((ICommand)loaderViewModel.LoadedCommand).Execute(null);
        }

        private void LoaderView_Unloaded(object sender, RoutedEventArgs e)
        {
            LoaderViewModel loaderViewModel = this.DataContext as LoaderViewModel;
            if (loaderViewModel != null)
                ((ICommand)loaderViewModel.UnloadedCommand).Execute(null);
        }

        /// <summary>
        /// TreeView.SelectedItem cannot be bound, so the selection reaches the view model here.
        /// </summary>
        private void mainTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            LoaderViewModel loaderViewModel = this.DataContext as LoaderViewModel;
            if (loaderViewModel != null)
                ((ICommand)loaderViewModel.SelectedItemChangedCommand).Execute(e.NewValue);
        }

        private void HorizontalSplitter_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // The log control's MaxHeight moves against the drag delta. For example, with row 3 at
            // 300 and the control 600 high, a change of -20 passes 300 < 510 and gives 320. A
            // change of +20 passes 300 > 190 and gives 280. Growth stops once the row is within 90
            // of the control's height, and shrinking stops at the 190 minimum that expanding sets.
            if (e.VerticalChange < 0 && this.mainGrid.RowDefinitions[3].ActualHeight < this.ActualHeight - 90d)
                this.logControl.MaxHeight = this.mainGrid.RowDefinitions[3].ActualHeight - e.VerticalChange;
            else if (e.VerticalChange > 0 && this.mainGrid.RowDefinitions[3].ActualHeight > 190d)
                this.logControl.MaxHeight = this.mainGrid.RowDefinitions[3].ActualHeight + e.VerticalChange;
        }

        private void ExpandedOrCollapsed(object sender, RoutedEventArgs e)
        {
            ExpandedOrCollapsed(sender as Expander);
        }

        private void ExpandedOrCollapsed(Expander expander)
        {
            // The row comes from the expander's Grid.Row attached value, so starHeight and the row
            // definition are indexed the same way.
            int row = Grid.GetRow(expander);
            RowDefinition rowDefinition = this.mainGrid.RowDefinitions[row];
            if (expander.IsExpanded)
            {
                rowDefinition.Height = this.starHeight[row];
                rowDefinition.MinHeight = 190d;
            }
            else
            {
                // The current height is saved, possibly changed by the splitter, before the row
                // switches to Auto so that it shrinks to the expander header.
                this.starHeight[row] = rowDefinition.Height;
                rowDefinition.Height = GridLength.Auto;
                rowDefinition.MinHeight = 0;
            }
            // The splitter is hidden while the expander is collapsed, so the Auto-sized row cannot
            // be dragged.
            this.horizontalSplitter.Visibility = expander.IsExpanded ? Visibility.Visible : Visibility.Collapsed;
        }

        private void verticalSplitter_MouseEnter(object sender, MouseEventArgs e)
        {
            // Mouse.OverrideCursor applies to the whole application, so a wait cursor set
            // elsewhere is left in place.
            if (Mouse.OverrideCursor != Cursors.Wait)
                Mouse.OverrideCursor = Cursors.SizeWE;
        }


        private void horizontalSplitter_MouseEnter(object sender, MouseEventArgs e)
        {
            if (Mouse.OverrideCursor != Cursors.Wait)
                Mouse.OverrideCursor = Cursors.SizeNS;
        }

        private void splitter_MouseLeave(object sender, MouseEventArgs e)
        {
            if (Mouse.OverrideCursor != Cursors.Wait)
                Mouse.OverrideCursor = Cursors.Arrow;
        }


        private void mainTreeView_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // OriginalSource is the innermost element hit, such as text inside an item, so the
            // search walks up to the owning TreeViewItem.
            TreeViewItem item = VisualUpwardSearch(e.OriginalSource as DependencyObject);

            if (item != null)
            {
                this.mainTreeView.ContextMenu = this.treeViewContextMenu;
                // Focusing a TreeViewItem selects it, so the context menu acts on the item that
                // was right-clicked.
                item.Focus();
                e.Handled = true;
            }
            else
                this.mainTreeView.ContextMenu = null;
        }

        static TreeViewItem VisualUpwardSearch(DependencyObject source)
        {
            // Accepts any DependencyObject on the walk and returns null after passing the root
            // without finding an item.
            while (source != null && !(source is TreeViewItem))
                source = System.Windows.Media.VisualTreeHelper.GetParent(source);

            return source as TreeViewItem;
        }

        private void treeViewItem_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    Point currentPosition = e.GetPosition(mainTreeView);

                    // The position is measured from the tree's top-left corner rather than from
                    // the press point. For example, (5, 40) passes because Y exceeds 10.
                    if ((Math.Abs(currentPosition.X) > 10d) || (Math.Abs(currentPosition.Y) > 10d))
                    {
                        this.draggedItem = this.mainTreeView.SelectedItem;
                        if (this.draggedItem != null)
                        {
                            // DoDragDrop blocks until the drop finishes. The data object carries
                            // SelectedValue, while the view model receives draggedItem.
                            DragDrop.DoDragDrop(this.mainTreeView, this.mainTreeView.SelectedValue, DragDropEffects.Move);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Only the message of the caught exception is kept in the new exception.
                throw new Exceptions.VelveNixException(exc.Message);
            }
        }

        private void treeViewItem_DragOver(object sender, DragEventArgs e)
        {
            try
            {
                Point currentPosition = e.GetPosition(this.mainTreeView);

                if ((Math.Abs(currentPosition.X) > 10d) || (Math.Abs(currentPosition.Y) > 10d))
                {
                    TreeViewItem item = GetNearestContainer(e.OriginalSource as UIElement);

                    object dataContext = this.DataContext;
                    if (dataContext is LoaderViewModel)
                    {
                        item = GetNearestContainer(e.OriginalSource as UIElement);

                        // Over the dragged item itself, Effects is left as it arrived.
                        if (draggedItem != item.DataContext)
                        {
                            LoaderViewModel loaderViewModel = dataContext as LoaderViewModel;
                            if (loaderViewModel.IsValidDragDrop(draggedItem, item.DataContext) == true)
                            {
                                e.Effects = DragDropEffects.Move;
                            }
                            else
                            {
                                e.Effects = DragDropEffects.None;
                            }
                        }
                    }
                }
                // Marking the event handled on every path keeps it from bubbling on to
                // mainTreeView_DragOver, which would reset Effects to None.
                e.Handled = true;
            }
            catch (Exception exc)
            {
                throw new Exceptions.VelveNixException(exc.Message);
            }
        }

        private void treeViewItem_Drop(object sender, DragEventArgs e)
        {
            try
            {
                // The effect starts as None, so a drop outside any item, or with no dragged item,
                // reports no move. It is Move only after the view model's DoDragDrop returns.
                e.Effects = DragDropEffects.None;
                e.Handled = true;

                TreeViewItem item = GetNearestContainer(e.OriginalSource as UIElement);
                if (item != null && draggedItem != null)
                {
                    LoaderViewModel loaderViewModel = this.DataContext as LoaderViewModel;
                    // The target is the data bound to the item under the pointer, not the
                    // container.
                    loaderViewModel.DoDragDrop(draggedItem, item.DataContext);
                    e.Effects = DragDropEffects.Move;
                }
            }
            catch (Exception exc)
            {
                throw new Exceptions.VelveNixException(exc.Message);
            }
        }

        private void treeViewItem_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        //Traverse through visual tree till we find an item of type TreeViewItem
        private TreeViewItem GetNearestContainer(UIElement element)
        {
            TreeViewItem container = element as TreeViewItem;
            // Unlike VisualUpwardSearch, this walk ends with null as soon as a parent is not a
            // UIElement.
            while ((container == null) && (element != null))
            {
                element = System.Windows.Media.VisualTreeHelper.GetParent(element) as UIElement;
                container = element as TreeViewItem;
            }
            return container;
        }

        private void mainTreeView_DragOver(object sender, DragEventArgs e)
        {
            // Reached only for drags over the tree outside any item, because item handlers mark
            // the event handled, so empty tree area refuses the drop.
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        #endregion
    }
}
