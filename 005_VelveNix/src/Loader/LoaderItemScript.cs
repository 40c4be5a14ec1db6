/*
 * Tree node for a script step: it stores the script file name as entered, next to the enabled
 * flag, optional name and tree state shared by the other node classes. Every setter raises
 * PropertyChanged under its own name; Type is always Script, and ImagePath and Name are computed
 * from the fields rather than stored.
 */
using VelveNix.Enums;
using System;

namespace VelveNix.Loader
{
    /// <summary>
    /// One script step: a text file of RST, REM, CMD and INI statements.
    /// </summary>
    [Serializable]
    public class LoaderItemScript : LoaderBaseViewModel
    {
        #region Fields

        bool m_IsItemEnabled = true;
        string m_Name = string.Empty;
        /// <summary>
        /// Empty until set; this class neither resolves the name to a path nor opens the file.
        /// </summary>
        string m_ScriptFileName = string.Empty;
        int m_NodeID;
        bool m_IsNodeSelected;
        #endregion

        #region Properties

        public LoaderItemType Type
        {
            get { return LoaderItemType.Script; }
        }

        public bool IsItemEnabled
        {
            get { return m_IsItemEnabled; }
            // Also notifies ImagePath, which switches between "Script.ico" and "Script_Gray.ico"
            // based on this flag.
            set { m_IsItemEnabled = value; OnPropertyChanged("IsItemEnabled"); OnPropertyChanged("ImagePath"); }
        }

        public string ImagePath
        {
            get { return "/VelveNix;component/Resources/Images/" + (m_IsItemEnabled ? "Script.ico" : "Script_Gray.ico"); }
        }

        public string Name
        {
            get { return (m_Name == string.Empty ? LoaderItemType.Script.ToString() : m_Name); }
            // Setting "" brings back the default display name "Script".
            set { m_Name = value; OnPropertyChanged("Name"); }
        }

        public string ScriptFileName
        {
            get { return m_ScriptFileName; }
            set { m_ScriptFileName = value; OnPropertyChanged("ScriptFileName"); }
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
