/*
 * Edits one policy-restricted application AID and keeps
 * LoaderAppletViewModel.Policy_Restricted_Application in step with it. Every assignment to the
 * AID, the constructor's included, rebuilds that value from the whole shared item collection
 * through ContactlessHelper.Calculate_Policy_Restricted_Applications. The AID passes through
 * HexStringConverter.VerifyHex before it is stored. Validation flags a non-empty AID that is
 * shorter than 10 hex characters or has odd length.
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
    public class PolicyRestrictedApplicationViewModel : BaseViewModel
    {
        #region private
        private string m_Policy_Restricted_Application_AID;
        private LoaderAppletViewModel m_AppletViewModel;
        private ObservableCollection<object> m_ContactlessItems;
        #endregion

         #region public
        /// <summary>
        /// AppletViewModel and the collection are assigned before the AID, since its setter
        /// dereferences the view model and passes the collection to the helper.
        /// </summary>
        public PolicyRestrictedApplicationViewModel(ContactlessItemPolicyRestrictedApplications contactlessItemPolicyRestrictedApplications, LoaderAppletViewModel loaderAppletViewModel, ObservableCollection<object> contactlessItems)
        {
            AppletViewModel = loaderAppletViewModel;
            m_ContactlessItems = contactlessItems;
            Policy_Restricted_Application_AID = contactlessItemPolicyRestrictedApplications.Policy_Restricted_Application_AID;
        }

        public string Policy_Restricted_Application_AID
        {
            get { return m_Policy_Restricted_Application_AID; }
            set
            {
                SetProperty(ref m_Policy_Restricted_Application_AID, HexStringConverter.VerifyHex(value), "Policy_Restricted_Application_AID");
                OnPropertyChanged("Policy_Restricted_Application_AID");
                // The whole applet value is regenerated from all items, not only this one, on each
                // change.
                AppletViewModel.Policy_Restricted_Application = ContactlessHelper.Calculate_Policy_Restricted_Applications(m_ContactlessItems);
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
            if (propertyName == "Policy_Restricted_Application_AID")
            {
                if (!(string.IsNullOrEmpty(m_Policy_Restricted_Application_AID)))
                {
                    // Only a minimum of 10 hex characters (5 bytes) and even length are tested.
                    // For example, A000000003 passes and A00000003 fails, while an empty AID
                    // raises no error.
                    if ((m_Policy_Restricted_Application_AID.Length < 10) || (m_Policy_Restricted_Application_AID.Length % 2 != 0))
                    {
                        validationerror = "AID should be 5-16 bytes";
                    }
                }
            }
            return validationerror;
        }
    }
}
