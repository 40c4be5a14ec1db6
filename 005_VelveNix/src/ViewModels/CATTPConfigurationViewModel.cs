/*
 * Backs a screen that edits, stores, imports and exports named keysets of channel and
 * secure-channel settings. On construction it reads the saved keysets into a dictionary keyed by
 * name, fills any missing OTA values from the primary ones, and builds the commands. Choosing a
 * keyset copies its values into CATTPVM and its two nested SCP80 view models. Save and Export
 * validate, then build a CATTP from Name and CATTPVM, and Save, update and Delete write the whole
 * dictionary back through CATTPConfigurationManager. The IsUiChange flags on the main window view
 * model and the three nested view models track unsaved edits: load, import and clear reset them,
 * and GoBack reads them to decide whether to ask before leaving.
 */
using VelveNix.Common;
using VelveNix.Common.Controls;
using VelveNix.Exceptions;
using VelveNix.Models.Configurations;
using VelveNix.Service;
using VelveNix.ViewModel;
using VelveNix.ViewModel.Base;
using VelveNix.Views;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Windows.Input;

namespace VelveNix.ViewModels
{
    /// <summary>
    /// Holds no keyset objects of its own beyond the Keysets dictionary; the editable values live
    /// in CATTPVM and its nested view models, and a CATTP is only built from them when saving or
    /// exporting.
    /// </summary>
    public class CATTPConfigurationViewModel : BaseViewModel
    {
        #region Declaration and initialization

        /// <summary>
        /// Backing field for CATTPVM, created once in the constructor and replaceable only through
        /// the CATTPVM setter.
        /// </summary>
        SecureChannelCATTPDialogViewModel mCATTPVM;
        /// <summary>
        /// First of the optional collections passed to the constructor, or null when none was
        /// passed; when set, GoBack returns to a LoaderView built from it instead of to the
        /// configurations view.
        /// </summary>
        private ObservableCollection<object> TreeObject;

        #endregion

        #region Constructor
        /// <summary>
        /// Shared main window view model; this class sets its IsUiChange flag and replaces its
        /// ContentControlView when navigating back.
        /// </summary>
        MainWindowViewModel mainWindowViewModel;
        #region Constructor
        /// <summary>
        /// The params array can be empty; only its first element is kept, and any further ones are
        /// ignored.
        /// </summary>
        public CATTPConfigurationViewModel(MainWindowViewModel mainWindowViewModel, params ObservableCollection<object>[] treeview)
        {
            this.mainWindowViewModel = mainWindowViewModel;
            mCATTPVM = new SecureChannelCATTPDialogViewModel();
            ExportCommand = new DelegateCommand(DoExport);
            ImportCommand = new DelegateCommand(DoImport);
            SaveCommand = new DelegateCommand(DoSave);
            ClearCommand = new DelegateCommand(DoClear);
            // Delete is enabled only while SelectedKeyset is non-null; the SelectedKeyset setter
            // raises RaiseCanExecuteChanged so the button follows the selection.
            DeleteCommand = new DelegateCommand(DoDelete, CanDoDelete);
            LoadKeysets();
            // A call with no extra arguments gives an empty array, so TreeObject stays null and
            // GoBack takes the configurations-view path.
            if (treeview.Count() > 0)
            {
                TreeObject = treeview[0];
            }
            // Reset after the keysets are loaded, so the new screen starts with no unsaved edits,
            // whatever the shared main window flag held before.
            mainWindowViewModel.IsUiChange = false;
            CATTPVM.IsUiChange = false;
            CATTPVM.SCP80VM.IsUiChange = false;
            CATTPVM.OTA_SCP80VM.IsUiChange = false;
        }
        #endregion
        #endregion
        /// <summary>
        /// Bound by the view; each one is assigned once in the constructor.
        /// </summary>
        public DelegateCommand ExportCommand { get; set; }
        public DelegateCommand ImportCommand { get; set; }
        public DelegateCommand SaveCommand { get; set; }
        public DelegateCommand ClearCommand { get; set; }
        public DelegateCommand DeleteCommand { get; set; }

        #region public Functions
        /// <summary>
        /// Starts as an empty string; ValidateFields and GetValidationError call Trim on it.
        /// </summary>
        private string mName = "";
        private ICommand mGoBackCommand = null;
        /// <summary>
        /// Created on the first get and the same instance is returned afterwards.
        /// </summary>
        public ICommand GoBackCommand
        {
            get
            {
                if (mGoBackCommand == null)
                    mGoBackCommand = new DelegateCommand(ExecuteGoBackCommand, CanExecuteGoBackCommand);
                return mGoBackCommand;
            }

        }

        /// <summary>
        /// Setting a new instance raises a change so bindings move to it; the constructor's direct
        /// field write raises nothing.
        /// </summary>
        public SecureChannelCATTPDialogViewModel CATTPVM
        {
            get { return mCATTPVM; }
            set
            {
                mCATTPVM = value;
                OnPropertyChanged("CATTPVM");
            }
        }

        /// <summary>
        /// Bound to the name box; the value is also the dictionary key used by Save.
        /// </summary>
        public string Name
        {
            get { return mName; }
            set
            {
                if (value != mName)
                {
                    SetProperty(ref mName, value);
                    OnPropertyChanged("Name");
                    // Any real change to the name marks the main window as edited, including
                    // changes made by selecting, importing or clearing; DoImport and ClearFields
                    // reset the flag after their own writes, while the SelectedKeyset setter does
                    // not.
                    mainWindowViewModel.IsUiChange = true;
                }
            }
        }

        /// <summary>
        /// Holds the key of the chosen keyset in Keysets, or null after ClearFields, DoImport or
        /// DoDelete.
        /// </summary>
        private string m_SelectedKeyset = "";
        /// <summary>
        /// A null value skips all copying and only stores the selection and refreshes the Delete
        /// command.
        /// </summary>
        public string SelectedKeyset
        {
            get
            {
                return m_SelectedKeyset;
            }
            set
            {
                if (value != null)
                {
                    // A non-null value that is not a key in Keysets makes the indexer throw
                    // KeyNotFoundException before anything is copied.
                    CATTP _selectedKeyset = Keysets[value];
                    Name = _selectedKeyset.Name;
                    Name = _selectedKeyset.Name;
                    // Channel values go onto CATTPVM itself; the secure-channel values below go
                    // onto its nested SCP80VM and OTA_SCP80VM.
                    CATTPVM.ChannelID = _selectedKeyset.ChannelID;
                    CATTPVM.CommandDetail = _selectedKeyset.CommandDetail;
                    CATTPVM.DeviceIdentity = _selectedKeyset.DeviceIdentity;
                    CATTPVM.AlphaIdentifier = _selectedKeyset.AlphaIdentifier;
                    CATTPVM.BearerDescription = _selectedKeyset.BearerDescription;
                    CATTPVM.BufferSize = _selectedKeyset.BufferSize;
                    CATTPVM.NetworkAccessName = _selectedKeyset.NetworkAccessName;
                    CATTPVM.OtherAddress = _selectedKeyset.OtherAddress;
                    CATTPVM.UserLogin = _selectedKeyset.UserLogin;
                    CATTPVM.Password = _selectedKeyset.Password;
                    CATTPVM.TransportLevel = _selectedKeyset.TransportLevel;
                    CATTPVM.DataDestinationAddress = _selectedKeyset.DataDestinationAddress;
                    CATTPVM.TextAttribute = _selectedKeyset.TextAttribute;
                    CATTPVM.FrameIdentifier = _selectedKeyset.FrameIdentifier;
                    CATTPVM.DestinationPort = _selectedKeyset.DestinationPort;
                    CATTPVM.MaxSDUSize = _selectedKeyset.MaxSDUSize;
                    CATTPVM.InitialSequenceNumber = _selectedKeyset.InitialSequenceNumber;
                    CATTPVM.IdentificationData = _selectedKeyset.IdentificationData;

                    // Primary secure-channel values always go to SCP80VM.
                    CATTPVM.SCP80VM.CounterMode = _selectedKeyset.CounterMode;
                    CATTPVM.SCP80VM.PORStatus = _selectedKeyset.PORStatus;
                    CATTPVM.SCP80VM.PORSecurity = _selectedKeyset.PORSecurity;
                    CATTPVM.SCP80VM.PORResponseMessageTypeDeliver = _selectedKeyset.PORResponseMessageTypeDeliver;
                    CATTPVM.SCP80VM.PORResponseMessageType = _selectedKeyset.PORResponseMessageType;

                    CATTPVM.SCP80VM.CipherMode = _selectedKeyset.CipherMode;
                    CATTPVM.SCP80VM.KICAlgoMode = _selectedKeyset.KICAlgoMode;
                    CATTPVM.SCP80VM.KICAlgoKeyIndex = _selectedKeyset.KICAlgoKeyIndex;
                    CATTPVM.SCP80VM.IntegrityMode = _selectedKeyset.IntegrityMode;
                    CATTPVM.SCP80VM.KIDAlgoMode = _selectedKeyset.KIDAlgoMode;
                    CATTPVM.SCP80VM.KIDAlgokeyIndex = _selectedKeyset.KIDAlgokeyIndex;
                    CATTPVM.SCP80VM.MACLengthMode = _selectedKeyset.MACLengthMode;
                    CATTPVM.SCP80VM.CRCMode = _selectedKeyset.CRCMode;
                    CATTPVM.SCP80VM.KeyLengthKIC = _selectedKeyset.KeyLengthKIC;
                    CATTPVM.SCP80VM.KeyLengthKID = _selectedKeyset.KeyLengthKID;
                    CATTPVM.SCP80VM.KIC = _selectedKeyset.KIC;
                    CATTPVM.SCP80VM.KID = _selectedKeyset.KID;
                    CATTPVM.SCP80VM.TAR = _selectedKeyset.TAR;
                    CATTPVM.SCP80VM.TxtKICLength = _selectedKeyset.TxtKICLength;
                    CATTPVM.SCP80VM.TxtKIDLength = _selectedKeyset.TxtKIDLength;
                    CATTPVM.SCP80VM.SPI = _selectedKeyset.SPI;
                    CATTPVM.SCP80VM.KeyKIC = _selectedKeyset.KeyKIC;
                    CATTPVM.SCP80VM.KeyKID = _selectedKeyset.KeyKID;
                    CATTPVM.SCP80VM.CommandDataFormat = _selectedKeyset.CommandDataFormat;

                    // An empty OTA_SPI makes the OTA panel show the primary values. For a keyset
                    // read by LoadKeysets this only happens when SPI was also empty, because
                    // loading already copied SPI into OTA_SPI.
                    if (string.IsNullOrEmpty(_selectedKeyset.OTA_SPI))
                    {
                        CATTPVM.OTA_SCP80VM.CounterMode = _selectedKeyset.CounterMode;
                        CATTPVM.OTA_SCP80VM.PORStatus = _selectedKeyset.PORStatus;
                        CATTPVM.OTA_SCP80VM.PORSecurity = _selectedKeyset.PORSecurity;
                        CATTPVM.OTA_SCP80VM.PORResponseMessageTypeDeliver = _selectedKeyset.PORResponseMessageTypeDeliver;
                        CATTPVM.OTA_SCP80VM.PORResponseMessageType = _selectedKeyset.PORResponseMessageType;

                        CATTPVM.OTA_SCP80VM.CipherMode = _selectedKeyset.CipherMode;
                        CATTPVM.OTA_SCP80VM.KICAlgoMode = _selectedKeyset.KICAlgoMode;
                        CATTPVM.OTA_SCP80VM.KICAlgoKeyIndex = _selectedKeyset.KICAlgoKeyIndex;
                        CATTPVM.OTA_SCP80VM.IntegrityMode = _selectedKeyset.IntegrityMode;
                        CATTPVM.OTA_SCP80VM.KIDAlgoMode = _selectedKeyset.KIDAlgoMode;
                        CATTPVM.OTA_SCP80VM.KIDAlgokeyIndex = _selectedKeyset.KIDAlgokeyIndex;
                        CATTPVM.OTA_SCP80VM.MACLengthMode = _selectedKeyset.MACLengthMode;
                        CATTPVM.OTA_SCP80VM.CRCMode = _selectedKeyset.CRCMode;
                        CATTPVM.OTA_SCP80VM.KeyLengthKIC = _selectedKeyset.KeyLengthKIC;
                        CATTPVM.OTA_SCP80VM.KeyLengthKID = _selectedKeyset.KeyLengthKID;
                        CATTPVM.OTA_SCP80VM.KIC = _selectedKeyset.KIC;
                        CATTPVM.OTA_SCP80VM.KID = _selectedKeyset.KID;
                        CATTPVM.OTA_SCP80VM.TAR = _selectedKeyset.TAR;
                        CATTPVM.OTA_SCP80VM.TxtKICLength = _selectedKeyset.TxtKICLength;
                        CATTPVM.OTA_SCP80VM.TxtKIDLength = _selectedKeyset.TxtKIDLength;
                        CATTPVM.OTA_SCP80VM.SPI = _selectedKeyset.SPI;
                        CATTPVM.OTA_SCP80VM.KeyKIC = _selectedKeyset.KeyKIC;
                        CATTPVM.OTA_SCP80VM.KeyKID = _selectedKeyset.KeyKID;
                        CATTPVM.OTA_SCP80VM.CommandDataFormat = _selectedKeyset.CommandDataFormat;
                    }
                    else
                    {
                        // A keyset with its own OTA_SPI gets every OTA field from the matching
                        // OTA_ property, even when some of those are empty.
                        CATTPVM.OTA_SCP80VM.CounterMode = _selectedKeyset.OTA_CounterMode;
                        CATTPVM.OTA_SCP80VM.PORStatus = _selectedKeyset.OTA_PORStatus;
                        CATTPVM.OTA_SCP80VM.PORSecurity = _selectedKeyset.OTA_PORSecurity;
                        CATTPVM.OTA_SCP80VM.PORResponseMessageTypeDeliver = _selectedKeyset.OTA_PORResponseMessageTypeDeliver;
                        CATTPVM.OTA_SCP80VM.PORResponseMessageType = _selectedKeyset.OTA_PORResponseMessageType;

                        CATTPVM.OTA_SCP80VM.CipherMode = _selectedKeyset.OTA_CipherMode;
                        CATTPVM.OTA_SCP80VM.KICAlgoMode = _selectedKeyset.OTA_KICAlgoMode;
                        CATTPVM.OTA_SCP80VM.KICAlgoKeyIndex = _selectedKeyset.OTA_KICAlgoKeyIndex;
                        CATTPVM.OTA_SCP80VM.IntegrityMode = _selectedKeyset.OTA_IntegrityMode;
                        CATTPVM.OTA_SCP80VM.KIDAlgoMode = _selectedKeyset.OTA_KIDAlgoMode;
                        CATTPVM.OTA_SCP80VM.KIDAlgokeyIndex = _selectedKeyset.OTA_KIDAlgokeyIndex;
                        CATTPVM.OTA_SCP80VM.MACLengthMode = _selectedKeyset.OTA_MACLengthMode;
                        CATTPVM.OTA_SCP80VM.CRCMode = _selectedKeyset.OTA_CRCMode;
                        CATTPVM.OTA_SCP80VM.KeyLengthKIC = _selectedKeyset.OTA_KeyLengthKIC;
                        CATTPVM.OTA_SCP80VM.KeyLengthKID = _selectedKeyset.OTA_KeyLengthKID;
                        CATTPVM.OTA_SCP80VM.KIC = _selectedKeyset.OTA_KIC;
                        CATTPVM.OTA_SCP80VM.KID = _selectedKeyset.OTA_KID;
                        CATTPVM.OTA_SCP80VM.TAR = _selectedKeyset.OTA_TAR;
                        CATTPVM.OTA_SCP80VM.TxtKICLength = _selectedKeyset.OTA_TxtKICLength;
                        CATTPVM.OTA_SCP80VM.TxtKIDLength = _selectedKeyset.OTA_TxtKIDLength;
                        CATTPVM.OTA_SCP80VM.SPI = _selectedKeyset.OTA_SPI;
                        CATTPVM.OTA_SCP80VM.KeyKIC = _selectedKeyset.OTA_KeyKIC;
                        CATTPVM.OTA_SCP80VM.KeyKID = _selectedKeyset.OTA_KeyKID;
                        CATTPVM.OTA_SCP80VM.CommandDataFormat = _selectedKeyset.OTA_CommandDataFormat;
                    }

                }
                // The selection is stored only after the fields hold the keyset's values, so
                // listeners of SelectedKeyset see the new values in place.
                SetProperty(ref m_SelectedKeyset, value);
                OnPropertyChanged("SelectedKeyset");
                // Keeps the Delete button in step with the new selection, including when it is
                // cleared to null.
                DeleteCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Keyed by keyset name with the default string comparer, so lookups here are
        /// case-sensitive; DoSave does its own case-insensitive match before adding.
        /// </summary>
        Dictionary<string, CATTP> m_Keysets = new Dictionary<string, CATTP>();
        /// <summary>
        /// Add and Delete replace the whole dictionary with a changed copy so this setter raises a
        /// change; the update path in DoSave writes into it in place instead.
        /// </summary>
        public Dictionary<string, CATTP> Keysets
        {
            get
            {
                return m_Keysets;
            }
            set
            {
                SetProperty(ref m_Keysets, value);
                OnPropertyChanged("Keysets");
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Reads all saved keysets once; if Read returns null, Keysets keeps the empty dictionary
        /// it started with.
        /// </summary>
        private void LoadKeysets()
        {
            CATTPConfigurationManager _cattpConfiguration = new CATTPConfigurationManager();
            List<CATTP> keysets = _cattpConfiguration.Read();
            if (keysets != null)
            {
                Dictionary<string, CATTP> keys = new Dictionary<string, CATTP>();
                foreach (CATTP keyset in keysets)
                {
                    // Fills every OTA field from its primary counterpart for keysets with no
                    // OTA_SPI. The CATTP objects from Read are changed in place, so later
                    // selections and later saves of the dictionary carry the filled values.
                    if (string.IsNullOrEmpty(keyset.OTA_SPI))
                    {
                        keyset.OTA_CounterMode = keyset.CounterMode;
                        keyset.OTA_PORStatus = keyset.PORStatus;
                        keyset.OTA_PORSecurity = keyset.PORSecurity;
                        keyset.OTA_PORResponseMessageTypeDeliver = keyset.PORResponseMessageTypeDeliver;
                        keyset.OTA_PORResponseMessageType = keyset.PORResponseMessageType;

                        keyset.OTA_CipherMode = keyset.CipherMode;
                        keyset.OTA_KICAlgoMode = keyset.KICAlgoMode;
                        keyset.OTA_KICAlgoKeyIndex = keyset.KICAlgoKeyIndex;
                        keyset.OTA_IntegrityMode = keyset.IntegrityMode;
                        keyset.OTA_KIDAlgoMode = keyset.KIDAlgoMode;
                        keyset.OTA_KIDAlgokeyIndex = keyset.KIDAlgokeyIndex;
                        keyset.OTA_MACLengthMode = keyset.MACLengthMode;
                        keyset.OTA_CRCMode = keyset.CRCMode;
                        keyset.OTA_KeyLengthKIC = keyset.KeyLengthKIC;
                        keyset.OTA_KeyLengthKID = keyset.KeyLengthKID;
                        keyset.OTA_KIC = keyset.KIC;
                        keyset.OTA_KID = keyset.KID;
                        keyset.OTA_TAR = keyset.TAR;
                        keyset.OTA_TxtKICLength = keyset.TxtKICLength;
                        keyset.OTA_TxtKIDLength = keyset.TxtKIDLength;
                        keyset.OTA_SPI = keyset.SPI;
                        keyset.OTA_KeyKIC = keyset.KeyKIC;
                        keyset.OTA_KeyKID = keyset.KeyKID;
                        keyset.OTA_CommandDataFormat = keyset.CommandDataFormat;
                    }
                    // Dictionary.Add throws ArgumentException on two keysets with the same name
                    // and ArgumentNullException on a null name; either escapes LoadKeysets and the
                    // constructor.
                    keys.Add(keyset.Name, keyset);
                }
                Keysets = keys;
            }
        }
        #endregion

        #region Functions
        /// <summary>
        /// Exports only the values on screen, not the stored dictionary, and only after validation
        /// passes.
        /// </summary>
        private void DoExport()
        {
            if (!ValidateFields())
                return;
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = "Export Configuration";
            // The dialog offers only .ks files.
            saveFileDialog.Filter = "Keyset (.ks) | *.ks";
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Built only after the user confirms a path, so cancelling the dialog writes
                // nothing.
                var cattp = new CATTP(Name, CATTPVM);
                CATTPConfigurationManager _cattpConfiguration = new CATTPConfigurationManager();
                // Only SerializeDeserializeException is caught and shown; other exceptions from
                // Export leave this method.
                try
                {
                    _cattpConfiguration.Export(saveFileDialog.FileName, cattp);
                }
                catch (SerializeDeserializeException ex)
                {
                    ServiceLocator.ShowError("Some problem occured in exporting the Configuration file.");
                }
            }
        }

        /// <summary>
        /// Loads one keyset file into the fields without validating it and without adding it to
        /// Keysets; the user must Save to store it.
        /// </summary>
        private void DoImport()
        {

            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "Import Configuration";
            openFileDialog.Filter = "Keyset (.ks) | *.ks";
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Clearing the selection first means the imported values are not tied to any
                // stored key; with null the setter copies nothing.
                SelectedKeyset = null;
                // The four flags are snapshot here so the catch block can restore them if the file
                // cannot be read.
                bool mainUiChange = mainWindowViewModel.IsUiChange;
                bool cattpUiChange = CATTPVM.IsUiChange;
                bool scp80UiChange = CATTPVM.SCP80VM.IsUiChange;
                bool otaScp80UiChange = CATTPVM.OTA_SCP80VM.IsUiChange;
                CATTPConfigurationManager _cattpConfiguration = new CATTPConfigurationManager();
                try
                {
                    CATTP cattp = _cattpConfiguration.Import(openFileDialog.FileName);
                    // A null result from Import leaves the fields and flags as they were.
                    if (cattp != null)
                    {
                        // Setting Name marks the main window as edited; the reset after the last
                        // assignment clears that again.
                        Name = cattp.Name;
                        CATTPVM.SCP80VM.CounterMode = cattp.CounterMode;
                        CATTPVM.SCP80VM.PORStatus = cattp.PORStatus;
                        CATTPVM.SCP80VM.PORSecurity = cattp.PORSecurity;
                        CATTPVM.SCP80VM.PORResponseMessageTypeDeliver = cattp.PORResponseMessageTypeDeliver;
                        CATTPVM.SCP80VM.PORResponseMessageType = cattp.PORResponseMessageType;

                        CATTPVM.SCP80VM.CipherMode = cattp.CipherMode;
                        CATTPVM.SCP80VM.KICAlgoMode = cattp.KICAlgoMode;
                        CATTPVM.SCP80VM.KICAlgoKeyIndex = cattp.KICAlgoKeyIndex;
                        CATTPVM.SCP80VM.IntegrityMode = cattp.IntegrityMode;
                        CATTPVM.SCP80VM.KIDAlgoMode = cattp.KIDAlgoMode;
                        CATTPVM.SCP80VM.KIDAlgokeyIndex = cattp.KIDAlgokeyIndex;
                        CATTPVM.SCP80VM.MACLengthMode = cattp.MACLengthMode;
                        CATTPVM.SCP80VM.CRCMode = cattp.CRCMode;
                        CATTPVM.SCP80VM.KeyLengthKIC = cattp.KeyLengthKIC;
                        CATTPVM.SCP80VM.KeyLengthKID = cattp.KeyLengthKID;
                        CATTPVM.SCP80VM.KIC = cattp.KIC;
                        CATTPVM.SCP80VM.KID = cattp.KID;
                        CATTPVM.SCP80VM.TAR = cattp.TAR;
                        CATTPVM.SCP80VM.TxtKICLength = cattp.TxtKICLength;
                        CATTPVM.SCP80VM.TxtKIDLength = cattp.TxtKIDLength;
                        CATTPVM.SCP80VM.SPI = cattp.SPI;
                        CATTPVM.SCP80VM.KeyKIC = cattp.KeyKIC;
                        CATTPVM.SCP80VM.KeyKID = cattp.KeyKID;
                        CATTPVM.SCP80VM.CommandDataFormat = cattp.CommandDataFormat;


                        // Same rule as the SelectedKeyset setter: with an empty OTA_SPI the OTA
                        // panel receives the primary values.
                        if (string.IsNullOrEmpty(cattp.OTA_SPI))
                        {
                            CATTPVM.OTA_SCP80VM.CounterMode = cattp.CounterMode;
                            CATTPVM.OTA_SCP80VM.PORStatus = cattp.PORStatus;
                            CATTPVM.OTA_SCP80VM.PORSecurity = cattp.PORSecurity;
                            CATTPVM.OTA_SCP80VM.PORResponseMessageTypeDeliver = cattp.PORResponseMessageTypeDeliver;
                            CATTPVM.OTA_SCP80VM.PORResponseMessageType = cattp.PORResponseMessageType;

                            CATTPVM.OTA_SCP80VM.CipherMode = cattp.CipherMode;
                            CATTPVM.OTA_SCP80VM.KICAlgoMode = cattp.KICAlgoMode;
                            CATTPVM.OTA_SCP80VM.KICAlgoKeyIndex = cattp.KICAlgoKeyIndex;
                            CATTPVM.OTA_SCP80VM.IntegrityMode = cattp.IntegrityMode;
                            CATTPVM.OTA_SCP80VM.KIDAlgoMode = cattp.KIDAlgoMode;
                            CATTPVM.OTA_SCP80VM.KIDAlgokeyIndex = cattp.KIDAlgokeyIndex;
                            CATTPVM.OTA_SCP80VM.MACLengthMode = cattp.MACLengthMode;
                            CATTPVM.OTA_SCP80VM.CRCMode = cattp.CRCMode;
                            CATTPVM.OTA_SCP80VM.KeyLengthKIC = cattp.KeyLengthKIC;
                            CATTPVM.OTA_SCP80VM.KeyLengthKID = cattp.KeyLengthKID;
                            CATTPVM.OTA_SCP80VM.KIC = cattp.KIC;
                            CATTPVM.OTA_SCP80VM.KID = cattp.KID;
                            CATTPVM.OTA_SCP80VM.TAR = cattp.TAR;
                            CATTPVM.OTA_SCP80VM.TxtKICLength = cattp.TxtKICLength;
                            CATTPVM.OTA_SCP80VM.TxtKIDLength = cattp.TxtKIDLength;
                            CATTPVM.OTA_SCP80VM.SPI = cattp.SPI;
                            CATTPVM.OTA_SCP80VM.KeyKIC = cattp.KeyKIC;
                            CATTPVM.OTA_SCP80VM.KeyKID = cattp.KeyKID;
                            CATTPVM.OTA_SCP80VM.CommandDataFormat = cattp.CommandDataFormat;
                        }
                        else
                        {
                            CATTPVM.OTA_SCP80VM.CounterMode = cattp.OTA_CounterMode;
                            CATTPVM.OTA_SCP80VM.PORStatus = cattp.OTA_PORStatus;
                            CATTPVM.OTA_SCP80VM.PORSecurity = cattp.OTA_PORSecurity;
                            CATTPVM.OTA_SCP80VM.PORResponseMessageTypeDeliver = cattp.OTA_PORResponseMessageTypeDeliver;
                            CATTPVM.OTA_SCP80VM.PORResponseMessageType = cattp.OTA_PORResponseMessageType;

                            CATTPVM.OTA_SCP80VM.CipherMode = cattp.OTA_CipherMode;
                            CATTPVM.OTA_SCP80VM.KICAlgoMode = cattp.OTA_KICAlgoMode;
                            CATTPVM.OTA_SCP80VM.KICAlgoKeyIndex = cattp.OTA_KICAlgoKeyIndex;
                            CATTPVM.OTA_SCP80VM.IntegrityMode = cattp.OTA_IntegrityMode;
                            CATTPVM.OTA_SCP80VM.KIDAlgoMode = cattp.OTA_KIDAlgoMode;
                            CATTPVM.OTA_SCP80VM.KIDAlgokeyIndex = cattp.OTA_KIDAlgokeyIndex;
                            CATTPVM.OTA_SCP80VM.MACLengthMode = cattp.OTA_MACLengthMode;
                            CATTPVM.OTA_SCP80VM.CRCMode = cattp.OTA_CRCMode;
                            CATTPVM.OTA_SCP80VM.KeyLengthKIC = cattp.OTA_KeyLengthKIC;
                            CATTPVM.OTA_SCP80VM.KeyLengthKID = cattp.OTA_KeyLengthKID;
                            CATTPVM.OTA_SCP80VM.KIC = cattp.OTA_KIC;
                            CATTPVM.OTA_SCP80VM.KID = cattp.OTA_KID;
                            CATTPVM.OTA_SCP80VM.TAR = cattp.OTA_TAR;
                            CATTPVM.OTA_SCP80VM.TxtKICLength = cattp.OTA_TxtKICLength;
                            CATTPVM.OTA_SCP80VM.TxtKIDLength = cattp.OTA_TxtKIDLength;
                            CATTPVM.OTA_SCP80VM.SPI = cattp.OTA_SPI;
                            CATTPVM.OTA_SCP80VM.KeyKIC = cattp.OTA_KeyKIC;
                            CATTPVM.OTA_SCP80VM.KeyKID = cattp.OTA_KeyKID;
                            CATTPVM.OTA_SCP80VM.CommandDataFormat = cattp.OTA_CommandDataFormat;
                        }
                        // Channel values are copied after the secure-channel ones here, the
                        // reverse of the SelectedKeyset setter.
                        CATTPVM.ChannelID = cattp.ChannelID;
                        CATTPVM.CommandDetail = cattp.CommandDetail;
                        CATTPVM.DeviceIdentity = cattp.DeviceIdentity;
                        CATTPVM.AlphaIdentifier = cattp.AlphaIdentifier;
                        CATTPVM.BearerDescription = cattp.BearerDescription;
                        CATTPVM.BufferSize = cattp.BufferSize;
                        CATTPVM.NetworkAccessName = cattp.NetworkAccessName;
                        CATTPVM.OtherAddress = cattp.OtherAddress;
                        CATTPVM.UserLogin = cattp.UserLogin;
                        CATTPVM.Password = cattp.Password;
                        CATTPVM.TransportLevel = cattp.TransportLevel;
                        CATTPVM.DataDestinationAddress = cattp.DataDestinationAddress;
                        CATTPVM.TextAttribute = cattp.TextAttribute;
                        CATTPVM.FrameIdentifier = cattp.FrameIdentifier;
                        CATTPVM.DestinationPort = cattp.DestinationPort;
                        CATTPVM.MaxSDUSize = cattp.MaxSDUSize;
                        CATTPVM.InitialSequenceNumber = cattp.InitialSequenceNumber;
                        CATTPVM.IdentificationData = cattp.IdentificationData;
                        // All four flags are reset because the assignments above may have set
                        // them; freshly imported values count as unedited.
                        mainWindowViewModel.IsUiChange = false;
                        CATTPVM.IsUiChange = false;
                        CATTPVM.SCP80VM.IsUiChange = false;
                        CATTPVM.OTA_SCP80VM.IsUiChange = false;
                    }
                }
                catch (SerializeDeserializeException ex)
                {
                    // After a bad file the dirty flags are put back to their values from before
                    // the import. The fields may hold values left from before the import.
                    ServiceLocator.ShowError("Some problem occured in importing the Configuration file" + Environment.NewLine + "File is not in correct format.");
                    mainWindowViewModel.IsUiChange = mainUiChange;
                    CATTPVM.IsUiChange = cattpUiChange;
                    CATTPVM.SCP80VM.IsUiChange = scp80UiChange;
                    CATTPVM.OTA_SCP80VM.IsUiChange = otaScp80UiChange;
                }
            }
        }

        /// <summary>
        /// Validates, then either adds a new keyset or, after confirmation, replaces the one whose
        /// name matches ignoring case. Example: with "Alpha" stored and "ALPHA" typed, the update
        /// path runs and the keyset is stored and named "Alpha".
        /// </summary>
        private void DoSave()
        {
            if (!ValidateFields())
                return;
            // The name match uses ToUpper on both sides, so it ignores case; an exact-case match
            // is not needed to reach the update path.
            if (!Keysets.Keys.AsEnumerable().Any(x => x.ToString().ToUpper() == mName.ToUpper()))
            {
                // Copies the dictionary, adds the entry and assigns the copy so the Keysets setter
                // raises a change.
                var keysets = Keysets.ToDictionary(item => item.Key, item => item.Value);
                keysets.Add(mName, new CATTP(Name, CATTPVM));
                Keysets = keysets;
                // Selecting the new key runs the setter, which copies the saved values back into
                // the view models; the finally block then clears them.
                SelectedKeyset = mName;
                OnPropertyChanged("SelectedKeyset");
                try
                {
                    // Writes the whole dictionary; if this fails, the new entry still stays in the
                    // in-memory Keysets.
                    SaveConfigurations();
                    ServiceLocator.ShowMessage("Configuration is saved successfully.");
                }
                catch (SerializeDeserializeException ex)
                {
                    ServiceLocator.ShowError("Some problem occured in saving the Configuration.");
                }
                finally
                {
                    // Runs whether the write succeeded or failed, so the form empties and the
                    // selection resets either way.
                    ClearFields();
                }
            }
            else
            {
                // Any answer other than Yes leaves the fields, the dictionary and the file
                // untouched.
                if (ServiceLocator.ShowQuestion("Do you want to update existing Configuration?") == System.Windows.Forms.DialogResult.Yes)
                {
                    // Takes the stored key's casing and writes the field directly, so no property
                    // change is raised and no edit flag is set.
                    mName = Keysets.Keys.AsEnumerable().FirstOrDefault(x => x.ToUpper() == mName.ToUpper());
                    // Replaces the stored entry in place under the existing key; the dictionary
                    // instance does not change.
                    Keysets[mName] = new CATTP(Name, CATTPVM);
                    try
                    {
                        SaveConfigurations();
                        ServiceLocator.ShowMessage("Configuration is updated successfully.");
                    }
                    catch (SerializeDeserializeException ex)
                    {
                        ServiceLocator.ShowError("Some problem occured in updating the Configuration.");
                    }
                    finally
                    {
                        ClearFields();
                    }
                }
            }
        }

        /// <summary>
        /// Removes the selected keyset after confirmation and writes the remaining ones back.
        /// </summary>
        private void DoDelete()
        {
            // Guards against an empty selection and against a key that is no longer in Keysets.
            if (SelectedKeyset != null && Keysets.ContainsKey(SelectedKeyset))
            {
                DialogResult result = ServiceLocator.ShowQuestion("Do you want to delete selected Configuration?");
                if (result == System.Windows.Forms.DialogResult.Yes)
                {
                    // Works on a copy so assigning it back raises the Keysets change.
                    var keys = Keysets.ToDictionary(item => item.Key, item => item.Value);
                    keys.Remove(SelectedKeyset);
                    Keysets = keys;
                    try
                    {
                        SaveConfigurations();
                        ServiceLocator.ShowMessage("Configuration is deleted successfully.");
                    }
                    catch (SerializeDeserializeException ex)
                    {
                        ServiceLocator.ShowError("Some problem occured in deleting the Configuration.");
                        // On a failed write the entry is already gone from the in-memory Keysets,
                        // while the fields and the selection stay as they were.
                        return;
                    }
                    OnPropertyChanged("Keysets");
                    // Clearing sets SelectedKeyset to null, which also disables Delete.
                    ClearFields();
                }
            }
        }

        /// <summary>
        /// Depends only on whether a selection exists, not on whether the key is still in Keysets;
        /// DoDelete checks that itself.
        /// </summary>
        private bool CanDoDelete()
        {
            return (SelectedKeyset != null);
        }

        /// <summary>
        /// Writes every keyset in the dictionary as one list in its enumeration order; exceptions
        /// go back to the caller, which handles SerializeDeserializeException.
        /// </summary>
        private void SaveConfigurations()
        {
            CATTPConfigurationManager _cattpConfiguration = new CATTPConfigurationManager();
            List<CATTP> keysets = Keysets.Values.ToList();
            _cattpConfiguration.Save(keysets);

        }
        /// <summary>
        /// The flags are reset last because emptying Name and clearing CATTPVM may set them; the
        /// cleared form then counts as unedited.
        /// </summary>
        private void ClearFields()
        {
            Name = string.Empty;
            CATTPVM.ClearValues();
            // With null the setter copies nothing and only refreshes the Delete command.
            SelectedKeyset = null;
            mainWindowViewModel.IsUiChange = false;
            CATTPVM.IsUiChange = false;
            CATTPVM.SCP80VM.IsUiChange = false;
            CATTPVM.OTA_SCP80VM.IsUiChange = false;
        }
        private void DoClear()
        {
            ClearFields();
        }
        /// <summary>
        /// Go back is always enabled; the checks happen when it runs.
        /// </summary>
        private bool CanExecuteGoBackCommand()
        {
            return true;
        }

        /// <summary>
        /// Picks one of four routes: back to the loader when TreeObject is set, with no
        /// unsaved-edit check; an error and no move when the current view has a Tag; a confirm
        /// prompt when any edit flag is set; otherwise straight to the configurations view.
        /// </summary>
        private void ExecuteGoBackCommand()
        {
            if (TreeObject != null)
            {
                // The new view is set first and then given its view model, so the DataContext
                // lands on the view just shown.
                mainWindowViewModel.ContentControlView = new LoaderView();
                mainWindowViewModel.ContentControlView.DataContext = new LoaderViewModel(mainWindowViewModel, TreeObject);
                // Restores the loader's file name only when the main window holds a non-empty one.
                if (!string.IsNullOrEmpty(mainWindowViewModel.LoaderFileName))
                    ((LoaderViewModel)mainWindowViewModel.ContentControlView.DataContext).FileName = mainWindowViewModel.LoaderFileName;
            }
            else if (mainWindowViewModel.ContentControlView.Tag != null)
            {
                // The screen stays as it is; nothing is navigated.
                ServiceLocator.ShowError("This view was not supposed to designed to call from any other view than Configuration view;");
                return;
            }
            else if (mainWindowViewModel.IsUiChange || CATTPVM.IsUiChange || CATTPVM.SCP80VM.IsUiChange || CATTPVM.OTA_SCP80VM.IsUiChange)
            {
                // Edits made in the nested view models are copied up to the main window flag
                // before the prompt, so that flag stays set if the user chooses to stay.
                if (CATTPVM.IsUiChange || CATTPVM.SCP80VM.IsUiChange || CATTPVM.OTA_SCP80VM.IsUiChange)
                {
                    mainWindowViewModel.IsUiChange = true;
                }

                // When the user has turned prompting off, the screen is left without asking and
                // any edits are dropped.
                if (!ResourceManager.IsDoNotPromptAgain)
                {
                    var confirmClose = new ConfirmCloseView();
                    confirmClose.ShowDialog();
                    // Only a true result from the modal dialog navigates away; otherwise the
                    // screen and its edits stay.
                    if (ConfirmCloseViewModel.ConfirmClose == true)
                    {
                        mainWindowViewModel.ContentControlView = new ConfigurationsView();
                        mainWindowViewModel.ContentControlView.DataContext = new ConfigurationsViewModel(mainWindowViewModel);
                    }
                }
                else
                {
                    mainWindowViewModel.ContentControlView = new ConfigurationsView();
                    mainWindowViewModel.ContentControlView.DataContext = new ConfigurationsViewModel(mainWindowViewModel);
                }
            }
            else
            {
                // No edit flag is set, so no prompt is needed.
                mainWindowViewModel.ContentControlView = new ConfigurationsView();
                mainWindowViewModel.ContentControlView.DataContext = new ConfigurationsViewModel(mainWindowViewModel);
            }

        }

        /// <summary>
        /// Copies the name and channel values from the view model into an existing CATTP;
        /// secure-channel values are not copied here.
        /// </summary>
        private void SetValueToCATTPModel(string name, CATTP keyset, SecureChannelCATTPDialogViewModel cattpvm)
        {
            keyset.Name = name;
            keyset.ChannelID = cattpvm.ChannelID;
            keyset.CommandDetail = cattpvm.CommandDetail;
            keyset.DeviceIdentity = cattpvm.DeviceIdentity;
            keyset.AlphaIdentifier = cattpvm.AlphaIdentifier;
            keyset.BearerDescription = cattpvm.BearerDescription;
            keyset.BufferSize = cattpvm.BufferSize;
            keyset.NetworkAccessName = cattpvm.NetworkAccessName;
            keyset.OtherAddress = cattpvm.OtherAddress;
            keyset.UserLogin = cattpvm.UserLogin;
            keyset.Password = cattpvm.Password;
            keyset.TransportLevel = cattpvm.TransportLevel;
            keyset.DataDestinationAddress = cattpvm.DataDestinationAddress;
            keyset.TextAttribute = cattpvm.TextAttribute;
            keyset.FrameIdentifier = cattpvm.FrameIdentifier;
            keyset.MaxSDUSize = cattpvm.MaxSDUSize;
            keyset.DestinationPort = cattpvm.DestinationPort;
            keyset.IdentificationData = cattpvm.IdentificationData;
            keyset.InitialSequenceNumber = cattpvm.InitialSequenceNumber;
        }



        /// <summary>
        /// Runs both checks so every problem is collected and shown in one dialog. Example: a blank
        /// name gives "Please enter Name." and CATTPVM may then append its own lines to the same
        /// message.
        /// </summary>
        private bool ValidateFields()
        {
            StringBuilder errorMsg = new StringBuilder();
            bool Flag = true;
            // Trim makes a name of only spaces fail the same as an empty one.
            if (string.IsNullOrEmpty(mName.Trim()))
            {
                errorMsg.AppendLine("Please enter Name.");
                Flag = false;
            }

            // Flag and errorMsg are passed by reference, so CATTPVM can clear Flag and append its
            // own messages.
            CATTPVM.ValidateFields(ref Flag, ref errorMsg);

            // The dialog is shown whenever any message was written, and the result is Flag, not
            // the message length.
            if (errorMsg.Length > 0)
            {
                ServiceLocator.ShowError(errorMsg.ToString());
            }
            return Flag;
        }
        /// <summary>
        /// Gives the binding layer a per-property error; only Name is checked, and an empty string
        /// means no error.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {

            string error = "";

            switch (propertyName)
            {
                case "Name":
                    if (string.IsNullOrEmpty(mName.Trim()))
                        error = "Name is required";
                    break;
            }
            return error;
        }
        #endregion


    }
}
