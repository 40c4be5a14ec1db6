/*
 * Models the user interaction parameters node: a child collection, a caption, a selection flag,
 * one enum setting and a set of display and application strings. Each setter stores its value
 * unchanged and then calls OnPropertyChanged. Type is fixed, and Name falls back to the
 * UserInteractionParameters enum name when the caption is empty.
 */
using System;

using System.Collections.ObjectModel;


using System.Runtime.CompilerServices;

using VelveNix.Enums;

using VelveNix.Loader;

namespace VelveNix.Contactless.Models
{
    [Serializable]
    public class ContactlessItemUserInteractionParameters : LoaderBaseViewModel
    {
        /// <summary>
        /// Children are typed as object and start as an empty collection. Entries added later raise
        /// the collection's own events, not a notification for Items.
        /// </summary>
        private ObservableCollection<object> m_items = new ObservableCollection<object>();
        private string m_Name = "User Interaction Parameters";
        private bool m_IsNodeSelected;

        private string m_UserInteractionProtocol;

        /// <summary>
        /// These strings are stored verbatim. The class does not check templates, the locator text,
        /// image data or encoding names, or relate them to each other.
        /// </summary>
        private string m_DisplayControlTemplate;

        private string m_UniformResourceLocator;

        private string m_ApplicationImageTemplate;

        private string m_ApplicationImage;

        private string m_ImageEncodingFormat;

        /// <summary>
        /// DisplayMessage is the only enum among these settings. It starts at its type's zero value
        /// until assigned.
        /// </summary>
        private DisplayMessageType m_DisplayMessage;

        /// <summary>
        /// DisplayMessageContent is stored independently of DisplayMessage, so changing the message
        /// type leaves the content as it was.
        /// </summary>
        private string m_DisplayMessageContent;

        private string m_HeadApplication;

        private string m_ApplicationDiscretionaryData;

        private string m_ApplicationFamily;

        /// <summary>
        /// The indicator is a string rather than a bool, so any text is accepted and nothing here
        /// interprets it.
        /// </summary>
        private string m_DisplayRequiredIndicator;
      
        public ContactlessItemType Type
        {

            get
            {
                // Type is a constant with no backing field, so it is never serialized and never
                // raises a change notification.
                return ContactlessItemType.UserInteractionParameters;
            }

        }
       
        public ObservableCollection<object> Items
        {
            get { return m_items; }
            set
            {
                // Replacing Items raises a notification for the property; assigning null leaves
                // the node with no collection at all.
                m_items = value;
                OnPropertyChanged();
            }
        }
       
        public string Name
        {
            get
            {
                // For example, a caption of "" makes this return the name of the
                // UserInteractionParameters member. A null caption is returned as null.
                return m_Name == string.Empty ? ContactlessItemType.UserInteractionParameters.ToString() : m_Name;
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

        public string UserInteractionProtocol
        {
            get { return m_UserInteractionProtocol; }
            set
            {
                m_UserInteractionProtocol = value;
                OnPropertyChanged();
            }
        }

        public string DisplayControlTemplate
        {
            get { return m_DisplayControlTemplate; }
            set
            {
                m_DisplayControlTemplate = value;
                OnPropertyChanged();
            }
        }
        
        public string UniformResourceLocator
        {
            get { return m_UniformResourceLocator; }
            set
            {
                m_UniformResourceLocator = value;
                OnPropertyChanged();
            }
        }
        
        public string ApplicationImageTemplate
        {
            get { return m_ApplicationImageTemplate; }
            set
            {
                m_ApplicationImageTemplate = value;
                OnPropertyChanged();
            }
        }
        
        public string ApplicationImage
        {
            get { return m_ApplicationImage; }
            set
            {
                m_ApplicationImage = value;
                OnPropertyChanged();
            }
        }
        
        public string ImageEncodingFormat
        {
            get { return m_ImageEncodingFormat; }
            set
            {
                m_ImageEncodingFormat = value;
                OnPropertyChanged();
            }
        }
        
        public DisplayMessageType DisplayMessage
        {
            get { return m_DisplayMessage; }
            set
            {
                // The notification is raised even when the same enum value is assigned again.
                m_DisplayMessage = value;
                OnPropertyChanged();
            }
        }
        
        public string DisplayMessageContent
        {
            get { return m_DisplayMessageContent; }
            set
            {
                m_DisplayMessageContent = value;
                OnPropertyChanged();
            }
        }
       
        public string HeadApplication
        {
            get { return m_HeadApplication; }
            set
            {
                m_HeadApplication = value;
                OnPropertyChanged();
            }
        }     
      
        public string ApplicationDiscretionaryData
        {
            get { return m_ApplicationDiscretionaryData; }
            set
            {
                m_ApplicationDiscretionaryData = value;
                OnPropertyChanged();
            }
        }
       
        public string ApplicationFamily
        {
            get { return m_ApplicationFamily; }
            set
            {
                m_ApplicationFamily = value;
                OnPropertyChanged();
            }
        }
        
        public string DisplayRequiredIndicator
        {
            get { return m_DisplayRequiredIndicator; }
            set
            {
                m_DisplayRequiredIndicator = value;
                OnPropertyChanged();
            }
        }
    }
}
