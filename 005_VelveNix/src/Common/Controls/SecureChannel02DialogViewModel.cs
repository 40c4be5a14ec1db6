#region << USING >>

using System.Text;
using VelveNix.Enums;
using VelveNix.ViewModel.Base;

#endregion << USING >>

namespace VelveNix.Common.Controls
{
    /// <summary>
    /// Holds the keys of an SCP02 secure channel: ENC, MAC and KEK (16 bytes each, spaced hex),
    /// the key version (1 byte) and the SCP and security modes. Every setter sets IsUiChange.
    /// </summary>
    public class SecureChannel02DialogViewModel : BaseViewModel
    {
        #region prop variables
        private bool mIsUiChange = false;
        private string mENC = "";
        private string mMAC = "";
        private string mKEK = "";
        private string mKeyVersion = "00";
        private SCP02_SCPMode mSCP_Mode = SCP02_SCPMode.SCP_Mode_15;
        private SCP02_SecurityMode mSecurity_Mode = SCP02_SecurityMode.None;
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

        public string KEK
        {
            get { return mKEK; }
            set { mKEK = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space); OnPropertyChanged("KEK"); IsUiChange = true; }
        }

        /// <summary>
        /// Kept without separator: it is put as is into the INITIALIZE UPDATE command.
        /// </summary>
        public string KeyVersion
        {
            get { return mKeyVersion; }
            set { mKeyVersion = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None); OnPropertyChanged("KeyVersion"); IsUiChange = true; }
        }

        public SCP02_SCPMode SCP_Mode
        {
            get { return mSCP_Mode; }
            set { mSCP_Mode = value; OnPropertyChanged("SCP_Mode"); IsUiChange = true; }
        }

        public SCP02_SecurityMode Security_Mode
        {
            get { return mSecurity_Mode; }
            set { mSecurity_Mode = value; OnPropertyChanged("Security_Mode"); IsUiChange = true; }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Errors are appended to the caller's builder, one line each. result is only ever set to
        /// false here, so the caller must pass true.
        /// </summary>
        public void ValidateFields(ref bool result, ref StringBuilder errorBuilder)
        {
            foreach (string propertyName in new[] { "ENC", "MAC", "KEK", "KeyVersion" })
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
        /// A 16-byte key in spaced hex is 47 characters (16 × 3 − 1); the key version is 2 digits.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            switch (propertyName)
            {
                case "ENC":
                    return (mENC == null || mENC.Length != 47) ? "16 bytes ENC key is required." : "";
                case "MAC":
                    return (mMAC == null || mMAC.Length != 47) ? "16 bytes MAC key is required." : "";
                case "KEK":
                    return (mKEK == null || mKEK.Length != 47) ? "16 bytes KEK key is required." : "";
                case "KeyVersion":
                    return (mKeyVersion == null || mKeyVersion.Length != 2) ? "1 byte Key Version is required." : "";
            }
            return "";
        }
        #endregion Methods
    }
}
