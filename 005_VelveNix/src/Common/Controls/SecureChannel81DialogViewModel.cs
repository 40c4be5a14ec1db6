/*
 * Holds the state of a four-tab dialog where hex-formatted connection settings, credentials and
 * one cipher suite are entered. It also owns a nested SecureChannel80DialogViewModel that it
 * resets and validates together with its own fields. Most setters clean hex input through
 * HexStringConverter.VerifyHex, raise change notifications and set the shared IsUiChange flag.
 * Choosing a bearer, transport or IP type clears the dependent value and recomputes whether that
 * value is required. GetValidationError (per property) and ValidateFields (whole form) both go
 * through ValidateSCP81Parameters. That method returns a message and can also rewrite the required
 * flags and maximum lengths.
 */
#region << USING >>

using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using VelveNix.Enums;
using VelveNix.SecurityProtocolManager.SCP81SupportedClasses;
using VelveNix.Service;
using VelveNix.ViewModel.Base;
using Prism.Commands;

#endregion << USING >>

namespace VelveNix.Common.Controls
{
    /// <summary>
    /// Binding target for the dialog. Tab navigation runs through CmdPrevious and CmdNext over tab
    /// indices 0 to 3, and ClearValues returns every field, the nested view model and the
    /// navigation to their starting state.
    /// </summary>
    [Serializable]
    public class SecureChannel81DialogViewModel : BaseViewModel
    {
        #region prop variables
        /// <summary>
        /// Unsaved-edit flag. Almost every setter sets it to true; the constructor and ClearValues
        /// set it back to false once they finish assigning values.
        /// </summary>
        private bool mIsUiChange = false;
        private int mTabSelectedIndex;
        private bool mIsNextButtonEnable;
        private bool mIsPreviousbuttonEnable;
        /// <summary>
        /// Owned nested view model. ClearValues and ValidateFields call into it, so replacing it
        /// through SCP80VM changes what those methods act on.
        /// </summary>
        private SecureChannel80DialogViewModel mSecureChannel80DialogViewModel;
        private BearerDescriptionType mBearerDescriptionType;
        private TransportProtocolType mTransportProtocolType;
        private IPType mIPType;
        private String mBearerDescriptionParameter;
        private bool mIsBearerParameterRequired;
        private int mBearerParameterMaxLength;
        private String mBufferSize;
        private String mNetworkAccessName;
        private String mPortNumber;
        private bool mIsPortNumberRequired;
        private String mIpAddress;
        private bool mIsIpAddressRequired;
        private int mIpAddressMaxLength;
        private String mUserLogin;
        private String mPassword;
        private String mPSKIdentity;
        private String mPSKTLSKey;
        private String mKeyVersion;
        private String mAdminHost;
        private String mAdminURI;
        private String mAgentID;
        /// <summary>
        /// This initializer is replaced by SetInitialValues during construction. The CipherSuites
        /// setter never assigns this field, so the instance created there is the one the view keeps
        /// binding to.
        /// </summary>
        private ObservableCollection<CipherSuite> mCipherSuites = new ObservableCollection<CipherSuite>();
        private ChannelID mChannelID;
        private String mTargetApplicationAID;
        /// <summary>
        /// -1 means no suite is checked; ValidateSCP81Parameters reports "Cipher Suite is required"
        /// for any negative value.
        /// </summary>
        private int mSelectedCipherSuiteIndex = -1;
        private bool mIsTargetApplicationAIDVisible;
        #endregion prop variables

        #region CONSTRUCTOR
        /// <summary>
        /// Order matters here. SetInitialValues writes the backing fields without notifications,
        /// and the CipherSuites assignment then runs the setter logic on a fresh, all-unchecked
        /// list. Because no suite is checked, SelectedCipherSuiteIndex becomes -1.
        /// </summary>
        public SecureChannel81DialogViewModel()
        {
            mSecureChannel80DialogViewModel = new SecureChannel80DialogViewModel();
            CmdPrevious = new DelegateCommand(ExecutePrevious);
            CmdNext = new DelegateCommand(ExecuteNext);

            SetInitialValues();
            CipherSuites = SetCipherSuites();
            IsTargetApplicationAIDVisible = true;

            // The setters run above set the change flags, so both are cleared last. This way a
            // newly built dialog does not report unsaved edits.
            SCP80VM.IsUiChange = false;
            IsUiChange = false;
        }
        #endregion CONSTRUCTOR
        
        #region Properties
        public bool IsUiChange
        {
            get { return mIsUiChange; }
            set { mIsUiChange = value; OnPropertyChanged("IsUiChange"); }
        }

        /// <summary>
        /// Setting the index also recomputes the Previous/Next enable states. Any code that changes
        /// the tab therefore gets consistent buttons without calling NevigationButtonControl
        /// itself.
        /// </summary>
        public int TabSelectedIndex
        {
            get { return mTabSelectedIndex; }
            set { mTabSelectedIndex = value; OnPropertyChanged("TabSelectedIndex"); NevigationButtonControl(); }
        }

        /// <summary>
        /// Notifies only on a real change, so NevigationButtonControl can reassign the same value
        /// without causing extra UI updates.
        /// </summary>
        public bool IsNextButtonEnable
        {
            get
            {
                return mIsNextButtonEnable;
            }
            set
            {
                if (mIsNextButtonEnable != value)
                {
                    mIsNextButtonEnable = value;
                    OnPropertyChanged("IsNextButtonEnable");
                }
            }
        }

        public bool IsPreviousButtonEnable
        {
            get
            {
                return mIsPreviousbuttonEnable;
            }
            set
            {
                if (mIsPreviousbuttonEnable != value)
                {
                    mIsPreviousbuttonEnable = value;
                    OnPropertyChanged("IsPreviousButtonEnable");
                }
            }
        }

        /// <summary>
        /// Assigning a new nested view model marks that model as changed, not this one; the
        /// constructor resets its flag afterwards.
        /// </summary>
        public SecureChannel80DialogViewModel SCP80VM
        {
            get { return mSecureChannel80DialogViewModel; }
            set { mSecureChannel80DialogViewModel = value; SCP80VM.IsUiChange = true; OnPropertyChanged("SCP80VM"); }
        }

        /// <summary>
        /// Clears the parameter before changing the required flag, so a value typed for the old
        /// bearer type never carries over. Blank makes the parameter optional and every other type
        /// makes it required. ValidateSCP81Parameters later also treats DefaultBearer as optional.
        /// </summary>
        public BearerDescriptionType BearerDescriptionType
        {
            get
            {
                return mBearerDescriptionType;
            }
            set
            {
                mBearerDescriptionType = value;
                OnPropertyChanged("BearerDescriptionType");
                BearerDescriptionParameter = "";
                OnPropertyChanged("BearerDescriptionParameter");
                IsUiChange = true;

                if (mBearerDescriptionType.Equals(BearerDescriptionType.Blank))
                {
                    IsBearerParameterRequired = false;
                }
                else
                {
                    IsBearerParameterRequired = true;
                }

                OnPropertyChanged("BearerDescriptionParameter");
            }
        }

        /// <summary>
        /// Changing the protocol empties PortNumber, which is required for every type except Blank.
        /// The PortNumber setter only acts when the value differs, so an already-empty port raises
        /// no extra notification from that call.
        /// </summary>
        public TransportProtocolType TransportProtocolType
        {
            get
            {
                return mTransportProtocolType;
            }
            set
            {
                mTransportProtocolType = value;
                OnPropertyChanged("TransportProtocolType");
                PortNumber = "";
                OnPropertyChanged("PortNumber");
                IsUiChange = true;

                if (mTransportProtocolType.Equals(TransportProtocolType.Blank))
                {
                    IsPortNumberRequired = false;
                }
                else
                {
                    IsPortNumberRequired = true;
                }
                OnPropertyChanged("IsPortNumberRequired");
            }
        }

       /// <summary>
       /// Clears the address first, then sets the hex-digit limit that the IpAddress setter
       /// enforces: Blank gives 0 (nothing can be entered), Ipv4 gives 8 and Ipv6 gives 32. For
       /// example, switching to Ipv4 empties the field and then accepts at most 8 digits such as
       /// "0A0B0C0D".
       /// </summary>
       public IPType IPType
        {
            get
            {
                return mIPType;
            }
            set
            {
                mIPType = value;
                OnPropertyChanged("IPType");

                IpAddress = String.Empty;
                OnPropertyChanged("IpAddress");

                if (IPType.Equals(IPType.Blank))
                {
                    IpAddressMaxLength = 0;
                    IsIpAddressRequired = false;
                }
                else if (IPType.Equals(IPType.Ipv4))
                {
                    IpAddressMaxLength = 8;
                    IsIpAddressRequired = true;
                }
                else if (IPType.Equals(IPType.Ipv6))
                {
                    IpAddressMaxLength = 32;
                    IsIpAddressRequired = true;
                }

                OnPropertyChanged("IpAddressMaxLength");
                OnPropertyChanged("IsIpAddressRequired");
                IsUiChange = true;
            }
        }
        
        /// <summary>
        /// VerifyHex with the Space separator runs before storing, so the field holds the
        /// converter's cleaned form and not the raw keystrokes.
        /// </summary>
        public String BearerDescriptionParameter
        {
            get { return mBearerDescriptionParameter; }
            set
            {
                value = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space);

                mBearerDescriptionParameter = value;
                OnPropertyChanged("BearerDescriptionParameter");
                IsUiChange = true;
            }
        }

        public bool IsBearerParameterRequired
        {
            get { return mIsBearerParameterRequired; }
            set { SetProperty(ref mIsBearerParameterRequired, value, "IsBearerParameterRequired"); IsUiChange = true; }
        }

        public int BearerParameterMaxLength
        {
            get { return mBearerParameterMaxLength; }
            set { SetProperty(ref mBearerParameterMaxLength, value, "BearerParameterMaxLength"); IsUiChange = true; }
        }

        /// <summary>
        /// The equality test compares the raw input with the stored value before VerifyHex runs, so
        /// text that only reaches the same value after cleaning is still stored and flagged.
        /// </summary>
        public String BufferSize
        {
            get { return mBufferSize; }
            set
            {
                if (mBufferSize != value)
                {
                    value = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space);
                    
                    mBufferSize = value;
                    OnPropertyChanged("BufferSize");
                    IsUiChange = true;
                }
            }
        }

        public String NetworkAccessName
        {
            get { return mNetworkAccessName; }
            set
            {
                if (mNetworkAccessName != value)
                {
                    mNetworkAccessName = value;
                    OnPropertyChanged("NetworkAccessName");
                    IsUiChange = true;
                }
            }
        }

        public String PortNumber
        {
            get { return mPortNumber; }
            set
            {
                if (mPortNumber != value)
                {
                    value = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space);

                    mPortNumber = value;
                    OnPropertyChanged("PortNumber");
                    IsUiChange = true;
                }
            }
        }

        public bool IsPortNumberRequired
        {
            get { return mIsPortNumberRequired; }
            set { SetProperty(ref mIsPortNumberRequired, value, "IsPortNumberRequired"); OnPropertyChanged("IsPortNumberRequired"); IsUiChange = true; }
        }

        /// <summary>
        /// Input is cleaned without separators. If the cleaned text is longer than
        /// IpAddressMaxLength, it is dropped and the old value kept, but the notification still
        /// fires so the bound control shows the stored value again. Example: with Ipv4 (limit 8), a
        /// ninth digit is rejected and the field keeps its first 8 digits.
        /// </summary>
        public String IpAddress
        {
            get { return mIpAddress; }
            set
            {
                if (mIpAddress != value)
                {
                    value = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None);
                    if (value.Length <= IpAddressMaxLength)
                    {
                        mIpAddress = value;
                    }

                    OnPropertyChanged("IpAddress");
                    IsUiChange = true;
                }
            }
        }

        public bool IsIpAddressRequired
        {
            get { return mIsIpAddressRequired; }
            set { SetProperty(ref mIsIpAddressRequired, value, "IsIpAddressRequired"); OnPropertyChanged("IsIpAddressRequired"); IsUiChange = true; }
        }

        public int IpAddressMaxLength
        {
            get { return mIpAddressMaxLength; }
            set { SetProperty(ref mIpAddressMaxLength, value, "IpAddressMaxLength"); OnPropertyChanged("IpAddressMaxLength"); IsUiChange = true; }
        }

        public String UserLogin
        {
            get { return mUserLogin; }
            set
            {
                if (mUserLogin != value)
                {
                    mUserLogin = value;
                    OnPropertyChanged("UserLogin");
                    IsUiChange = true;
                }
            }
        }

        /// <summary>
        /// No hex cleaning and no equality check. Every assignment, including the same value, marks
        /// the dialog as changed.
        /// </summary>
        public String Password
        {
            get { return mPassword; }
            set
            {
                mPassword = value;
                OnPropertyChanged("Password");
                IsUiChange = true;
            }
        }

        public String PSKIdentity
        {
            get { return mPSKIdentity; }
            set
            {
                value = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space);

                mPSKIdentity = value;
                OnPropertyChanged("PSKIdentity");
                IsUiChange = true;
            }
        }

        public String PSKTLSKey
        {
            get { return mPSKTLSKey; }
            set
            {
                value = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space);

                mPSKTLSKey = value;
                OnPropertyChanged("PSKTLSKey");
                IsUiChange = true;
            }
        }

        public String KeyVersion
        {
            get { return mKeyVersion; }
            set
            {
                value = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space);

                mKeyVersion = value;
                OnPropertyChanged("KeyVersion");
                IsUiChange = true;
            }
        }

        public String AdminHost
        {
            get { return mAdminHost; }
            set
            {
                mAdminHost = value;
                OnPropertyChanged("AdminHost");
                IsUiChange = true;
            }
        }

        public String AdminURI
        {
            get { return mAdminURI; }
            set
            {
                mAdminURI = value;
                OnPropertyChanged("AdminURI");
                IsUiChange = true;
            }
        }

        public String AgentID
        {
            get { return mAgentID; }
            set
            {
                value = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space);

                mAgentID = value;
                OnPropertyChanged("AgentID");
                IsUiChange = true;
            }
        }

        /// <summary>
        /// Does not replace the held collection. It finds the first checked item in the supplied
        /// list, selects that item's position through SelectedCipherSuiteIndex, and then checks the
        /// held item with the same CipherSuite_ID. With no checked item, the selection becomes -1.
        /// The index is taken from the supplied list, so both lists need the same order.
        /// </summary>
        public ObservableCollection<CipherSuite> CipherSuites
        {
            get { return mCipherSuites; }
            set
            {
                
                CipherSuite tempItem = value.Where(x => x.Check_Status == true).FirstOrDefault();
                if (tempItem != null)
                {
                    int index = value.IndexOf(tempItem);
                    SelectedCipherSuiteIndex = index;
                    mCipherSuites.Where(x => x.CipherSuite_ID == tempItem.CipherSuite_ID).FirstOrDefault().Check_Status = true;
                    IsUiChange = true;
                }
                else
                {
                    SelectedCipherSuiteIndex = -1;
                }
            }
        }

        /// <summary>
        /// Unchecks every suite first, then checks the one at the given position, so at most one
        /// suite is checked at a time. A negative value leaves all unchecked. A value at or beyond
        /// the collection count makes the indexer throw before the field is updated.
        /// </summary>
        public int SelectedCipherSuiteIndex
        {
            get { return mSelectedCipherSuiteIndex; }
            set
            {
                CipherSuites.ToList().ForEach(x => x.Check_Status = false);
                if (value >= 0)
                {
                    CipherSuites[value].Check_Status = true;
                }

                mSelectedCipherSuiteIndex = value;
                OnPropertyChanged("SelectedCipherSuiteIndex");
                IsUiChange = true;
            }
        }

        public ChannelID ChannelID
        {
            get { return mChannelID; }
            set
            {
                mChannelID = value;
                OnPropertyChanged("ChannelID");
                IsUiChange = true;
            }
        }

        public String TargetApplicationAID
        {
            get { return mTargetApplicationAID; }
            set
            {
                value = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space);

                mTargetApplicationAID = value;
                OnPropertyChanged("TargetApplicationAID");
                IsUiChange = true;
            }
        }

        public bool IsTargetApplicationAIDVisible
        {
            get { return mIsTargetApplicationAIDVisible; }
            set { mIsTargetApplicationAIDVisible = value; OnPropertyChanged("IsTargetApplicationAIDVisible"); }
        }

        public DelegateCommand CmdPrevious { get; set; }
        public DelegateCommand CmdNext { get; set; }

        #endregion

        #region Methods
        /// <summary>
        /// Assigns backing fields directly so that no dependent-field clearing, hex cleaning or
        /// validation side effects run during construction. Only IsUiChange goes through its
        /// setter.
        /// </summary>
        private void SetInitialValues()
        {
            mTabSelectedIndex = 0;
            mIsNextButtonEnable = true;
            mIsPreviousbuttonEnable = false;
            mBearerDescriptionType = BearerDescriptionType.Blank;
            mTransportProtocolType = TransportProtocolType.Blank;
            mIPType = IPType.Blank;
            mBearerDescriptionParameter = "";
            mIsBearerParameterRequired = false;
            mBearerParameterMaxLength = 0;
            mBufferSize = "";
            mNetworkAccessName = "";
            mPortNumber = "";
            mIsPortNumberRequired = false;
            mIpAddress = "";
            mIsIpAddressRequired = false;
            mIpAddressMaxLength = 11;
            mUserLogin = "";
            mPassword = "";
            mPSKIdentity = "";
            mKeyVersion = "";
            mAdminHost = "";
            mAdminURI = "";
            mAgentID = "";
            mCipherSuites = SetCipherSuites();
            mChannelID = ChannelID.ChannelId_1;
            mTargetApplicationAID = "";
            IsUiChange = false;
        }

        /// <summary>
        /// Assigns the type properties before the fields they control, because each type setter
        /// clears its dependent field. IpAddressMaxLength is set after IPType, which sets it to 0
        /// for Blank, so the 8 here is the final value.
        /// </summary>
        public void ClearValues()
        {
            try
            {
                TabSelectedIndex = 0;
                IsNextButtonEnable = true;
                IsPreviousButtonEnable = false;
                BearerDescriptionType = BearerDescriptionType.Blank;
                TransportProtocolType = TransportProtocolType.Blank;
                IPType = IPType.Blank;
                BearerDescriptionParameter = "";
                IsBearerParameterRequired = false;
                BearerParameterMaxLength = 0;
                BufferSize = "";
                NetworkAccessName = "";
                PortNumber = "";
                IsPortNumberRequired = false;
                IpAddress = "";
                IsIpAddressRequired = false;
                IpAddressMaxLength = 8;
                UserLogin = "";
                Password = "";
                PSKIdentity = "";
                PSKTLSKey = "";
                KeyVersion = "";
                AdminHost = "";
                AdminURI = "";
                AgentID = "";
                // Unchecks all suites and sets the selection to -1 so the cipher-suite validation
                // reports again until the user picks one.
                ClearCipherSuites();
                ChannelID = ChannelID.ChannelId_1;
                TargetApplicationAID = "";

                // The nested view model is reset inside the same try, so a failure there also
                // lands in the catch below.
                SCP80VM.ClearValues();

                // Tab and button state are reapplied, and the change flag is cleared last, because
                // the setters above set it to true.
                TabSelectedIndex = 0;
                IsNextButtonEnable = true;
                IsPreviousButtonEnable = false;
                IsUiChange = false;
            }
            catch (Exception)
            {
                IsUiChange = false;
                ServiceLocator.ShowError("There are some issue occured, while initializing the values to their initial value.", null);
            }
        }

        /// <summary>
        /// Maps the current tab to button states for the four tabs: the first tab disables
        /// Previous, the last disables Next, and the middle two enable both. Any other index leaves
        /// the buttons as they are.
        /// </summary>
        private void NevigationButtonControl()
        {
            switch (TabSelectedIndex)
            {
                case 0:
                    IsPreviousButtonEnable = false;
                    IsNextButtonEnable = true;
                    break;
                case 1:
                case 2:
                    IsPreviousButtonEnable = true;
                    IsNextButtonEnable = true;
                    break;
                case 3:
                    IsPreviousButtonEnable = true;
                    IsNextButtonEnable = false;
                    break;

            }
        }

        /// <summary>
        /// Stops at the last tab (index 3) so the index never leaves the range that
        /// NevigationButtonControl handles.
        /// </summary>
        private void ExecuteNext()
        {
            if (TabSelectedIndex == 3)
                return;

            TabSelectedIndex++;
            NevigationButtonControl();
        }

        /// <summary>
        /// Stops at the first tab so the index never goes below 0.
        /// </summary>
        private void ExecutePrevious()
        {
            if (TabSelectedIndex == 0)
                return;

            TabSelectedIndex--;
            NevigationButtonControl();
        }

        /// <summary>
        /// Builds a new list of five unchecked suites, each with an identifier string and a display
        /// name. Every call returns new instances, so callers never share check state through this
        /// list.
        /// </summary>
        private ObservableCollection<CipherSuite> SetCipherSuites()
        {
            ObservableCollection<CipherSuite> cipherSuites = new ObservableCollection<CipherSuite>()
            {
                  new CipherSuite("002C", "TLS_PSK_WITH_NULL_SHA", false),
                  new CipherSuite("00B0", "TLS_PSK_WITH_NULL_SHA256", false),                  
                  new CipherSuite("008B", "TLS_PSK_WITH_3DES_EDE_CBC_SHA", false),
                  new CipherSuite("008C", "TLS_PSK_WITH_AES_128_CBC_SHA", false),
                  new CipherSuite("00AE", "TLS_PSK_WITH_AES_128_CBC_SHA256", false)
            };
            return cipherSuites;
        }

        /// <summary>
        /// Setting SelectedCipherSuiteIndex to -1 unchecks every suite again and sets the change
        /// flag. ClearValues clears that flag afterwards.
        /// </summary>
        private void ClearCipherSuites()
        {
            foreach (CipherSuite cipherSuite in CipherSuites)
            {
                cipherSuite.Check_Status = false;
            }
            OnPropertyChanged("CipherSuites");
            SelectedCipherSuiteIndex = -1;
            OnPropertyChanged("SelectedCipherSuiteIndex");
            IsUiChange = true;
        }


        /// <summary>
        /// Adds every failing message to errorBuilder and only ever sets result to false, never
        /// back to true. The caller must pass true to start. The nested view model is checked
        /// first, so its messages come before these.
        /// </summary>
        public void ValidateFields(ref bool result, ref StringBuilder errorBuilder)
        {
            string validationMsg = string.Empty;

            SCP80VM.ValidateFields(ref result, ref errorBuilder);

            if (!string.IsNullOrEmpty(validationMsg = ValidateSCP81Parameters("BearerDescriptionParameter")))
            {
                errorBuilder.AppendLine(validationMsg);
                result = false;
            }

            if (!string.IsNullOrEmpty(validationMsg = ValidateSCP81Parameters("BufferSize")))
            {
                errorBuilder.AppendLine(validationMsg);
                result = false;
            }

            if (!string.IsNullOrEmpty(validationMsg = ValidateSCP81Parameters("NetworkAccessName")))
            {
                errorBuilder.AppendLine(validationMsg);
                result = false;
            }

            if (!string.IsNullOrEmpty(validationMsg = ValidateSCP81Parameters("PortNumber")))
            {
                errorBuilder.AppendLine(validationMsg);
                result = false;
            }

            if (!string.IsNullOrEmpty(validationMsg = ValidateSCP81Parameters("IpAddress")))
            {
                errorBuilder.AppendLine(validationMsg);
                result = false;
            }

            // Key Version and PSK Identity are checked inline with the same rules as
            // ValidateSCP81Parameters, using slightly different wording for the PSK message. A Key
            // Version shorter than 5 characters fails, for example "AB C"; "AB CD" passes.
            String mPSKIdentityValue = mPSKIdentity.Replace(" ", "");
            if (!string.IsNullOrEmpty(mKeyVersion) && mKeyVersion.Length < 5)
            {
                errorBuilder.AppendLine("2 bytes Key Version is required.");
                result = false;
            }
            if (!string.IsNullOrEmpty(mPSKIdentity) && (mPSKIdentityValue.Length % 2 != 0))
            {
                errorBuilder.AppendLine("Even digits PSK Identity data is required.");
                result = false;
            }

            if (!string.IsNullOrEmpty(validationMsg = ValidateSCP81Parameters("PSKTLSKey")))
            {
                errorBuilder.AppendLine(validationMsg);
                result = false;
            }

            if (!string.IsNullOrEmpty(validationMsg = ValidateSCP81Parameters("AgentID")))
            {
                errorBuilder.AppendLine(validationMsg);
                result = false;
            }

            if (!string.IsNullOrEmpty(validationMsg = ValidateSCP81Parameters("SelectedCipherSuiteIndex")))
            {
                errorBuilder.AppendLine(validationMsg);
                result = false;
            }

            // A non-empty AID must be 14 to 47 characters long, counting spaces, and must have an
            // even number of digits. Five space-separated bytes give 10 + 4 = 14 characters and
            // sixteen give 32 + 15 = 47. An empty AID passes, since its digit count of 0 is even.
            // SetInitialValues sets the field to "" so Trim has a string to work on.
            if ((!string.IsNullOrEmpty(mTargetApplicationAID) && (mTargetApplicationAID.Length < 14 || mTargetApplicationAID.Length > 47)) || (mTargetApplicationAID.Trim().Replace(" ", "").Length % 2 == 1))
            {
                errorBuilder.AppendLine("5-16 bytes Target Application AID is required.");
                result = false;
            }
        }
                   
        /// <summary>
        /// Returns the message for one property name, or "" for names not listed, which means no
        /// error. PSKTLSKey is handled here with its own empty-value wording instead of going
        /// through ValidateSCP81Parameters.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            string error = "";
            switch (propertyName)
            {
                case "BearerDescriptionParameter":
                    error = ValidateSCP81Parameters("BearerDescriptionParameter");
                    break;
                case "BufferSize":
                    error = ValidateSCP81Parameters("BufferSize");
                    break;
                case "NetworkAccessName":
                    error = ValidateSCP81Parameters("NetworkAccessName");
                    break;
                case "PortNumber":
                    error = ValidateSCP81Parameters("PortNumber");
                    break;
                case "IpAddress":
                    error = ValidateSCP81Parameters("IpAddress");
                    break;
                case "PSKIdentity":
                    error = ValidateSCP81Parameters("PSKIdentity");
                    break;
                case "PSKTLSKey":
                    if (string.IsNullOrEmpty(mPSKTLSKey))
                    {
                        error = "Please enter PSK TLS Key";
                    }
                    else if (mPSKTLSKey.Trim().Replace(" ", "").Length % 2 == 1 || mPSKTLSKey.Trim().Replace(" ", "").Length < 2)
                    {
                        error = "PSK TLS Key should be 1-64 bytes";
                    }
                    break;
                case "KeyVersion":
                    error = ValidateSCP81Parameters("KeyVersion");
                    break;
                case "AgentID":
                    error = ValidateSCP81Parameters("AgentID");
                    break;
                case "SelectedCipherSuiteIndex":
                    error = ValidateSCP81Parameters("SelectedCipherSuiteIndex");
                    break;
                case "TargetApplicationAID":
                    error = ValidateSCP81Parameters("TargetApplicationAID");
                    break;
            }
            return error;
        }

        /// <summary>
        /// Each case builds a message for one property, and "" means valid. The PortNumber,
        /// IpAddress and BearerDescriptionParameter cases also write the required flag and length
        /// limit fields directly and raise notifications. Validating a property can therefore
        /// change what the view shows.
        /// </summary>
        private string ValidateSCP81Parameters(string propertyName)
        {
            String response = String.Empty;
            switch (propertyName)
            {
                case "BufferSize":
                    // A non-empty buffer size shorter than 5 characters fails. For example, "AB
                    // CD" (5 characters) passes and "ABC" (3) fails. An empty value passes.
                    if (!string.IsNullOrEmpty(mBufferSize) && mBufferSize.Length < 5)
                        response = "2 bytes Buffer Size is required";
                    else
                        response = "";
                    break;
                case "NetworkAccessName":
                    // Fails only when the name is non-empty and made of dots alone, such as "..".
                    // Any other text passes.
                    if (!string.IsNullOrEmpty(mNetworkAccessName) && mNetworkAccessName.Replace(".", "").Equals(""))
                        response = "Invalid Network Access Name";
                    else
                        response = "";
                    break;
                case "PortNumber":
                    // The port is required only for a non-blank protocol. It must then be at least
                    // 5 characters long, for example "1F 90". For a blank protocol, response keeps
                    // its initial empty value.
                    if (!mTransportProtocolType.Equals(TransportProtocolType.Blank))
                    {
                        mIsPortNumberRequired = true;
                        OnPropertyChanged("IsPortNumberRequired");
                        if (string.IsNullOrEmpty(mPortNumber))
                            response = "Provide Port Number";
                        else if (mPortNumber.Length < 5)
                            response = "2 bytes Port Number is required";
                        else
                            response = "";
                    }
                    else
                    {
                        mIsPortNumberRequired = false;
                        OnPropertyChanged("IsPortNumberRequired");
                    }
                    break;
                case "IpAddress":
                    // Recomputes the digit limit from the current IP type. An address shorter than
                    // that limit fails with the byte count for that type: an Ipv4 address with 6
                    // digits gets the 4-byte message, and 8 digits pass.
                    if (!mIPType.Equals(IPType.Blank))
                    {
                        mIsIpAddressRequired = true;
                        OnPropertyChanged("IsIpAddressRequired");
                        int ipAddressMaxLength = 0;
                        if (mIPType.Equals(IPType.Ipv4))
                        {
                            ipAddressMaxLength = 8;
                            mIpAddressMaxLength = 8;
                        }
                        else if (mIPType.Equals(IPType.Ipv6))
                        {
                            ipAddressMaxLength = 32;
                            mIpAddressMaxLength = 32;
                        }
                        OnPropertyChanged("IpAddressMaxLength");

                        if (string.IsNullOrEmpty(mIpAddress))
                            response = "Provide IP Address";
                        else if (mIpAddress.Length < ipAddressMaxLength)
                            response = mIPType.Equals(IPType.Ipv4) ? "IP Address must be of 4 bytes" : (mIPType.Equals(IPType.Ipv6) ? "IP Address must be of 16 bytes" : String.Empty);
                        else
                            response = "";
                    }
                    else
                    {
                        mIsIpAddressRequired = false;
                        OnPropertyChanged("IsIpAddressRequired");
                    }
                    break;
                case "PSKIdentity":
                    // Spaces are removed before checking parity. An empty value or an even digit
                    // count passes; for example, "AB C" (3 digits) fails.
                    String mPSKIdentityValue = mPSKIdentity.Replace(" ", "");
                    if (string.IsNullOrEmpty(mPSKIdentity) || mPSKIdentityValue.Length % 2 == 0)
                        response = "";
                    else
                        response = "Even digits data required for PSK Identity.";
                    break;
                case "PSKTLSKey":
                    // No upper bound on length is checked here; only emptiness, an odd digit count
                    // and fewer than 2 digits fail.
                    if (string.IsNullOrEmpty(mPSKTLSKey))
                    {
                        response = "PSK TLS Key is required";
                    }
                    else if (mPSKTLSKey.Trim().Replace(" ", "").Length % 2 == 1 || mPSKTLSKey.Trim().Replace(" ", "").Length < 2)
                    {
                        response = "PSK TLS Key should be 1-64 bytes";
                    }
                    break;
                case "KeyVersion":
                    if (!string.IsNullOrEmpty(mKeyVersion) && mKeyVersion.Length < 5)
                        response = "2 bytes Key Version is required.";
                    else
                        response = "";
                    break;
                case "AgentID":
                    // A non-empty Agent ID must contain an even number of hex digits once spaces
                    // are removed.
                    if (!string.IsNullOrEmpty(mAgentID) && mAgentID.Replace(" ", "").Length % 2 != 0)
                        response = "Agent ID should be in byte format.";
                    else
                        response = "";
                    break;
                case "BearerDescriptionParameter":
                    String mBearerDescriptionParameterValue = mBearerDescriptionParameter.Replace(" ", "");

                    // Blank and DefaultBearer skip the check and make the parameter optional. For
                    // the other types the first matching branch decides. A space-separated length
                    // below the type's minimum fails: CSD needs 8 characters (3 bytes),
                    // GPRS_UTRAN_EUTRAN 17 (6 bytes), the extended-parameter type 50 (17 bytes)
                    // and EUTRAN_Mapped_UTRAN_packet_service 41 (14 bytes).
                    // Local_Link_Technology_Independent only gets a limit of 500 and returns no
                    // message.
                    if (!mBearerDescriptionType.Equals(BearerDescriptionType.Blank) && !mBearerDescriptionType.Equals(BearerDescriptionType.DefaultBearer))
                    {
                        mIsBearerParameterRequired = true;
                        OnPropertyChanged("IsBearerParameterRequired");
                        if (string.IsNullOrEmpty(mBearerDescriptionParameter))
                            response = "Provide Bearer Description Parameter";
                        else if (mBearerDescriptionType.Equals(BearerDescriptionType.CSD) && mBearerDescriptionParameter.Length < 8)
                        {
                            mBearerParameterMaxLength = 8;
                            response = "3 bytes Bearer Description Parameter is required";
                        }
                        else if (mBearerDescriptionType.Equals(BearerDescriptionType.GPRS_UTRAN_EUTRAN) && mBearerDescriptionParameter.Length < 17)
                        {
                            mBearerParameterMaxLength = 17;
                            response = "6 bytes Bearer Description Parameter is required";
                        }
                        else if (mBearerDescriptionType.Equals(BearerDescriptionType.DefaultBearer))
                        {
                            mBearerParameterMaxLength = 0;
                            mIsBearerParameterRequired = false;
                            OnPropertyChanged("IsBearerParameterRequired");
                        }
                        else if (mBearerDescriptionType.Equals(BearerDescriptionType.Local_Link_Technology_Independent))
                        {
                            mBearerParameterMaxLength = 500;
                        }
                        else if (mBearerDescriptionType.Equals(BearerDescriptionType.GPRS_UTRAN_EUTRAN_With_Extended_Parametes) && mBearerDescriptionParameter.Length < 50)
                        {
                            mBearerParameterMaxLength = 50;
                            response = "17 bytes Bearer Description Parameter is required";
                        }
                        else if (mBearerDescriptionType.Equals(BearerDescriptionType.EUTRAN_Mapped_UTRAN_packet_service) && mBearerDescriptionParameter.Length < 41)
                        {
                            mBearerParameterMaxLength = 41;
                            response = "Maximum 14 bytes Bearer Description Parameter is required";
                        }
                        else if (mBearerDescriptionParameterValue.Length % 2 != 0)
                            response = "Even digits data required for Bearer Description Parameter.";
                        else
                            response = "";

                        OnPropertyChanged("SetBearerParameterMaxLength");
                    }
                    else
                    {
                        mIsBearerParameterRequired = false;
                        OnPropertyChanged("IsBearerParameterRequired");
                    }
                    break;
                case "SelectedCipherSuiteIndex":
                    // Any negative selection, including the -1 set by ClearCipherSuites and the
                    // constructor, means no suite was chosen.
                    if (mSelectedCipherSuiteIndex < 0)
                        response = "Cipher Suite is required";
                    else
                        response = "";
                    break;
                case "TargetApplicationAID":
                    // An odd digit count also matches the next check, so when both apply the
                    // returned message is the 5-16 byte one. An empty AID passes both checks.
                    if (!string.IsNullOrEmpty(mTargetApplicationAID) && mTargetApplicationAID.Replace(" ", "").Length % 2 != 0)
                        response = "Even digits data required for Target Application AID.";
                    if ((!string.IsNullOrEmpty(mTargetApplicationAID) && (mTargetApplicationAID.Length < 14 || mTargetApplicationAID.Length > 47)) || (mTargetApplicationAID.Trim().Replace(" ", "").Length % 2 == 1))
                        response = "5-16 bytes Target Application AID is required.";
                    break;
            }
            return response;
        }
        #endregion Methods
    }
}
