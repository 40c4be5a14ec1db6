#region << USING >>

using System.Text;
using VelveNix.Enums;
using VelveNix.ViewModel.Base;

#endregion << USING >>

namespace VelveNix.Common.Controls
{
    /// <summary>
    /// Holds the keys of an SCP03 secure channel: ENC, MAC and DEK (AES keys of 16, 24 or 32
    /// bytes, spaced hex), the key version (1 byte) and the security level. Every setter sets
    /// IsUiChange.
    /// </summary>
    public class SecureChannel03DialogViewModel : BaseViewModel
    {
        #region prop variables
        private bool mIsUiChange = false;
        private string mENC = "";
        private string mMAC = "";
        private string mDEK = "";
        private string mKeyVersion = "00";
        private SCP03_SecurityLevel mSecurityLevel = SCP03_SecurityLevel.NoSecurity;
        #endregion prop variables

        #region Properties
        public bool IsUiChange
        {
            get { return mIsUiChange; }
            set { mIsUiChange = value; OnPropertyChanged("IsUiChange"); }
        }

        public string ENC
        {
            get { return mENC; }
            set { mENC = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space); OnPropertyChanged("ENC"); IsUiChange = true; }
        }

        public string MAC
        {
            get { return mMAC; }
            set { mMAC = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space); OnPropertyChanged("MAC"); IsUiChange = true; }
        }

        public string DEK
        {
            get { return mDEK; }
            set { mDEK = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space); OnPropertyChanged("DEK"); IsUiChange = true; }
        }

        /// <summary>
        /// Kept without separator: it is put as is into the INITIALIZE UPDATE command.
        /// </summary>
        public string KeyVersion
        {
            get { return mKeyVersion; }
            set { mKeyVersion = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None); OnPropertyChanged("KeyVersion"); IsUiChange = true; }
        }

        public SCP03_SecurityLevel SecurityLevel
        {
            get { return mSecurityLevel; }
            set { mSecurityLevel = value; OnPropertyChanged("SecurityLevel"); IsUiChange = true; }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Errors are appended to the caller's builder, one line each. result is only ever set to
        /// false here, so the caller must pass true.
        /// </summary>
        public void ValidateFields(ref bool result, ref StringBuilder errorBuilder)
        {
            foreach (string propertyName in new[] { "ENC", "MAC", "DEK", "KeyVersion" })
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
        /// 16, 24 and 32 bytes in spaced hex are 47, 71 and 95 characters, the lengths SCP03Security
        /// tells the key sizes by; the key version is 2 digits.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            switch (propertyName)
            {
                case "ENC":
                    return IsAesKey(mENC) ? "" : "16, 24 or 32 bytes ENC key is required.";
                case "MAC":
                    return IsAesKey(mMAC) ? "" : "16, 24 or 32 bytes MAC key is required.";
                case "DEK":
                    return IsAesKey(mDEK) ? "" : "16, 24 or 32 bytes DEK key is required.";
                case "KeyVersion":
                    return (mKeyVersion == null || mKeyVersion.Length != 2) ? "1 byte Key Version is required." : "";
            }
            return "";
        }

        private static bool IsAesKey(string key)
        {
            return key != null && (key.Length == 47 || key.Length == 71 || key.Length == 95);
        }
        #endregion Methods
    }
}
