/*
 * Edits the type, identifier and name of one contactless protocol profile entry and keeps the
 * applet's profile structure current. Each of the three setters stores its value and raises change
 * notifications for all three, so their interdependent validation refreshes together. It then
 * recomputes the structure from the whole shared item collection through
 * ContactlessHelper.CalculateProtocolParametersProfileStructure. The structure setter forwards the
 * result to LoaderAppletViewModel. Validation requires type, identifier and name together once any
 * one of them is given, and a 4-hex-character name when both selections are None.
 */
using System;
using System.Collections.ObjectModel;
using VelveNix.Enums;
using VelveNix.Common;
using VelveNix.Contactless.Models;
using VelveNix.ViewModel.Base;
using VelveNix.ViewModels;

namespace VelveNix.Contactless.ViewModels
{
    public class ContactlessProtocolProfilesViewModel : BaseViewModel
    {

        #region private
        private string m_ContactlessProtocolParametersProfileStructure;
        private ProtocolProfileType m_ContactlessProtocolParametersProfileType;
        private ProtocolProfileIdentifier m_ContactlessProtocolProfileIdentifier;
        private string m_ContactlessProtocolProfileIdentifierName;
        private ObservableCollection<object> m_ContactlessItems;
        private LoaderAppletViewModel m_AppletViewModel;
        #endregion
        #region public
        /// <summary>
        /// AppletViewModel and the collection are assigned before the three properties because
        /// their setters use both. Each of the three assignments recomputes the structure from the
        /// collection.
        /// </summary>
        public ContactlessProtocolProfilesViewModel(ContactlessItemProtocolProfiles contactlessItemProtocolProfiles, LoaderAppletViewModel loaderAppletViewModel, ObservableCollection<object> contactlessItems)
        {
            AppletViewModel = loaderAppletViewModel;
            m_ContactlessItems = contactlessItems;
            ContactlessProtocolParametersProfileType = contactlessItemProtocolProfiles.ContactlessProtocolParametersProfileType;
            ContactlessProtocolProfileIdentifier = contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifier;
            ContactlessProtocolProfileIdentifierName = contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifierName;
        }
        /// <summary>
        /// A derived value. Assigning it also overwrites the applet's copy, so it should only be
        /// set from the recalculation in the other setters.
        /// </summary>
        public string ContactlessProtocolParametersProfileStructure
        {
            get { return m_ContactlessProtocolParametersProfileStructure; }
            set
            {
                m_ContactlessProtocolParametersProfileStructure = value;
                OnPropertyChanged("ContactlessProtocolParametersProfileStructure");
                AppletViewModel.ContactlessProtocolParametersProfileStructure = m_ContactlessProtocolParametersProfileStructure;
                OnPropertyChanged("AppletViewModel.ContactlessProtocolParametersProfileStructure");
            }
        }

        public ProtocolProfileType ContactlessProtocolParametersProfileType
        {
            get { return m_ContactlessProtocolParametersProfileType; }
            // Also notifies the identifier and name, because their required checks depend on
            // whether a type is chosen.
            set { m_ContactlessProtocolParametersProfileType = value;
            OnPropertyChanged("ContactlessProtocolParametersProfileType");
            OnPropertyChanged("ContactlessProtocolProfileIdentifier");
            OnPropertyChanged("ContactlessProtocolProfileIdentifierName");
            ContactlessProtocolParametersProfileStructure = ContactlessHelper.CalculateProtocolParametersProfileStructure(m_ContactlessItems); }
        }

        public ProtocolProfileIdentifier ContactlessProtocolProfileIdentifier
        {
            get { return m_ContactlessProtocolProfileIdentifier; }
            set { m_ContactlessProtocolProfileIdentifier = value;
            OnPropertyChanged("ContactlessProtocolProfileIdentifier"); 
            OnPropertyChanged("ContactlessProtocolParametersProfileType");
            OnPropertyChanged("ContactlessProtocolProfileIdentifierName");
            ContactlessProtocolParametersProfileStructure = ContactlessHelper.CalculateProtocolParametersProfileStructure(m_ContactlessItems); }
        }

        public string ContactlessProtocolProfileIdentifierName
        {
            get { return m_ContactlessProtocolProfileIdentifierName; }
            set { m_ContactlessProtocolProfileIdentifierName = value;
            OnPropertyChanged("ContactlessProtocolProfileIdentifierName");
            OnPropertyChanged("ContactlessProtocolParametersProfileType");
            OnPropertyChanged("ContactlessProtocolProfileIdentifier");
            ContactlessProtocolParametersProfileStructure = ContactlessHelper.CalculateProtocolParametersProfileStructure(m_ContactlessItems); }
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

            switch (propertyName)
            {
                // The type becomes required when the name is exactly 4 hex characters or an
                // identifier is chosen. For example, name 1234 with type and identifier both None
                // flags both as required, while the name itself passes.
                case "ContactlessProtocolParametersProfileType":
                    if (((!string.IsNullOrEmpty(m_ContactlessProtocolProfileIdentifierName) && m_ContactlessProtocolProfileIdentifierName.Length == 4) ||
                        m_ContactlessProtocolProfileIdentifier != ProtocolProfileIdentifier.None) && m_ContactlessProtocolParametersProfileType == ProtocolProfileType.None)
                    {
                        validationerror = "Contactless Protocol Parameters Profile Type is required";
                    }
                    break;
                // Mirrors the type rule: the identifier is required when the name has 4 hex
                // characters or a type is chosen.
                case "ContactlessProtocolProfileIdentifier":
                    if (((!string.IsNullOrEmpty(m_ContactlessProtocolProfileIdentifierName) && m_ContactlessProtocolProfileIdentifierName.Length == 4) ||
                        m_ContactlessProtocolParametersProfileType != ProtocolProfileType.None) && m_ContactlessProtocolProfileIdentifier == ProtocolProfileIdentifier.None)
                    {
                        validationerror = "Contactless Protocol Profile Identifier is required";
                    }
                    break;
                // With a type or identifier chosen the name is only required to be present; its
                // 2-byte length is checked only when both are None.
                case "ContactlessProtocolProfileIdentifierName":
                    if (m_ContactlessProtocolParametersProfileType != ProtocolProfileType.None || m_ContactlessProtocolProfileIdentifier != ProtocolProfileIdentifier.None)
                    {
                        if (string.IsNullOrEmpty(m_ContactlessProtocolProfileIdentifierName))
                        {
                            validationerror = "Contactless Protocol Profile Identifier Name is required";
                        }
                    }
                    else if ((!string.IsNullOrEmpty(m_ContactlessProtocolProfileIdentifierName))  && 
                        (m_ContactlessProtocolProfileIdentifierName.Length!=4))
                    {
                        // For example, name 12 with both selections None gives this error, yet
                        // neither type nor identifier is then required, because their rules need a
                        // 4-character name.
                        validationerror = "Contactless Protocol Profile Identifier Name must be of 2 bytes";
                    }
                    break;
            }
            return validationerror;
        }
    }
}
