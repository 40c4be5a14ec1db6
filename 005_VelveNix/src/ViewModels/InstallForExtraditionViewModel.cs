/*
 * Dialog view model that collects a security domain choice and an optional hex token of at most
 * three bytes. The constructor copies the list and preselects its first entry. Token input is
 * normalised by HexStringConverter.VerifyHex, and GetValidationError flags an odd digit count.
 * ProceedCommand closes the dialog only when Token is null or has an even count of at most six
 * digits.
 */
using VelveNix.Common;
using VelveNix.Service;
using VelveNix.ViewModel.Base;
using Prism.Commands;
using System;
using System.Collections.Generic;

namespace VelveNix.ViewModels
{
    public class InstallForExtraditionViewModel : BaseViewModel
    {
        #region Properties
        private string m_Token;
        public string Token
        {
            get
            {
                return m_Token;
            }
            set
            {
                if (m_Token != value)
                {
                    // Normalisation runs only when the raw input differs from the stored value,
                    // and the normalised form is what gets stored and announced.
                    value = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space);
                    m_Token = value;
                    this.OnPropertyChanged("Token");
                }
            }
        }

        public IList<string> SdValues { get; set; }

        private string m_SelectedSD;
        public string SelectedSD
        {
            get
            {
                return m_SelectedSD;
            }
            set
            {
                if (m_SelectedSD != value)
                {
                    m_SelectedSD = value; OnPropertyChanged("SelectedSD");
                }
            }
        }

        #endregion Properties

        #region DelegateCommand

        public DelegateCommand ProceedCommand { get; set; }

        #endregion Delegate Command

        #region Constructor

        public InstallForExtraditionViewModel(List<String> listOfSecurityDomain)
        {
            SdValues = new List<string>();
            ProceedCommand = new DelegateCommand(DoProceed);

            // A null list throws here; an empty list leaves SdValues empty and SelectedSD null.
            for (int i = 0; i < listOfSecurityDomain.Count; i++)
            {
                SdValues.Add(listOfSecurityDomain[i]);
            }

            // select the first SD then only proceed.
            if (listOfSecurityDomain.Count > 0)
            {
                SelectedSD = listOfSecurityDomain[0];
            }
        }

        #endregion Constructor

        private void DoProceed()
        {
            // validation for hexadecimal
            if (Token != null)
            {
                // Spaces are removed before counting digits, and an empty Token becomes "00" so it
                // passes. For example, a stored "AB CD EF" gives six digits and closes, while "AB
                // CD EF 01" gives eight and shows the error.
                string tokenStr = Token.Replace(" ", "");
                if (Token.Length == 0)
                    tokenStr = "00";

                // validaton for hex.
                if (tokenStr.Length % 2 == 0 && tokenStr.Trim().Replace(" ", "").Length <= 6)
                {
                    ServiceLocator.CloseDialog(this);
                }
                else
                {
                    ServiceLocator.ShowError("Please enter correct value of 1-3 bytes.", null);
                }
                return;
            }
            ServiceLocator.CloseDialog(this);
        }

        protected override string GetValidationError(String propertyName)
        {
            string error = string.Empty;
            if (propertyName == "Token")
            {
                // An empty string means valid; only Token is checked, and an empty Token has zero
                // digits, so it counts as valid.
                if (Token != null && Token.Replace(" ", "").Length % 2 != 0)
                {
                    error = "Please enter valid token";
                }
            }
            return error;
        }


    }
}
