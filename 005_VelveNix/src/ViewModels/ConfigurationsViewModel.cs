/*
 * Loads the "General" settings from ConfigurationManager into bindable properties, lets the user
 * edit and save them, and navigates the main window to the more specific configuration screens.
 * The constructor reads each key, falling back to a default when the entry is missing or empty,
 * and assigns through the property setters. Those setters normalise some hex text through
 * HexStringConverter and run GetValidationError. On save, ValidateFields checks the byte-length
 * rules, stopping at the first failure; if they pass, every value is written back and the release
 * flag is copied into ResourceManager. Close and the configure commands replace the main window's
 * content view and DataContext, using the MainWindowViewModel passed to the constructor.
 */
namespace VelveNix.ViewModels
{
    using VelveNix.Common;
    using VelveNix.Enums;
    using VelveNix.Models.Configurations;
    using VelveNix.Service;
    using VelveNix.ViewModel;
    using VelveNix.Views;
    using Microsoft.WindowsAPICodePack.Dialogs;
    using Prism.Commands;
    using System;
    using System.Text;
    using System.Windows.Input;

    public class ConfigurationsViewModel : ViewModel.Base.BaseViewModel
    {
        #region Private variables
        /// <summary>
        /// Used by the close and navigation commands to replace the main window's content.
        /// </summary>
        MainWindowViewModel mainWindowViewModel;
        private string m_DefaultAID;
        /// <summary>
        /// The three browse commands are created in the constructor and only change the matching
        /// path property when a folder is chosen.
        /// </summary>
        public DelegateCommand BrowseInputOutputPath { get; set; }
        public DelegateCommand BrowseJDKHome { get; set; }
        public DelegateCommand BrowseJCHome { get; set; }
        private string m_JDKHome = string.Empty;
        private string m_JCHome = string.Empty;
        private string m_InputOutputPath = string.Empty;
        private OperationMode m_OperationMode;
        /// <summary>
        /// These initial values match the fallbacks passed to GetConfigurationValue in the
        /// constructor, which overwrites every field, so keep both in step.
        /// </summary>
        private string m_OriginatingAddress = "81 11 22";
        private string m_PID = "7F";
        private DataCodingScheme m_DCS = DataCodingScheme.DCS_F6;
        private string m_ServiceCentreTimeStamp = "40 70 70 61 15 35 00";
        private string m_TP = "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF";
        private bool m_IsReleaseCardReaderAfterScanning = false;
        #endregion

        #region Constructor
        /// <summary>
        /// Every value is assigned through its property, so VerifyHex or VerifyDigits and
        /// GetValidationError run on loaded values just as on typed ones.
        /// </summary>
        public ConfigurationsViewModel(MainWindowViewModel mainWindowViewModel)
        {
            this.mainWindowViewModel = mainWindowViewModel;
            //get the saved value from configuration manager and show on configuration view
            DefaultAID = GetConfigurationValue("General", "DefaultAID", "");
            //get the saved value from configuration manager and show on configuration view
            JDKHome = GetConfigurationValue("General", "JDKHome", "");
            JCHome = GetConfigurationValue("General", "JCHome", "");
            InputOutputPath = GetConfigurationValue("General", "InputOutputPath", "");

            //get the saved value from configuration manager and show on configuration view
            string opModevalue = GetConfigurationValue("General", "OperationMode", "");
            // A missing, empty or unrecognised saved value becomes UMTS, because the fallback here
            // is "".
            Operation_Mode = GetOperationMode(opModevalue);

            GeneralConfigurationSaveCommand = new DelegateCommand(DoSaveGeneralConfigurations);
            BrowseInputOutputPath = new DelegateCommand(DoBrowseInputOutputPath);
            BrowseJDKHome = new DelegateCommand(DoBrowseJDKHome);
            BrowseJCHome = new DelegateCommand(DoBrowseJCHome);

            OriginatingAddress = GetConfigurationValue("General", "OriginatingAddress", "81 11 22");
            PID = GetConfigurationValue("General", "PID", "7F");
            string dcsValue = GetConfigurationValue("General", "DCS", DataCodingScheme.DCS_F6.ToString());
            // The fallback is DCS_F6's own name, so a missing entry yields DCS_F6; any other
            // stored text yields DCS_16.
            DCS = GetDataCodingScheme(dcsValue);

            ServiceCentreTimeStamp = GetConfigurationValue("General", "ServiceCentreTimeStamp", "40 70 70 61 15 35 00");
            TP = GetConfigurationValue("General", "TP", "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF");
            // Convert.ToBoolean accepts "True" or "False" in any case and throws FormatException
            // for other text; the save path writes bool.ToString(), which reads back correctly.
            IsReleaseCardReaderAfterScanning = Convert.ToBoolean(GetConfigurationValue("General", "ReleaseCardReaderAfterScanning", "false"));
        }
        #endregion

        #region Event Command Binding Region

        private void DoBrowseJCHome()
        {
            // openFolderDialoge returns "" on cancel, so a cancelled dialog leaves the current
            // path unchanged.
            string value = openFolderDialoge("Select JC Home folder");
            if (value != string.Empty)
            {
                JCHome = value;
            }

        }
        private void DoBrowseJDKHome()
        {
            string value = openFolderDialoge("Select JDK Home folder");
            if (value != string.Empty)
            {
                JDKHome = value;
            }
        }
        private void DoBrowseInputOutputPath()
        {
            string value = openFolderDialoge("Select input out put folder");
            if (value != string.Empty)
            {
                InputOutputPath = value;
            }
        }
        private string openFolderDialoge(string title)
        {
            // The using block disposes the dialog on both the OK and cancel paths.
            using (var dialog = new CommonOpenFileDialog())
            {
                dialog.IsFolderPicker = true;
                dialog.Title = title;
                if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
                {
                    return dialog.FileName;
                }
                else
                {
                    return "";
                }
            }
        }
        /// <summary>
        /// Looks the entry up again for each check and read. A null entry or an empty Value gives
        /// defaultValue; for example, a missing PID yields "7F".
        /// </summary>
        private string GetConfigurationValue(string path, string name, string defaultValue = "")
        {
            if (ConfigurationManager.GetConfiguration(path, name) != null)
            {
                if (ConfigurationManager.GetConfiguration(path, name).Value != "")
                {
                    return ConfigurationManager.GetConfiguration(path, name).Value;
                }
                else
                {
                    return defaultValue;
                }
            }
            else
            {
                return defaultValue;
            }
        }

        #endregion

        #region Close command and binding
        ICommand mCloseCommand;

        public ICommand CloseCommand
        {
            get
            {
                // Lazily created once; the CanExecute callback always returns true.
                return mCloseCommand ?? (mCloseCommand = new DelegateCommand(ExecuteCloseCommand, CanExecuteCloseCommand));
            }
        }

        private bool CanExecuteCloseCommand()
        {
            return true;
        }

        private void ExecuteCloseCommand()
        {
            // Navigates home without calling DoSaveGeneralConfigurations, so edits not yet saved
            // are not written.
            mainWindowViewModel.ContentControlView = new HomeView();
            mainWindowViewModel.ContentControlView.DataContext = new HomeViewModel();
        }
        #endregion

        #region ConfigureCATTPParameter command and binding
        ICommand mConfigureCATTPParameterCommand;

        public ICommand ConfigureCATTPParameterCommand
        {
            get
            {
                return mConfigureCATTPParameterCommand ?? (mConfigureCATTPParameterCommand = new DelegateCommand(ExecuteConfigureCATTPParameterCommand, CanExecuteConfigureCATTPParameterCommand));
            }
        }

        private bool CanExecuteConfigureCATTPParameterCommand()
        {
            return true;
        }

        private void ExecuteConfigureCATTPParameterCommand()
        {
            // Navigation happens only when the main window already has a content view; otherwise
            // the command does nothing.
            if (mainWindowViewModel.ContentControlView != null)
            {
                // The sub-configuration view model gets the same main window view model, so it can
                // navigate onward itself.
                mainWindowViewModel.ContentControlView = new CAT_TPConfigurationView();
                mainWindowViewModel.ContentControlView.DataContext = new CATTPConfigurationViewModel(mainWindowViewModel);
            }
        }
        #endregion

        #region ConfigureSCP80Parameter command and binding
        ICommand mConfigureSCP80ParameterCommand;

        public ICommand ConfigureSCP80ParameterCommand
        {
            get
            {
                return mConfigureSCP80ParameterCommand ?? (mConfigureSCP80ParameterCommand = new DelegateCommand(ExecuteConfigureSCP80ParameterCommand, CanExecuteConfigureSCP80ParameterCommand));
            }
        }

        private bool CanExecuteConfigureSCP80ParameterCommand()
        {
            return true;
        }

        private void ExecuteConfigureSCP80ParameterCommand()
        {
            if (mainWindowViewModel.ContentControlView != null)
            {
                // Same pattern as the CAT-TP command, for the SCP80 screen.
                mainWindowViewModel.ContentControlView = new SCP80ConfigurationView();
                mainWindowViewModel.ContentControlView.DataContext = new SCP80ConfigurationViewModel(mainWindowViewModel);
            }
        }
        #endregion

        #region ConfigureSCP81Parameter command and binding
        ICommand mConfigureSCP81ParameterCommand;

        public ICommand ConfigureSCP81ParameterCommand
        {
            get
            {
                return mConfigureSCP81ParameterCommand ?? (mConfigureSCP81ParameterCommand = new DelegateCommand(ExecuteConfigureSCP81ParameterCommand, CanExecuteConfigureSCP81ParameterCommand));
            }
        }

        private bool CanExecuteConfigureSCP81ParameterCommand()
        {
            return true;
        }

        private void ExecuteConfigureSCP81ParameterCommand()
        {
            if (mainWindowViewModel.ContentControlView != null)
            {
                // Same pattern as the CAT-TP command, for the SCP81 screen.
                mainWindowViewModel.ContentControlView = new SCP81ConfigurationView();
                mainWindowViewModel.ContentControlView.DataContext = new SCP81ConfigurationViewModel(mainWindowViewModel);
            }
        }
        #endregion

        #region ConfigureSCP02Parameter command and binding
        ICommand mConfigureSCP02ParameterCommand;

        public ICommand ConfigureSCP02ParameterCommand
        {
            get
            {
                return mConfigureSCP02ParameterCommand ?? (mConfigureSCP02ParameterCommand = new DelegateCommand(ExecuteConfigureSCP02ParameterCommand, CanExecuteConfigureSCP02ParameterCommand));
            }
        }

        private bool CanExecuteConfigureSCP02ParameterCommand()
        {
            return true;
        }

        private void ExecuteConfigureSCP02ParameterCommand()
        {
            if (mainWindowViewModel.ContentControlView != null)
            {
                // Same pattern as the CAT-TP command, for the SCP02 screen.
                mainWindowViewModel.ContentControlView = new SCP02ConfigurationView();
                mainWindowViewModel.ContentControlView.DataContext = new SCP02ConfigurationViewModel(mainWindowViewModel);
            }
        }

        #endregion

        #region ConfigureSCP03Parameter command and binding
        ICommand mConfigureSCP03ParameterCommand;

        public ICommand ConfigureSCP03ParameterCommand
        {
            get
            {
                return mConfigureSCP03ParameterCommand ?? (mConfigureSCP03ParameterCommand = new DelegateCommand(ExecuteConfigureSCP03ParameterCommand, CanExecuteConfigureSCP03ParameterCommand));
            }
        }

        private bool CanExecuteConfigureSCP03ParameterCommand()
        {
            return true;
        }

        private void ExecuteConfigureSCP03ParameterCommand()
        {
            if (mainWindowViewModel.ContentControlView != null)
            {
                // Same pattern as the CAT-TP command, for the SCP03 screen.
                mainWindowViewModel.ContentControlView = new SCP03ConfigurationView();
                mainWindowViewModel.ContentControlView.DataContext = new SCP03ConfigurationViewModel(mainWindowViewModel);
            }
        }
        #endregion

        #region Public Properties
        public string DefaultAID
        {
            get { return m_DefaultAID; }
            set
            {
                // The stored value is whatever VerifyHex returns for the text, not the raw input,
                // so the length checks later measure the normalised form.
                value = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space);
                SetProperty(ref m_DefaultAID, value);
                OnPropertyChanged("DefaultAID");
                GetValidationError("DefaultAID");
            }
        }

        public string JDKHome
        {
            get { return m_JDKHome; }
            set
            {
                SetProperty(ref m_JDKHome, value);
                OnPropertyChanged("JDKHome");
                GetValidationError("JDKHome");
            }
        }

        public string JCHome
        {
            get { return m_JCHome; }
            set
            {
                SetProperty(ref m_JCHome, value);
                OnPropertyChanged("JCHome");
                GetValidationError("JCHome");
            }
        }

        public string InputOutputPath
        {
            get { return m_InputOutputPath; }
            set
            {
                SetProperty(ref m_InputOutputPath, value);
                OnPropertyChanged("InputOutputPath");
                // Path fields are only checked for emptiness; whether the folder exists is not
                // tested.
                GetValidationError("InputOutputPath");
            }
        }

        public OperationMode Operation_Mode
        {
            get { return m_OperationMode; }
            set
            {
                SetProperty(ref m_OperationMode, value);
                // Operation_Mode has no case in GetValidationError, so no validation call is made
                // here.
                OnPropertyChanged("Operation_Mode");
            }
        }

        public string OriginatingAddress
        {
            get { return m_OriginatingAddress; }
            set
            {
                value = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space);
                SetProperty(ref m_OriginatingAddress, value);
                OnPropertyChanged("OriginatingAddress");
                GetValidationError("OriginatingAddress");
            }
        }

        public string ServiceCentreTimeStamp
        {
            get { return m_ServiceCentreTimeStamp; }
            set
            {
                // The time stamp goes through VerifyDigits rather than VerifyHex, unlike the other
                // byte fields.
                value = HexStringConverter.VerifyDigits(value, HexStringConverter.HexSeparator.Space);
                SetProperty(ref m_ServiceCentreTimeStamp, value);
                OnPropertyChanged("ServiceCentreTimeStamp");
                GetValidationError("ServiceCentreTimeStamp");
            }
        }

        public string TP
        {
            get { return m_TP; }
            set
            {
                value = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space);
                SetProperty(ref m_TP, value);
                OnPropertyChanged("TP");
                GetValidationError("TP");
            }
        }

        public string PID
        {
            get { return m_PID; }
            set
            {
                // PID is stored as typed, without HexStringConverter normalisation.
                SetProperty(ref m_PID, value);
                OnPropertyChanged("PID");
                GetValidationError("PID");
            }
        }

        public DataCodingScheme DCS
        {
            get { return m_DCS; }
            set
            {
                SetProperty(ref m_DCS, value);
                OnPropertyChanged("DCS");
                // GetValidationError has no "DCS" case, so this call always returns an empty
                // string.
                GetValidationError("DCS");
            }
        }
        public bool IsReleaseCardReaderAfterScanning
        {
            get { return m_IsReleaseCardReaderAfterScanning; }
            set
            {
                SetProperty(ref m_IsReleaseCardReaderAfterScanning, value);
                OnPropertyChanged("IsReleaseCardReaderAfterScanning");
            }
        }
        #endregion

        #region General Configuration commands and binding
        public DelegateCommand GeneralConfigurationSaveCommand { get; set; }
        /// <summary>
        /// Nothing is written unless ValidateFields passes; in that case it has already shown the
        /// error.
        /// </summary>
        private void DoSaveGeneralConfigurations()
        {
            if (!ValidateFields())
            {
                return;
            }

            try
            {
                // Keys are written one at a time. If a later call throws, the earlier keys stay
                // saved and the rest are skipped.
                ConfigurationManager.SaveConfiguration("General", "DefaultAID", m_DefaultAID);
                ConfigurationManager.SaveConfiguration("General", "OperationMode", m_OperationMode.ToString());
                ConfigurationManager.SaveConfiguration("General", "JDKHome", m_JDKHome.ToString());
                ConfigurationManager.SaveConfiguration("General", "JCHome", m_JCHome.ToString());
                ConfigurationManager.SaveConfiguration("General", "InputOutputPath", m_InputOutputPath.ToString());

                ConfigurationManager.SaveConfiguration("General", "OriginatingAddress", m_OriginatingAddress.ToString());
                ConfigurationManager.SaveConfiguration("General", "PID", m_PID.ToString());
                ConfigurationManager.SaveConfiguration("General", "DCS", m_DCS.ToString());
                ConfigurationManager.SaveConfiguration("General", "ServiceCentreTimeStamp", m_ServiceCentreTimeStamp.ToString());
                ConfigurationManager.SaveConfiguration("General", "TP", m_TP.ToString());
                // bool.ToString() gives "True" or "False", which Convert.ToBoolean in the
                // constructor reads back.
                ConfigurationManager.SaveConfiguration("General", "ReleaseCardReaderAfterScanning", m_IsReleaseCardReaderAfterScanning.ToString());
                // The in-memory flag is updated only after every key has been saved without an
                // exception.
                ResourceManager.IsReleaseCardReaderAfterScanning = m_IsReleaseCardReaderAfterScanning;
                ServiceLocator.ShowMessage("Configurations saved.");
            }
            catch (VelveNix.Exceptions.ConfigurationNotFoundException ex)
            {
                // Only ConfigurationNotFoundException is caught here; any other exception leaves
                // this method.
                ServiceLocator.ShowError(ex.Message);
            }
        }
        #endregion

        OperationMode GetOperationMode(string value)
        {
            if (value != null)
            {
                // The match is exact and case-sensitive on "SIM", so "sim" or "UMTS" both give
                // UMTS.
                if (value.Equals(OperationMode.SIM.ToString()))
                {
                    return OperationMode.SIM;
                }
                else
                {
                    return OperationMode.UMTS;
                }
            }
            return OperationMode.UMTS;
        }
        DataCodingScheme GetDataCodingScheme(string value)
        {
            if (value != null)
            {
                if (value.Equals(DataCodingScheme.DCS_F6.ToString()))
                {
                    return DataCodingScheme.DCS_F6;
                }
                else
                {
                    return DataCodingScheme.DCS_16;
                }
            }
            return DataCodingScheme.DCS_16;
        }
        /// <summary>
        /// The else-if chain reports only the first failing field, so the builder holds at most one
        /// line. An empty AID passes, the other byte fields are required, and the path fields are
        /// not checked here.
        /// </summary>
        private bool ValidateFields()
        {
            StringBuilder builder = new StringBuilder();
            bool isValid = true;

            // n space-separated bytes take 3n - 1 characters, so 5 to 16 bytes means 14 to 47
            // characters. For example, "A0 00 00 00 03" is 14 characters with 10 hex digits and
            // passes; removing one digit gives 13 and fails. The digit-count parity check rejects
            // half bytes.
            if (!string.IsNullOrEmpty(m_DefaultAID) && ((m_DefaultAID.Length < 5 * 3 - 1) || (m_DefaultAID.Length > 16 * 3 - 1) || (m_DefaultAID.Replace(" ", string.Empty).Length % 2 != 0)))
            {
                builder.AppendLine("Please enter 5-16 byte AID.");
                isValid = false;
            }
            else if (string.IsNullOrEmpty(m_PID) || (m_PID.Length < 2) || (m_PID.Replace(" ", string.Empty).Length % 2 != 0))
            {
                // PID needs at least 2 characters and an even digit count, with no upper limit;
                // "7F" passes and "7" fails.
                builder.AppendLine("Please enter 1 byte Protocol Identifier.");
                isValid = false;
            }
            else if (string.IsNullOrEmpty(m_OriginatingAddress) || (m_OriginatingAddress.Length < 3 * 3 - 1) || (m_OriginatingAddress.Length > 13 * 3 - 1) || (m_OriginatingAddress.Replace(" ", string.Empty).Length % 2 != 0))
            {
                // 3 to 13 bytes means 8 to 38 characters; the default "81 11 22" is exactly 8.
                builder.AppendLine("Please enter 3-13 bytes Originating Address with TON/NPI.");
                isValid = false;
            }
            else if (string.IsNullOrEmpty(m_ServiceCentreTimeStamp) || (m_ServiceCentreTimeStamp.Length < 7 * 3 - 1) || (m_ServiceCentreTimeStamp.Replace(" ", string.Empty).Length % 2 != 0))
            {
                // At least 20 characters with no upper limit; the default "40 70 70 61 15 35 00"
                // is exactly 20.
                builder.AppendLine("Please enter 7 bytes Service Centre Time Stamp.");
                isValid = false;
            }
            else if (string.IsNullOrEmpty(m_TP) || (m_TP.Length < 2 * 3 - 1) || (m_TP.Length > 32 * 3 - 1) || (m_TP.Replace(" ", string.Empty).Length % 2 != 0))
            {
                // 2 to 32 bytes means 5 to 95 characters including spaces. The 64-character
                // default TP has no spaces and passes, because 5 ≤ 64 ≤ 95 and 64 digits is even.
                builder.AppendLine("Please enter 2-32 bytes TP.");
                isValid = false;
            }

            // The builder is non-empty only when a branch above set isValid to false.
            if (builder.Length > 0)
            {
                ServiceLocator.ShowError(builder.ToString());
            }

            return isValid;
        }

        /// <summary>
        /// Called from the property setters. It returns a message for the named property or an
        /// empty string, and names without a case return empty. The byte rules match
        /// ValidateFields.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            string error = string.Empty;

            switch (propertyName)
            {
                case "DefaultAID":
                    // An empty AID is allowed, as in ValidateFields; only a non-empty one is
                    // length-checked.
                    if (!string.IsNullOrEmpty(m_DefaultAID))
                    {
                        if ((m_DefaultAID.Length < 5 * 3 - 1) || (m_DefaultAID.Length > 16 * 3 - 1) || (m_DefaultAID.Replace(" ", string.Empty).Length % 2 != 0))
                        {
                            error = "AID must be 5-16 bytes";
                            // This break leaves the switch, the same as the break after the if.
                            break;
                        }
                    }
                    break;
                case "JDKHome":
                    if (string.IsNullOrEmpty(m_JDKHome))
                    {
                        error = "Enter JDK Home value";
                    }
                    break;
                case "JCHome":
                    if (string.IsNullOrEmpty(m_JCHome))
                    {
                        error = "Enter JC Home value";
                    }
                    break;
                case "InputOutputPath":
                    if (string.IsNullOrEmpty(m_InputOutputPath))
                    {
                        error = "Enter Input Output path value";
                    }
                    break;

                case "PID":
                    if (string.IsNullOrEmpty(m_PID) || (m_PID.Length < 2) || (m_PID.Replace(" ", string.Empty).Length % 2 != 0))
                    {
                        error = "Protocol Identifier must be of 1 byte";
                    }
                    break;
                case "OriginatingAddress":
                    if (string.IsNullOrEmpty(m_OriginatingAddress) || (m_OriginatingAddress.Length < 3 * 3 - 1) || (m_OriginatingAddress.Length > 13 * 3 - 1) || (m_OriginatingAddress.Replace(" ", string.Empty).Length % 2 != 0))
                    {
                        error = "Originating Address with TON/NPI must be 3-13 bytes";
                    }
                    break;
                case "ServiceCentreTimeStamp":
                    if (string.IsNullOrEmpty(m_ServiceCentreTimeStamp) || (m_ServiceCentreTimeStamp.Length < 7 * 3 - 1) || (m_ServiceCentreTimeStamp.Replace(" ", string.Empty).Length % 2 != 0))
                    {
                        error = "Service Centre Time Stamp must be of 7 bytes";
                    }
                    break;
                case "TP":
                    if (string.IsNullOrEmpty(m_TP) || (m_TP.Length < 2 * 3 - 1) || (m_TP.Length > 32 * 3 - 1) || (m_TP.Replace(" ", string.Empty).Length % 2 != 0))
                    {
                        error = "TP must be of 2-32 bytes";
                    }
                    break;
            }

            // The returned message is left to the caller; this method stores no error state.
            return error;


        }

    }


}
