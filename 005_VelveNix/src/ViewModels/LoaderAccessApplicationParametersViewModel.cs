/*
 * Dialog view model that edits an access-application parameter string made of length-prefixed hex
 * fields read as triples. The constructor parses the incoming command: a first triple with an
 * empty first field fills the UICC file system section (access domain data and DAP), and other
 * triples become ADFView boxes with their own ADFViewModel. The access domain selector and its
 * data textbox keep each other in sync, and DoOK rebuilds FinalCommand in the same layout before
 * closing the view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using VelveNix.Common;
using VelveNix.Enums;
using VelveNix.Service;
using VelveNix.Views;
using VelveNix.ViewModel.Base;
using Prism.Commands;

namespace VelveNix.ViewModels
{
    internal class LoaderAccessApplicationParametersViewModel : BaseViewModel
    {
        #region Delegate-Command

        public DelegateCommand OK { get; set; }
        public DelegateCommand AddADF { get; set; }
        public DelegateCommand RemoveADF { get; set; }

        #endregion

        #region Fields

        private string m_PageTitle = string.Empty;
        private ObservableCollection<UserControl> m_ADFs;
        private bool m_IsCheckedUICCFileSystem;
        private AccessDomains m_seletedAccessDomain;
        private bool m_TbxAccessDomainDataEnabled;
        private string m_TbxAccessDomainDataText = "00";
        private string m_TbxAccessDomainDAPText = string.Empty;
        /// <summary>
        /// Number of ADF boxes created; passed to each new ADFViewModel, capped at 10 and lowered
        /// again when the last box is removed.
        /// </summary>
        private int idx;

        #endregion

        #region Constructor

        public LoaderAccessApplicationParametersViewModel(string pageTitle, LoaderAccessApplicationParametersView view, string Command)
        {
            // Created first because commandParsing may add ADF boxes to it.
            ADFs = new ObservableCollection<UserControl>();

            #region Delegate Commands

            AddADF = new DelegateCommand(DoAddADF);
            RemoveADF = new DelegateCommand(DoRemoveADF);

            #endregion
            AddAccessAppParamForm = view;
            PageTitle = pageTitle;
            OK = new DelegateCommand(DoOK);
            FinalCommand = Command;
            commandParsing(FinalCommand);
        }

        /// <summary>
        /// Splits the command into fields, each a one-byte hex length followed by that many bytes.
        /// For "0001FF00" the fields are "", "FF" and "", which fill the UICC section with data FF
        /// and an empty DAP. Input of two characters or fewer is not parsed, and the loop stops at
        /// a length claiming more characters than remain, ignoring the rest.
        /// </summary>
        private void commandParsing(string finalCommand)
        {
            List<string> data = new List<string>();
            string command = finalCommand.Trim().Replace(" ", "");

            // parse to command by command
            if (command.Length > 2)
            {
                while (command.Length > 0)
                {
                    if (command.Length > 1 && command.Length >= 2 + (HexStringConverter.HexStringToDecimal(command.Substring(0, 2)) * 2))
                    {
                        data.Add(command.Substring(2, (HexStringConverter.HexStringToDecimal(command.Substring(0, 2)) * 2)));
                        command = command.Substring(2 + (HexStringConverter.HexStringToDecimal(command.Substring(0, 2)) * 2)); //  delete readed command
                    }
                    else
                    {
                        break;
                    }
                }
            }

            // Fields are applied only when they form whole triples; otherwise the dialog keeps its
            // defaults and has no ADF boxes.
            if (data.Count % 3 == 0)
            {
                for (int i = 0; i < data.Count; i++)
                {
                    // Only the first triple can be the UICC section, marked by an empty first
                    // field, matching the leading "00" that DoOK writes.
                    if (data[0] == string.Empty && i == 0)
                    {
                        TbxAccessDomainDataText = data[i + 1];
                        TbxAccessDomainDAPText = data[i + 2];
                        IsCheckedUICCFileSystem = true;
                        // Together with the loop's own increment this moves i to the start of the
                        // next triple.
                        i = i + 2;
                    }
                    else
                    {
                        // Beyond ten boxes createADFboxes adds nothing, so further triples are
                        // dropped.
                        createADFboxes(data[i], data[i + 1], data[i + 2]);
                        i = i + 2;
                    }
                }
            }
        }
        #endregion

        #region Public Properties

        public string PageTitle
        {
            get { return m_PageTitle; }
            set
            {
                m_PageTitle = value;
                OnPropertyChanged("PageTitle");
            }
        }

        public LoaderAccessApplicationParametersView AddAccessAppParamForm { get; set; }

        public ObservableCollection<UserControl> ADFs
        {
            get { return m_ADFs; }
            set
            {
                m_ADFs = value;
                OnPropertyChanged("ADFs");
            }
        }

        public bool IsCheckedUICCFileSystem
        {
            get { return m_IsCheckedUICCFileSystem; }
            set
            {
                m_IsCheckedUICCFileSystem = value;
                // Unchecking clears the DAP and sets the data text to empty, which its setter
                // turns into "00" and so also marks FullAccess.
                if (!m_IsCheckedUICCFileSystem)
                {
                    TbxAccessDomainDAPText = "";
                    TbxAccessDomainDataText = "";
                }
                OnPropertyChanged("IsCheckedUICCFileSystem");
            }
        }

        public AccessDomains seletedAccessDomain
        {
            get { return m_seletedAccessDomain; }
            set
            {
                // Resetting first makes the data "00" and FullAccess before the chosen case writes
                // its own value; values outside the listed cases keep that reset.
                TbxAccessDomainDataText = "";
                switch (value)
                {
                    case AccessDomains.FullAccess:
                        TbxAccessDomainDataText = 0.ToString("X").PadLeft(2, '0');
                        TbxAccessDomainDataEnabled = false;
                        break;
                    case AccessDomains.UICCAccessMechanism:
                        // Opens a modal dialog whose view model receives this instance; the data
                        // text stays "00" from the reset unless that dialog changes it.
                        UICCAppletAccessConditionView accCondView = new UICCAppletAccessConditionView();
                        var viewmodel = new UICCAppletAccessConditionViewModel(accCondView, this);
                        accCondView.DataContext = viewmodel;
                        accCondView.Owner = System.Windows.Application.Current.MainWindow;  //! Make imodal popup
                        accCondView.ShowDialog();
                        TbxAccessDomainDataEnabled = false;
                        break;
                    case AccessDomains.ProprietaryMechanism:
                        // "80" is not 00, FF or 02-prefixed, so the data setter also derives
                        // ProprietaryMechanism.
                        TbxAccessDomainDataText = 0x80.ToString("X");
                        TbxAccessDomainDataEnabled = false;
                        break;
                    case AccessDomains.NoAccess:
                        TbxAccessDomainDataText = 0xFF.ToString("X");
                        TbxAccessDomainDataEnabled = false;
                        break;
                }

                // Stored after the data text so the chosen value wins over whatever the data
                // setter derived.
                m_seletedAccessDomain = value;
                OnPropertyChanged("seletedAccessDomain");
            }
        }

        public bool TbxAccessDomainDataEnabled
        {
            get { return m_TbxAccessDomainDataEnabled; }
            set
            {
                m_TbxAccessDomainDataEnabled = value;
                OnPropertyChanged("TbxAccessDomainDataEnabled");
            }
        }

        public string TbxAccessDomainDataText
        {
            get { return m_TbxAccessDomainDataText; }
            set
            {
                // Cleans the text, maps empty to "00", then derives the access domain: "00"
                // FullAccess, "FF" NoAccess, a value starting "02" UICCAccessMechanism, any other
                // of two or more characters ProprietaryMechanism. A single character leaves the
                // selection as it was. The backing field is set directly, so no dialog opens and
                // no change notice for seletedAccessDomain is raised.
                m_TbxAccessDomainDataText = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None);
                if (m_TbxAccessDomainDataText == "")
                {
                    m_TbxAccessDomainDataText = "00";
                }

                if (m_TbxAccessDomainDataText == "00")
                {
                    m_seletedAccessDomain = AccessDomains.FullAccess;
                }
                else if (m_TbxAccessDomainDataText == "FF")
                {
                    m_seletedAccessDomain = AccessDomains.NoAccess;
                }
                else if (m_TbxAccessDomainDataText.Length > 1)
                {
                    if (m_TbxAccessDomainDataText.Substring(0, 2) == "02")
                    {
                        m_seletedAccessDomain = AccessDomains.UICCAccessMechanism;
                    }
                    else
                    {
                        m_seletedAccessDomain = AccessDomains.ProprietaryMechanism;
                    }
                }

                OnPropertyChanged("TbxAccessDomainDataText");
            }
        }
        /// <summary>
        /// Holds the input command on construction; after DoOK it holds the rebuilt command.
        /// </summary>
        public string FinalCommand { get; set; }

        public string TbxAccessDomainDAPText
        {
            get { return m_TbxAccessDomainDAPText; }
            set
            {
                m_TbxAccessDomainDAPText = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None);
                OnPropertyChanged("TbxAccessDomainDAPText");
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Each field is written as its byte count, the character count halved and turned to hex by
        /// DecimalToHexString, followed by the hex itself. With the box checked and data "FF", the
        /// section starts "00", then a one-byte length, "FF", then the DAP length and text. Each
        /// ADF box then adds its AID, access domain coding and DAP fields, spaces removed, in list
        /// order.
        /// </summary>
        private void DoOK()
        {
            FinalCommand = "";
            if (IsCheckedUICCFileSystem)
            {
                FinalCommand = "00" + HexStringConverter.DecimalToHexString(TbxAccessDomainDataText.Length / 2) + TbxAccessDomainDataText
                   + HexStringConverter.DecimalToHexString(TbxAccessDomainDAPText.Length / 2) + TbxAccessDomainDAPText;
            }
            // The cast relies on every box in ADFs having an ADFViewModel as DataContext, which
            // createADFboxes sets.
            FinalCommand = FinalCommand + String.Join("", ADFs.AsEnumerable().Select(
                 x => HexStringConverter.DecimalToHexString(((ADFViewModel)x.DataContext).ADF_AID.Trim().Replace(" ", "").Length / 2) + ((ADFViewModel)x.DataContext).ADF_AID.Trim().Replace(" ", "") +
                      HexStringConverter.DecimalToHexString(((ADFViewModel)x.DataContext).AccessDomainCoding.Trim().Replace(" ", "").Length / 2) + ((ADFViewModel)x.DataContext).AccessDomainCoding.Trim().Replace(" ", "") +
                      HexStringConverter.DecimalToHexString(((ADFViewModel)x.DataContext).AccessDomainDAP.Trim().Replace(" ", "").Length / 2) + ((ADFViewModel)x.DataContext).AccessDomainDAP.Trim().Replace(" ", "")).ToList());
            // Closed only after FinalCommand is built, so it is complete once the view closes.
            AddAccessAppParamForm.Close();
        }

        private void DoAddADF()
        {
            createADFboxes("", "", "");
        }

        private void createADFboxes(string adfAID, string SelectedAccessDomainCommand, string dap)
        {
            if (idx < 10)
            {
                ADFView ADF = new ADFView();
                ADF.DataContext = new ADFViewModel(idx, adfAID, SelectedAccessDomainCommand, dap);
                ADFs.Add(ADF);
                idx++;
            }
        }

        /// <summary>
        /// Removes the newest box and lowers idx so the next box reuses its number.
        /// </summary>
        private void DoRemoveADF()
        {
            try
            {
                if (m_ADFs.Count > 0)
                {
                    ADFs.RemoveAt(m_ADFs.Count - 1);
                    idx--;
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.ShowError(ex.Message, null);
            }
        }

        #endregion

        #region Validation

        /// <summary>
        /// Flags an odd number of hex characters, since DoOK's halved length would then not match
        /// the text it writes.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            var error = string.Empty;
            switch (propertyName)
            {
                case "TbxAccessDomainDataText":
                    if (m_TbxAccessDomainDataText.Trim().Length % 2 == 1)
                    {
                        error = "Access Domain Coding should be in byte format"; break;
                    }
                    break;
                case "TbxAccessDomainDAPText":
                    if (TbxAccessDomainDAPText.Trim().Length % 2 == 1)
                    {
                        error = "Access Domain DAP should be in byte format"; break;
                    }
                    break;
            }
            return error;
        }

        #endregion

    }

}
