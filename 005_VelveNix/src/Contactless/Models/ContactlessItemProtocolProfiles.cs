/*
 * Models the contactless protocol profiles node: a caption, a selection flag, a profile type enum,
 * a profile identifier enum and a free-text identifier name. Each setter stores the value and
 * calls OnPropertyChanged so bound views refresh.
 */
using System;



using System.Runtime.CompilerServices;

using VelveNix.Enums;

using VelveNix.Loader;

namespace VelveNix.Contactless.Models
{
    [Serializable]
    public class ContactlessItemProtocolProfiles : LoaderBaseViewModel
    {
        private string m_Name = "Contactless Protocol Profiles";
        private bool m_IsNodeSelected;      
        /// <summary>
        /// The two enum fields start at their types' zero values, and no setter restricts what is
        /// assigned.
        /// </summary>
        private ProtocolProfileType m_ContactlessProtocolParametersProfileType;      
        private ProtocolProfileIdentifier m_ContactlessProtocolProfileIdentifier;       
        /// <summary>
        /// The identifier name is a separate string, so it is not derived from or checked against
        /// ContactlessProtocolProfileIdentifier.
        /// </summary>
        private string m_ContactlessProtocolProfileIdentifierName;

        public ContactlessItemType Type
        {           
            get
            {
                return ContactlessItemType.ContactlessProtocolProfiles;
            }          
        }
     
        public string Name
        {
            get
            {
                // When m_Name is string.Empty, this returns the name of
                // ContactlessProtocolParameters, not of ContactlessProtocolProfiles, which Type
                // reports. A null name is returned unchanged.
                return m_Name == string.Empty ? ContactlessItemType.ContactlessProtocolParameters.ToString() : m_Name;
            }
            set
            {
                m_Name = value;
                OnPropertyChanged();
            }
        }
       
        public bool IsNodeSelected
        {
            get { return m_IsNodeSelected; }
            set
            {
                m_IsNodeSelected = value;
                OnPropertyChanged();
            }
        }

        public ProtocolProfileType ContactlessProtocolParametersProfileType
        {
            get { return m_ContactlessProtocolParametersProfileType; }
            set
            {
                m_ContactlessProtocolParametersProfileType = value;
                OnPropertyChanged();
            }
        }
        
        public ProtocolProfileIdentifier ContactlessProtocolProfileIdentifier
        {
            get { return m_ContactlessProtocolProfileIdentifier; }
            set
            {
                m_ContactlessProtocolProfileIdentifier = value;
                OnPropertyChanged();
            }
        }
       
        public string ContactlessProtocolProfileIdentifierName
        {
            get { return m_ContactlessProtocolProfileIdentifierName; }
            set
            {
                m_ContactlessProtocolProfileIdentifierName = value;
                OnPropertyChanged();
            }
        }
    }
}
