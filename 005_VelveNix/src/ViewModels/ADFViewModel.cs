/*
 * Holds the editable settings of one ADF entry: its AID, an access domain coding and a DAP. Each
 * value passes through HexStringConverter.VerifyHex on assignment and is announced with
 * OnPropertyChanged. The coding and seletedAccessDomain mirror each other. Writing a coding
 * derives the domain from its leading characters, and choosing a domain writes the matching
 * coding. Choosing the UICC mechanism opens a modal UICCAppletAccessConditionView, whose OK writes
 * "02" plus three bytes back through AccessDomainCoding. GetValidationError supplies the
 * per-property messages the base class reports.
 */
using VelveNix.Common;
using VelveNix.Enums;
using VelveNix.Models.Configurations;
using VelveNix.Service;
using VelveNix.ViewModel.Base;
using VelveNix.Views;
using System.Windows;

namespace VelveNix.ViewModels
{
    public class ADFViewModel : BaseViewModel
    {
        string m_ADF_AID = string.Empty;
        string m_AccessDomainCoding = "00";
        string m_AccessDomainDAP = string.Empty;
        string m_ADFNumber = string.Empty;
        AccessDomains m_seletedAccessDomain;
        bool m_TbxAccessDomainDataEnabled = false;

        public ADFViewModel(int ADFNum, string adfAID, string SelectedAccessDomainCommand, string dap)
        {

            // ADFNum is zero-based, so index 0 gives the label "ADF#1".
            this.m_ADFNumber = "ADF#" + (ADFNum + 1);
            this.ADF_AID = adfAID;
            // Assigned through the setter, so an empty command becomes "00" and
            // seletedAccessDomain is derived from it in the same step.
            this.AccessDomainCoding = SelectedAccessDomainCommand;
            this.AccessDomainDAP = dap;
        }



        #region Properties

        public string ADF_AID
        {
            get { return m_ADF_AID; }
            set
            {
                m_ADF_AID = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None);
                OnPropertyChanged("ADF_AID");
            }
        }
        public string AccessDomainCoding
        {
            get
            {
                return m_AccessDomainCoding;
            }
            set
            {

                m_AccessDomainCoding = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None);
                if (m_AccessDomainCoding == "")
                {
                    m_AccessDomainCoding = "00";
                }
                // Classification is by exact value, then by prefix. "00" gives FullAccess and "FF"
                // gives NoAccess. Anything of two or more characters starting "02" (e.g.
                // "02010000") gives UICCAccessMechanism, and other codings such as "05" give
                // ProprietaryMechanism. A one-character coding leaves the previous domain
                // unchanged.
                if (m_AccessDomainCoding == "00")
                {
                    m_seletedAccessDomain = AccessDomains.FullAccess;
                }
                else if (m_AccessDomainCoding == "FF")
                {
                    m_seletedAccessDomain = AccessDomains.NoAccess;
                }
                else if (m_AccessDomainCoding.Length > 1)
                {
                    if (m_AccessDomainCoding.Substring(0, 2) == "02")
                    {
                        m_seletedAccessDomain = AccessDomains.UICCAccessMechanism;
                    }

                    else
                    {
                        m_seletedAccessDomain = AccessDomains.ProprietaryMechanism;
                    }
                }

                OnPropertyChanged("AccessDomainCoding");
            }
        }

        public string AccessDomainDAP
        {
            get
            {
                return m_AccessDomainDAP;
            }
            set
            {
                m_AccessDomainDAP = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None);
                OnPropertyChanged("AccessDomainDAP");
            }
        }

        public AccessDomains seletedAccessDomain
        {
            get
            {
                return m_seletedAccessDomain;
            }
            set
            {

                // Each case writes the coding through its setter, which also sets
                // m_seletedAccessDomain; the assignment after the switch then stores the requested
                // value in every case.
                switch (value)
                {
                    // Writes the enum's numeric value as uppercase hex padded to two digits; the
                    // ProprietaryMechanism and NoAccess cases below format without padding.
                    case AccessDomains.FullAccess: AccessDomainCoding = ((int)AccessDomains.FullAccess).ToString("X").PadLeft(2, '0');
                        TbxAccessDomainDataEnabled = false;
                        break;
                    case AccessDomains.UICCAccessMechanism:
                        // The dialog's view model is built before it becomes DataContext, so its
                        // constructor, which resets this entry's coding to "00", runs first.
                        // ShowDialog blocks until OK or Cancel closes the dialog, and OK writes
                        // the new coding back into this instance.
                        UICCAppletAccessConditionView uiccappletAccessConditionView = new UICCAppletAccessConditionView();

                        UICCAppletAccessConditionViewModel uiacvm = new UICCAppletAccessConditionViewModel(uiccappletAccessConditionView, this);
                        uiccappletAccessConditionView.DataContext = uiacvm;
                        uiccappletAccessConditionView.Owner = Application.Current.MainWindow;
                        uiccappletAccessConditionView.ShowDialog();
                        TbxAccessDomainDataEnabled = false;
                        break;
                    case AccessDomains.ProprietaryMechanism: AccessDomainCoding = ((int)AccessDomains.ProprietaryMechanism).ToString("X");
                        TbxAccessDomainDataEnabled = false;
                        break;
                    case AccessDomains.NoAccess: AccessDomainCoding = ((int)AccessDomains.NoAccess).ToString("X");
                        TbxAccessDomainDataEnabled = false;
                        break;
                }
                m_seletedAccessDomain = value;
                OnPropertyChanged("seletedAccessDomain");
            }
        }

        public string ADFNumber
        {
            get { return m_ADFNumber; }
        }

        public bool TbxAccessDomainDataEnabled
        {
            get
            {
                return m_TbxAccessDomainDataEnabled;
            }
            set
            {
                m_TbxAccessDomainDataEnabled = value;
                OnPropertyChanged("TbxAccessDomainDataEnabled");
            }
        }
        #endregion

        #region IDataErrorInfo Members

        protected override string GetValidationError(string propertyName)
        {
            string error = string.Empty;

            switch (propertyName)
            {
                case "ADF_AID":
                    // Fails on an empty or blank AID, on fewer than 10 hex characters (5 bytes),
                    // or on an odd trimmed length. For example, "A0000000" and "A00000000" fail,
                    // while "A000000087" passes.
                    if (string.IsNullOrEmpty(m_ADF_AID) || string.IsNullOrEmpty(m_ADF_AID.Trim())
                        || 10 > m_ADF_AID.Length || (m_ADF_AID.Trim().Length % 2) == 1)
                    {
                        error = "ADF AID should be 5-16 bytes";
                    }
                    break;

                case "AccessDomainCoding":
                    // Only an odd digit count is rejected, so "0" fails while "00" or "02010000"
                    // pass.
                    if ((m_AccessDomainCoding.Trim().Length % 2) == 1)
                    {
                        error = "Access Domain Coding should be in byte format";
                    }
                    break;

                case "AccessDomainDAP":
                    if ((m_AccessDomainDAP.Trim().Length % 2) == 1)
                    {
                        error = "Access Domain DAP should be in byte format";
                    }
                    break;
            }
            return error;
        }
        #endregion
    }
}
