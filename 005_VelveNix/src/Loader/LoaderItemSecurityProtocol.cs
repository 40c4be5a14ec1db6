using VelveNix.Enums;
using System;
using System.Collections.ObjectModel;
using VelveNix.Models.Configurations;

namespace VelveNix.Loader
{
    /// <summary>
    /// One GlobalPlatform secure channel step (SCP02 or SCP03) on a security domain; the steps
    /// below it run inside that channel.
    /// </summary>
    [Serializable]
    public class LoaderItemSecurityProtocol : LoaderBaseViewModel
    {
        #region Fields

        bool m_IsItemEnabled = true;
        string m_Name = string.Empty;
        ObservableCollection<object> m_items = new ObservableCollection<object>();
        object m_ItemParent;
        string m_SD_AID = string.Empty;
        /// <summary>
        /// The sequence counter and the host challenge start with values that parse, because the
        /// secure channels over SCP80 read them as they are.
        /// </summary>
        string m_Seq_counter = "00 00";
        string m_Init_HostChallenege = "01 02 03 04 05 06 07 08";
        SecurityProtocol m_SelectedProtocol = SecurityProtocol.SCP02;
        SCP02 m_SelectedSCP02Keyset;
        SCP03 m_SelectedSCP03Keyset;
        int m_NodeID;
        bool m_IsNodeSelected;
        #endregion

        #region Properties

        public LoaderItemType Type
        {
            get { return LoaderItemType.SecurityProtocol; }
        }

        public bool IsItemEnabled
        {
            get { return m_IsItemEnabled; }
            set { m_IsItemEnabled = value; OnPropertyChanged("IsItemEnabled"); OnPropertyChanged("ImagePath"); }
        }

        public string ImagePath
        {
            get { return "/VelveNix;component/Resources/Images/" + (m_IsItemEnabled ? "SecurityProtocol.ico" : "SecurityProtocol_Gray.ico"); }
        }

        public ObservableCollection<object> Items
        {
            get { return m_items; }
            set { m_items = value; OnPropertyChanged("Items"); }
        }

        /// <summary>
        /// The item this one sits under; a communication protocol item wraps the channel in its SCP80 keyset.
        /// </summary>
        public object ItemParent
        {
            get { return m_ItemParent; }
            set { m_ItemParent = value; OnPropertyChanged("ItemParent"); }
        }

        public string Name
        {
            get { return (m_Name == string.Empty ? LoaderItemType.SecurityProtocol.ToString() : m_Name); }
            set { m_Name = value; OnPropertyChanged("Name"); }
        }

        public string SD_AID
        {
            get { return m_SD_AID; }
            set { m_SD_AID = value; OnPropertyChanged("SD_AID"); }
        }

        public string Seq_counter
        {
            get { return m_Seq_counter; }
            set { m_Seq_counter = value; OnPropertyChanged("Seq_counter"); }
        }

        public string Init_HostChallenege
        {
            get { return m_Init_HostChallenege; }
            set { m_Init_HostChallenege = value; OnPropertyChanged("Init_HostChallenege"); }
        }

        public SecurityProtocol SelectedProtocol
        {
            get { return m_SelectedProtocol; }
            set { m_SelectedProtocol = value; OnPropertyChanged("SelectedProtocol"); }
        }

        /// <summary>
        /// Both keysets are kept; only the one of SelectedProtocol is used.
        /// </summary>
        public SCP02 SelectedSCP02Keyset
        {
            get { return m_SelectedSCP02Keyset; }
            set { m_SelectedSCP02Keyset = value; OnPropertyChanged("SelectedSCP02Keyset"); }
        }

        public SCP03 SelectedSCP03Keyset
        {
            get { return m_SelectedSCP03Keyset; }
            set { m_SelectedSCP03Keyset = value; OnPropertyChanged("SelectedSCP03Keyset"); }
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
