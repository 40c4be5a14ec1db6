/*
 * Edits one Group Authorization AID entry and keeps the applet's aggregated
 * Group_Authorization_List current. Every assignment to the AID, including the one in the
 * constructor, recomputes the list from the whole shared item collection through
 * ContactlessHelper. The AID passes through HexStringConverter.VerifyHex before it is stored.
 * Validation flags a non-empty AID that is shorter than 10 hex characters or has odd length.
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
    public class GroupAuthorizationListViewModel : BaseViewModel
    {
        #region private
        private string m_Group_Authorization_AID;
        private LoaderAppletViewModel m_AppletViewModel;
        private ObservableCollection<object> m_ContactlessItems;
        #endregion

        #region public
        /// <summary>
        /// The fields must be set in this order because the AID setter reads both AppletViewModel
        /// and m_ContactlessItems.
        /// </summary>
        public GroupAuthorizationListViewModel(ContactlessItemGroupAuthorizationList contactlessItemGroupAuthorizationList, LoaderAppletViewModel loaderAppletViewModel, ObservableCollection<object> contactlessItems)
        {
            AppletViewModel = loaderAppletViewModel;
            m_ContactlessItems = contactlessItems;
            Group_Authorization_AID = contactlessItemGroupAuthorizationList.Group_Authorization_AID;
        }

        public string Group_Authorization_AID
        {
            get { return m_Group_Authorization_AID; }
            set
            {
                SetProperty(ref m_Group_Authorization_AID, HexStringConverter.VerifyHex(value), "Group_Authorization_AID");
                OnPropertyChanged("Group_Authorization_AID");
                // Recomputed from every item in the collection, so the list stays consistent after
                // any single entry changes.
                AppletViewModel.Group_Authorization_List = ContactlessHelper.Calculate_Group_Authorization_List(m_ContactlessItems);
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
            if (propertyName == "Group_Authorization_AID")
            {
                if (!(string.IsNullOrEmpty(m_Group_Authorization_AID)))
                {
                    // A 10-character AID (5 bytes) passes, 9 characters fails on evenness and 8
                    // fails on the minimum. An empty AID raises no error.
                    if ((m_Group_Authorization_AID.Length < 10) || (m_Group_Authorization_AID.Length % 2 != 0))
                    {
                        validationerror = "AID should be 5-16 bytes";
                    }
                }
            }
            return validationerror;
        }
    }
}
