/*
 * Edits one CREL AID entry and keeps the applet's aggregated CREL list current. Every assignment
 * to the AID, including the one in the constructor, recomputes LoaderAppletViewModel.CREL_List
 * from the whole shared item collection. The AID passes through HexStringConverter.VerifyHex
 * before it is stored. Validation flags a non-empty AID that is shorter than 10 hex characters or
 * has odd length.
 */
using System;
using System.Collections.ObjectModel;
using VelveNix.ViewModel.Base;
using VelveNix.ViewModels;
using VelveNix.Common;
using VelveNix.Contactless.Models;

namespace VelveNix.Contactless.ViewModels
{
    [Serializable()]
    public class CRELListViewModel : BaseViewModel
    {
        #region private
        private string m_CREL_AID;
        private LoaderAppletViewModel m_AppletViewModel;
        private ObservableCollection<object> m_ContactlessItems;

        #endregion

        #region public
        /// <summary>
        /// AppletViewModel and the collection are assigned before CREL_AID because the CREL_AID
        /// setter reads both to rebuild the list.
        /// </summary>
        public CRELListViewModel(ContactlessItemCRELList contactlessItemCRELList, LoaderAppletViewModel loaderAppletViewModel, ObservableCollection<object> contactlessItems)
        {
            AppletViewModel = loaderAppletViewModel;
            m_ContactlessItems = contactlessItems;
            CREL_AID = contactlessItemCRELList.CREL_AID;
        }

        public string CREL_AID
        {
            get { return m_CREL_AID; }
            set
            {
                SetProperty(ref m_CREL_AID, HexStringConverter.VerifyHex(value), "CREL_AID");
                OnPropertyChanged("CREL_AID");
                // Built from every item in the collection, not just this entry, so the list stays
                // consistent whichever entry changed.
                AppletViewModel.CREL_List = ContactlessHelper.Calculate_CREL_List_Data(m_ContactlessItems);
            }

        }

        public LoaderAppletViewModel AppletViewModel
        {
            get
            {
                return m_AppletViewModel;
            }
            set
            {
                m_AppletViewModel = value;
                OnPropertyChanged("AppletViewModel");
            }
        }
        #endregion

        protected override string GetValidationError(string propertyName)
        {
            string validationerror = "";
            if (propertyName == "CREL_AID")
            {
                if (!(string.IsNullOrEmpty(m_CREL_AID)))
                {
                    // A 10-character AID (5 bytes) passes, a 9-character one fails the evenness
                    // test, and an 8-character one fails the minimum. An empty AID is not an
                    // error.
                    if ((m_CREL_AID.Length < 10) || (m_CREL_AID.Length % 2 != 0))
                    {
                        validationerror = "AID should be 5-16 bytes";
                    }
                }
            }
            return validationerror;
        }
    }
}
