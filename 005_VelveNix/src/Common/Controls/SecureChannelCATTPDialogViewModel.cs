#region << USING >>

using System;
using System.Text;
using Prism.Commands;
using VelveNix.Enums;
using VelveNix.ViewModel.Base;

#endregion << USING >>

namespace VelveNix.Common.Controls
{
    /// <summary>
    /// Holds the settings of a CAT_TP link: the push keyset (SCP80VM) that sends the OPEN CHANNEL
    /// trigger, the OTA keyset (OTA_SCP80VM) used over the channel, the channel ID, the OPEN
    /// CHANNEL parameters and the CAT_TP parameters. Each parameter is spaced hex that
    /// CAT_TPSecurity puts into its TLV as is; an empty one leaves its TLV out. Every setter sets
    /// IsUiChange.
    /// </summary>
    [Serializable]
    public class SecureChannelCATTPDialogViewModel : BaseViewModel
    {
        #region prop variables
        private bool mIsUiChange = false;
        private SecureChannel80DialogViewModel mSCP80VM = new SecureChannel80DialogViewModel();
        private SecureChannel80DialogViewModel mOTA_SCP80VM = new SecureChannel80DialogViewModel();
        private ChannelID mChannelID = ChannelID.ChannelId_1;
        private string mCommandDetail = "", mDeviceIdentity = "", mAlphaIdentifier = "", mBearerDescription = "",
            mBufferSize = "", mNetworkAccessName = "", mOtherAddress = "", mUserLogin = "", mPassword = "",
            mTransportLevel = "", mDataDestinationAddress = "", mTextAttribute = "", mFrameIdentifier = "",
            mDestinationPort = "", mMaxSDUSize = "", mInitialSequenceNumber = "", mIdentificationData = "";

        /// <summary>
        /// The byte parameters, by property name, in the order ValidateFields reports them.
        /// </summary>
        private static readonly string[] HexParameters = { "CommandDetail", "DeviceIdentity", "AlphaIdentifier",
            "BearerDescription", "BufferSize", "NetworkAccessName", "OtherAddress", "UserLogin", "Password", "TransportLevel",
            "DataDestinationAddress", "TextAttribute", "FrameIdentifier", "DestinationPort", "MaxSDUSize",
            "InitialSequenceNumber", "IdentificationData" };
        #endregion prop variables

        #region CONSTRUCTOR
        public SecureChannelCATTPDialogViewModel()
        {
            // The nested view models mark themselves changed while they set their defaults, so a
            // newly opened dialog starts unchanged.
            SCP80VM.IsUiChange = false;
            OTA_SCP80VM.IsUiChange = false;
            CmdSameAsPush = new DelegateCommand(ExecuteSameAsPush);
        }
        #endregion CONSTRUCTOR

        #region Properties
        public bool IsUiChange
        {
            get { return mIsUiChange; }
            set { mIsUiChange = value; OnPropertyChanged("IsUiChange"); }
        }

        public DelegateCommand CmdSameAsPush { get; set; }

        public SecureChannel80DialogViewModel SCP80VM
        {
            get { return mSCP80VM; }
            set { mSCP80VM = value; OnPropertyChanged("SCP80VM"); }
        }

        public SecureChannel80DialogViewModel OTA_SCP80VM
        {
            get { return mOTA_SCP80VM; }
            set { mOTA_SCP80VM = value; OnPropertyChanged("OTA_SCP80VM"); }
        }

        public ChannelID ChannelID
        {
            get { return mChannelID; }
            set { mChannelID = value; OnPropertyChanged("ChannelID"); IsUiChange = true; }
        }

        public string CommandDetail { get { return mCommandDetail; } set { SetHex(ref mCommandDetail, value); } }
        public string DeviceIdentity { get { return mDeviceIdentity; } set { SetHex(ref mDeviceIdentity, value); } }
        public string AlphaIdentifier { get { return mAlphaIdentifier; } set { SetHex(ref mAlphaIdentifier, value); } }
        public string BearerDescription { get { return mBearerDescription; } set { SetHex(ref mBearerDescription, value); } }
        public string BufferSize { get { return mBufferSize; } set { SetHex(ref mBufferSize, value); } }
        public string NetworkAccessName { get { return mNetworkAccessName; } set { SetHex(ref mNetworkAccessName, value); } }
        public string OtherAddress { get { return mOtherAddress; } set { SetHex(ref mOtherAddress, value); } }
        public string UserLogin { get { return mUserLogin; } set { SetHex(ref mUserLogin, value); } }
        public string Password { get { return mPassword; } set { SetHex(ref mPassword, value); } }
        public string TransportLevel { get { return mTransportLevel; } set { SetHex(ref mTransportLevel, value); } }
        public string DataDestinationAddress { get { return mDataDestinationAddress; } set { SetHex(ref mDataDestinationAddress, value); } }
        public string TextAttribute { get { return mTextAttribute; } set { SetHex(ref mTextAttribute, value); } }
        public string FrameIdentifier { get { return mFrameIdentifier; } set { SetHex(ref mFrameIdentifier, value); } }
        public string DestinationPort { get { return mDestinationPort; } set { SetHex(ref mDestinationPort, value); } }
        public string MaxSDUSize { get { return mMaxSDUSize; } set { SetHex(ref mMaxSDUSize, value); } }
        public string InitialSequenceNumber { get { return mInitialSequenceNumber; } set { SetHex(ref mInitialSequenceNumber, value); } }
        public string IdentificationData { get { return mIdentificationData; } set { SetHex(ref mIdentificationData, value); } }
        #endregion Properties

        #region Methods
        private void SetHex(ref string field, string value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            field = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space);
            OnPropertyChanged(propertyName);
            IsUiChange = true;
        }

        /// <summary>
        /// Resets every field through its property, then both keysets; IsUiChange is set to false
        /// last, so this is the state the reset leaves.
        /// </summary>
        public void ClearValues()
        {
            ChannelID = ChannelID.ChannelId_1;
            foreach (string propertyName in HexParameters)
            {
                GetType().GetProperty(propertyName).SetValue(this, "", null);
            }
            SCP80VM.ClearValues();
            OTA_SCP80VM.ClearValues();
            IsUiChange = false;
        }

        /// <summary>
        /// Errors are appended to the caller's builder, one line each. result is only ever set to
        /// false here, so the caller must pass true. The push keyset's errors come first, then the
        /// OTA keyset's.
        /// </summary>
        public void ValidateFields(ref bool result, ref StringBuilder errorBuilder)
        {
            SCP80VM.ValidateFields(ref result, ref errorBuilder);
            OTA_SCP80VM.ValidateFields(ref result, ref errorBuilder);
            foreach (string propertyName in HexParameters)
            {
                string validationMsg = GetValidationError(propertyName);
                if (!string.IsNullOrEmpty(validationMsg))
                {
                    errorBuilder.AppendLine(validationMsg);
                    result = false;
                }
            }
        }

        /// <summary>
        /// A parameter may be empty; otherwise it must hold whole bytes.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            if (Array.IndexOf(HexParameters, propertyName) < 0)
                return "";
            string value = (string)GetType().GetProperty(propertyName).GetValue(this, null);
            if (!string.IsNullOrEmpty(value) && value.Replace(" ", "").Length % 2 != 0)
                return propertyName + " should be in byte format.";
            return "";
        }

        /// <summary>
        /// "Same As Push": the OTA keyset takes the push keyset's values, in the order the CAT_TP
        /// keyset screen fills them for an entry without an OTA keyset of its own.
        /// </summary>
        private void ExecuteSameAsPush()
        {
            OTA_SCP80VM.CounterMode = SCP80VM.CounterMode;
            OTA_SCP80VM.PORStatus = SCP80VM.PORStatus;
            OTA_SCP80VM.PORSecurity = SCP80VM.PORSecurity;
            OTA_SCP80VM.PORResponseMessageTypeDeliver = SCP80VM.PORResponseMessageTypeDeliver;
            OTA_SCP80VM.PORResponseMessageType = SCP80VM.PORResponseMessageType;
            OTA_SCP80VM.CipherMode = SCP80VM.CipherMode;
            OTA_SCP80VM.KICAlgoMode = SCP80VM.KICAlgoMode;
            OTA_SCP80VM.KICAlgoKeyIndex = SCP80VM.KICAlgoKeyIndex;
            OTA_SCP80VM.IntegrityMode = SCP80VM.IntegrityMode;
            OTA_SCP80VM.KIDAlgoMode = SCP80VM.KIDAlgoMode;
            OTA_SCP80VM.KIDAlgokeyIndex = SCP80VM.KIDAlgokeyIndex;
            OTA_SCP80VM.MACLengthMode = SCP80VM.MACLengthMode;
            OTA_SCP80VM.CRCMode = SCP80VM.CRCMode;
            OTA_SCP80VM.KeyLengthKIC = SCP80VM.KeyLengthKIC;
            OTA_SCP80VM.KeyLengthKID = SCP80VM.KeyLengthKID;
            OTA_SCP80VM.KIC = SCP80VM.KIC;
            OTA_SCP80VM.KID = SCP80VM.KID;
            OTA_SCP80VM.TAR = SCP80VM.TAR;
            OTA_SCP80VM.TxtKICLength = SCP80VM.TxtKICLength;
            OTA_SCP80VM.TxtKIDLength = SCP80VM.TxtKIDLength;
            OTA_SCP80VM.SPI = SCP80VM.SPI;
            OTA_SCP80VM.KeyKIC = SCP80VM.KeyKIC;
            OTA_SCP80VM.KeyKID = SCP80VM.KeyKID;
            OTA_SCP80VM.CommandDataFormat = SCP80VM.CommandDataFormat;
        }
        #endregion Methods
    }
}
