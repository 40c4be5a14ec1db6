/*
 * Represents the top node of the contactless configuration tree. It holds child items, a caption,
 * a selection flag and a link to a LoaderAppletViewModel. The applet link is left out of
 * serialization, while the other fields are stored with the tree.
 */
using System;

using System.Collections.ObjectModel;


using System.Runtime.CompilerServices;

using VelveNix.Enums;

using VelveNix.Loader;

using VelveNix.ViewModels;

namespace VelveNix.Contactless.Models
{
    [Serializable]
    public class ContactlessItemRoot: LoaderBaseViewModel
    {
        /// <summary>
        /// Child nodes are stored as object, so items of any model class can sit beneath the root.
        /// The collection starts empty.
        /// </summary>
        private ObservableCollection<object> m_items = new ObservableCollection<object>();
        private string m_Name = "Contactless Configurations";
        private bool m_IsNodeSelected;
        /// <summary>
        /// [NonSerialized] keeps the applet view model out of the stored data. After
        /// deserialization this field holds null until AppletViewModel is assigned again.
        /// </summary>
        [NonSerialized]
        private LoaderAppletViewModel m_AppletViewModel;

        public ContactlessItemType Type
        {

            get
            {
                return ContactlessItemType.Root;
            }

        }

        public ObservableCollection<object> Items
        {
            get { return m_items; }
            set
            {
                m_items = value;
                OnPropertyChanged();
            }
        }

        public string Name
        {
            get
            {
                // An empty caption falls back to the name of the Root enum member, matching what
                // Type reports.
                return m_Name == string.Empty ? ContactlessItemType.Root.ToString() : m_Name;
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

        public LoaderAppletViewModel AppletViewModel
        {
            get { return m_AppletViewModel; }
            set
            {
                m_AppletViewModel = value;
                OnPropertyChanged();
            }
        }
    }
}
