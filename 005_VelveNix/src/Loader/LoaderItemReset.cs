/*
 * Tree node for a reset step with no payload: it holds only its enabled flag, an optional name and
 * its tree position, and each setter raises PropertyChanged unconditionally. Type is fixed at
 * Reset, and Name falls back to "Reset" while the stored name is empty.
 */
using VelveNix.Enums;
using System;

namespace VelveNix.Loader
{
    /// <summary>
    /// One reset step: the card is reset and its ATR read.
    /// </summary>
    [Serializable]
    public class LoaderItemReset : LoaderBaseViewModel
    {
        #region Fields

        bool m_IsItemEnabled = true;
        string m_Name = string.Empty;
        int m_NodeID;
        bool m_IsNodeSelected;
        #endregion

        #region Properties

        public LoaderItemType Type
        {
            get { return LoaderItemType.Reset; }
        }

        public bool IsItemEnabled
        {
            get { return m_IsItemEnabled; }
            // ImagePath is derived from this flag, so it is notified too; otherwise a bound icon
            // would not switch to "Reset_Gray.ico".
            set { m_IsItemEnabled = value; OnPropertyChanged("IsItemEnabled"); OnPropertyChanged("ImagePath"); }
        }

        public string ImagePath
        {
            get { return "/VelveNix;component/Resources/Images/" + (m_IsItemEnabled ? "Reset.ico" : "Reset_Gray.ico"); }
        }

        public string Name
        {
            get { return (m_Name == string.Empty ? LoaderItemType.Reset.ToString() : m_Name); }
            set { m_Name = value; OnPropertyChanged("Name"); }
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
