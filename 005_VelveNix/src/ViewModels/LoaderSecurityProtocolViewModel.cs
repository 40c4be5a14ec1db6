/*
 * Edits the security protocol settings of one loader tree item: SCP02 or SCP03, the keyset chosen
 * from the stored configurations, the ISD/SD AID, the initial host challenge and the sequence
 * counter. The constructor fills both keyset lists from their configuration managers. It then
 * copies the item's saved values into the properties, in an order that matters because setting the
 * protocol clears both keyset selections. The host challenge and sequence counter setters write
 * their normalized hex straight back to the tree item, while protocol and keyset changes only
 * rebuild Name here. Whether the item's parent is a communication-protocol item decides tunnelling
 * and which fields validation requires. The create-keyset commands swap the main window's content
 * to a keyset editor.
 */
using VelveNix.Common;
using VelveNix.Enums;
using VelveNix.Loader;
using VelveNix.Models.Configurations;
using VelveNix.ViewModel;
using VelveNix.ViewModel.Base;
using VelveNix.ViewModels;
using VelveNix.Views;
using Prism.Commands;
using System.Collections.ObjectModel;
using System.Linq;

namespace VelveNix.ViewModels
{
    class LoaderSecurityProtocolViewModel : BaseViewModel
    {
        private MainWindowViewModel mainWindowViewModel;

        private SecurityProtocol m_SelectedProtocol;
        public int m_TabSeletedIndex = 0;

        private bool m_RadioButtonSCP03Ischecked;

        public DelegateCommand<SecurityProtocol?> radioButtonSelect { get; set; }
        public DelegateCommand CreateSCP02keySetCommand { get; set; }
        public DelegateCommand CreateSCP03keySetCommand { get; set; }

        /// <summary>
        /// Handed unchanged to the keyset editor view models that the create commands open.
        /// </summary>
        ObservableCollection<object> TreeObject;
        private ObservableCollection<SCP02> mSCP02KeysetList = new ObservableCollection<SCP02>();
        public ObservableCollection<SCP02> SCP02KeySetList
        {
            get { return mSCP02KeysetList; }
            set
            {
                // Notifies only when a different collection instance is assigned; items added to
                // the current one rely on the collection's own change events.
                if (mSCP02KeysetList != value)
                {
                    mSCP02KeysetList = value;
                    OnPropertyChanged("SCP02KeySetList");
                }
            }
        }
        private ObservableCollection<SCP03> mSCP03KeysetList = new ObservableCollection<SCP03>();
        public ObservableCollection<SCP03> SCP03KeySetList
        {
            get { return mSCP03KeysetList; }
            set
            {
                if (mSCP03KeysetList != value)
                {
                    mSCP03KeysetList = value;
                    OnPropertyChanged("SCP03KeySetList");
                }
            }
        }

        /// <summary>
        /// Parent of the edited tree item, read once in the constructor; its type decides
        /// tunnelling and which validation rules apply.
        /// </summary>
        object ItemParent;
        /// <summary>
        /// The tree item being edited. The Seq_counter and Init_HostChallenege setters write into
        /// it, so it must be assigned before they run, as the constructor does first.
        /// </summary>
        LoaderItemSecurityProtocol loaderItemSecurityProtocol = null;

        public LoaderSecurityProtocolViewModel(MainWindowViewModel MainWindowViewModel, ObservableCollection<object> treeObject, LoaderItemSecurityProtocol SecurityProtocolObj)
        {
            this.loaderItemSecurityProtocol = SecurityProtocolObj;
            this.TreeObject = treeObject;
            this.radioButtonSelect = new DelegateCommand<SecurityProtocol?>(DoradioButtonSelect);
            this.CreateSCP02keySetCommand = new DelegateCommand(DoCreateSCP02keySetCommand);
            this.CreateSCP03keySetCommand = new DelegateCommand(DoCreateSCP03keySetCommand);
            this.mainWindowViewModel = MainWindowViewModel;

            // The configured default AID is set first and is then replaced by the item's own AID
            // further down; both go through the hex-normalizing setter.
            SD_AID = ConfigurationManager.GetConfiguration("General", "DefaultAID").Value;
            ItemParent = SecurityProtocolObj.ItemParent;

            SCP02ConfigurationManager scp02ConfigurationManager = new SCP02ConfigurationManager();
            // A null result leaves the list empty; otherwise the list is cleared and refilled from
            // a second Read call.
            if (scp02ConfigurationManager.Read() != null)
            {
                this.SCP02KeySetList.Clear();
                foreach (SCP02 scp02 in scp02ConfigurationManager.Read())
                {
                    this.SCP02KeySetList.Add(scp02);
                }
            }

            SCP03ConfigurationManager scp03ConfigurationManager = new SCP03ConfigurationManager();
            if (scp03ConfigurationManager.Read() != null)
            {
                this.SCP03KeySetList.Clear();
                foreach (SCP03 scp03 in scp03ConfigurationManager.Read())
                {
                    this.SCP03KeySetList.Add(scp03);
                }
            }

            // The protocol is set before the keysets because its setter nulls both selections;
            // swapping this line with the keyset lines would wipe the loaded keysets.
            SelectedProtocol = SecurityProtocolObj.SelectedProtocol;

            SD_AID = SecurityProtocolObj.SD_AID;

            SelectedSCP02Keyset = SecurityProtocolObj.SelectedSCP02Keyset;
            SelectedSCP03Keyset = SecurityProtocolObj.SelectedSCP03Keyset;

            if (SelectedSCP02Keyset != null && SCP02KeySetList.Count > 0)
            {
                // Takes the first list entry whose Name matches. With no match, IndexOf gives -1,
                // so no combo entry is selected and the saved keyset object stays as the
                // selection.
                SCP02 temp = this.SCP02KeySetList.AsEnumerable().Where(x => x.Name == SelectedSCP02Keyset.Name).FirstOrDefault();
                SelectedIndexSCP02 = SCP02KeySetList.IndexOf(temp);
                // The list entry stands in for the saved copy, so the keyset combo box can show it.
                if (temp != null)
                    SelectedSCP02Keyset = temp;
            }

            if (SelectedSCP03Keyset != null && SCP03KeySetList.Count > 0)
            {
                SCP03 temp = this.SCP03KeySetList.AsEnumerable().Where(x => x.Name == SelectedSCP03Keyset.Name).FirstOrDefault();
                SelectedIndexSCP03 = SCP03KeySetList.IndexOf(temp);
                // The list entry stands in for the saved copy, so the keyset combo box can show it.
                if (temp != null)
                    SelectedSCP03Keyset = temp;
            }

            // The item's saved challenge is used; a fixed challenge is applied only when none is
            // stored. Its setter also writes the value back to the tree item.
            Init_HostChallenege = string.IsNullOrEmpty(loaderItemSecurityProtocol.Init_HostChallenege) ? "0102030405060708" : loaderItemSecurityProtocol.Init_HostChallenege;
            // Goes through the setter, which normalizes the hex and writes it back to the tree
            // item.
            Seq_counter = loaderItemSecurityProtocol.Seq_counter;

            // Tunnelling is on only under a communication-protocol parent, and the IsTurnelling
            // setter enforces the same rule.
            if (this.ItemParent is LoaderItemCommunicationProtocol)
            {
                this.IsTurnelling = true;
            }
            else
            {
                this.IsTurnelling = false;
            }
        }

        /// <summary>
        /// Each assignment resets Name to the protocol name, clears both keysets and moves the tab
        /// and radio button to match. For example, choosing SCP03 gives Name "SCP03", tab 1 and the
        /// SCP03 radio flag set; picking a keyset afterwards turns Name into "SCP03-" plus the
        /// keyset's name.
        /// </summary>
        public SecurityProtocol SelectedProtocol
        {
            get { return m_SelectedProtocol; }
            set
            {
                m_SelectedProtocol = value;
                OnPropertyChanged("SelectedProtocol");
                Name = SelectedProtocol.ToString();
                this.SelectedSCP02Keyset = null;
                this.SelectedSCP03Keyset = null;
                // Only the chosen protocol's radio flag is set here; any other value changes
                // neither the tab nor a radio flag.
                switch (SelectedProtocol)
                {
                    case SecurityProtocol.SCP02:
                        this.TabSeletedIndex = 0;
                        this.RadioButtonSCP02Ischecked = true;
                        break;
                    case SecurityProtocol.SCP03:
                        this.TabSeletedIndex = 1;
                        this.RadioButtonSCP03Ischecked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// 0 shows the SCP02 tab and 1 the SCP03 tab, as set by SelectedProtocol.
        /// </summary>
        public int TabSeletedIndex
        {
            get { return m_TabSeletedIndex; }
            set
            {
                m_TabSeletedIndex = value;
                OnPropertyChanged("TabSeletedIndex");
            }
        }

        /// <summary>
        /// Starts true, so the SCP02 radio flag is on before any protocol is applied.
        /// </summary>
        private bool m_RadioButtonSCP02Ischecked = true;
        public bool RadioButtonSCP02Ischecked
        {
            get { return m_RadioButtonSCP02Ischecked; }
            set
            {
                m_RadioButtonSCP02Ischecked = value;
                OnPropertyChanged("RadioButtonSCP02Ischecked");
            }
        }

        public bool RadioButtonSCP03Ischecked
        {
            get { return m_RadioButtonSCP03Ischecked; }
            set
            {
                m_RadioButtonSCP03Ischecked = value;
                OnPropertyChanged("RadioButtonSCP03Ischecked");
            }
        }

        private string m_SD_AID = string.Empty;
        public string SD_AID
        {
            get { return m_SD_AID; }
            set
            {
                // Every value passes through HexStringConverter.VerifyHex with the space separator
                // before it is stored, so the stored text may differ from the assigned one.
                m_SD_AID = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space);
                OnPropertyChanged("SD_AID");
            }
        }

        private bool m_IsTurnelling = true;
        public bool IsTurnelling
        {
            get { return m_IsTurnelling; }
            set
            {
                // Under a communication-protocol parent the stored value is forced back to true,
                // so assigning false there has no effect; elsewhere the given value is kept.
                m_IsTurnelling = value;

                if (this.ItemParent is LoaderItemCommunicationProtocol)
                {
                    m_IsTurnelling = true;
                }

                OnPropertyChanged("IsTurnelling");
            }
        }

        private string m_Seq_counter = string.Empty;
        public string Seq_counter
        {
            get { return m_Seq_counter; }
            set
            {
                // Normalized like SD_AID, then copied into the tree item so that item always holds
                // the last normalized counter.
                m_Seq_counter = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space);
                this.loaderItemSecurityProtocol.Seq_counter = m_Seq_counter;
                OnPropertyChanged("Seq_counter");
            }
        }

        private string m_Init_HostChallenege = string.Empty;
        public string Init_HostChallenege
        {
            get { return m_Init_HostChallenege; }
            set
            {
                m_Init_HostChallenege = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space);
                this.loaderItemSecurityProtocol.Init_HostChallenege = m_Init_HostChallenege;
                OnPropertyChanged("Init_HostChallenege");
            }
        }

        /// <summary>
        /// Display label set by the protocol setter and extended by the keyset setters, e.g.
        /// "SCP02-" followed by the keyset's name.
        /// </summary>
        private string m_Name = string.Empty;
        public string Name
        {
            get { return m_Name; }
            set
            {
                m_Name = value;
                OnPropertyChanged("Name");
            }
        }

        private SCP02 mSelectedSCP02Keyset = new SCP02("", "", "", "", SCP02_SCPMode.SCP_Mode_15, SCP02_SecurityMode.None, "");
        public SCP02 SelectedSCP02Keyset
        {
            get { return this.mSelectedSCP02Keyset; }
            set
            {
                mSelectedSCP02Keyset = value;
                // A null keyset leaves Name as the bare protocol name set by SelectedProtocol.
                if (this.SelectedSCP02Keyset != null)
                {
                   this.Name = this.SelectedProtocol.ToString() + "-" + this.SelectedSCP02Keyset.Name;
                }
                OnPropertyChanged("SelectedSCP02Keyset");
            }
        }

        private SCP03 mSelectedSCP03Keyset = new SCP03("", "", "", "", SCP03_SecurityLevel.NoSecurity, "");

        public SCP03 SelectedSCP03Keyset
        {
            get { return this.mSelectedSCP03Keyset; }
            set
            {
                // An empty keyVersion is set to "00" on the object passed in, so the change also
                // shows in whichever list entry or saved keyset was assigned.
                if (value != null && string.IsNullOrEmpty(value.keyVersion))
                {
                    value.keyVersion = "00";
                }
                mSelectedSCP03Keyset = value;
                if (this.SelectedSCP03Keyset != null)
                {
                    this.Name = this.SelectedProtocol.ToString() + "-" + this.SelectedSCP03Keyset.Name;
                }               
                OnPropertyChanged("SelectedSCP03Keyset");
            }
        }

        /// <summary>
        /// -1 means no combo entry is selected; the constructor sets it from IndexOf.
        /// </summary>
        private int m_SelectedIndexSCP02 = -1;
        public int SelectedIndexSCP02
        {
            get { return m_SelectedIndexSCP02; }
            set
            {
                m_SelectedIndexSCP02 = value;
                OnPropertyChanged("SelectedIndexSCP02");
            }
        }

        private int m_SelectedIndexSCP03 = -1;
        public int SelectedIndexSCP03
        {
            get { return m_SelectedIndexSCP03; }
            set
            {
                m_SelectedIndexSCP03 = value;
                OnPropertyChanged("SelectedIndexSCP03");
            }
        }

        private void DoradioButtonSelect(SecurityProtocol? protocol)
        {
            // A null argument matches neither case and leaves the protocol unchanged.
            switch (protocol)
            {
                case SecurityProtocol.SCP02:
                    this.SelectedProtocol = SecurityProtocol.SCP02;
                    break;
                case SecurityProtocol.SCP03:
                    this.SelectedProtocol = SecurityProtocol.SCP03;
                    break;
            }
        }

        private void DoCreateSCP03keySetCommand()
        {
            // Replaces the main window's content with a new SCP03 keyset editor that receives the
            // same main view model and tree collection.
            mainWindowViewModel.ContentControlView = new SCP03ConfigurationView();
            ((SCP03ConfigurationView)mainWindowViewModel.ContentControlView).DataContext =
                new SCP03ConfigurationViewModel(this.mainWindowViewModel, TreeObject);
        }

        private void DoCreateSCP02keySetCommand()
        {
            // Same as the SCP03 command, but opens the SCP02 keyset editor.
            mainWindowViewModel.ContentControlView = new SCP02ConfigurationView();
            ((SCP02ConfigurationView)mainWindowViewModel.ContentControlView).DataContext =
                new SCP02ConfigurationViewModel(this.mainWindowViewModel, TreeObject);
        }

        /// <summary>
        /// Returns an error string for error text to display to the user.
        /// </summary>
        /// <param name="propertyName">Name of the property to provide the error text for.</param>
        /// <returns>A nullable <see cref="string"/> containing the error text for the provided property.</returns>
        protected override string GetValidationError(string propertyName)
        {
            // Returns an empty string when the property passes or is not one of the listed names.
            // A keyset fails only when null, which is the state right after a protocol change
            // until a keyset is picked again.
            string error = "";
            switch (propertyName)
            {
                case "SelectedSCP02Keyset":
                    if (SelectedSCP02Keyset == null)
                    {
                        error = "SCP02 Configuration is required";
                    }
                    break;
                case "SelectedSCP03Keyset":
                    if (SelectedSCP03Keyset == null)
                    {
                        error = "SCP03 Configuration is required";
                    }
                    break;
                case "SD_AID":
                    // A blank AID is an error only under a root item. A non-blank one, whatever
                    // the parent, must have an even number of hex digits and at least ten once
                    // spaces are removed. For example, "A0 00 00 00 62" has ten digits and passes,
                    // while a nine-digit value fails as odd.
                    if (ItemParent is LoaderItemRoot)
                    {
                        if (string.IsNullOrEmpty(m_SD_AID.Trim()))
                        {
                            error = "ISD/SD AID is required";
                        }
                    }
                    if (!string.IsNullOrEmpty(SD_AID.Trim()))
                    {
                        if ((SD_AID.Trim().Replace(" ", "").Length % 2 == 1) || (!(SD_AID.Trim().Replace(" ", "").Length >= 10)))
                        {
                            error = "ISD/SD AID should be 5-16 bytes";
                        }
                    }
                    break;
                case "Seq_counter":
                    // Both checks apply only under a communication-protocol parent: the counter is
                    // then required and must be exactly four hex digits after spaces are removed,
                    // e.g. "00 1F" passes and "001" fails.
                    if (ItemParent is LoaderItemCommunicationProtocol)
                    {
                        if (string.IsNullOrEmpty(Seq_counter.Trim()))
                        {
                            error = "Sequence counter is required";
                        }
                    }
                    if (ItemParent is LoaderItemCommunicationProtocol)
                    {
                        if (!string.IsNullOrEmpty(Seq_counter.Trim()))
                        {
                            if ((Seq_counter.Trim().Replace(" ", "").Length < 4) || (Seq_counter.Trim().Replace(" ", "").Length > 4))
                            {
                                error = "Sequence Counter should be of 2 bytes";
                            }
                        }
                    }
                    break;
            }
            return error;
        }

    }

}
