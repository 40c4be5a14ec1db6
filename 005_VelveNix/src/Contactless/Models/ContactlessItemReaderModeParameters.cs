/*
 * Models the reader mode parameters node. It has a child collection, a caption, a selection flag
 * and several protocol-data strings, all exposed through properties whose setters store the value
 * and call OnPropertyChanged. Type is fixed, and Name falls back to the ReaderModeParameters enum
 * name when it is empty.
 */
using System;

using System.Collections.ObjectModel;


using System.Runtime.CompilerServices;

using VelveNix.Enums;

using VelveNix.Loader;

namespace VelveNix.Contactless.Models
{
    [Serializable]
    public class ContactlessItemReaderModeParameters : LoaderBaseViewModel
    {
        /// <summary>
        /// Children are typed as object, so nodes of any model class can be placed here. The
        /// collection starts empty, not null.
        /// </summary>
        private ObservableCollection<object> m_items = new ObservableCollection<object>();
        private string m_Name = "Reader Mode Parameters";
        private bool m_IsNodeSelected;
      
        /// <summary>
        /// These strings are kept exactly as assigned. Nothing here parses them or relates them to
        /// the Type A or Type B parameter models.
        /// </summary>
        private string m_ReaderModeParameters;
        
        private string m_ReaderModeProtocolDataTypeA;

        private string m_ReaderModeProtocolDataTypeB;

        private string m_ApplicationFamilyID;

        private string m_HigherLayerData;

        public ContactlessItemType Type
        {
            
            get
            {
                // Type has no backing field, so it is never serialized and never changes.
                return ContactlessItemType.ReaderModeParameters;
            }
            
        }

        public ObservableCollection<object> Items
        {
            get { return m_items; }
            set
            {
                // Assigning Items swaps in a whole new collection and notifies for Items. Adding
                // or removing entries in the existing collection raises that collection's own
                // change events instead. Assigning null replaces the initial empty collection with
                // null.
                m_items = value;
                OnPropertyChanged();
            }
        }
        public string Name
        {
            get
            {
                // Unlike the protocol-parameter models, the empty-name fallback here uses the same
                // enum member that Type returns. For example, "" becomes the name of
                // ReaderModeParameters.
                return m_Name == string.Empty ? ContactlessItemType.ReaderModeParameters.ToString() : m_Name;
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
       
        public string ReaderModeParameters
        {
            get { return m_ReaderModeParameters; }
            set
            {
                m_ReaderModeParameters = value;
                OnPropertyChanged();
            }
        }
      
        public string ReaderModeProtocolDataTypeA
        {
            get { return m_ReaderModeProtocolDataTypeA; }
            set
            {
                m_ReaderModeProtocolDataTypeA = value;
                OnPropertyChanged();
            }
        }
       
        public string ReaderModeProtocolDataTypeB
        {
            get { return m_ReaderModeProtocolDataTypeB; }
            set
            {
                m_ReaderModeProtocolDataTypeB = value;
                OnPropertyChanged();
            }
        }
     
        public string ApplicationFamilyID
        {
            get { return m_ApplicationFamilyID; }
            set
            {
                m_ApplicationFamilyID = value;
                OnPropertyChanged();
            }
        }
      
        public string HigherLayerData
        {
            get { return m_HigherLayerData; }
            set
            {
                m_HigherLayerData = value;
                OnPropertyChanged();
            }
        }
    }
}
