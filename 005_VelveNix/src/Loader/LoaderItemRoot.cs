/*
 * Top node of a loader tree: it keeps the first-level child nodes in Items and carries the same
 * enabled flag, name, icon path and selection state as the other node classes. Setters raise
 * PropertyChanged every time, Type is always Root, and ImagePath and Name are computed from the
 * fields rather than stored.
 */
using VelveNix.Enums;
using System;
using System.Collections.ObjectModel;

namespace VelveNix.Loader
{
    /// <summary>
    /// The root of the loader tree: the steps of a loader file, run in order.
    /// </summary>
    [Serializable]
    public class LoaderItemRoot : LoaderBaseViewModel
    {
        #region Fields

        bool m_IsItemEnabled = true;
        string m_Name = string.Empty;
        /// <summary>
        /// Starts empty and stays non-null unless Items is set to null; its ObservableCollection
        /// notifications let a bound tree follow additions and removals.
        /// </summary>
        ObservableCollection<object> m_items = new ObservableCollection<object>();
        int m_NodeID;
        bool m_IsNodeSelected;
        #endregion

        #region Properties

        public LoaderItemType Type
        {
            get { return LoaderItemType.Root; }
        }

        public bool IsItemEnabled
        {
            get { return m_IsItemEnabled; }
            // Also notifies ImagePath, which switches between "Root.ico" and "Root_Gray.ico" based
            // on this flag.
            set { m_IsItemEnabled = value; OnPropertyChanged("IsItemEnabled"); OnPropertyChanged("ImagePath"); }
        }

        public string ImagePath
        {
            get { return "/VelveNix;component/Resources/Images/" + (m_IsItemEnabled ? "Root.ico" : "Root_Gray.ico"); }
        }

        public string Name
        {
            // With no name set, the root shows "Root", the text of LoaderItemType.Root.
            get { return (m_Name == string.Empty ? LoaderItemType.Root.ToString() : m_Name); }
            set { m_Name = value; OnPropertyChanged("Name"); }
        }

        public ObservableCollection<object> Items
        {
            get { return m_items; }
            set { m_items = value; OnPropertyChanged("Items"); }
        }

        public int NodeID
        {
            get { return m_NodeID; }
            set { m_NodeID = value; OnPropertyChanged("NodeID"); }
        }

        public bool IsNodeSelected
        {
            get { return m_IsNodeSelected; }
            set { m_IsNodeSelected = value; OnPropertyChanged("IsNodeSelected"); }
        }
        #endregion
    }
}
