/*
 * View model for a communication protocol step in the loader tree. It records which protocol is
 * selected, one keyset slot for each of CAT-TP, SCP80 and SCP81, a PSK TLS key, a current counter
 * and a collection of child items. Each setter stores the value and raises a change notification.
 * SelectedProtocol starts at SCP80, and changing it leaves the three keyset slots as they are, so
 * a keyset chosen under another protocol stays set.
 */
using VelveNix.Enums;
using System;
using System.Collections.ObjectModel;
using VelveNix.Common;
using VelveNix.Models.Configurations;

namespace VelveNix.Loader
{
    [Serializable]
    public class LoaderItemCommunicationProtocol : LoaderBaseViewModel
    {
        #region Fields

        bool m_IsItemEnabled = true;
        /// <summary>
        /// Starts as an empty collection; assigning a new one raises Items, while edits inside it
        /// raise only its own CollectionChanged event.
        /// </summary>
        ObservableCollection<object> m_items = new ObservableCollection<object>();
        /// <summary>
        /// The three keyset slots are null until a keyset is chosen and are kept separately, one
        /// per protocol type.
        /// </summary>
        CATTP m_SelectedCATTPKeyset;
        SCP80 m_SelectedSCP80Keyset;
        SCP81 m_SelectedSCP81Keyset;
        string m_Name = string.Empty;
        /// <summary>
        /// The PSK TLS key and current counter are stored as typed; their 1-64 byte and 5-byte
        /// rules appear only in the LoaderHelper messages.
        /// </summary>
        string m_PSKTLSKey = string.Empty;
        string m_CurrentCounter = string.Empty;
        /// <summary>
        /// Defaults to SCP80, so a new item starts with that protocol selected.
        /// </summary>
        CommunicationProtocol m_SelectedProtocol = CommunicationProtocol.SCP80;
        int m_NodeID;
        bool m_IsNodeSelected;
        #endregion

        #region Properties

        public LoaderItemType Type
        {
            get { return LoaderItemType.CommunicationProtocol; }
        }

        public bool IsItemEnabled
        {
            get { return m_IsItemEnabled; }
            // Also raises ImagePath, since that getter is computed from m_IsItemEnabled and would
            // otherwise leave a bound icon stale.
            set { m_IsItemEnabled = value; OnPropertyChanged("IsItemEnabled"); OnPropertyChanged("ImagePath"); }
        }

        public string ImagePath
        {
            get { return "/VelveNix;component/Resources/Images/" + (m_IsItemEnabled ? "CommunicationProtocol.ico" : "CommunicationProtocol_Gray.ico"); }
        }

        public ObservableCollection<object> Items
        {
            get { return m_items; }
            set { m_items = value; OnPropertyChanged("Items"); }
        }

        public string Name
        {
            // Shows "CommunicationProtocol" while the stored name is exactly empty; null or
            // whitespace names are returned as they are.
            get { return (m_Name == string.Empty ? LoaderItemType.CommunicationProtocol.ToString() : m_Name); }
            set { m_Name = value; OnPropertyChanged("Name"); }
        }

        public CATTP SelectedCATTPKeyset
        {
            get { return m_SelectedCATTPKeyset; }
            set { m_SelectedCATTPKeyset = value; OnPropertyChanged("SelectedCATTPKeyset"); }
        }

        public SCP80 SelectedSCP80Keyset
        {
            get { return m_SelectedSCP80Keyset; }
            set { m_SelectedSCP80Keyset = value; OnPropertyChanged("SelectedSCP80Keyset"); }
        }

        public SCP81 SelectedSCP81Keyset
        {
            get { return m_SelectedSCP81Keyset; }
            set { m_SelectedSCP81Keyset = value; OnPropertyChanged("SelectedSCP81Keyset"); }
        }

        public string PSKTLSKey
        {
            get { return m_PSKTLSKey; }
            set { m_PSKTLSKey = value; OnPropertyChanged("PSKTLSKey"); }
        }

        public string CurrentCounter
        {
            get { return m_CurrentCounter; }
            set { m_CurrentCounter = value; OnPropertyChanged("CurrentCounter"); }
        }

        public CommunicationProtocol SelectedProtocol
        {
            get { return m_SelectedProtocol; }
            set
            {
                m_SelectedProtocol = value; OnPropertyChanged("SelectedProtocol");
            }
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
