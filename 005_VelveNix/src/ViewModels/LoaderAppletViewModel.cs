/*
 * Backs the editing form for one loader applet. The constructor copies every setting from a
 * LoaderItemApplet into backing fields, and the bound properties then normalize hex input, raise
 * change notifications and feed GetValidationError, which maps a property name to an error
 * message. The MSL byte is kept in step with three nullable mode properties: each mode setter
 * re-encodes MSL through SetMSL, and SetReverseMSL decodes a stored MSL back into the modes at
 * load time. The TAR list, the SIM/UICC radio choice and the access-domain combo run through Prism
 * DelegateCommands, and the TAR property setters refresh those commands' CanExecute state. Three
 * modal dialogs receive either current values or this instance; the contactless one is guarded by
 * a dictionary snapshot that is committed on OK and restored on cancel.
 */
using VelveNix.Common;
using VelveNix.Contactless.ViewModels;
using VelveNix.Contactless.Views;
using VelveNix.Enums;
using VelveNix.Loader;
using VelveNix.Service;
using VelveNix.ViewModel;
using VelveNix.ViewModel.Base;
using VelveNix.Views;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace VelveNix.ViewModels
{
    /// <summary>
    /// Exposes the applet's settings as bindable string, bool and nullable enum properties, most of
    /// whose hex setters pass input through HexStringConverter.VerifyHex. Nothing in this class
    /// writes scalar values back to the LoaderItemApplet. The only item data changed in place is
    /// the TARValues collection, which this class shares with the item.
    /// </summary>
    public class LoaderAppletViewModel : BaseViewModel
    {
        private ObservableCollection<object> TreeObject;
        private MainWindowViewModel mainWindowViewModel;
        /// <summary>
        /// Parent of the applet, taken from the item. The PackageAID, AppletAID and InstanceAID
        /// setters test its runtime type name and, when it is a LoaderItemPackage, read fallback
        /// AIDs from it whenever the user clears the field.
        /// </summary>
        private object AppletParent;
        private string m_Name = string.Empty;
        private string m_PackageAID = string.Empty;
        private string m_AppletAID = string.Empty;
        private string m_InstanceAID = string.Empty;
        private string m_ApplicationSpecificParameters = string.Empty;
        private string m_ApplicationPrivileges = string.Empty;
        private string m_VolatileMemory = string.Empty;
        private string m_NonVolatileMemory = string.Empty;
        private string m_VolatileReservedMemory = string.Empty;
        private string m_NonVolatileReservedMemory = string.Empty;
        private bool m_MakeSelectable;
        private bool m_IsSIM_Selected = true;
        private bool m_IsUICC_Selected;

        /// <summary>
        /// Public field behind AccessCondition. Writing it directly skips the PropertyChanged that
        /// the property setter raises, and the constructor assigns it straight from the item in
        /// this way.
        /// </summary>
        public string m_AccessCondition = string.Empty;
        /// <summary>
        /// Null whenever UICC or neither card type is chosen. The constructor and the SIM branch of
        /// DoRadioButtonSelect default it to FullAccess.
        /// </summary>
        private SIMAccessDomains? m_SelectedAccessDomain;
        private string m_AccessApplication = string.Empty;
        private string m_AdminAccessApplication = string.Empty;
        private string m_PriorityLevel = string.Empty;
        /// <summary>
        /// These default byte strings are replaced in the constructor by the item's values, so they
        /// never reach the form.
        /// </summary>
        private string m_MaxNumberOfTimer = "00";
        private string m_MaxNumberOfMenuEntries = "01";
        private string m_MaxLogicalChannel = "00";
        private string m_MaxMenuEntryTextLength = "10";
        private string m_MenuEntriesParameters = "0000";
        private string m_MaxNumberOfServices = "00";
        /// <summary>
        /// Hold the last values returned by the two access-application dialogs. Choosing UICC again
        /// restores them after a SIM selection has nulled AccessApplication and
        /// AdminAccessApplication. They start empty and are not loaded from the item.
        /// </summary>
        public string UiccAccessApplication = string.Empty;
        public string UiccAdminAccessApplication = string.Empty;
        private string radiobuttoncontent;
        /// <summary>
        /// m_IsMSL and the three nullable mode fields are linked. IsMSL set to true seeds all three
        /// modes and false nulls them, while SetMSL only produces an MSL string when all three are
        /// non-null.
        /// </summary>
        private bool m_IsMSL;
        private CounterMode? m_CounterMode;
        private IntegrityMode? m_ChecksumMode;
        private CipherMode? m_CipherMode;
        private string m_MSL;
        /// <summary>
        /// Text in the TAR entry box. After normalization it must hold exactly six hex digits,
        /// ignoring spaces, before Add or Edit is enabled.
        /// </summary>
        private string m_InputTARValue;
        private string m_SelectedTARValue;
        private bool m_IsEnablePackageAID = true;
        /// <summary>
        /// The empty collection created here is replaced by the item's own TARValues instance in
        /// the constructor, so add, edit and delete act on the applet's list directly.
        /// </summary>
        private ObservableCollection<string> m_TARValues = new ObservableCollection<string>();

        private string m_ContactlessProtocolParameters = string.Empty;
        private string m_UserInteractionParameters = string.Empty;
        private string m_UserInteractionParametersData = string.Empty;
        private string m_ReaderModeParameters = string.Empty;
        private string m_ContactlessProtocolParametersData = string.Empty;
        private string m_ContactlessProtocolParametersProfileStructure = string.Empty;
        private string m_ProtocolParameterTypeA = string.Empty;
        private string m_ProtocolParameterTypeB = string.Empty;
        private string m_Group_Authorization_List = string.Empty;
        private string m_CREL_List = string.Empty;
        private string m_Policy_Restricted_Application = string.Empty;
        private string m_CumulativeGrantedVolatileMemory = string.Empty;
        private string m_CumulativeGrantedNonVolatileMemory = string.Empty;
        /// <summary>
        /// Snapshot of the eleven contactless string properties, keyed by property name. It is
        /// filled once in the constructor and refreshed when the contactless dialog returns OK.
        /// When the dialog is cancelled, it is used to put the properties back.
        /// </summary>
        public Dictionary<string, string> ContactlessConfigurationsDictionary = new Dictionary<string, string>();
        private bool m_IsContactlessConfigurations;
        /// <summary>
        /// Items shown in the contactless dialog. This starts as the item's own collection and is
        /// replaced by the dialog's result on OK.
        /// </summary>
        private ObservableCollection<object> m_ContactlessItems;
        private LoaderItemApplet m_CurrentItem;
        /// <summary>
        /// Set at load from the item's RadioButtonContent and afterwards by the SelectedAccesDomain
        /// command parameter. It is separate from radiobuttoncontent, which only the
        /// RadioButtonContent property touches.
        /// </summary>
        private string m_SelectedRadioButton;

        public DelegateCommand AddAdminAccessAppParam { get; set; }
        public DelegateCommand AddAccessAppParam { get; set; }
        public DelegateCommand<string> radioButtonSelect { get; set; }
        public DelegateCommand<string> SelectedAccesDomain { get; set; }
        public DelegateCommand AddTARCommand { get; set; }
        public DelegateCommand EditTARCommand { get; set; }
        public DelegateCommand DeleteTARCommand { get; set; }
        public DelegateCommand ContactlessConfigurationsCommand { get; set; }
       
        public DelegateCommand OnComboBoxSelectedItemChangedCommand { get; set; }
        /// <summary>
        /// Creates the view model for an applet item.
        /// </summary>
        /// <param name="MainWindowViewModel"></param>
        /// <param name="treeObject"></param>
        public LoaderAppletViewModel(MainWindowViewModel MainWindowViewModel, ObservableCollection<object> treeObject, LoaderItemApplet AppletObj)
        {
            CurrentItem = AppletObj;
            // Commands are built before any property is set. The InputTARValue and
            // SelectedTARValue setters call RaiseCanExecuteChanged on the TAR commands and would
            // throw on a null command if they ran before this point.
            AddAdminAccessAppParam = new DelegateCommand(DoAddAdminAccessAppParam);
            AddAccessAppParam = new DelegateCommand(DoAddAccessAppParam);
            radioButtonSelect = new DelegateCommand<string>(DoRadioButtonSelect);
            SelectedAccesDomain = new DelegateCommand<string>(DoSelectedAccesDomain);
            // Only these three commands have CanExecute predicates. They are re-queried when
            // RaiseCanExecuteChanged is called, which the InputTARValue and SelectedTARValue
            // setters do. Changing TARValues by any other route leaves the buttons' enabled state
            // as it was.
            AddTARCommand = new DelegateCommand(DoAddTAR, CanExecuteAddTAR);
            EditTARCommand = new DelegateCommand(DoEditTAR, CanExecuteEditTAR);
            DeleteTARCommand = new DelegateCommand(DoDeleteTAR, CanExecuteDeleteTAR);
            ContactlessConfigurationsCommand = new DelegateCommand(DoContactlessConfigurations);
            OnComboBoxSelectedItemChangedCommand = new DelegateCommand(DoOnComboBoxSelectedItemChangedCommand);

            AppletParent = AppletObj.AppletParent;
            // When the applet belongs to a package, Package AID editing is disabled and the AID
            // setters can fall back to that package's values. Any other parent, or none, leaves
            // the field editable; the is test already rejects null.
            if (AppletObj.AppletParent != null && (AppletObj.AppletParent is LoaderItemPackage))
            {
                IsEnablePackageAID = false;
            }
            else
            {
                IsEnablePackageAID = true;
            }
            TreeObject = treeObject;
            mainWindowViewModel = MainWindowViewModel;
            // From here on, the item's values go straight into backing fields. Loaded data
            // therefore skips VerifyHex normalization, change notifications and setter side
            // effects such as IsMSL seeding the modes.
            m_Name = AppletObj.Name;
            m_PackageAID = AppletObj.PackageAID;
            m_AppletAID = AppletObj.AppletAID;
            m_InstanceAID = AppletObj.InstanceAID;
            m_ApplicationSpecificParameters = AppletObj.ApplicationSpecificParameters;
            m_ApplicationPrivileges = AppletObj.ApplicationPrivileges;
            m_VolatileMemory = AppletObj.VolatileMemory;
            m_NonVolatileMemory = AppletObj.NonVolatileMemory;
            m_VolatileReservedMemory = AppletObj.VolatileReservedMemory;
            m_NonVolatileReservedMemory = AppletObj.NonVolatileReservedMemory;
            m_MakeSelectable = AppletObj.MakeSelectable;
            m_IsSIM_Selected = AppletObj.IsSIM_Selected;
            m_IsUICC_Selected = AppletObj.IsUICC_Selected;
            // A SIM applet with no stored domain gets FullAccess. A non-SIM applet always loads
            // with no domain, even if the item holds one.
            if (IsSIM_Selected)
            {
               SelectedAccessDomain = AppletObj.SelectedAccessDomain == null ? SIMAccessDomains.FullAccess: AppletObj.SelectedAccessDomain;
            }
            else
            {
                SelectedAccessDomain = null;
            }
            m_PriorityLevel = AppletObj.PriorityLevel;
            m_MaxNumberOfTimer = AppletObj.MaxNumberOfTimer;
            m_MaxNumberOfMenuEntries = AppletObj.MaxNumberOfMenuEntries;
            m_MaxLogicalChannel = AppletObj.MaxLogicalChannel;
            m_MaxMenuEntryTextLength = AppletObj.MaxMenuEntryTextLength;
            m_MenuEntriesParameters = AppletObj.MenuEntriesParameters;
            m_MaxNumberOfServices = AppletObj.MaxNumberOfServices;
            m_AccessApplication = AppletObj.AccessApplication;
            m_AccessCondition = AppletObj.AccessCondition;
            m_AdminAccessApplication = AppletObj.AdminAccessApplication;
            // Assigning the field skips the IsMSL setter, which would set all three modes to their
            // defaults and recompute MSL. Here the modes are filled only by decoding the stored
            // MSL.
            m_IsMSL = AppletObj.IsMSL;
            m_MSL = AppletObj.MSL;
            // SetReverseMSL works from the MSL property, so m_MSL must be assigned first. Decoding
            // sets the three modes through their setters, and each of those calls SetMSL, which
            // rewrites MSL once all three are non-null. An empty MSL leaves the modes null.
            if(!string.IsNullOrEmpty(AppletObj.MSL))
            {
                SetReverseMSL(m_MSL);
            }
            // Shares the item's collection instance, so TAR edits change the applet's list
            // immediately and are not undone by discarding this view model.
            m_TARValues = AppletObj.TARValues;
            m_IsContactlessConfigurations = AppletObj.IsContactlessConfigurations;
            m_CumulativeGrantedVolatileMemory = AppletObj.CumulativeGrantedVolatileMemory;
            m_CumulativeGrantedNonVolatileMemory = AppletObj.CumulativeGrantedNonVolatileMemory;
            m_ContactlessProtocolParameters = AppletObj.ContactlessProtocolParameters;
            m_UserInteractionParameters = AppletObj.UserInteractionPatameters;
            m_ReaderModeParameters = AppletObj.ReaderModeParameters;
            m_ContactlessProtocolParametersData = AppletObj.ContactlessProtocolParametersData;
            m_ContactlessProtocolParametersProfileStructure = AppletObj.ContactlessProtocolParametersProfileStructure;
            m_ProtocolParameterTypeA = AppletObj.ProtocolParameterTypeA;
            m_ProtocolParameterTypeB = AppletObj.ProtocolParameterTypeB;
            m_UserInteractionParametersData = AppletObj.UserInteractionParametersData;
            m_Group_Authorization_List = AppletObj.Group_Authorization_List;
            m_CREL_List = AppletObj.CREL_List;
            m_Policy_Restricted_Application = AppletObj.Policy_Restricted_Application;
            // Dictionary.Add throws on a repeated key. The eleven keys here are distinct, and this
            // code runs once per instance.
            ContactlessConfigurationsDictionary.Add("ContactlessProtocolParameters", m_ContactlessProtocolParameters);
            ContactlessConfigurationsDictionary.Add("UserInteractionParameters", m_UserInteractionParameters);
            ContactlessConfigurationsDictionary.Add("ReaderModeParameters", m_ReaderModeParameters);
            ContactlessConfigurationsDictionary.Add("ContactlessProtocolParametersData", m_ContactlessProtocolParametersData);
            ContactlessConfigurationsDictionary.Add("ContactlessProtocolParametersProfileStructure", m_ContactlessProtocolParametersProfileStructure);
            ContactlessConfigurationsDictionary.Add("ProtocolParameterTypeA", m_ProtocolParameterTypeA);
            ContactlessConfigurationsDictionary.Add("ProtocolParameterTypeB", m_ProtocolParameterTypeB);
            ContactlessConfigurationsDictionary.Add("UserInteractionParametersData", m_UserInteractionParametersData);
            ContactlessConfigurationsDictionary.Add("Group_Authorization_List", m_Group_Authorization_List);
            ContactlessConfigurationsDictionary.Add("CREL_List", m_CREL_List);
            ContactlessConfigurationsDictionary.Add("Policy_Restricted_Application", m_Policy_Restricted_Application);
            // Goes through the setter. The collection is the item's own instance until
            // DoContactlessConfigurations replaces it on OK.
            ContactlessItems = AppletObj.ContactlessItems;
            // The saved radio choice comes from the item's RadioButtonContent and lands in
            // SelectedRadioButton, not in this class's RadioButtonContent property.
            SelectedRadioButton = AppletObj.RadioButtonContent;
        }

        public LoaderItemApplet CurrentItem
        {
            get { return m_CurrentItem; }
            set
            {
                m_CurrentItem = value;
                OnPropertyChanged("CurrentItem");
            }
        }

        /// <summary>
        /// Gets or sets the Name.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            set
            {
                m_Name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Gets or sets the PackageAID.
        /// </summary>
        public string PackageAID
        {
            get { return m_PackageAID; }
            set
            {
                // Re-add packageAID value from Package
                if (value == string.Empty)
                {
                    // An empty entry restores the package's PackageAID, formatted with spaces by
                    // VerifyHex, when the parent's runtime type name is LoaderItemPackage.
                    // Otherwise the false branch assigns "" to the field and that same "" is
                    // stored, so the field stays empty. Any non-empty value is normalized with
                    // space separators.
                    m_PackageAID = AppletParent.GetType().Name == "LoaderItemPackage" ? HexStringConverter.VerifyHex(((LoaderItemPackage)AppletParent).PackageAID, HexStringConverter.HexSeparator.Space) : m_PackageAID = "";
                }
                else
                    m_PackageAID = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space);
                OnPropertyChanged("PackageAID");
            }
        }
        /// <summary>
        /// Gets or sets the AppletAID.
        /// </summary>
        public string AppletAID
        {
            get { return m_AppletAID; }
            set
            {
                if (value == string.Empty)
                {
                    // Same fallback rule as PackageAID, but it reads the parent package's
                    // AppletAID.
                    m_AppletAID = AppletParent.GetType().Name == "LoaderItemPackage" ? HexStringConverter.VerifyHex(((LoaderItemPackage)AppletParent).AppletAID, HexStringConverter.HexSeparator.Space) : m_AppletAID = "";
                }
                else
                    m_AppletAID = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space);
                OnPropertyChanged("AppletAID");
            }
        }

        /// <summary>
        /// Gets or sets the InstanceAID.
        /// </summary>
        public string InstanceAID
        {
            get { return m_InstanceAID; }
            set
            {
                if (value == string.Empty)
                {
                    // Clearing the instance AID refills it from the parent package's AppletAID.
                    // Outside a package it stays empty.
                    m_InstanceAID = AppletParent.GetType().Name == "LoaderItemPackage" ? HexStringConverter.VerifyHex(((LoaderItemPackage)AppletParent).AppletAID, HexStringConverter.HexSeparator.Space) : m_InstanceAID = "";
                }
                else
                    m_InstanceAID = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space);
                OnPropertyChanged("InstanceAID");
            }
        }
        /// <summary>
        /// Gets or sets the Package AID is Enable or not.
        /// </summary>
        public bool IsEnablePackageAID
        {
            get { return m_IsEnablePackageAID; }
            set
            {
                m_IsEnablePackageAID = value;
                OnPropertyChanged("IsEnablePackageAID");
            }
        }
        /// <summary>
        /// Gets or sets the RadioButtonContent.
        /// </summary>
        public string RadioButtonContent
        {
            get { return radiobuttoncontent; }
            set { SetProperty(ref radiobuttoncontent, value); }
        }

        public string ApplicationSpecificParameters
        {
            get { return m_ApplicationSpecificParameters; }
            set
            {
                // Stored without separators, so GetValidationError tests the parity of the raw
                // length. The AID and privilege fields use space separators instead, and their
                // validation strips spaces before measuring.
                m_ApplicationSpecificParameters = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None);
                OnPropertyChanged("ApplicationSpecificParameters");

            }
        }

        public string ApplicationPrivileges
        {
            get { return m_ApplicationPrivileges; }
            set
            {
                // Kept with space separators. Validation strips them and accepts only 2 or 6 hex
                // digits, which is one or three bytes.
                m_ApplicationPrivileges = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space);
                OnPropertyChanged("ApplicationPrivileges");

            }
        }

        public string VolatileMemory
        {
            get { return m_VolatileMemory; }
            set
            {
                // Validation accepts an empty value or exactly 4 or 8 hex digits. For example,
                // "0400" passes and "040" fails.
                m_VolatileMemory = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None);
                OnPropertyChanged("VolatileMemory");
            }
        }

        public string NonVolatileMemory
        {
            get { return m_NonVolatileMemory; }
            set
            {
                m_NonVolatileMemory = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None);
                OnPropertyChanged("NonVolatileMemory");
            }
        }

        public string VolatileReservedMemory
        {
            get { return m_VolatileReservedMemory; }
            set
            {
                m_VolatileReservedMemory = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None);
                OnPropertyChanged("VolatileReservedMemory");
            }
        }

        public string NonVolatileReservedMemory
        {
            get { return m_NonVolatileReservedMemory; }
            set
            {
                m_NonVolatileReservedMemory = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None);
                OnPropertyChanged("NonVolatileReservedMemory");
            }
        }

        /// <summary>
        /// Gets or sets whether the applet is made selectable.
        /// </summary>
        public bool MakeSelectable
        {
            get { return m_MakeSelectable; }
            set
            {
                m_MakeSelectable = value;
                OnPropertyChanged("MakeSelectable");
            }
        }

        /// <summary>
        /// Gets or sets the SelectedAccessDomain.
        /// </summary>
        public SIMAccessDomains? SelectedAccessDomain
        {
            get { return m_SelectedAccessDomain; }
            set
            {
                m_SelectedAccessDomain = value;
                OnPropertyChanged("SelectedAccessDomain");
            }
        }
        /// <summary>
        /// Gets or sets whether SIM is selected.
        /// </summary>
        public bool IsSIM_Selected
        {
            get { return m_IsSIM_Selected; }
            set
            {
                m_IsSIM_Selected = value;
                OnPropertyChanged("IsSIM_Selected");
            }
        }

        /// <summary>
        /// Gets or sets whether UICC is selected.
        /// </summary>
        public bool IsUICC_Selected
        {
            get { return m_IsUICC_Selected; }
            set
            {
                m_IsUICC_Selected = value;
                OnPropertyChanged("IsUICC_Selected");
            }
        }
        /// <summary>
        /// Gets or sets the Access Application.
        /// </summary>
        public string AccessApplication
        {
            get { return m_AccessApplication; }
            set
            {
                // Normally filled from the parameters dialog. DoRadioButtonSelect also sets it, to
                // null or to the remembered UICC value, through this setter.
                m_AccessApplication = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None);
                OnPropertyChanged("AccessApplication");
            }
        }

        /// <summary>
        /// Gets or sets the Admin Access Application.
        /// </summary>
        public string AdminAccessApplication
        {
            get { return m_AdminAccessApplication; }
            set
            {
                m_AdminAccessApplication = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None);
                OnPropertyChanged("AdminAccessApplication");
            }
        }
        /// <summary>
        /// Gets or sets the Priority Level.
        /// </summary>
        public string PriorityLevel
        {
            get { return m_PriorityLevel; }
            set
            {
                m_PriorityLevel = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None);
                OnPropertyChanged("PriorityLevel");
            }
        }

        /// <summary>
        /// Gets or sets the Max Number of Timer.
        /// </summary>
        public string MaxNumberOfTimer
        {
            get { return m_MaxNumberOfTimer; }
            set
            {
                // This and the other single-byte counters below are only checked for a length of
                // at least two hex digits, so a value such as "0102" also passes validation.
                m_MaxNumberOfTimer = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None);
                OnPropertyChanged("MaxNumberOfTimer");
            }
        }
        /// <summary>
        /// Gets or sets the Max Number Of Menu Entries.
        /// </summary>
        public string MaxNumberOfMenuEntries
        {
            get { return m_MaxNumberOfMenuEntries; }
            set
            {
                m_MaxNumberOfMenuEntries = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None);
                OnPropertyChanged("MaxNumberOfMenuEntries");
            }
        }
        /// <summary>
        /// Gets or sets the Accesible Logical Channels.
        /// </summary>
        public string MaxLogicalChannel
        {
            get { return m_MaxLogicalChannel; }
            set
            {
                m_MaxLogicalChannel = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None);
                OnPropertyChanged("MaxLogicalChannel");
            }
        }
        /// <summary>
        /// Gets or sets the Max Menu Entry Text Length.
        /// </summary>
        public string MaxMenuEntryTextLength
        {
            get { return m_MaxMenuEntryTextLength; }
            set
            {
                m_MaxMenuEntryTextLength = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None);
                OnPropertyChanged("MaxMenuEntryTextLength");
            }
        }
        /// <summary>
        /// Gets or sets the Menu Entries Parameters.
        /// </summary>
        public string MenuEntriesParameters
        {
            get { return m_MenuEntriesParameters; }
            set
            {
                // Any even number of digits is accepted, including none.
                m_MenuEntriesParameters = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None);
                OnPropertyChanged("MenuEntriesParameters");
            }
        }

        /// <summary>
        /// Gets or sets the Max Number Of Service.
        /// </summary>
        public string MaxNumberOfServices
        {
            get { return m_MaxNumberOfServices; }
            set
            {
                m_MaxNumberOfServices = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None);
                OnPropertyChanged("MaxNumberOfServices");
            }
        }

        /// <summary>
        /// Gets or sets whether MSL is selected or not.
        /// </summary>
        public bool IsMSL
        {
            get { return m_IsMSL; }
            set
            {
                m_IsMSL = value;
                OnPropertyChanged("IsMSL");
                // Unchecking nulls all three modes. SetMSL ignores an incomplete set of modes, so
                // MSL keeps its last text rather than being cleared.
                if(!m_IsMSL)
                {
                    CounterMode = null;
                    CipherMode = null;
                    ChecksumMode = null;
                }
                else
                {
                    // Checking seeds the no-counter, no-cipher, no-security values. Each
                    // assignment runs SetMSL, and MSL is rebuilt by the first call that sees all
                    // three modes non-null; when they all start null, that is the ChecksumMode
                    // assignment.
                    CounterMode = Enums.CounterMode.NoCounter;
                    CipherMode = Enums.CipherMode.NoCiphering;
                    ChecksumMode = Enums.IntegrityMode.NoSecurity;
                }

            }
        }
        /// <summary>
        /// Gets or sets the CounterMode.
        /// </summary>
        public CounterMode? CounterMode
        {
            get { return m_CounterMode; }
            set
            {
                m_CounterMode = value;
                OnPropertyChanged("CounterMode");
                // Every mode change re-encodes MSL from the current three modes, so MSL matches
                // them whenever all three are set.
                SetMSL(m_CounterMode, m_CipherMode, m_ChecksumMode);
            }
        }
        /// <summary>
        /// Gets or sets the CipherMode.
        /// </summary>
        public CipherMode? CipherMode
        {
            get { return m_CipherMode; }
            set
            {
                m_CipherMode = value;
                OnPropertyChanged("CipherMode");
                SetMSL(m_CounterMode, m_CipherMode, m_ChecksumMode);
            }
        }
        /// <summary>
        /// Gets or sets the ChecksumMode.
        /// </summary>
        public IntegrityMode? ChecksumMode
        {
            get { return m_ChecksumMode; }
            set
            {
                m_ChecksumMode = value;
                OnPropertyChanged("ChecksumMode");
                SetMSL(m_CounterMode, m_CipherMode, m_ChecksumMode);
            }
        }
        /// <summary>
        /// Gets or sets the MSL.
        /// </summary>
        public string MSL
        {
            get { return m_MSL; }
            set
            {
                // Plain assignment with no hex check. Typing into MSL does not update the three
                // modes; only SetReverseMSL, called from the constructor, decodes MSL into them.
                m_MSL = value;
                OnPropertyChanged("MSL");
            }
        }
        /// <summary>
        /// Gets or sets the AccessCondition.
        /// </summary>
        public string AccessCondition
        {
            get { return m_AccessCondition; }
            set
            {
                m_AccessCondition = value;
                OnPropertyChanged("AccessCondition");
            }
        }
        /// <summary>
        /// Set MSL Values.
        /// </summary>
        private void SetMSL(CounterMode? counterMode, CipherMode? cipherMode, IntegrityMode? checksumMode)
        {
            // All three modes must be set; with any of them null, MSL is left untouched.
            if(counterMode != null && cipherMode != null && checksumMode != null)
            {
                
                // Builds a five-character string from the modes' integer values: counter digits
                // padded to width 2, cipher to width 1 and checksum to width 2. PadLeft only adds
                // zeros and never trims.
                string counterModeBinary = ((int)counterMode).ToString().PadLeft(2, '0');
                counterModeBinary = counterModeBinary + ((int)cipherMode).ToString().PadLeft(1, '0');
                counterModeBinary = counterModeBinary + ((int)checksumMode).ToString().PadLeft(2, '0');
                // Left-padding to eight gives a byte-wide bit string with counter at positions
                // 3-4, cipher at 5 and checksum at 6-7, the same offsets SetReverseMSL reads. For
                // parts "10", "1" and "01", the string is "10101", padded to "00010101".
                counterModeBinary = counterModeBinary.ToString().PadLeft(8, '0');
                // BinaryToHexString turns the bit string into the hex text stored through the MSL
                // setter, which raises its notification.
                MSL = HexStringConverter.BinaryToHexString(counterModeBinary);
            }
        }

        /// <summary>
        /// Decodes the stored MSL into CounterMode, CipherMode and ChecksumMode, working from the
        /// MSL property.
        /// </summary>
        private void SetReverseMSL(string msl)
        {
            string mslData = "";
            // Only strings of at least two characters are decoded. Shorter ones leave the modes as
            // they are and raise no error.
            if (MSL.Length >= 2)
            {
                mslData = MSL.Replace(" ", "");
                // Spaces are removed, the hex is converted to a bit string and left-padded to
                // eight. A result that is not exactly eight characters long is reported as an
                // incorrect SPI, and no mode is set.
                mslData = HexStringConverter.HexStringToBinary(mslData).ToString().PadLeft(8, '0');
                if (mslData.Length == 8)
                {
                    mslData.Substring(0, 3).PadLeft(3, '0');
                    // counter mode
                    string ctrmode = mslData.Substring(3, 2).PadLeft(2, '0');
                    // cipher mode
                    string ciphermode = mslData.Substring(5, 1).PadLeft(1, '0');
                    // check Sum
                    string Checksum = mslData.Substring(6, 2).PadLeft(2, '0');
                    // For the bits 00010101, counter bits 3-4 are "10" (CounterMustBeHigher),
                    // cipher bit 5 is "1" (Ciphering) and checksum bits 6-7 are "01"
                    // (RedundancyCheck). The checksum is decoded first, so the pattern "11" aborts
                    // before any other mode changes.
                    switch (Checksum)
                    {
                        case "00":
                            ChecksumMode = IntegrityMode.NoSecurity;
                            break;
                        case "01":
                            ChecksumMode = IntegrityMode.RedundancyCheck;
                            break;
                        case "10":
                            ChecksumMode = IntegrityMode.CryptographicChecksum;
                            break;
                        case "11":
                            // Returning here leaves the cipher and counter modes untouched. When
                            // they were null, MSL is therefore not re-encoded from this value.
                            ServiceLocator.ShowError("Incorrect SPI, Reserved for Digital Signature.");
                            return;
                    }
                    // Each mode assignment triggers SetMSL. With the counter set last, modes that
                    // started null produce one re-encoding of MSL, once all three are known.
                    switch (ciphermode)
                    {
                        case "0":
                            CipherMode = Enums.CipherMode.NoCiphering;
                            break;
                        case "1":
                            CipherMode = Enums.CipherMode.Ciphering;
                            break;
                    }
                    switch (ctrmode)
                    {
                        case "00":
                            CounterMode = Enums.CounterMode.NoCounter;
                            break;
                        case "01":
                            CounterMode = Enums.CounterMode.CounterAvailableNotChecking;
                            break;
                        case "10":
                            CounterMode = Enums.CounterMode.CounterMustBeHigher;
                            break;
                        case "11":
                            CounterMode = Enums.CounterMode.CounterMustBeHigherbyOne;
                            break;
                    }
                }
                else
                    ServiceLocator.ShowError("SPI is not correct.");
            }

        }
        /// <summary>
        /// Gets or sets the InputTARValue.
        /// </summary>
        public string InputTARValue
        {
            get { return m_InputTARValue; }
            set
            {
                // Input is normalized with space separators before it is stored, which is why the
                // CanExecute checks strip spaces before counting digits.
                value = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space);
                m_InputTARValue = value;
                OnPropertyChanged("InputTARValue");
                // Raising these enables the Add and Edit buttons as soon as six hex digits are
                // present, and disables them again when the input is cleared.
                AddTARCommand.RaiseCanExecuteChanged();
                EditTARCommand.RaiseCanExecuteChanged();
            }
        }
        /// <summary>
        /// Gets or sets the TARValues.
        /// </summary>
        public ObservableCollection<string> TARValues
        {
            get { return m_TARValues; }
            set
            {
                m_TARValues = value;
                OnPropertyChanged("TARValues");
            }
        }
        /// <summary>
        /// Gets or sets the SelectedTARValue.
        /// </summary>
        public string SelectedTARValue
        {
            get { return m_SelectedTARValue; }
            set
            {
                // Selecting a list entry copies it into the input box, which runs InputTARValue's
                // normalization and refreshes Add and Edit. Edit and Delete are refreshed again
                // here because they also depend on the selection. Setting this to empty therefore
                // clears the input box as well.
                m_SelectedTARValue = value;
                OnPropertyChanged("SelectedTARValue");
                InputTARValue = m_SelectedTARValue;
                OnPropertyChanged("InputTARValue");
                EditTARCommand.RaiseCanExecuteChanged();
                DeleteTARCommand.RaiseCanExecuteChanged();
            }
        }
        /// <summary>
        /// Gets or sets the ContactlessProtocolParameters.
        /// </summary>
        public string ContactlessProtocolParameters
        {
            get { return m_ContactlessProtocolParameters; }
            set
            {
                m_ContactlessProtocolParameters = value;
                OnPropertyChanged("ContactlessProtocolParameters");
            }
        }
        /// <summary>
        /// Gets or sets the UserInteractionParameters.
        /// </summary>
        public string UserInteractionParameters
        {
            get { return m_UserInteractionParameters; }
            set
            {
                m_UserInteractionParameters = value;
                OnPropertyChanged("UserInteractionParameters");
            }
        }
        /// <summary>
        /// Gets or sets the UserInteractionParametersData.
        /// </summary>
        public string UserInteractionParametersData
        {
            get { return m_UserInteractionParametersData; }
            set
            {
                m_UserInteractionParametersData = value;
                OnPropertyChanged("UserInteractionParametersData");
            }
        }
        /// <summary>
        /// Gets or sets the ReaderModeParameters.
        /// </summary>
        public string ReaderModeParameters
        {
            get { return m_ReaderModeParameters; }
            set
            {
                m_ReaderModeParameters = value;
                OnPropertyChanged("ReaderModeParameters");
            }
        }
        /// <summary>
        /// Gets or sets the ContactlessProtocolParametersData.
        /// </summary>
        public string ContactlessProtocolParametersData
        {
            get { return m_ContactlessProtocolParametersData; }
            set
            {
                m_ContactlessProtocolParametersData = value;
                OnPropertyChanged("ContactlessProtocolParametersData");
            }
        }
        /// <summary>
        /// Gets or sets the ContactlessProtocolParametersProfileStructure.
        /// </summary>
        public string ContactlessProtocolParametersProfileStructure
        {
            get { return m_ContactlessProtocolParametersProfileStructure; }
            set
            {
                m_ContactlessProtocolParametersProfileStructure = value;
                OnPropertyChanged("ContactlessProtocolParametersProfileStructure");
            }
        }
        /// <summary>
        /// Gets or sets the ProtocolParameterTypeA.
        /// </summary>
        public string ProtocolParameterTypeA
        {
            get { return m_ProtocolParameterTypeA; }
            set
            {
                m_ProtocolParameterTypeA = value;
                OnPropertyChanged("ProtocolParameterTypeA");
            }
        }
        /// <summary>
        /// Gets or sets the ProtocolParameterTypeB.
        /// </summary>
        public string ProtocolParameterTypeB
        {
            get { return m_ProtocolParameterTypeB; }
            set
            {
                m_ProtocolParameterTypeB = value;
                OnPropertyChanged("ProtocolParameterTypeB");
            }
        }
        /// <summary>
        /// Gets or sets the Group_Authorization_List.
        /// </summary>
        public string Group_Authorization_List
        {
            get { return m_Group_Authorization_List; }
            set
            {
                m_Group_Authorization_List = value;
                OnPropertyChanged("Group_Authorization_List");
            }
        }
        /// <summary>
        /// Gets or sets the CREL_List.
        /// </summary>
        public string CREL_List
        {
            get { return m_CREL_List; }
            set
            {
                m_CREL_List = value;
                OnPropertyChanged("CREL_List");
            }
        }
        /// <summary>
        /// Gets or sets the Policy_Restricted_Application.
        /// </summary>
        public string Policy_Restricted_Application
        {
            get { return m_Policy_Restricted_Application; }
            set
            {
                m_Policy_Restricted_Application = value;
                OnPropertyChanged("Policy_Restricted_Application");
            }
        }
        /// <summary>
        /// Gets or sets the CumulativeGrantedVolatileMemory.
        /// </summary>
        public string CumulativeGrantedVolatileMemory
        {
            get { return m_CumulativeGrantedVolatileMemory; }
            set
            {
                m_CumulativeGrantedVolatileMemory = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None);
                OnPropertyChanged("CumulativeGrantedVolatileMemory");

            }
        }
        /// <summary>
        /// Gets or sets the CumulativeGrantedNonVolatileMemory.
        /// </summary>
        public string CumulativeGrantedNonVolatileMemory
        {
            get { return m_CumulativeGrantedNonVolatileMemory; }
            set
            {
                m_CumulativeGrantedNonVolatileMemory = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None);
                OnPropertyChanged("CumulativeGrantedNonVolatileMemory");
            }
        }
        /// <summary>
        /// Gets or sets the ContactlessItems.
        /// </summary>
        public ObservableCollection<object> ContactlessItems
        {
            get { return m_ContactlessItems; }
            set
            {
                m_ContactlessItems = value;
                OnPropertyChanged("ContactlessItems");
            }
        }
        /// <summary>
        /// Gets or sets whether Contactless Configurations is selected or not .
        /// </summary>
        public bool IsContactlessConfigurations
        {
            get { return m_IsContactlessConfigurations; }
            set
            {
                m_IsContactlessConfigurations = value;
                OnPropertyChanged("IsContactlessConfigurations");
            }
        }
        /// <summary>
        /// Retrieves validation error for a property.
        /// </summary>
        /// <param name="propertyName">Name of Property.</param>
        /// <returns>Error message.</returns>
        protected override string GetValidationError(string propertyName)
        {
            // Takes a property name and returns "" when the value is valid or when the name is not
            // listed. AID checks strip spaces and then need an even digit count of at least 10.
            // For example, 10 digits pass, while 9 digits fail the parity test and 8 digits fail
            // the minimum.
            string error = string.Empty;
            switch (propertyName)
            {
                case "Name":
                    // The name is trimmed first, so a name made only of spaces is reported as
                    // missing.
                    if (string.IsNullOrEmpty(m_Name.Trim()))
                        error = "Applet Name is required";
                    break;
                case "PackageAID":
                    if (string.IsNullOrEmpty(m_PackageAID.Trim()))
                        error = "Package AID is required";
                    else if (!(m_PackageAID.Trim().Replace(" ", "").Length % 2 != 1 && m_PackageAID.Trim().Replace(" ", "").Length >= 10))
                        error = "Package AID should be 5-16 bytes";
                    break;
                case "AppletAID":
                    if (string.IsNullOrEmpty(m_AppletAID.Trim()))
                        error = "Applet AID is required";
                    else if (!(m_AppletAID.Trim().Replace(" ", "").Length % 2 != 1 && m_AppletAID.Trim().Replace(" ", "").Length >= 10))
                        error = "Applet AID should be 5-16 bytes";
                    break;
                case "InstanceAID":
                    if (string.IsNullOrEmpty(m_InstanceAID.Trim()))
                        error = "Instance AID is required";
                    else if (!(m_InstanceAID.Trim().Replace(" ", "").Length % 2 != 1 && m_InstanceAID.Trim().Replace(" ", "").Length >= 10))
                        error = "Instance AID should be 5-16 bytes";
                    break;
                case "ApplicationSpecificParameters":
                    // Only the parity of the raw length is checked, so an empty value passes.
                    if ((m_ApplicationSpecificParameters.Length % 2 == 1))
                        error = "Application Specific Parameters should be in byte format";
                    break;
                case "ApplicationPrivileges":
                    // Spaces are stripped before counting, so "01 02 03" counts as 6 digits and
                    // passes; an empty value fails.
                    if (m_ApplicationPrivileges.Trim().Replace(" ", "").Length != 2 && m_ApplicationPrivileges.Trim().Replace(" ", "").Length != 6)
                        error = "Application Privileges should be 1,3 bytes";
                    break;
                case "VolatileMemory":
                    // An empty memory size is allowed; otherwise only 4 or 8 digits are accepted.
                    if (!string.IsNullOrEmpty(m_VolatileMemory))
                    {
                        if (m_VolatileMemory.Length != 4 && m_VolatileMemory.Length != 8)
                            error = "Volatile Memory should be 0,2,4 bytes";
                    }
                    break;
                case "NonVolatileMemory":
                    if (!string.IsNullOrEmpty(m_NonVolatileMemory))
                    {
                        if (m_NonVolatileMemory.Length != 4 && m_NonVolatileMemory.Length != 8)
                            error = "Non Volatile Memory should be 0,2,4 bytes";
                    }
                    break;
                case "PriorityLevel":
                    // Any value of two or more digits passes; longer values are not rejected here.
                    if (PriorityLevel.Length < 2)
                        error = "Priority Level must be of 1 byte";
                    break;
                case "MaxNumberOfTimer":
                    if (m_MaxNumberOfTimer.Length < 2)
                        error = "Max Number of Timer must be of 1 byte";
                    break;
                case "MaxNumberOfMenuEntries":
                    if (m_MaxNumberOfMenuEntries.Length < 2)
                        error = "Max Number of Menu Entries must be of 1 byte";
                    break;
                case "MaxLogicalChannel":
                    if (m_MaxLogicalChannel.Length < 2)
                        error = "Max Logical Channel must be of 1 byte";
                    break;
                case "MaxMenuEntryTextLength":
                    if (m_MaxMenuEntryTextLength.Length < 2)
                        error = "Max Menu Entry Text Length must be of 1 byte";
                    break;
                case "MenuEntriesParameters":
                    if ((m_MenuEntriesParameters.Length % 2 == 1))
                        error = "Menu Entries Parameters should be in byte format";
                    break;
                case "MaxNumberOfServices":
                    if (m_MaxNumberOfServices.Length < 2)
                        error = "Max Number of Services must be of 1 byte";
                    break;
                case "AccessApplication":
                    if ((m_AccessApplication.Length % 2 == 1))
                        error = "Access Application should be in byte format";
                    break;
                case "AdminAccessApplication":
                    if ((m_AdminAccessApplication.Length % 2 == 1))
                        error = "Admin Access Application should be in byte format";
                    break;
            }
            return error;
        }
        /// <summary>
        /// AddAccessAppParam Event
        /// </summary>
        private void DoAddAccessAppParam()
        {
            // Opens the parameters dialog seeded with the current access application text.
            // ShowDialog blocks until the dialog closes.
            LoaderAccessApplicationParametersView _LoaderAccessApplicationParametersView = new LoaderAccessApplicationParametersView();
            LoaderAccessApplicationParametersViewModel _LoaderAccessApplicationParametersViewModel = new LoaderAccessApplicationParametersViewModel("    Access Application Parameters", _LoaderAccessApplicationParametersView, m_AccessApplication);
            _LoaderAccessApplicationParametersView.DataContext = _LoaderAccessApplicationParametersViewModel;

            _LoaderAccessApplicationParametersView.Owner = Application.Current.MainWindow;
            _LoaderAccessApplicationParametersView.ShowDialog();
            // FinalCommand is read after the dialog closes, with no check of how it was closed. It
            // goes through the AccessApplication setter, so it is normalized without separators.
            this.AccessApplication = ((LoaderAccessApplicationParametersViewModel)_LoaderAccessApplicationParametersView.DataContext).FinalCommand;
            // Remembered so that switching back to UICC in DoRadioButtonSelect restores it.
            UiccAccessApplication = this.AccessApplication;
        }
        /// <summary>
        /// AddAdminAccessAppParam Event
        /// </summary>
        private void DoAddAdminAccessAppParam()
        {
            LoaderAccessApplicationParametersView _LoaderAccessApplicationParametersView = new LoaderAccessApplicationParametersView();
            // Same flow as DoAddAccessAppParam, but for the admin field and seeded with the
            // current admin value.
            LoaderAccessApplicationParametersViewModel _LoaderAccessApplicationParametersViewModel = new LoaderAccessApplicationParametersViewModel("    Admin Access Application Parameters", _LoaderAccessApplicationParametersView, m_AdminAccessApplication);
            _LoaderAccessApplicationParametersView.DataContext = _LoaderAccessApplicationParametersViewModel;

            _LoaderAccessApplicationParametersView.Owner = Application.Current.MainWindow;
            _LoaderAccessApplicationParametersView.ShowDialog();
            AdminAccessApplication = ((LoaderAccessApplicationParametersViewModel)_LoaderAccessApplicationParametersView.DataContext).FinalCommand;
            // Remembered for the UICC branch of DoRadioButtonSelect.
            UiccAdminAccessApplication = AdminAccessApplication;
        }
        /// <summary>
        /// RadioButton Select Event
        /// </summary>
        /// <param name="obj"></param>
        private void DoRadioButtonSelect(string obj)
        {
            // obj names the radio button, "SIM" or "UICC". A branch acts only when that button's
            // flag is already true; otherwise, or for any other value, the last branch clears both
            // flags and all access values.
            if (obj == "SIM" && IsSIM_Selected)
            {
                // SIM resets the domain to FullAccess and nulls both access applications. The UICC
                // copies kept in the public fields are not affected.
                IsUICC_Selected = false;
                SelectedAccessDomain = SIMAccessDomains.FullAccess;
                AccessApplication = null;
                AdminAccessApplication = null;
            }
            else if (obj == "UICC" && IsUICC_Selected)
            {
                IsSIM_Selected = false;
                SelectedAccessDomain = null;
                // UICC has no access domain and restores the values last returned by the access
                // dialogs.
                AccessApplication = UiccAccessApplication;
                AdminAccessApplication = UiccAdminAccessApplication;
            }
            else
            {
                IsSIM_Selected = false;
                IsUICC_Selected = false;
                SelectedAccessDomain = null;
                AccessApplication = null;
                AdminAccessApplication = null;
            }
        }
        /// <summary>
        /// Sets and gets the current RadioButton selected.
        /// </summary>
        public string SelectedRadioButton
        {
            get { return m_SelectedRadioButton; }
            set { SetProperty(ref m_SelectedRadioButton, value); }
        }
        public void DoOnComboBoxSelectedItemChangedCommand()
        {
            try
            {
                // Only the APDUMechanism domain opens the access-condition dialog, whose view
                // model receives this instance. Any exception while building or showing it is
                // caught and dropped, so the selection change stands with no message.
                if (SelectedAccessDomain == SIMAccessDomains.APDUMechanism)
                {
                    AppletAccessConditionView _AppletAccessConditionView = new AppletAccessConditionView();
                    AppletAccessConditionViewModel AppletAccessConditionViewModelObj = new AppletAccessConditionViewModel(_AppletAccessConditionView, this);
                    _AppletAccessConditionView.DataContext = AppletAccessConditionViewModelObj;
                    _AppletAccessConditionView.Owner = Application.Current.MainWindow;
                    _AppletAccessConditionView.ShowDialog();
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// SelectedAccesDomain Event
        /// </summary>
        /// <param name="obj"></param>
        private void DoSelectedAccesDomain(object obj)
        {
            // Stores the command parameter as the name of the selected radio button.
            SelectedRadioButton = (string)obj;
        }

        #region "TAR"
        /// <summary>
        /// AddTARCommand
        /// </summary>
        private void DoAddTAR()
        {
            // Check entered TAR Value already exists or not
            if (TARValues.Contains(InputTARValue.Replace(" ", "")))
            {
                // Values are stored without spaces, so both the duplicate test and the add strip
                // spaces from the input; "12 34 56" is checked and stored as "123456". Clearing
                // the input afterward disables Add through the setter.
                ServiceLocator.ShowError("The entered TAR Value already exists.");
                return;
            }
            // Add Input TAR value to the TAR collection
            TARValues.Add(InputTARValue.Replace(" ", ""));
            //Clear Input TAR box
            InputTARValue = String.Empty;
        }
        /// <summary>
        /// CanExecuteAddTAR
        /// </summary>
        /// <returns></returns>
        private bool CanExecuteAddTAR()
        {
            // Enabled only when the input holds exactly six hex digits once spaces are removed,
            // which is three bytes. "12 34 56" qualifies and "12 34" does not.
            if (!string.IsNullOrEmpty(InputTARValue) && InputTARValue.Replace(" ", "").Length == 6)
                return true;
            else
                return false;
        }
        /// <summary>
        /// EditTARCommand
        /// </summary>
        private void DoEditTAR()
        {
            // Check any TAR Value is selected to edit or not
            if (string.IsNullOrEmpty(SelectedTARValue))
            {
                ServiceLocator.ShowError("Select a TAR Value to edit.");
                return;
            }

            // Edit Input TAR Value
            string inputValue = InputTARValue;
            // The edited value replaces the selected one at the same index, so its position in the
            // list is kept. If the selection is no longer in the list, the edited value is
            // appended instead. The input and the selection are then cleared, and through the
            // setters this disables Add, Edit and Delete.
            if (TARValues.Contains(SelectedTARValue.Replace(" ", "")))
            {
                int index = TARValues.IndexOf(SelectedTARValue);
                // Remove selected TAR Value from the collection
                TARValues.RemoveAt(index);
                // Add Input TAR value to the TAR collection
                TARValues.Insert(index, inputValue.Replace(" ", ""));
            }
            else
                TARValues.Add(inputValue.Replace(" ", ""));

            //Clear Input TAR box
            InputTARValue = String.Empty;
            //Clear Selected TAR box
            SelectedTARValue = String.Empty;
        }
        /// <summary>
        /// CanExecuteEditTAR
        /// </summary>
        /// <returns></returns>
        private bool CanExecuteEditTAR()
        {
            // Edit needs both a valid six-digit input and a selected entry.
            if (!string.IsNullOrEmpty(InputTARValue) && InputTARValue.Replace(" ", "").Length == 6 && !string.IsNullOrEmpty(SelectedTARValue))
                return true;
            else
                return false;
        }
        /// <summary>
        /// DeleteTARCommand
        /// </summary>
        private void DoDeleteTAR()
        {
            // Check any TAR Value is selected to delete or not
            if (string.IsNullOrEmpty(SelectedTARValue))
            {
                // Remove deletes the first entry equal to the selection.
                ServiceLocator.ShowError("Select a TAR Value to delete.");
                return;
            }
            // Remove selected TAR Value from the collection
            TARValues.Remove(SelectedTARValue);
        }
        /// <summary>
        /// CanExecuteDeleteTAR
        /// </summary>
        /// <returns></returns>
        private bool CanExecuteDeleteTAR()
        {
            // Delete depends only on a non-empty selection.
            if (!string.IsNullOrEmpty(SelectedTARValue))
                return true;
            else
                return false;
        }
        #endregion
        /// <summary>
        /// ContactlessConfigurationsCommand.
        /// </summary>
        private void DoContactlessConfigurations()
        {
            // Open the Contactless Configurations Popup
            ContactlessConfigurationsView _ContactlessConfigurationsView = new ContactlessConfigurationsView();
            // The dialog view model gets the current ContactlessItems and this instance.
            // ShowDialog blocks until the dialog closes, and DialogResult then decides between
            // committing and restoring.
            ContactlessConfigurationsViewModel _ContactlessConfigurationsViewModel = new ContactlessConfigurationsViewModel(ContactlessItems, this);
            _ContactlessConfigurationsView.DataContext = _ContactlessConfigurationsViewModel;
            _ContactlessConfigurationsView.Owner = Application.Current.MainWindow;
            _ContactlessConfigurationsView.ShowDialog();

            // Retrieve values on OK else retain previous values
            if (_ContactlessConfigurationsViewModel.DialogResult)
            {
                // On OK, the snapshot is refreshed from the current property values, so a later
                // cancel restores to this point rather than to load time.
                ContactlessConfigurationsDictionary["ContactlessProtocolParameters"] = ContactlessProtocolParameters;
                ContactlessConfigurationsDictionary["UserInteractionParameters"] = UserInteractionParameters;
                ContactlessConfigurationsDictionary["ReaderModeParameters"] = ReaderModeParameters;
                ContactlessConfigurationsDictionary["ContactlessProtocolParametersData"] = ContactlessProtocolParametersData;
                ContactlessConfigurationsDictionary["ContactlessProtocolParametersProfileStructure"] = ContactlessProtocolParametersProfileStructure;
                ContactlessConfigurationsDictionary["ProtocolParameterTypeA"] = ProtocolParameterTypeA;
                ContactlessConfigurationsDictionary["ProtocolParameterTypeB"] = ProtocolParameterTypeB;
                ContactlessConfigurationsDictionary["UserInteractionParametersData"] = UserInteractionParametersData;
                ContactlessConfigurationsDictionary["Group_Authorization_List"] = Group_Authorization_List;
                ContactlessConfigurationsDictionary["CREL_List"] = CREL_List;
                ContactlessConfigurationsDictionary["Policy_Restricted_Application"] = Policy_Restricted_Application;

                // ContactlessItems takes the result of ResourceManager.DeepClone applied to the
                // dialog's items, rather than the dialog's collection reference itself.
                ContactlessItems = ResourceManager.DeepClone(_ContactlessConfigurationsViewModel.ContactlessItems);
            }
            // Restore Previous Values
            else
            {
                // On cancel, each of the eleven properties is set back from the snapshot through
                // its setter, which raises its notification. ContactlessItems is not touched on
                // this path.
                ContactlessProtocolParameters = ContactlessConfigurationsDictionary["ContactlessProtocolParameters"];
                UserInteractionParameters = ContactlessConfigurationsDictionary["UserInteractionParameters"];
                ReaderModeParameters = ContactlessConfigurationsDictionary["ReaderModeParameters"];
                ContactlessProtocolParametersData = ContactlessConfigurationsDictionary["ContactlessProtocolParametersData"];
                ContactlessProtocolParametersProfileStructure = ContactlessConfigurationsDictionary["ContactlessProtocolParametersProfileStructure"];
                ProtocolParameterTypeA = ContactlessConfigurationsDictionary["ProtocolParameterTypeA"];
                ProtocolParameterTypeB = ContactlessConfigurationsDictionary["ProtocolParameterTypeB"];
                UserInteractionParametersData = ContactlessConfigurationsDictionary["UserInteractionParametersData"];
                Group_Authorization_List = ContactlessConfigurationsDictionary["Group_Authorization_List"];
                CREL_List = ContactlessConfigurationsDictionary["CREL_List"];
                Policy_Restricted_Application = ContactlessConfigurationsDictionary["Policy_Restricted_Application"];
            }
        }
    }
}
