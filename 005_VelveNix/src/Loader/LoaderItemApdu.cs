/*
 * View model for one APDU step in the loader tree: it keeps the command, the expected response
 * data and the status word as text, and each setter raises a change notification so bound views
 * update. Type always reports APDU, and Name falls back to that type name while no name is set.
 */
using VelveNix.Enums;
using System;

namespace VelveNix.Loader
{
    [Serializable]
    public class LoaderItemApdu : LoaderBaseViewModel
    {
        #region Fields

        bool m_IsItemEnabled = true;
        string m_Name = string.Empty;
        string m_ApduCommand = string.Empty;
        string m_ExpectedData = string.Empty;
        /// <summary>
        /// Starts as four question marks rather than empty, so a new item is not blank here, unlike
        /// the command and expected data.
        /// </summary>
        string m_StatusWord = "????";
        int m_NodeID;
        bool m_IsNodeSelected;
        #endregion

        #region Properties

        public LoaderItemType Type
        {
            get { return LoaderItemType.APDU; }
        }

        public bool IsItemEnabled
        {
            get { return m_IsItemEnabled; }
            // Also raises ImagePath, which is computed from m_IsItemEnabled and has no setter of
            // its own; without this a bound icon would not switch to the gray version.
            set { m_IsItemEnabled = value; OnPropertyChanged("IsItemEnabled"); OnPropertyChanged("ImagePath"); }
        }

        public string ImagePath
        {
            get { return "/VelveNix;component/Resources/Images/" + (m_IsItemEnabled ? "Apdu.ico" : "Apdu_Gray.ico"); }
        }

        public string Name
        {
            // Only an exact empty string triggers the fallback, so a new item shows "APDU", a name
            // set to null comes back as null, and a name of spaces is returned as it is.
            get { return (m_Name == string.Empty ? LoaderItemType.APDU.ToString() : m_Name); }
            set { m_Name = value; OnPropertyChanged("Name"); }
        }

        public string ApduCommand
        {
            get { return m_ApduCommand; }
            set { m_ApduCommand = value; OnPropertyChanged("ApduCommand"); }
        }

        public string ExpectedData
        {
            get { return m_ExpectedData; }
            set { m_ExpectedData = value; OnPropertyChanged("ExpectedData"); }
        }

        public string StatusWord
        {
            get { return m_StatusWord; }
            set { m_StatusWord = value; OnPropertyChanged("StatusWord"); }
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
