using System.Collections.ObjectModel;
using VelveNix.Common;
using VelveNix.Enums;
using VelveNix.Loader;
using VelveNix.ViewModel.Base;

namespace VelveNix.ViewModels
{
    public partial class LoaderViewModel : BaseViewModel
    {
        #region Tree Helpers

        /// <summary>
        /// Gets the loader item type of a tree node; None for null or an unknown object.
        /// </summary>
        private LoaderItemType GetLoaderItemType(object item)
        {
            return LoaderHelper.GetLoaderItemType(item);
        }

        /// <summary>
        /// Factory for every loader tree node type. None, or any unlisted type, gives null.
        /// </summary>
        private object GetNewLoaderItem(LoaderItemType itemType)
        {
            object returnObject = null;
            switch (itemType)
            {
                case LoaderItemType.Root:
                    returnObject = new LoaderItemRoot();
                    break;
                case LoaderItemType.Reset:
                    returnObject = new LoaderItemReset();
                    break;
                case LoaderItemType.APDU:
                    returnObject = new LoaderItemApdu();
                    break;
                case LoaderItemType.Script:
                    returnObject = new LoaderItemScript();
                    break;
                case LoaderItemType.CommunicationProtocol:
                    returnObject = new LoaderItemCommunicationProtocol();
                    break;
                case LoaderItemType.SecurityProtocol:
                    returnObject = new LoaderItemSecurityProtocol();
                    break;
                case LoaderItemType.Package:
                    returnObject = new LoaderItemPackage();
                    break;
                case LoaderItemType.Applet:
                    returnObject = new LoaderItemApplet();
                    break;
            }
            return returnObject;
        }

        /// <summary>
        /// Only the root, the two protocol kinds and the package hold children. Any other node
        /// gives null, and callers treat that as "nothing to do".
        /// </summary>
        private ObservableCollection<object> GetItems(object item)
        {
            ObservableCollection<object> items = null;
            switch (GetLoaderItemType(item))
            {
                case LoaderItemType.Root:
                    items = (item as LoaderItemRoot).Items;
                    break;
                case LoaderItemType.CommunicationProtocol:
                    items = (item as LoaderItemCommunicationProtocol).Items;
                    break;
                case LoaderItemType.SecurityProtocol:
                    items = (item as LoaderItemSecurityProtocol).Items;
                    break;
                case LoaderItemType.Package:
                    items = (item as LoaderItemPackage).Items;
                    break;
            }
            return items;
        }

        /// <summary>
        /// True when the type map lets a parent of the target's type hold the source's type.
        /// </summary>
        private bool IsValidChild(object targetItem, object sourceItem)
        {
            LoaderItemType targetItemType = GetLoaderItemType(targetItem);
            return LoaderItemTypesMappedDictionary.ContainsKey(targetItemType) && LoaderItemTypesMappedDictionary[targetItemType].Contains(GetLoaderItemType(sourceItem));
        }

        /// <summary>
        /// Appends the source to the end of the target's Items and tells a security protocol or
        /// an applet who its parent is: execution reads ItemParent, the applet editor AppletParent.
        /// </summary>
        private void AddLoaderItem(object sourceItem, object targetItem)
        {
            ObservableCollection<object> items = GetItems(targetItem);
            if (sourceItem == null || items == null)
            {
                return;
            }
            if (sourceItem is LoaderItemSecurityProtocol)
            {
                (sourceItem as LoaderItemSecurityProtocol).ItemParent = targetItem;
            }
            else if (sourceItem is LoaderItemApplet)
            {
                (sourceItem as LoaderItemApplet).AppletParent = targetItem;
            }
            items.Add(sourceItem);
        }

        /// <summary>
        /// Sets IsNodeSelected through the concrete type, so the tree view shows the node as
        /// selected.
        /// </summary>
        private void SelectCurrentItem(object item, bool value = true)
        {
            switch (GetLoaderItemType(item))
            {
                case LoaderItemType.Root:
                    ((LoaderItemRoot)item).IsNodeSelected = value;
                    break;
                case LoaderItemType.Reset:
                    ((LoaderItemReset)item).IsNodeSelected = value;
                    break;
                case LoaderItemType.APDU:
                    ((LoaderItemApdu)item).IsNodeSelected = value;
                    break;
                case LoaderItemType.Script:
                    ((LoaderItemScript)item).IsNodeSelected = value;
                    break;
                case LoaderItemType.CommunicationProtocol:
                    ((LoaderItemCommunicationProtocol)item).IsNodeSelected = value;
                    break;
                case LoaderItemType.SecurityProtocol:
                    ((LoaderItemSecurityProtocol)item).IsNodeSelected = value;
                    break;
                case LoaderItemType.Package:
                    ((LoaderItemPackage)item).IsNodeSelected = value;
                    break;
                case LoaderItemType.Applet:
                    ((LoaderItemApplet)item).IsNodeSelected = value;
                    break;
            }
        }

        /// <summary>
        /// Reads the enabled flag of any loader item; null and unknown objects count as enabled.
        /// </summary>
        private bool IsLoaderItemEnabled(object item)
        {
            switch (GetLoaderItemType(item))
            {
                case LoaderItemType.Root:
                    return ((LoaderItemRoot)item).IsItemEnabled;
                case LoaderItemType.Reset:
                    return ((LoaderItemReset)item).IsItemEnabled;
                case LoaderItemType.APDU:
                    return ((LoaderItemApdu)item).IsItemEnabled;
                case LoaderItemType.Script:
                    return ((LoaderItemScript)item).IsItemEnabled;
                case LoaderItemType.CommunicationProtocol:
                    return ((LoaderItemCommunicationProtocol)item).IsItemEnabled;
                case LoaderItemType.SecurityProtocol:
                    return ((LoaderItemSecurityProtocol)item).IsItemEnabled;
                case LoaderItemType.Package:
                    return ((LoaderItemPackage)item).IsItemEnabled;
                case LoaderItemType.Applet:
                    return ((LoaderItemApplet)item).IsItemEnabled;
            }
            return true;
        }

        /// <summary>
        /// Numbers the whole tree again from 1, in display order.
        /// </summary>
        private void ResetNodeNumber()
        {
            counter = 0;
            AddNodeID(LoaderItems, ref counter);
        }

        #endregion

        #region Menu Items

        /// <summary>
        /// Menu rules for the selected node. Add works on the four containers, move, delete, cut
        /// and copy on every node but the root, paste where the type map lets the selection hold
        /// the clipboard's type, and enable or disable by the node's own flag.
        /// </summary>
        private void EnableDisableMenuItems()
        {
            LoaderItemType itemType = GetLoaderItemType(selectedLoaderItem);
            bool isChild = itemType != LoaderItemType.Root && itemType != LoaderItemType.None;
            ObservableCollection<object> siblings = isChild ? GetItems(GetParentLoaderItem(LoaderItems, null, selectedLoaderItem)) : null;
            int index = siblings != null ? siblings.IndexOf(selectedLoaderItem) : -1;

            IsAddEnabled = LoaderItemTypesMappedDictionary.ContainsKey(itemType);
            IsMoveFirstEnabled = index > 0;
            IsMoveUpEnabled = index > 0;
            IsMoveDownEnabled = index >= 0 && index < siblings.Count - 1;
            IsMoveLastEnabled = index >= 0 && index < siblings.Count - 1;
            IsDeleteEnabled = isChild;
            IsCutEnabled = isChild;
            IsCopyEnabled = isChild;
            IsPasteEnabled = m_CopiedLoaderItem != null && IsValidChild(selectedLoaderItem, m_CopiedLoaderItem);
            IsEnableEnabled = itemType != LoaderItemType.None && !IsLoaderItemEnabled(selectedLoaderItem);
            IsDisableEnabled = itemType != LoaderItemType.None && IsLoaderItemEnabled(selectedLoaderItem);
            isCheckEnabled = itemType != LoaderItemType.None;
        }

        #endregion

        #region Commands

        /// <summary>
        /// Adds a new child of the requested type under the selected node, if the type map allows
        /// it there. The new node is selected, so its editor opens.
        /// </summary>
        private void DoAdd(LoaderItemType? value)
        {
            object objectToAppend = GetLoaderItem(LoaderItems, selectedLoaderItem);
            if (objectToAppend == null || !value.HasValue)
            {
                return;
            }
            object objectToAdd = GetNewLoaderItem(value.Value);
            if (objectToAdd == null || !IsValidChild(objectToAppend, objectToAdd))
            {
                return;
            }
            AddLoaderItem(objectToAdd, objectToAppend);
            ResetNodeNumber();
            SelectCurrentItem(objectToAppend, false);
            SelectCurrentItem(objectToAdd);
            DoSelectedItemChanged(objectToAdd);
        }

        /// <summary>
        /// Moves the selected node inside its parent's Items. The root does not move.
        /// </summary>
        private void DoMove(MoveType? value)
        {
            ObservableCollection<object> items = GetItems(GetParentLoaderItem(LoaderItems, null, selectedLoaderItem));
            if (items == null || selectedLoaderItem == null || selectedLoaderItem is LoaderItemRoot)
            {
                return;
            }
            int index = items.IndexOf(selectedLoaderItem);
            switch (value)
            {
                case MoveType.First:
                    if (index > 0)
                        items.Move(index, 0);
                    break;
                case MoveType.Up:
                    if (index > 0)
                        items.Move(index, index - 1);
                    break;
                case MoveType.Down:
                    if (index < items.Count - 1)
                        items.Move(index, index + 1);
                    break;
                case MoveType.Last:
                    if (index < items.Count - 1)
                        items.Move(index, items.Count - 1);
                    break;
            }
            ResetNodeNumber();
            EnableDisableMenuItems();
        }

        /// <summary>
        /// Delete and cut remove the selected node and select its parent; cut and copy keep the
        /// node as clipboard content, and paste appends a deep clone of it under the selected node
        /// where the type map allows it, so one clipboard entry can be pasted many times. The root
        /// is never deleted, cut or copied.
        /// </summary>
        private void DoEdit(EditType? value)
        {
            object parentLoaderItem = GetParentLoaderItem(LoaderItems, null, selectedLoaderItem);
            ObservableCollection<object> items = GetItems(parentLoaderItem);
            if (items == null || selectedLoaderItem == null || (value != EditType.Paste && selectedLoaderItem is LoaderItemRoot))
            {
                return;
            }
            switch (value)
            {
                case EditType.Delete:
                case EditType.Cut:
                    items.Remove(selectedLoaderItem);
                    if (value == EditType.Cut)
                    {
                        m_CopiedLoaderItem = selectedLoaderItem;
                    }
                    SelectCurrentItem(parentLoaderItem);
                    DoSelectedItemChanged(parentLoaderItem);
                    break;
                case EditType.Copy:
                    m_CopiedLoaderItem = selectedLoaderItem;
                    break;
                case EditType.Paste:
                    if (m_CopiedLoaderItem != null && IsValidChild(selectedLoaderItem, m_CopiedLoaderItem))
                    {
                        AddLoaderItem(ResourceManager.DeepClone<object>(m_CopiedLoaderItem), selectedLoaderItem);
                    }
                    break;
            }
            ResetNodeNumber();
            EnableDisableMenuItems();
        }

        /// <summary>
        /// Enables or disables the selected node with all its children. Enabling also enables
        /// each disabled ancestor, without touching the ancestors' other children, so an enabled
        /// node is never hidden under a disabled one.
        /// </summary>
        private void DoEnableDisable(bool? value)
        {
            if (selectedLoaderItem == null || !value.HasValue)
            {
                return;
            }
            EnableDisableLoaderItem(selectedLoaderItem, value.Value);
            if (value.Value)
            {
                object parentLoaderItem = GetParentLoaderItem(LoaderItems, null, selectedLoaderItem);
                while (parentLoaderItem != null && parentLoaderItem != selectedLoaderItem && !IsLoaderItemEnabled(parentLoaderItem))
                {
                    EnableDisableLoaderItem(parentLoaderItem, true, false);
                    object child = parentLoaderItem;
                    parentLoaderItem = GetParentLoaderItem(LoaderItems, null, child);
                    if (parentLoaderItem == child)
                    {
                        break;
                    }
                }
            }
            mainWindowViewModel.IsUiChange = true;
            EnableDisableMenuItems();
        }

        /// <summary>
        /// The view is shown: the main window's loader menus (new, open, save, save as, check
        /// consistency, execute) now act on this tree. Removing first keeps a handler from being
        /// attached twice.
        /// </summary>
        private void DoLoaded()
        {
            DoUnloaded();
            mainWindowViewModel.LoaderNewEvent += MainWindowViewModel_LoaderNew;
            mainWindowViewModel.LoaderOpenEvent += MainWindowViewModel_LoaderOpen;
            mainWindowViewModel.LoaderSaveEvent += MainWindowViewModel_LoaderSave;
            mainWindowViewModel.LoaderSaveAsEvent += MainWindowViewModel_LoaderSaveAs;
            mainWindowViewModel.LoaderCheckConsistencyEvent += MainWindowViewModel_LoaderCheckConsistency;
            mainWindowViewModel.LoaderExecuteEvent += MainWindowViewModel_LoaderExecute;
        }

        /// <summary>
        /// The view is left, for example for a keyset screen: the menus stop acting on this tree.
        /// </summary>
        private void DoUnloaded()
        {
            mainWindowViewModel.LoaderNewEvent -= MainWindowViewModel_LoaderNew;
            mainWindowViewModel.LoaderOpenEvent -= MainWindowViewModel_LoaderOpen;
            mainWindowViewModel.LoaderSaveEvent -= MainWindowViewModel_LoaderSave;
            mainWindowViewModel.LoaderSaveAsEvent -= MainWindowViewModel_LoaderSaveAs;
            mainWindowViewModel.LoaderCheckConsistencyEvent -= MainWindowViewModel_LoaderCheckConsistency;
            mainWindowViewModel.LoaderExecuteEvent -= MainWindowViewModel_LoaderExecute;
        }

        #endregion

        #region Drag and Drop

        /// <summary>
        /// A node may be dropped on another node that the type map lets hold it, but never on
        /// itself or inside its own subtree. The root is never dragged.
        /// </summary>
        public bool IsValidDragDrop(object sourceItem, object targetItem)
        {
            if (sourceItem == null || targetItem == null || sourceItem == targetItem || sourceItem is LoaderItemRoot)
            {
                return false;
            }
            ObservableCollection<object> sourceChildItems = GetItems(sourceItem);
            if (sourceChildItems != null && GetLoaderItem(sourceChildItems, targetItem) != null)
            {
                return false;
            }
            return IsValidChild(targetItem, sourceItem);
        }

        /// <summary>
        /// Moves the dragged node from its parent to the end of the drop target.
        /// </summary>
        public void DoDragDrop(object sourceItem, object targetItem)
        {
            if (!IsValidDragDrop(sourceItem, targetItem))
            {
                return;
            }
            ObservableCollection<object> items = GetItems(GetParentLoaderItem(LoaderItems, null, sourceItem));
            if (items == null)
            {
                return;
            }
            items.Remove(sourceItem);
            AddLoaderItem(sourceItem, targetItem);
            ResetNodeNumber();
            EnableDisableMenuItems();
        }

        #endregion
    }
}
