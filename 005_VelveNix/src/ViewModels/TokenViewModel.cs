/*
 * Backs a dialog that takes a hex token. The Token setter reformats input with space separators,
 * GetValidationError flags an odd digit count while typing, and ProceedCommand checks the length
 * before closing the dialog.
 */
using VelveNix.Common;
using VelveNix.Service;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.ComponentModel;

namespace VelveNix.ViewModels
{
    public class TokenViewModel : ViewModel.Base.BaseViewModel
    {
        #region Members
        string m_Token;
        #endregion
        #region Constructors

        public TokenViewModel()
        {
            ProceedCommand = new DelegateCommand(DoProceed);
        }
        #endregion
        #region Properties

        public DelegateCommand ProceedCommand { get; set; }
        public string Token
        {
            get { return m_Token; }
            set
            {
                // Reformatting and change notification happen only when the text actually differs
                // from the stored one.
                if (m_Token != value)
                {
                    value = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space);
                    m_Token = value;
                    OnPropertyChanged("Token");
                }
            }
        }
        #endregion

        #region Private Methods
        private void DoProceed()
        {
            if (Token != null)
            {
                // Spaces are removed before counting, and an empty token is treated as "00", one
                // byte.
                string currentToken = Token.Replace(" ", "");
                if (Token.Length == 0)
                {
                    currentToken = "00";
                }
                // Rejects an odd digit count or more than 8 digits, and the dialog stays open on
                // failure. "12 34 5" becomes "12345" and fails, while "AA BB CC" becomes "AABBCC"
                // and passes.
                if ((currentToken.Length % 2 != 0) || (currentToken.Length > 8))
                {
                    ServiceLocator.ShowError("Please enter correct value of 1-3 bytes.", (Exception)null);
                    return;
                }

                ServiceLocator.CloseDialog(this);
            }
            else
            {
                // A token that was never set closes the dialog without any length check.
                ServiceLocator.CloseDialog(this);
            }
        }

        #endregion

        #region IDataErrorInfo Members

        protected override string GetValidationError(string propertyName)
        {
            string error = string.Empty;

            if (propertyName == "Token")
            {
                if (Token != null)
                {
                    if ((Token.Replace(" ", "").Length % 2) != 0)
                    {
                        error = "Please enter valid token";
                    }
                }
            }
            return error;
        }
        #endregion
    }
}
