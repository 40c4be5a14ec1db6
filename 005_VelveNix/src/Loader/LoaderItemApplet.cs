/*
 * View model holding every setting of one applet entry in the loader tree, from AIDs and install
 * privileges to memory quotas, toolkit limits, access domain choice, TAR values and contactless
 * parameters. All values are kept as text or flags, and each setter raises a change notification
 * under the property's own name. Some setters pass input through HexStringConverter.VerifyHex with
 * the None separator before storing it; the package AID copied from a parent package uses the
 * Space separator; and the remaining text fields store input unchanged. Setting AppletParent to a
 * package pulls that package's AID into PackageAID, so PackageAID follows the parent each time the
 * parent is set to a package.
 */
using VelveNix.Enums;
using System;
using System.Collections.ObjectModel;
using VelveNix.Common;
using VelveNix.Views;

namespace VelveNix.Loader
{
    [Serializable]
    public class LoaderItemApplet : LoaderBaseViewModel
    {
        #region Fields

        bool m_IsItemEnabled = true;
        string m_Name = string.Empty;
        /// <summary>
        /// Typed as object; the AppletParent setter acts only when the value is a
        /// LoaderItemPackage.
        /// </summary>
        object m_AppletParent;
        string m_PackageAID = string.Empty;
        string m_AppletAID = string.Empty;
        string m_InstanceAID = string.Empty;
        string m_ApplicationSpecificParameters = string.Empty;
        /// <summary>
        /// Default is 3 bytes in space-separated form, and the ApplicationPrivileges setter does
        /// not run VerifyHex, so spaced input stays spaced.
        /// </summary>
        string m_ApplicationPrivileges = "00 00 00";
        /// <summary>
        /// The four memory fields start empty, the 0-byte case that
        /// Applet_Volatile_Memory_Incorrect_Length and its siblings accept.
        /// </summary>
        string m_VolatileMemory = "";
        string m_NonVolatileMemory = "";
        string m_VolatileReservedMemory = "";
        string m_NonVolatileReservedMemory = "";
        bool m_MakeSelectable = true;
        /// <summary>
        /// Null means no access domain has been chosen yet.
        /// </summary>
        SIMAccessDomains? m_SelectedAccessDomain = null;
        /// <summary>
        /// IsSIM_Selected and IsUICC_Selected are independent flags; nothing in this class clears
        /// one when the other is set, so both can be true at once.
        /// </summary>
        bool m_IsSIM_Selected = true;
        bool m_IsUICC_Selected = false;
        string m_AccessApplication = string.Empty;
        string m_AdminAccessApplication = string.Empty;
        /// <summary>
        /// Starts empty, unlike the one-byte fields after it, which start at two hex digits.
        /// </summary>
        string m_PriorityLevel = string.Empty;
        /// <summary>
        /// Defaults such as "00" and "01" are two hex digits, one byte each, matching the one-byte
        /// length messages; m_MenuEntriesParameters below starts at four digits.
        /// </summary>
        string m_MaxNumberOfTimer = "00";
        string m_MaxNumberOfMenuEntries = "01";
        string m_MaxLogicalChannel = "00";
        string m_MaxMenuEntryTextLength = "10";
        string m_MenuEntriesParameters = "0000";
        string m_MaxNumberOfServices = "00";
        bool m_IsMSL = false;
        /// <summary>
        /// No initializer, so MSL is null until set, unlike the other string fields, which start
        /// empty.
        /// </summary>
        string m_MSL;
        /// <summary>
        /// Starts as an empty collection, whereas m_ContactlessItems starts null.
        /// </summary>
        ObservableCollection<string> m_TARValues = new ObservableCollection<string>();
        bool m_IsContactlessConfigurations = false;
        string m_ContactlessProtocolParameters = string.Empty;
        string m_UserInteractionPatameters = string.Empty;
        string m_ReaderModeParameters = string.Empty;
        string m_ContactlessProtocolParametersData = string.Empty;
        string m_ContactlessProtocolParametersProfileStructure = string.Empty;
        string m_ProtocolParameterTypeA = string.Empty;
        string m_ProtocolParameterTypeB = string.Empty;
        string m_UserInteractionParametersData = string.Empty;
        string m_Group_Authorization_List = string.Empty;
        string m_CREL_List = string.Empty;
        string m_Policy_Restricted_Application = string.Empty;
        string m_CumulativeGrantedVolatileMemory = string.Empty;
        string m_CumulativeGrantedNonVolatileMemory = string.Empty;
        int m_NodeID;
        ObservableCollection<object> m_ContactlessItems;
        string radiobuttoncontent;
        bool m_IsNodeSelected;
        string m_AccessCondition = string.Empty;
        #endregion

        #region Properties

        public LoaderItemType Type
        {
            get { return LoaderItemType.Applet; }
        }

        public bool IsItemEnabled
        {
            get { return m_IsItemEnabled; }
            set { m_IsItemEnabled = value; OnPropertyChanged("IsItemEnabled"); OnPropertyChanged("ImagePath"); }
        }

        public string ImagePath
        {
            get { return "/VelveNix;component/Resources/Images/" + (m_IsItemEnabled ? "Applet.ico" : "Applet_Gray.ico"); }
        }

        public string Name
        {
            // Falls back to "Applet" only when the stored name is exactly empty.
            get { return (m_Name == string.Empty ? LoaderItemType.Applet.ToString() : m_Name); }
            set { m_Name = value; OnPropertyChanged("Name"); }
        }

        public object AppletParent
        {
            get { return m_AppletParent; }
            set
            {
                m_AppletParent = value;
                // Raised before PackageAID is updated, so a handler of this event still reads the
                // previous package AID.
                OnPropertyChanged("AppletParent");
                // Any parent that is not a package, including null, leaves PackageAID at its last
                // value.
                var package = AppletParent as LoaderItemPackage;
                if (package != null)
                {
                    // Goes through the PackageAID setter, which raises its own notification; the
                    // Space separator here differs from the None used by the applet's other hex
                    // setters.
                    PackageAID = HexStringConverter.VerifyHex(package.PackageAID, HexStringConverter.HexSeparator.Space);
                }
                // Raised even when no package was found, so bindings re-read PackageAID after
                // every parent change.
                OnPropertyChanged("PackageAID");
            }
        }

        public string PackageAID
        {
            get { return m_PackageAID; }
            // Stores the value unchanged; a value set directly stays until AppletParent is next
            // set to a package, which overwrites it.
            set { m_PackageAID = value; OnPropertyChanged("PackageAID"); }
        }

        public string RadioButtonContent
        {
            get { return radiobuttoncontent; }
            set { radiobuttoncontent = value; OnPropertyChanged("RadioButtonContent"); }
        }

        public string AppletAID
        {
            get { return m_AppletAID; }
            // Stored unchanged; the 5-16 byte rule appears only in Applet_AID_Incorrect_Length.
            set { m_AppletAID = value; OnPropertyChanged("AppletAID"); }
        }

        public string InstanceAID
        {
            get { return m_InstanceAID; }
            set { m_InstanceAID = value; OnPropertyChanged("InstanceAID"); }
        }

        public string ApplicationSpecificParameters
        {
            get { return m_ApplicationSpecificParameters; }
            set { m_ApplicationSpecificParameters = value; OnPropertyChanged("ApplicationSpecificParameters"); }
        }

        public string ApplicationPrivileges
        {
            get { return m_ApplicationPrivileges; }
            set { m_ApplicationPrivileges = value; OnPropertyChanged("ApplicationPrivileges"); }
        }

        public string VolatileMemory
        {
            get { return m_VolatileMemory; }
            // The memory setters store input unchanged, unlike the cumulative granted memory
            // setters further down.
            set { m_VolatileMemory = value; OnPropertyChanged("VolatileMemory"); }
        }

        public string NonVolatileMemory
        {
            get { return m_NonVolatileMemory; }
            set { m_NonVolatileMemory = value; OnPropertyChanged("NonVolatileMemory"); }
        }

        public string VolatileReservedMemory
        {
            get { return m_VolatileReservedMemory; }
            set { m_VolatileReservedMemory = value; OnPropertyChanged("VolatileReservedMemory"); }
        }

        public string NonVolatileReservedMemory
        {
            get { return m_NonVolatileReservedMemory; }
            set { m_NonVolatileReservedMemory = value; OnPropertyChanged("NonVolatileReservedMemory"); }
        }

        public bool MakeSelectable
        {
            get { return m_MakeSelectable; }
            set { m_MakeSelectable = value; OnPropertyChanged("MakeSelectable"); }
        }

        public SIMAccessDomains? SelectedAccessDomain
        {
            get { return m_SelectedAccessDomain; }
            set { m_SelectedAccessDomain = value; OnPropertyChanged("SelectedAccessDomain"); }
        }

        public bool IsSIM_Selected
        {
            get { return m_IsSIM_Selected; }
            set { m_IsSIM_Selected = value; OnPropertyChanged("IsSIM_Selected"); }
        }

        public bool IsUICC_Selected
        {
            get { return m_IsUICC_Selected; }
            set { m_IsUICC_Selected = value; OnPropertyChanged("IsUICC_Selected"); }
        }

        public string AccessApplication
        {
            get { return m_AccessApplication; }
            // This and each later setter that calls VerifyHex with the None separator apply it
            // only to assigned values; the field initializers above do not pass through it.
            set { m_AccessApplication = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None); OnPropertyChanged("AccessApplication"); }
        }

        public string AdminAccessApplication
        {
            get { return m_AdminAccessApplication; }
            set { m_AdminAccessApplication = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None); OnPropertyChanged("AdminAccessApplication"); }
        }

        public string PriorityLevel
        {
            get { return m_PriorityLevel; }
            // Runs VerifyHex like the neighbouring one-byte fields, although its field starts
            // empty rather than at two hex digits.
            set { m_PriorityLevel = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None); OnPropertyChanged("PriorityLevel"); }
        }

        public string MaxNumberOfTimer
        {
            get { return m_MaxNumberOfTimer; }
            set { m_MaxNumberOfTimer = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None); OnPropertyChanged("MaxNumberOfTimer"); }
        }

        public string MaxNumberOfMenuEntries
        {
            get { return m_MaxNumberOfMenuEntries; }
            set { m_MaxNumberOfMenuEntries = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None); OnPropertyChanged("MaxNumberOfMenuEntries"); }
        }

        public string MaxLogicalChannel
        {
            get { return m_MaxLogicalChannel; }
            set { m_MaxLogicalChannel = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None); OnPropertyChanged("MaxLogicalChannel"); }
        }

        public string MaxMenuEntryTextLength
        {
            get { return m_MaxMenuEntryTextLength; }
            set { m_MaxMenuEntryTextLength = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None); OnPropertyChanged("MaxMenuEntryTextLength"); }
        }

        public string MenuEntriesParameters
        {
            get { return m_MenuEntriesParameters; }
            set { m_MenuEntriesParameters = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None); OnPropertyChanged("MenuEntriesParameters"); }
        }

        public string MaxNumberOfServices
        {
            get { return m_MaxNumberOfServices; }
            set { m_MaxNumberOfServices = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None); OnPropertyChanged("MaxNumberOfServices"); }
        }

        public bool IsMSL
        {
            get { return m_IsMSL; }
            set { m_IsMSL = value; OnPropertyChanged("IsMSL"); }
        }

        public string MSL
        {
            get { return m_MSL; }
            set { m_MSL = value; OnPropertyChanged("MSL"); }
        }

        public ObservableCollection<string> TARValues
        {
            get { return m_TARValues; }
            // Replacing the collection raises TARValues; adding or removing entries raises only
            // the collection's own CollectionChanged event.
            set { m_TARValues = value; OnPropertyChanged("TARValues"); }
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

        public bool IsContactlessConfigurations
        {
            get { return m_IsContactlessConfigurations; }
            set { m_IsContactlessConfigurations = value; OnPropertyChanged("IsContactlessConfigurations"); }
        }

        public string ContactlessProtocolParameters
        {
            get { return m_ContactlessProtocolParameters; }
            set { m_ContactlessProtocolParameters = value; OnPropertyChanged("ContactlessProtocolParameters"); }
        }

        public string UserInteractionPatameters
        {
            get { return m_UserInteractionPatameters; }
            set { m_UserInteractionPatameters = value; OnPropertyChanged("UserInteractionPatameters"); }
        }

        public string ReaderModeParameters
        {
            get { return m_ReaderModeParameters; }
            set { m_ReaderModeParameters = value; OnPropertyChanged("ReaderModeParameters"); }
        }
        
        public string ContactlessProtocolParametersData
        {
            get { return m_ContactlessProtocolParametersData; }
            set { m_ContactlessProtocolParametersData = value; OnPropertyChanged("ContactlessProtocolParametersData"); }
        }

        public string ContactlessProtocolParametersProfileStructure
        {
            get { return m_ContactlessProtocolParametersProfileStructure; }
            set { m_ContactlessProtocolParametersProfileStructure = value; OnPropertyChanged("ContactlessProtocolParametersProfileStructure"); }
        }

        public string ProtocolParameterTypeA
        {
            get { return m_ProtocolParameterTypeA; }
            set { m_ProtocolParameterTypeA = value; OnPropertyChanged("ProtocolParameterTypeA"); }
        }

        public string ProtocolParameterTypeB
        {
            get { return m_ProtocolParameterTypeB; }
            set { m_ProtocolParameterTypeB = value; OnPropertyChanged("ProtocolParameterTypeB"); }
        }

        public string UserInteractionParametersData
        {
            get { return m_UserInteractionParametersData; }
            set { m_UserInteractionParametersData = value; OnPropertyChanged("UserInteractionParametersData"); }
        }

        public string Group_Authorization_List
        {
            get { return m_Group_Authorization_List; }
            set { m_Group_Authorization_List = value; OnPropertyChanged("Group_Authorization_List"); }
        }

        public string CREL_List
        {
            get { return m_CREL_List; }
            set { m_CREL_List = value; OnPropertyChanged("CREL_List"); }
        }

        public string Policy_Restricted_Application
        {
            get { return m_Policy_Restricted_Application; }
            set { m_Policy_Restricted_Application = value; OnPropertyChanged("Policy_Restricted_Application"); }
        }

        public string CumulativeGrantedVolatileMemory
        {
            get { return m_CumulativeGrantedVolatileMemory; }
            // Checked with VerifyHex, while VolatileMemory and NonVolatileMemory store their text
            // unchanged.
            set { m_CumulativeGrantedVolatileMemory = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None); OnPropertyChanged("CumulativeGrantedVolatileMemory"); }
        }

        public string CumulativeGrantedNonVolatileMemory
        {
            get { return m_CumulativeGrantedNonVolatileMemory; }
            set { m_CumulativeGrantedNonVolatileMemory = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None); OnPropertyChanged("CumulativeGrantedNonVolatileMemory"); }
        }

        public string AccessCondition
        {
            get { return m_AccessCondition; }
            set { m_AccessCondition = value; OnPropertyChanged("AccessCondition"); }
        }

        public ObservableCollection<object> ContactlessItems
        {
            get { return m_ContactlessItems; }
            // Returns null until a collection is assigned, so callers must set it before adding
            // items.
            set { m_ContactlessItems = value; OnPropertyChanged("ContactlessItems"); }
        }
        #endregion
    }
}
