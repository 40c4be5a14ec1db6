/*
 * Backs the explorer screen where the user picks a secure channel protocol (SCP02, SCP03, SCP80 or
 * SCP81), chooses or edits a keyset and starts a card scan. Choosing a protocol through
 * SelectedProtocolCommand first clears the four dialog view models. It then swaps SecureKeyView
 * for that protocol's parameter view, reloads the keyset list with a manual entry at index 0, and
 * selects a keyset whose setter copies its values into the matching dialog view model. ScanCommand
 * validates the fields, probes the card reader and replaces the main window content with a card
 * view that receives this instance. Other commands switch the main content to keyset configuration
 * views or back to the home view.
 */
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows.Controls;
using System.Windows.Input;
using VelveNix.Common;
using VelveNix.Common.Controls;
using VelveNix.Enums;
using VelveNix.Models.Configurations;
using VelveNix.ViewModel.Base;
using VelveNix.ViewModels.Base;
using VelveNix.Views;
using Ex = VelveNix.Service.ServiceLocator;
using Prism.Commands;
using CatView = VelveNix.Views;
using ExView = VelveNix.ViewModels;
using MainViewModel = VelveNix.ViewModel.MainWindowViewModel;
using GALVENIX.IO.SmartCard;
using GALVENIX.IO.SmartCard.EnumTypes;
using GALVENIX.IO.SmartCard.ExceptionTypes;
using GALVENIX.IO.SmartCard.Facades;

namespace VelveNix.ViewModels
{
    /// <summary>
    /// One instance is created per main window view model and passed on to CardViewModel when a
    /// scan starts. Its protocol, keyset and ISD ID properties are the state the card view is built
    /// from.
    /// </summary>
    public class ExplorerViewModel : BaseViewModel
    {
        #region Declarations
        /// <summary>
        /// Starts as "Hidden" so the scan button stays out of sight until
        /// ExecuteSelectedProtocolCommand has chosen a protocol and sets it to "Visible".
        /// </summary>
        public string mBinScanButtonVisibility = "Hidden";
        public string BinScanButtonVisibility
        {
            get
            {
                return mBinScanButtonVisibility;
            }
            set
            {
                SetProperty(ref this.mBinScanButtonVisibility, value, "BinScanButtonVisibility");
                OnPropertyChanged("BinScanButtonVisibility");
            }
        }
        /// <summary>
        /// Set in the constructor. Every navigation in this class replaces this object's
        /// ContentControlView, and it also receives the SCP02 ISD ID on scan.
        /// </summary>
        MainViewModel mainWindowViewModel = null;

        /// <summary>
        /// This text names the synthetic first entry of each keyset list, and the Selected…Keyset
        /// setters compare names against it. A stored keyset with exactly this name would therefore
        /// also clear the fields instead of loading its values.
        /// </summary>
        private string manualkeyset = "Manual Configuration";

        /// <summary>
        /// Holds the SCP02 key fields the view edits. SetSCP02ParametersOnKeysetSelection and
        /// ClearVariablesAllValues write into this same instance, so it must stay non-null.
        /// </summary>
        private SecureChannel02DialogViewModel mSCP02VM = null;
        public SecureChannel02DialogViewModel SCP02VM
        {
            get { return mSCP02VM; }
            set
            {
                mSCP02VM = value;
                OnPropertyChanged(nameof(SCP02VM));
            }
        }

        /// <summary>
        /// Starts empty. ClearVariablesAllValues replaces it with the configured default AID each
        /// time a protocol is chosen.
        /// </summary>
        private string mSCP02ISDInstanceID = string.Empty;
        public string SCP02ISDInstanceID
        {
            get { return mSCP02ISDInstanceID; }
            set
            {
                // The entered text is replaced by what HexStringConverter.VerifyHex returns for
                // space-separated hex before it is stored. The length checks in ValidateFields and
                // GetValidationError run on that returned text.
                value = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space);
                SetProperty(ref this.mSCP02ISDInstanceID, value, "SCP02ISDInstanceID");
                OnPropertyChanged("SCP02ISDInstanceID");
            }
        }

        /// <summary>
        /// Index 0 is always the manual entry, inserted by the constructor and again after every
        /// reload from SCP02ConfigurationManager.
        /// </summary>
        private ObservableCollection<SCP02> mSCP02KeysetList = new ObservableCollection<SCP02>();
        public ObservableCollection<SCP02> SCP02KeySetList
        {
            get { return mSCP02KeysetList; }
            set
            {
                if (mSCP02KeysetList != value)
                {
                    mSCP02KeysetList = value;
                    OnPropertyChanged("SCP02KeySetList");
                }
            }
        }
        /// <summary>
        /// Placeholder with an empty name. Until a real keyset is selected, ValidateFields treats
        /// the empty name as "no SCP02 configuration selected".
        /// </summary>
        private SCP02 mSelectedSCP02Keyset = new SCP02("", "", "", "", SCP02_SCPMode.SCP_Mode_15, SCP02_SecurityMode.None, string.Empty);
        public SCP02 SelectedSCP02Keyset
        {
            get { return mSelectedSCP02Keyset; }
            set
            {
                mSelectedSCP02Keyset = value;
                OnPropertyChanged("SelectedSCP02Keyset");
                // A null selection only stores and notifies. The dialog fields and the remembered
                // name in ResourceManager keep their previous values.
                if (SelectedSCP02Keyset != null)
                {
                    // For the manual entry the SCP02 fields are reset to blanks and defaults; for
                    // any other keyset its stored values are copied in.
                    SetSCP02ParametersOnKeysetSelection(SelectedSCP02Keyset.Name.Equals(manualkeyset));
                    // Compares first so ResourceManager is only written when the name actually
                    // changes.
                    if (ResourceManager.SCP02SelectedKeysetName != mSelectedSCP02Keyset.Name)
                        ResourceManager.SCP02SelectedKeysetName = mSelectedSCP02Keyset.Name;
                }
            }
        }

        /// <summary>
        /// The four BinIsCheckedrb… flags back the protocol radio buttons. changeRadioButtonStatus
        /// sets all four together so only one is true.
        /// </summary>
        private bool mBinIsCheckedrbSCP02;
        public bool BinIsCheckedrbSCP02
        {
            get { return mBinIsCheckedrbSCP02; }
            set { SetProperty(ref this.mBinIsCheckedrbSCP02, value, "BinIsCheckedrbSCP02"); }
        }

        /// <summary>
        /// Starts true. The constructor turns it off when ResourceManager.IsSIMMode() reports SIM
        /// mode.
        /// </summary>
        private bool m_Enable_SIM_SCP = true;
        /// <summary>
        /// Holds the last result of GetValidationError and is exposed through ErrorMessage.
        /// </summary>
        private string mErrorMessage;
        private StringBuilder errorMessage = new StringBuilder();
        #region SCP-03 Data Members

        /// <summary>
        /// Holds the SCP03 key fields. The keyset setter and ClearVariablesAllValues write into
        /// this instance.
        /// </summary>
        private SecureChannel03DialogViewModel mSCP03VM = null;
        public SecureChannel03DialogViewModel SCP03VM
        {
            get { return mSCP03VM; }
            set
            {
                mSCP03VM = value;
                OnPropertyChanged(nameof(SCP03VM));
            }
        }

        private string mSCP03ISDInstanceID = string.Empty;
        public string SCP03ISDInstanceID
        {
            get { return mSCP03ISDInstanceID; }
            set
            {
                // Same normalisation as SCP02ISDInstanceID: the value stored is what VerifyHex
                // returns, and the validators measure that string.
                value = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space);
                SetProperty(ref this.mSCP03ISDInstanceID, value, "SCP03ISDInstanceID");
                OnPropertyChanged("SCP03ISDInstanceID");
            }
        }

        private ObservableCollection<SCP03> mSCP03KeysetList
            = new ObservableCollection<SCP03>();
        public ObservableCollection<SCP03> SCP03KeySetList
        {
            get { return mSCP03KeysetList; }
            set
            {
                if (mSCP03KeysetList != value)
                {
                    mSCP03KeysetList = value;
                    OnPropertyChanged("SCP03KeySetList");
                }
            }
        }
        /// <summary>
        /// Empty-named placeholder, so ValidateFields reports a missing SCP03 configuration until a
        /// keyset is picked.
        /// </summary>
        private SCP03 mSelectedSCP03Keyset
            = new SCP03("", "", "", "", SCP03_SecurityLevel.NoSecurity, string.Empty);
        public SCP03 SelectedSCP03Keyset
        {
            get { return mSelectedSCP03Keyset; }
            set
            {
                //Bug#1201607: when SelectedSCP03Keyset is null (blank) then keyver is not visible if any protocol is selected
                if (value != null && String.IsNullOrEmpty(value.keyVersion))
                {
                    value.keyVersion = "00";
                }

                // The "00" default is written into the passed object itself. The same entry inside
                // SCP03KeySetList therefore carries that key version afterwards.
                mSelectedSCP03Keyset = value;
                OnPropertyChanged("SelectedSCP03Keyset");
                if (SelectedSCP03Keyset != null)
                {
                    // The manual entry resets the SCP03 fields; any other keyset copies its ENC,
                    // DEK, MAC, security level and key version into SCP03VM.
                    SetSCP03ParametersOnKeysetSelection(SelectedSCP03Keyset.Name.Equals(manualkeyset));
                    if (ResourceManager.SCP03SelectedKeysetName != mSelectedSCP03Keyset.Name)
                        ResourceManager.SCP03SelectedKeysetName = mSelectedSCP03Keyset.Name;
                }
            }
        }
        #endregion
        #region SCP-03 Data members
        private bool mBinIsCheckedrbSCP03;
        public bool BinIsCheckedrbSCP03
        {
            get { return mBinIsCheckedrbSCP03; }
            set { SetProperty(ref this.mBinIsCheckedrbSCP03, value, "BinIsCheckedrbSCP03"); }
        }
        #endregion
        #region SCP-80 Data Members
        private bool mBinIsCheckedrbSCP80;
        public bool BinIsCheckedrbSCP80
        {
            get { return mBinIsCheckedrbSCP80; }
            set { SetProperty(ref this.mBinIsCheckedrbSCP80, value, "BinIsCheckedrbSCP80"); }
        }

        /// <summary>
        /// Holds the SCP80 OTA parameters. Keyset selection copies into it, and ExecuteScanCommand
        /// reads its PORStatus.
        /// </summary>
        private SecureChannel80DialogViewModel mSCP80VM = null;
        public SecureChannel80DialogViewModel SCP80VM
        {
            get { return mSCP80VM; }
            set
            {
                mSCP80VM = value;
                OnPropertyChanged(nameof(SCP80VM));
            }
        }


        /// <summary>
        /// Starts null, unlike the SCP02 and SCP03 selections. ValidateFields reports "Please
        /// select SCP80 Configuration" until one is chosen.
        /// </summary>
        private SCP80 mSelectedSCP80Keyset = null;
        public SCP80 SelectedSCP80Keyset
        {
            get { return mSelectedSCP80Keyset; }
            set
            {
                mSelectedSCP80Keyset = value;
                OnPropertyChanged("SelectedSCP80Keyset");
                if (SelectedSCP80Keyset != null)
                {
                    // Manual selection calls SCP80VM.ClearValues; a stored keyset has every SCP80
                    // field copied in by SetSCP80ParametersOnKeysetSelection.
                    SetSCP80ParametersOnKeysetSelection(SelectedSCP80Keyset.Name.Equals(manualkeyset));
                    if (ResourceManager.SCP80SelectedKeysetName != mSelectedSCP80Keyset.Name)
                        ResourceManager.SCP80SelectedKeysetName = mSelectedSCP80Keyset.Name;
                }
            }
        }


        private ObservableCollection<SCP80> mSCP80KeysetList = new ObservableCollection<SCP80>();
        public ObservableCollection<SCP80> SCP80KeySetList
        {
            get { return mSCP80KeysetList; }
            set
            {
                if (mSCP80KeysetList != value)
                {
                    mSCP80KeysetList = value;
                    OnPropertyChanged("SCP80KeySetList");
                }
            }
        }
        /// <summary>
        /// Reads and writes the static MainViewModel.retainedValueOfScp80Counter rather than a
        /// field of this instance. The value therefore outlives this view model and is shared with
        /// any other code that uses it.
        /// </summary>
        public string CurrentCounter
        {
            get { return MainViewModel.retainedValueOfScp80Counter; }
            set
            {
                value = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space);

                // The new text is stored only when the number from HexStringToLong does not exceed
                // Constants.COUNTER_MAXIMUM_VALUE. A larger entry leaves the retained counter
                // unchanged.
                if (HexStringConverter.HexStringToLong(value) <= Constants.COUNTER_MAXIMUM_VALUE)
                    SetProperty(ref MainViewModel.retainedValueOfScp80Counter, value, "CurrentCounter");
                // Raised even when the value was rejected, so a bound control rereads the getter
                // and shows the retained counter again instead of the refused text.
                OnPropertyChanged("CurrentCounter");
            }
        }

        #endregion


        #region SCP-81 Data Members
        private bool mBinIsCheckedrbSCP81;
        public bool BinIsCheckedrbSCP81
        {
            get { return mBinIsCheckedrbSCP81; }
            set { SetProperty(ref this.mBinIsCheckedrbSCP81, value, "BinIsCheckedrbSCP81"); }
        }

        /// <summary>
        /// Holds the SCP81 settings; its nested SCP80VM carries the OTA part filled by
        /// SetSCP81ParametersOnKeysetSelection.
        /// </summary>
        private SecureChannel81DialogViewModel mSCP81VM = null;
        public SecureChannel81DialogViewModel SCP81VM
        {
            get { return mSCP81VM; }
            set
            {
                mSCP81VM = value;
                OnPropertyChanged(nameof(SCP81VM));
            }
        }


        /// <summary>
        /// Starts null, so ValidateFields reports "Please select SCP81 Configuration" until a
        /// keyset is chosen.
        /// </summary>
        private SCP81 mSelectedSCP81Keyset = null;
        public SCP81 SelectedSCP81Keyset
        {
            get { return mSelectedSCP81Keyset; }
            set
            {
                mSelectedSCP81Keyset = value;
                OnPropertyChanged("SelectedSCP81Keyset");
                if (SelectedSCP81Keyset != null)
                {
                    // A stored SCP81 keyset fills both SCP81VM and SCP81VM.SCP80VM; the manual
                    // entry calls SCP81VM.ClearValues instead.
                    SetSCP81ParametersOnKeysetSelection(SelectedSCP81Keyset.Name.Equals(manualkeyset));
                    if (ResourceManager.SCP81SelectedKeysetName != mSelectedSCP81Keyset.Name)
                        ResourceManager.SCP81SelectedKeysetName = mSelectedSCP81Keyset.Name;
                }
            }
        }


        private ObservableCollection<SCP81> mSCP81KeysetList = new ObservableCollection<SCP81>();
        public ObservableCollection<SCP81> SCP81KeySetList
        {
            get { return mSCP81KeysetList; }
            set
            {
                if (mSCP81KeysetList != value)
                {
                    mSCP81KeysetList = value;
                    OnPropertyChanged("SCP81KeySetList");
                }
            }
        }

        /// <summary>
        /// Five zero bytes in spaced hex: 5 × 2 digits plus 4 spaces gives 14 characters, the
        /// minimum length GetValidationError accepts for this property.
        /// </summary>
        private string mCurrentCounter81 = "00 00 00 00 00";
        public string CurrentCounter81
        {
            get { return mCurrentCounter81; }
            set
            {
                // Unlike CurrentCounter, this setter stores whatever VerifyHex returns without a
                // range check.
                value = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space);
                mCurrentCounter81 = value;
                OnPropertyChanged("CurrentCounter81");
            }
        }

        private string mPSKTLSKey = "";
        #endregion

        /// <summary>
        /// Hosts the parameter view for the chosen protocol. A new view is created on each protocol
        /// change and bound back to this instance.
        /// </summary>
        private UserControl mSecureKeyView;
        public UserControl SecureKeyView
        {
            get
            {
                return mSecureKeyView;
            }
            set
            {
                if (mSecureKeyView != value)
                {
                    mSecureKeyView = value;
                    OnPropertyChanged("SecureKeyView");
                }
            }
        }

        /// <summary>
        /// Setting this property rebuilds the view and keyset list even when the same name is set
        /// again, because the setter does not compare with the old value.
        /// </summary>
        private string mSelectedProtocolName = "";
        public string SelectedProtocolName
        {
            get { return mSelectedProtocolName; }
            set
            {
                mSelectedProtocolName = value;
                OnPropertyChanged("SelectedProtocolName");
                // Names other than the four SCP values leave SecureKeyView and the lists as they
                // were.
                switch (mSelectedProtocolName)
                {
                    // CAT-TP is accepted but changes neither the view nor any list.
                    case "CAT-TP":
                        break;
                    case "SCP80":
                        SecureKeyView = new CatView.SCP80Parameters();
                        // The parameter view binds directly to this instance, so its fields reach
                        // the SCP80VM, SCP81VM, SCP02VM or SCP03VM properties here.
                        SecureKeyView.DataContext = this;

                        SCP80ConfigurationManager scp80Config = new SCP80ConfigurationManager();
                        // When Read() returns null, the old list contents and radio button flags
                        // are kept. Otherwise the list is refilled from a second Read() call.
                        if (scp80Config.Read() != null)
                        {
                            SCP80KeySetList.Clear();
                            foreach (var configuration in scp80Config.Read())
                            {
                                SCP80KeySetList.Add(configuration);
                            }
                            // The manual entry is put in front after the loaded keysets, so it is
                            // index 0 and the stored keysets follow in the order Read() returned
                            // them.
                            SCP80KeySetList.Insert(0, new SCP80(manualkeyset, new SecureChannel80DialogViewModel()));
                            // Marks only the SCP80 radio button, keeping the buttons in step with
                            // the rebuilt view.
                            changeRadioButtonStatus(true, false, false, false);
                        }
                        break;
                    case "SCP81":
                        SecureKeyView = new CatView.SCP81Parameters();
                        SecureKeyView.DataContext = this;
                        SCP81ConfigurationManager scp81Config = new SCP81ConfigurationManager();
                        if (scp81Config.Read() != null)
                        {
                            SCP81KeySetList.Clear();
                            foreach (var configuration in scp81Config.Read())
                            {
                                SCP81KeySetList.Add(configuration);
                            }
                            SCP81KeySetList.Insert(0, new SCP81(manualkeyset, new SecureChannel81DialogViewModel()));
                            changeRadioButtonStatus(false, true, false, false);
                        }
                        break;
                    case "SCP02":
                        SecureKeyView = new CatView.SCP02Parameters();
                        SecureKeyView.DataContext = this;
                        SCP02ConfigurationManager scp02Config = new SCP02ConfigurationManager();
                        if (scp02Config.Read() != null)
                        {
                            SCP02KeySetList.Clear();
                            foreach (var configuration in scp02Config.Read())
                            {
                                SCP02KeySetList.Add(configuration);
                            }
                            // This literal equals manualkeyset, so selecting this row takes the
                            // manual branch in SelectedSCP02Keyset.
                            SCP02KeySetList.Insert(0, new SCP02("Manual Configuration", "", "", "", SCP02_SCPMode.SCP_Mode_15, SCP02_SecurityMode.None, string.Empty));
                            changeRadioButtonStatus(false, false, true, false);
                        }
                        break;
                    case "SCP03":
                        SecureKeyView = new CatView.SCP03Parameters();
                        SecureKeyView.DataContext = this;
                        SCP03ConfigurationManager scp03Config = new SCP03ConfigurationManager();
                        if (scp03Config.Read() != null)
                        {
                            SCP03KeySetList.Clear();
                            foreach (var configuration in scp03Config.Read())
                            {
                                SCP03KeySetList.Add(configuration);
                            }
                            SCP03KeySetList.Insert(0, new SCP03("Manual Configuration", "", "", "", SCP03_SecurityLevel.NoSecurity, string.Empty));
                            changeRadioButtonStatus(false, false, false, true);
                        }
                        break;
                }
            }
        }

        public bool Enable_SIM_SCP
        {
            get
            {
                return m_Enable_SIM_SCP;
            }
            set
            {
                m_Enable_SIM_SCP = value;
                OnPropertyChanged("Enable_SIM_SCP");
            }
        }

        /// <summary>
        /// Set by GetValidationError. An empty string means the last property checked was valid.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return mErrorMessage;
            }
            set
            {
                mErrorMessage = value;
                OnPropertyChanged("ErrorMessage");
            }
        }

        string mViewName;
        public string ViewName
        {
            get
            {
                return mViewName;
            }
            set
            {
                mViewName = value;
                OnPropertyChanged("ViewName");
            }
        }
        #region Constructor

        /// <summary>
        /// Only the view model objects are prepared here; no keyset configuration is read until a
        /// protocol is chosen.
        /// </summary>
        public ExplorerViewModel(MainViewModel mainWindowViewModel)
        {
            this.mainWindowViewModel = mainWindowViewModel;

            // Created before anything else because the keyset setters and ClearVariablesAllValues
            // write into these objects without null checks.
            mSCP03VM = new SecureChannel03DialogViewModel();
            mSCP02VM = new SecureChannel02DialogViewModel();
            mSCP80VM = new SecureChannel80DialogViewModel();
            mSCP81VM = new SecureChannel81DialogViewModel();

            // Fresh lists replace the field initialisers, and each gets its manual entry so a
            // manual option exists before any configuration is loaded.
            SCP02KeySetList = new ObservableCollection<SCP02>();
            SCP03KeySetList = new ObservableCollection<SCP03>();
            SCP80KeySetList = new ObservableCollection<SCP80>();
            SCP81KeySetList = new ObservableCollection<SCP81>();

            SCP81KeySetList.Insert(0, new SCP81(manualkeyset, new SecureChannel81DialogViewModel()));
            SCP80KeySetList.Insert(0, new SCP80(manualkeyset, new SecureChannel80DialogViewModel()));
            SCP02KeySetList.Insert(0, new SCP02(manualkeyset, "", "", "", SCP02_SCPMode.SCP_Mode_15, SCP02_SecurityMode.None, string.Empty));
            SCP03KeySetList.Insert(0, new SCP03(manualkeyset, "", "", "", SCP03_SecurityLevel.NoSecurity, string.Empty));
            // The SCP81 dialog hides its target application AID field on this screen.
            // SetSCP81ParametersOnKeysetSelection also blanks that AID when loading a keyset.
            if(SCP81VM!=null)
            SCP81VM.IsTargetApplicationAIDVisible = false;

            // In SIM mode Enable_SIM_SCP is false; otherwise it keeps its initial true.
            if (ResourceManager.IsSIMMode())
            {
                Enable_SIM_SCP = false;
            }
            ViewName = "ExplorerView";
        }

        #endregion

        /// <summary>
        /// Every caller in this class passes exactly one true, so at most one protocol radio button
        /// is checked.
        /// </summary>
        public void changeRadioButtonStatus(bool SCP80, bool SCP81, bool SCP02, bool SCP03)
        {
            BinIsCheckedrbSCP80 = SCP80;
            BinIsCheckedrbSCP81 = SCP81;
            BinIsCheckedrbSCP02 = SCP02;
            BinIsCheckedrbSCP03 = SCP03;
        }

        #region Scan Command
        
        private ICommand mScanCommand;
        public ICommand ScanCommand
        {
            get
            {
                // Created on first access and cached, so the binding always sees the same command
                // object.
                return mScanCommand ?? (mScanCommand = new DelegateCommand(ExecuteScanCommand, CanExecuteScanCommand));
            }
        }

        private Boolean CanExecuteScanCommand()
        {
            return true;
        }

        /// <summary>
        /// Runs the checks in order and stops at the first failure: reader name, field validation,
        /// the SCP80 POR rule, then a live reader probe. Only after all pass does it navigate to
        /// the card view.
        /// </summary>
        private void ExecuteScanCommand()
        {
            // Get the name of selected cat reader return if not available
            string cardReaderName = ResourceManager.GetCardReaderName();
            // The reader name comes from ResourceManager; an empty or null name ends the scan
            // before anything else is touched.
            if (string.IsNullOrEmpty(cardReaderName))
            {
                Ex.ShowError("Please select card reader.");
                return;
            }

            // Ex.IsSCP81ProtocolSelected is updated before validation, so it reflects the current
            // protocol even when the scan stops later.
            if (SelectedProtocolName == "SCP81")
            {
                Ex.IsSCP81ProtocolSelected = true;
            }
            else
            {
                Ex.IsSCP81ProtocolSelected = false;
            }
            // When the main window has no current content view, nothing is validated and nothing
            // happens.
            if (mainWindowViewModel.ContentControlView != null)
            {
                // ValidateFields has already passed its collected messages to Ex.ShowError when it
                // returns false, so this method only stops.
                if (ValidateFields())
                {
                    // here validation
                    switch (SelectedProtocolName)
                    {
                        case "SCP80":
                            // An SCP80 scan needs the dialog's PORStatus to be
                            // PORStatus.PORRequired; any other status reports an error and stops.
                            if (!PORStatus.PORRequired.Equals(SCP80VM.PORStatus))
                            {
                                Ex.ShowError("Card can not be scanned if the OTA configuration does not requires POR");
                                return;
                            }
                            break;
                        case "SCP02":
                            // Only SCP02 copies its ISD ID into mainWindowViewModel.ISDAID at this
                            // point.
                            mainWindowViewModel.ISDAID = SCP02ISDInstanceID;
                            break;
                        case "SCP03":
                            break;
                    }

                    // The reader must report a card present and accept a connection. Otherwise
                    // TestCardReaderConnection shows the reason and the view is left unchanged.
                    if (!TestCardReaderConnection(cardReaderName))
                    {
                        return;
                    }


                    #region Navigation
                    mainWindowViewModel.ContentControlView = new CardView();

                    // The card view model receives this instance, which carries the chosen
                    // protocol, keyset and dialog values into the scan.
                    mainWindowViewModel.ContentControlView.DataContext = new CardViewModel(mainWindowViewModel, this);
                    #endregion
                }
            }
        }

        #endregion

        #region SelectedProtocol Command

        private ICommand mSelectedProtocolCommand;
        public ICommand SelectedProtocolCommand
        {
            get
            {
                // Cached like the other commands. The parameter is the protocol name passed from
                // the radio button.
                return mSelectedProtocolCommand ?? (mSelectedProtocolCommand = new RelayCommandParameterized(ExecuteSelectedProtocolCommand, CanExecuteSelectedProtocolCommand));
            }
        }

        /// <summary>
        /// Only a non-null parameter enables the command, which ExecuteSelectedProtocolCommand
        /// relies on when it calls parameter.ToString().
        /// </summary>
        private Boolean CanExecuteSelectedProtocolCommand(object parameter)
        {
            if (parameter != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Switches protocol. A change away from an existing choice may be confirmed first; then
        /// all fields are cleared, the view and list are rebuilt, and a default keyset is selected.
        /// </summary>
        private void ExecuteSelectedProtocolCommand(object parameter)
        {
            // The prompt appears only when a protocol was already chosen, the new name differs
            // ignoring case, and ResourceManager.IsDoNotPromptAgain is false.
            if (!string.IsNullOrEmpty(SelectedProtocolName)
                        && !string.Equals(SelectedProtocolName.ToUpper(), parameter.ToString().ToUpper())
                        && !ResourceManager.IsDoNotPromptAgain)
            {
                ConfirmCloseView ConfirmCloseWinow = new ConfirmCloseView();
                ConfirmCloseWinow.ShowDialog();
                // Declining restores the previous protocol's radio button and returns, so no
                // values are cleared and SelectedProtocolName keeps its old value.
                if (!ConfirmCloseViewModel.ConfirmClose)
                {
                        switch (SelectedProtocolName)
                        {
                            case "SCP02":
                                BinIsCheckedrbSCP02 = true;
                                // The explicit notification makes the view reread the flag even if
                                // the setter raised none, re-checking the button the user just
                                // moved away from.
                                OnPropertyChanged("BinIsCheckedrbSCP02");
                                return;
                            case "SCP03":
                                BinIsCheckedrbSCP03 = true;
                                OnPropertyChanged("BinIsCheckedrbSCP03");
                                return;
                            case "SCP80":
                                BinIsCheckedrbSCP80 = true;
                                OnPropertyChanged("BinIsCheckedrbSCP80");
                                return;
                            case "SCP81":
                                BinIsCheckedrbSCP81 = true;
                                OnPropertyChanged("BinIsCheckedrbSCP81");
                                return;
                        }
                }
            }
            // Clearing comes before the protocol and keyset are set. Reversed, the values copied
            // in by the keyset setter below would be wiped again.
            ClearVariablesAllValues(true, true, true, true);
            // The setter rebuilds SecureKeyView and reloads the list for this protocol before a
            // keyset is chosen from it below.
            SelectedProtocolName = parameter.ToString();
            // Read and load default configuration
            switch (SelectedProtocolName)
            {
                case "SCP02":
                    // The list is handed to ResourceManager and its result goes through the
                    // setter, so SCP02VM is filled or cleared to match the chosen entry.
                    SelectedSCP02Keyset = ResourceManager.GetSelectedSCP02Keyset(SCP02KeySetList);
                    break;
                case "SCP03":
                    SelectedSCP03Keyset = ResourceManager.GetSelectedSCP03Keyset(SCP03KeySetList);
                    break;
                case "SCP80":
                    SelectedSCP80Keyset = ResourceManager.GetSelectedSCP80Keyset(SCP80KeySetList);
                    break;
                case "SCP81":
                    SelectedSCP81Keyset = ResourceManager.GetSelectedSCP81Keyset(SCP81KeySetList);
                    break;
            }

            // From here on the scan button is shown; it stays visible for any later protocol
            // change.
            BinScanButtonVisibility = "Visible";

            // #10139 Start
            if (parameter.ToString() == "SCP02" || parameter.ToString() == "SCP03")
            {
                // IsSCPCondition is true only for SCP02 and SCP03, the two protocols that use an
                // ISD ID.
                ResourceManager.IsSCPCondition = true;
            }
            else
            {
                ResourceManager.IsSCPCondition = false;
            }
            // #10139 End
        }

        #endregion

        #region RefreshSCP02KeysetList Command

        public ICommand mRefreshSCP02KeysetListCommand;
        public ICommand RefreshSCP02KeysetListCommand
        {
            get
            {
                return mRefreshSCP02KeysetListCommand ?? (mRefreshSCP02KeysetListCommand = new RelayCommand(ExecuteRefreshSCP02KeysetListCommand));
            }
        }

        /// <summary>
        /// Reloads the SCP02 keysets from SCP02ConfigurationManager. Nothing changes when Read()
        /// returns null.
        /// </summary>
        private void ExecuteRefreshSCP02KeysetListCommand()
        {
            SCP02ConfigurationManager scp02Config = new SCP02ConfigurationManager();
            if (scp02Config.Read() != null)
            {
                SCP02KeySetList.Clear();
                foreach (var configuration in scp02Config.Read())
                {
                    SCP02KeySetList.Add(configuration);
                }
                // The manual row goes back in at index 0, so the list keeps the same shape as
                // after a protocol change.
                SCP02KeySetList.Insert(0, new SCP02("Manual Configuration", "", "", "", SCP02_SCPMode.SCP_Mode_15, SCP02_SecurityMode.None, string.Empty));
                // Notifies on the list property even though the same collection instance was
                // edited in place.
                OnPropertyChanged("SCP02KeySetList");
            }
        }

        #endregion

        #region CreateSCP02keySet Command

        private ICommand mCreateSCP02keySetCommand;
        public ICommand CreateSCP02keySetCommand
        {
            get
            {
                return mCreateSCP02keySetCommand ?? (mCreateSCP02keySetCommand = new DelegateCommand(ExecuteCreateSCP02keySetCommand, CanExecuteCreateSCP02keySetCommand));
            }
        }

        private Boolean CanExecuteCreateSCP02keySetCommand()
        {
            return true;
        }

        /// <summary>
        /// Replaces the main content with the SCP02 configuration screen. Tag holds this explorer
        /// instance on the new view, and the view model is built from the main window view model
        /// only.
        /// </summary>
        private void ExecuteCreateSCP02keySetCommand()
        {
            mainWindowViewModel.ContentControlView = new SCP02ConfigurationView();
            mainWindowViewModel.ContentControlView.Tag = this;
            mainWindowViewModel.ContentControlView.DataContext = new SCP02ConfigurationViewModel(mainWindowViewModel);
        }
        #endregion

        #region CreateSCP03keySet Command
		
		private ICommand mCreateSCP03keySetCommand;
        public ICommand CreateSCP03keySetCommand
        {
            get
            {
                return mCreateSCP03keySetCommand ?? (mCreateSCP03keySetCommand = new DelegateCommand(ExecuteCreateSCP03keySetCommand, CanExecuteCreateSCP03keySetCommand));
            }
        }

        private Boolean CanExecuteCreateSCP03keySetCommand()
        {
            return true;
        }

        private void ExecuteCreateSCP03keySetCommand()
        {
            // Same navigation pattern as for SCP02: the view is created first, Tag receives this
            // instance, then the DataContext is set.
            mainWindowViewModel.ContentControlView = new SCP03ConfigurationView();
            mainWindowViewModel.ContentControlView.Tag = this;
            mainWindowViewModel.ContentControlView.DataContext = new SCP03ConfigurationViewModel(mainWindowViewModel);
        }
		#endregion

        #region CreateSCP80keySet Command

        private ICommand mCreateSCP80keySetCommand;
        public ICommand CreateSCP80keySetCommand
        {
            get
            {
                return mCreateSCP80keySetCommand ?? (mCreateSCP80keySetCommand = new DelegateCommand(ExecuteCreateSCP80keySetCommand, CanExecuteCreateSCP80keySetCommand));
            }
        }

        private Boolean CanExecuteCreateSCP80keySetCommand()
        {
            return true;
        }

        private void ExecuteCreateSCP80keySetCommand()
        {
            // The SCP80 configuration screen is opened with this explorer kept in its Tag.
            mainWindowViewModel.ContentControlView = new SCP80ConfigurationView();
            mainWindowViewModel.ContentControlView.Tag = this;
            mainWindowViewModel.ContentControlView.DataContext = new SCP80ConfigurationViewModel(mainWindowViewModel);
        }

        #endregion

        #region CreateSCP81keySet Command      
		
	    private ICommand mCreateSCP81keySetCommand;
        public ICommand CreateSCP81keySetCommand
        {
            get
            {
                return mCreateSCP81keySetCommand ?? (mCreateSCP81keySetCommand = new DelegateCommand(ExecuteCreateSCP81keySetCommand, CanExecuteCreateSCP81keySetCommand));
            }
        }

        private Boolean CanExecuteCreateSCP81keySetCommand()
        {
            return true;
        }

        private void ExecuteCreateSCP81keySetCommand()
        {
            // The SCP81 configuration screen gets this explorer in its Tag as well.
            mainWindowViewModel.ContentControlView = new SCP81ConfigurationView();
            mainWindowViewModel.ContentControlView.Tag = this;
            mainWindowViewModel.ContentControlView.DataContext = new SCP81ConfigurationViewModel(mainWindowViewModel);
        }
        #endregion

        #region Close Command

        private ICommand mCloseCommand;
        public ICommand CloseCommand
        {
            get
            {
                return mCloseCommand ?? (mCloseCommand = new DelegateCommand(ExecuteCloseCommand, CanExecuteCloseCommand));
            }
        }

        private Boolean CanExecuteCloseCommand()
        {
            return true;
        }

        /// <summary>
        /// Returns to the home screen with a new HomeViewModel. Nothing from this explorer is
        /// passed along.
        /// </summary>
        private void ExecuteCloseCommand()
        {
            mainWindowViewModel.ContentControlView = new HomeView();
            mainWindowViewModel.ContentControlView.DataContext = new HomeViewModel();
        }

        #endregion

        /// <summary>
        /// Check if Card Reader is Connected
        /// </summary>
        /// <param name="cardReaderName"></param>
        /// <returns></returns>
        private Boolean TestCardReaderConnection(string cardReaderName)
        {
            // The connection is only a probe: it is opened and then always closed in the finally
            // block. No card handle survives past this method.
            ISmartCardIO smartCardIO = null;
            try
            {
                // The reader is opened with the T0 protocol from the smart card library.
                smartCardIO = new SmartCardIO(cardReaderName, Protocols.T0);

                bool mediainpresent;
                bool readerInUse;
                // Both flags come from the reader status; only mediainpresent decides the result,
                // and readerInUse is not consulted.
                smartCardIO.GetReaderStatus(out mediainpresent, out readerInUse);

                if (mediainpresent)
                {
                    // A successful ConnectCard returns true, but the finally block still
                    // disconnects before the caller continues.
                    smartCardIO.ConnectCard();
                    return true;
                }

                // Reached when the reader reports no card; the user is asked to reconnect or
                // re-insert.
                Ex.ShowError("Please connect the smart card reader/re-insert the smart card in card reader.");
                return false;
            }
            catch (SmartcardException smartCardException)
            {
                // Only SmartcardException is turned into a message and false. Other exception
                // types leave the method after the finally block has run.
                Ex.ShowError(smartCardException.Message + "\nPlease connect the smart card reader/re-insert the smart card in card reader.");
                return false;
            }
            finally
            {
                // smartCardIO stays null if the constructor threw, so disconnect is attempted only
                // for an opened reader.
                if (smartCardIO != null)
                {
                    // close connection once done
                    smartCardIO.DisconnectCard();
                    smartCardIO = null;
                }
            }
        }

        /// <summary>
        /// flag is true when the manual entry was selected. Then the SCP02 fields return to blank
        /// keys, key version "00", SCP_Mode_15 and no security; otherwise every field is copied
        /// from mSelectedSCP02Keyset.
        /// </summary>
        private void SetSCP02ParametersOnKeysetSelection(bool flag)
        {
            if (flag)
            {
                SCP02VM.ENC = string.Empty;
                SCP02VM.KEK = string.Empty;
                SCP02VM.KeyVersion = "00";
                SCP02VM.MAC = string.Empty;
                SCP02VM.SCP_Mode = SCP02_SCPMode.SCP_Mode_15;
                SCP02VM.Security_Mode = SCP02_SecurityMode.None;
            }
            else
            {
                // Reads the backing field, which the setter has just assigned, so these are the
                // values of the keyset being selected.
                SCP02VM.ENC = mSelectedSCP02Keyset.ENC;
                SCP02VM.KEK = mSelectedSCP02Keyset.KEK;
                SCP02VM.KeyVersion = mSelectedSCP02Keyset.Key_Version;
                SCP02VM.MAC = mSelectedSCP02Keyset.MAC;
                SCP02VM.SCP_Mode = mSelectedSCP02Keyset.SCP_Mode;
                SCP02VM.Security_Mode = mSelectedSCP02Keyset.Security_Mode;
            }
            // One notification for the whole SCP02VM object after all six fields are set.
            RaisePropertyChanged("SCP02VM");
        }

        private void SetSCP03ParametersOnKeysetSelection(bool flag)
        {
            if (flag)
            {
                //Bug#1236379: When manual config selected after LoadConfig SCP03, the fields are not blank
                SCP03VM.ENC = string.Empty;
                SCP03VM.DEK = string.Empty;
                SCP03VM.MAC = string.Empty;
                SCP03VM.SecurityLevel = SCP03_SecurityLevel.NoSecurity;
                SCP03VM.KeyVersion = "00";
            }
            else
            {
                // mSelectedSCP03Keyset.keyVersion is never empty here, because the
                // SelectedSCP03Keyset setter has already defaulted it to "00".
                SCP03VM.ENC = mSelectedSCP03Keyset.ENC;
                SCP03VM.DEK = mSelectedSCP03Keyset.DEK;
                SCP03VM.MAC = mSelectedSCP03Keyset.MAC;
                SCP03VM.SecurityLevel = mSelectedSCP03Keyset.SecurityLevel;
                // Bug#1201607: keyversion is not disabled while manual entry
                SCP03VM.KeyVersion = mSelectedSCP03Keyset.keyVersion;
            }
            RaisePropertyChanged("SCP03VM");
        }

        /// <summary>
        /// For a stored keyset, the OTA values go into SCP81VM.SCP80VM and the bearer, transport,
        /// PSK and admin values into SCP81VM itself.
        /// </summary>
        private void SetSCP81ParametersOnKeysetSelection(bool flag)
        {
            if (flag)
            {
                SCP81VM.ClearValues();
            }
            else
            {
                // The nested SCP80VM holds the OTA security part of an SCP81 keyset: cipher, POR,
                // KIC/KID algorithms, keys, TAR and SPI.
                SCP81VM.SCP80VM.CipherMode = mSelectedSCP81Keyset.CipherMode;
                SCP81VM.SCP80VM.PORStatus = mSelectedSCP81Keyset.PORStatus;
                SCP81VM.SCP80VM.PORSecurity = mSelectedSCP81Keyset.PORSecurity;
                SCP81VM.SCP80VM.PORResponseMessageTypeDeliver = mSelectedSCP81Keyset.PORResponseMessageTypeDeliver;
                SCP81VM.SCP80VM.PORResponseMessageType = mSelectedSCP81Keyset.PORResponseMessageType;
                SCP81VM.SCP80VM.CipherMode = mSelectedSCP81Keyset.CipherMode;
                SCP81VM.SCP80VM.KICAlgoMode = mSelectedSCP81Keyset.KICAlgoMode;
                SCP81VM.SCP80VM.KICAlgoKeyIndex = mSelectedSCP81Keyset.KICAlgoKeyIndex;

                SCP81VM.SCP80VM.IntegrityMode = mSelectedSCP81Keyset.IntegrityMode;
                SCP81VM.SCP80VM.KIDAlgoMode = mSelectedSCP81Keyset.KIDAlgoMode;
                SCP81VM.SCP80VM.KIDAlgokeyIndex = mSelectedSCP81Keyset.KIDAlgokeyIndex;

                SCP81VM.SCP80VM.MACLengthMode = mSelectedSCP81Keyset.MACLengthMode;
                SCP81VM.SCP80VM.CRCMode = mSelectedSCP81Keyset.CRCMode;

                SCP81VM.SCP80VM.KeyLengthKIC = mSelectedSCP81Keyset.KeyLengthKIC;
                SCP81VM.SCP80VM.KeyLengthKID = mSelectedSCP81Keyset.KeyLengthKID;

                SCP81VM.SCP80VM.KIC = mSelectedSCP81Keyset.KIC;
                SCP81VM.SCP80VM.KID = mSelectedSCP81Keyset.KID;
                SCP81VM.SCP80VM.TAR = mSelectedSCP81Keyset.TAR;
                SCP81VM.SCP80VM.TxtKICLength = mSelectedSCP81Keyset.TxtKICLength;
                SCP81VM.SCP80VM.TxtKIDLength = mSelectedSCP81Keyset.TxtKIDLength;
                SCP81VM.SCP80VM.SPI = mSelectedSCP81Keyset.SPI;
                SCP81VM.SCP80VM.KeyKIC = mSelectedSCP81Keyset.KeyKIC;
                SCP81VM.SCP80VM.KeyKID = mSelectedSCP81Keyset.KeyKID;

                SCP81VM.SCP80VM.CommandDataFormat = mSelectedSCP81Keyset.CommandDataFormat;

                // From here on the values are the SCP81-specific bearer, network, TLS PSK and
                // admin settings kept directly on SCP81VM.
                SCP81VM.BearerDescriptionType = mSelectedSCP81Keyset.BearerDescriptionType;
                SCP81VM.TransportProtocolType = mSelectedSCP81Keyset.TransportProtocolType;
                SCP81VM.IPType = mSelectedSCP81Keyset.IPType;
                SCP81VM.BearerDescriptionParameter = mSelectedSCP81Keyset.BearerDescriptionParameter;
                SCP81VM.BearerParameterMaxLength = mSelectedSCP81Keyset.BearerParameterMaxLength;
                SCP81VM.BufferSize = mSelectedSCP81Keyset.BufferSize;
                SCP81VM.NetworkAccessName = mSelectedSCP81Keyset.NetworkAccessName;
                SCP81VM.PortNumber = mSelectedSCP81Keyset.PortNumber;
                SCP81VM.IpAddress = mSelectedSCP81Keyset.IpAddress;
                SCP81VM.UserLogin = mSelectedSCP81Keyset.UserLogin;
                SCP81VM.Password = mSelectedSCP81Keyset.Password;
                SCP81VM.PSKIdentity = mSelectedSCP81Keyset.PSKIdentity;
                SCP81VM.PSKTLSKey = mSelectedSCP81Keyset.PSKTLSKey;
                SCP81VM.KeyVersion = mSelectedSCP81Keyset.KeyVersion;

                SCP81VM.AdminHost = mSelectedSCP81Keyset.AdminHost;
                SCP81VM.AdminURI = mSelectedSCP81Keyset.AdminURI;
                SCP81VM.AgentID = mSelectedSCP81Keyset.AgentID;
                SCP81VM.CipherSuites = mSelectedSCP81Keyset.CipherSuites;
                SCP81VM.ChannelID = mSelectedSCP81Keyset.ChannelID;
                // The target application AID is not taken from the keyset; it is always blanked
                // when a stored SCP81 keyset is loaded.
                SCP81VM.TargetApplicationAID = string.Empty;
            }
            RaisePropertyChanged("SCP81VM");
        }

        /// <summary>
        /// Manual selection delegates clearing to SCP80VM.ClearValues. Any other keyset has each of
        /// its OTA fields copied across, including POR settings that ExecuteScanCommand later
        /// checks.
        /// </summary>
        private void SetSCP80ParametersOnKeysetSelection(bool flag)
        {

            if (flag)
            {
                SCP80VM.ClearValues();
            }
            else
            {
                SCP80VM.CipherMode = mSelectedSCP80Keyset.CipherMode;
                SCP80VM.CounterMode = mSelectedSCP80Keyset.CounterMode;
                SCP80VM.CRCMode = mSelectedSCP80Keyset.CRCMode;
                SCP80VM.IntegrityMode = mSelectedSCP80Keyset.IntegrityMode;
                SCP80VM.KeyKIC = mSelectedSCP80Keyset.KeyKIC;
                SCP80VM.KeyKID = mSelectedSCP80Keyset.KeyKID;
                SCP80VM.KeyLengthKIC = mSelectedSCP80Keyset.KeyLengthKIC;
                SCP80VM.KeyLengthKID = mSelectedSCP80Keyset.KeyLengthKID;
                SCP80VM.KIC = mSelectedSCP80Keyset.KIC;
                SCP80VM.KICAlgoKeyIndex = mSelectedSCP80Keyset.KICAlgoKeyIndex;
                SCP80VM.KICAlgoMode = mSelectedSCP80Keyset.KICAlgoMode;
                SCP80VM.KID = mSelectedSCP80Keyset.KID;
                SCP80VM.KIDAlgokeyIndex = mSelectedSCP80Keyset.KIDAlgokeyIndex;
                SCP80VM.KIDAlgoMode = mSelectedSCP80Keyset.KIDAlgoMode;
                SCP80VM.MACLengthMode = mSelectedSCP80Keyset.MACLengthMode;
                SCP80VM.PORResponseMessageType = mSelectedSCP80Keyset.PORResponseMessageType;
                SCP80VM.PORResponseMessageTypeDeliver = mSelectedSCP80Keyset.PORResponseMessageTypeDeliver;
                SCP80VM.PORSecurity = mSelectedSCP80Keyset.PORSecurity;
                // The copied PORStatus decides whether ScanCommand accepts an SCP80 scan; only
                // PORStatus.PORRequired passes.
                SCP80VM.PORStatus = mSelectedSCP80Keyset.PORStatus;
                SCP80VM.SPI = mSelectedSCP80Keyset.SPI;
                SCP80VM.TAR = mSelectedSCP80Keyset.TAR;
                SCP80VM.TxtKICLength = mSelectedSCP80Keyset.TxtKICLength;
                SCP80VM.TxtKIDLength = mSelectedSCP80Keyset.TxtKIDLength;
                SCP80VM.CommandDataFormat = mSelectedSCP80Keyset.CommandDataFormat;
            }
            RaisePropertyChanged("SCP80VM");
        }
        /// <summary>
        /// Method to clear Secure Channel Variables when manual configuration is selected. This fix is to bind the Control Variables with variables.
        /// Issue with multiple declaration of Secure Channel Control.
        /// </summary>
        private void ClearVariablesAllValues(bool SCP80, bool SCP81, bool SCP02, bool SCP03)
        {
            // Each flag selects one protocol to reset. ExecuteSelectedProtocolCommand passes true
            // for all four on every protocol change.
            if (SCP80)
            {
                SCP80VM.ClearValues();
            }
            if (SCP81)
            {
                SCP81VM.ClearValues();
            }
            if (SCP02)
            {
                SCP02VM.ENC = "";
                SCP02VM.MAC = "";
                SCP02VM.KEK = "";
                // Goes through the SCP02ISDInstanceID setter, so the default AID is normalised by
                // VerifyHex like typed input.
                SCP02ISDInstanceID = GetDefaultAID();
                SCP02VM.Security_Mode = SCP02_SecurityMode.None;
                SCP02VM.KeyVersion = "00";
                SCP02VM.SCP_Mode = SCP02_SCPMode.SCP_Mode_15;
            }
            if (SCP03)
            {
                SCP03VM.ENC = "";
                SCP03VM.MAC = "";
                SCP03VM.DEK = "";
                SCP03VM.SecurityLevel = SCP03_SecurityLevel.NoSecurity;
                SCP03VM.KeyVersion = "00";
                SCP03ISDInstanceID = GetDefaultAID();
            }

        }

        /// <summary>
        /// Returns the "DefaultAID" value of the "General" configuration group, or an empty string
        /// when either the entry or its value is missing.
        /// </summary>
        private string GetDefaultAID()
        {
            Configuration configuration = ConfigurationManager.GetConfiguration("General", "DefaultAID");
            // An empty result leaves the ISD ID blank, which ValidateFields then rejects as
            // shorter than 14 characters.
            if (configuration == null || configuration.Value == null)
                return string.Empty;

            return configuration.Value;
        }

        /// <summary>
        /// Collects every failure into one message shown once at the end. Each failed check appends
        /// a line and clears returnFlag, and the dialog view models add their own checks through
        /// the same ref arguments.
        /// </summary>
        private Boolean ValidateFields()
        {
            #region AID,Key Validation
            // A local builder, so messages from an earlier call never carry over.
            StringBuilder errorMessage = new StringBuilder();
            Boolean returnFlag = true;

            // Only the branch for the current protocol runs. With an empty protocol name no branch
            // matches and the method returns true.
            if (mSelectedProtocolName.Trim() == "SCP02")
            {
                // ValidateControls
                if (mSelectedSCP02Keyset == null || String.IsNullOrEmpty(mSelectedSCP02Keyset.Name))
                {
                    errorMessage.AppendLine("Please select SCP02 Configuration.");
                    returnFlag = false;
                }

                // The ISD ID is space-separated hex. "11 22 33 44 55" is 14 characters for 5 bytes
                // and 16 bytes take 47 characters, hence the bounds. "11 22 33 44 55 6" has 16
                // characters but 11 digits, so the odd-digit test rejects it.
                if (string.IsNullOrEmpty(mSCP02ISDInstanceID)
                    || mSCP02ISDInstanceID.Length < 14
                    || mSCP02ISDInstanceID.Length > 47
                    || ((mSCP02ISDInstanceID.Trim().Replace(" ", "").Length % 2) == 1))
                {
                    errorMessage.AppendLine("Please enter 5-16 bytes ISD/SD ID.");
                    returnFlag = false;
                }
                // Key fields are validated only once a named keyset is selected; the manual entry
                // counts as named.
                if (mSelectedSCP02Keyset != null && !String.IsNullOrEmpty(mSelectedSCP02Keyset.Name))
                {
                    SCP02VM.ValidateFields(ref returnFlag, ref errorMessage);
                }
            }

            if (mSelectedProtocolName.Trim() == "SCP03")
            {
                if (mSelectedSCP03Keyset == null || string.IsNullOrEmpty(mSelectedSCP03Keyset.Name))
                {
                    errorMessage.AppendLine("Please select SCP03 Configuration.");
                    returnFlag = false;
                }

                if (string.IsNullOrEmpty(mSCP03ISDInstanceID)
                    || mSCP03ISDInstanceID.Length < 14
                    || mSCP03ISDInstanceID.Length > 47
                    || ((mSCP03ISDInstanceID.Trim().Replace(" ", "").Length % 2) == 1))
                {
                    errorMessage.AppendLine("Please enter 5-16 bytes ISD/SD ID.");
                    returnFlag = false;
                }
                //Bug#1201607: while click on Scan after manual config keyver is not disabled
                if (mSelectedSCP03Keyset != null && !string.IsNullOrEmpty(mSelectedSCP03Keyset.Name))
                {
                    SCP03VM.ValidateFields(ref returnFlag, ref errorMessage);
                }

                
            }

            if (mSelectedProtocolName.Trim() == "SCP80")
            {
                if (mSelectedSCP80Keyset == null)
                {
                    errorMessage.AppendLine("Please select SCP80 Configuration.");
                    returnFlag = false;
                }
                // Checks the shared retained counter through CurrentCounter. 14 characters is 5
                // bytes written as "00 00 00 00 00".
                if ((string.IsNullOrEmpty(MainViewModel.retainedValueOfScp80Counter.ToString()))
                    || CurrentCounter.Length < 14)
                {
                    errorMessage.AppendLine("Please enter correct 5 byte current counter value.");
                    returnFlag = false;
                }
                if (mSelectedSCP80Keyset != null)
                {
                    // SCP80VM.ValidateFields can add further lines and set returnFlag false
                    // through the ref parameters.
                    SCP80VM.ValidateFields(ref returnFlag, ref errorMessage);
                }
            }

            if (mSelectedProtocolName.Trim() == "SCP81")
            {
                if (mSelectedSCP81Keyset == null)
                {
                    errorMessage.AppendLine("Please select SCP81 Configuration.");
                    returnFlag = false;
                }
                // The SCP81 branch uses the same retained counter as SCP80, not CurrentCounter81.
                if ((string.IsNullOrEmpty(MainViewModel.retainedValueOfScp80Counter.ToString()))
                    || CurrentCounter.Length < 14)
                {
                    errorMessage.AppendLine("Please enter correct 5 byte current counter value.");
                    returnFlag = false;
                }
                if (mSelectedSCP81Keyset != null)
                {
                    // SCP81VM.ValidateFields adds its own messages through the same ref arguments.
                    SCP81VM.ValidateFields(ref returnFlag, ref errorMessage);
                }
            }

            // All messages go to Ex.ShowError in one call, one line per failed check.
            if (errorMessage.Length > 0)
            {
                Ex.ShowError(errorMessage.ToString());
            }
            return returnFlag;
            #endregion
        }

        /// <summary>
        /// Checks one property by name and stores the message in ErrorMessage as well as returning
        /// it. Unlisted property names give an empty string.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            var error = string.Empty;
            switch (propertyName)
            {
                case "SelectedSCP02Keyset":
                    if (SelectedSCP02Keyset == null || string.IsNullOrEmpty(SelectedSCP02Keyset.Name))
                        error = "Please select SCP02 Configuration";
                    break;
                case "SCP02ISDInstanceID":
                    // Same rule as ValidateFields: 14 to 47 characters and an even number of hex
                    // digits once spaces are removed.
                    if (string.IsNullOrEmpty(mSCP02ISDInstanceID) || mSCP02ISDInstanceID.Length < 14
                               || mSCP02ISDInstanceID.Length > 47 || ((mSCP02ISDInstanceID.Trim().Replace(" ", "").Length % 2) == 1))
                        error = "Please enter 5-16 bytes ISD/SD ID";
                    break;
                case "SelectedSCP03Keyset":
                    if (SelectedSCP03Keyset == null || string.IsNullOrEmpty(SelectedSCP03Keyset.Name))
                        error = "Please select SCP03 Configuration";
                    break;
                case "SCP03ISDInstanceID":
                    if (string.IsNullOrEmpty(mSCP03ISDInstanceID) || mSCP03ISDInstanceID.Length < 14
                        || mSCP03ISDInstanceID.Length > 47 || ((mSCP03ISDInstanceID.Trim().Replace(" ", "").Length % 2) == 1))
                        error = "Please enter 5-16 bytes ISD/SD ID";
                    break;
                case "SelectedSCP80Keyset":
                    if (SelectedSCP80Keyset == null || string.IsNullOrEmpty(SelectedSCP80Keyset.Name))
                        error = "Please select SCP80 Configuration";
                    break;
                // Reads the static retained counter, so this result reflects the shared value
                // rather than a field of this instance.
                case "CurrentCounter":
                    if ((string.IsNullOrEmpty(MainViewModel.retainedValueOfScp80Counter.ToString()))
                            || CurrentCounter.Length < 14)
                        error = "Please enter correct 5 byte current counter value.";
                    break;
                case "SelectedSCP81Keyset":
                    if (SelectedSCP81Keyset == null || string.IsNullOrEmpty(SelectedSCP81Keyset.Name))
                        error = "Please select SCP81 Configuration";
                    break;
                // Applies the 14-character minimum to the SCP81 counter, which CurrentCounter81
                // initialises to exactly that length.
                case "CurrentCounter81":
                    if ((string.IsNullOrEmpty(mCurrentCounter81.ToString()))
                            || CurrentCounter81.Length < 14)
                        error = "Please enter correct 5 byte current counter value.";
                    break;
                // mPSKTLSKey is checked after trimming. Blank text gives the "enter" message;
                // otherwise the digits without spaces must be an even count of at least two, so
                // "A" or "ABC" fail and "AB" passes.
                case "PSKTLSKey":
                    if (String.IsNullOrEmpty(mPSKTLSKey.Trim()))
                    {
                        error = "Please enter PSK TLS Key.";
                    }
                    else if (((mPSKTLSKey.Trim().Replace(" ", "").Length % 2) == 1)
                                || mPSKTLSKey.Trim().Replace(" ", "").Length < 2)
                    {
                        error = "PSK TLS Key should be 1-64 bytes.";
                    }
                    break;
            }
            // Storing the result also raises the ErrorMessage notification for any bound display.
            ErrorMessage = error;
            return ErrorMessage;
        }
        #endregion





    }
}
