/*
 * Backs the view where a loader item's secure channel is chosen: CAT_TP, SCP80 or SCP81, each with
 * a keyset picked from its own list. The constructor fills the three keyset lists from their
 * configuration managers, then restores the protocol and keysets saved in the given
 * LoaderItemCommunicationProtocol. Choosing a protocol through the radio-button command clears
 * every keyset, switches the tab and resets Name; choosing a keyset then appends its name to Name.
 * The create commands swap the main window's content for a keyset editor. GetValidationError
 * reports missing keysets and a malformed PSK key or SCP80 counter.
 */
using VelveNix.Common;
using VelveNix.Enums;
using VelveNix.Loader;
using VelveNix.Models.Configurations;
using VelveNix.ViewModel;
using VelveNix.ViewModel.Base;
using VelveNix.Views;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace VelveNix.ViewModels
{
    class LoaderComunicationProtocolViewModel: BaseViewModel
    {
        #region CTOR
        /// <summary>
        /// treeObject is only passed on to the keyset editors opened by the create commands, and
        /// MainWindowViewModel is the window whose ContentControlView those commands replace.
        /// </summary>
        public LoaderComunicationProtocolViewModel(MainWindowViewModel MainWindowViewModel, ObservableCollection<Object> treeObject, LoaderItemCommunicationProtocol SecurityProtocolObj)
        {
            TreeObject = treeObject;
            this.mainWindowViewModel = MainWindowViewModel;
            // Enable_SIM_SCP starts as true, so it only changes here, to false, when the resource
            // manager reports SIM mode.
            if (ResourceManager.IsSIMMode())
            {
                Enable_SIM_SCP = false;
            }
            radioButtonSelect = new DelegateCommand<CommunicationProtocol?>(DoradioButtonSelect);
            CreateCATTPkeySetCommand = new DelegateCommand(DoCreateCATTPkeySetCommand);
            CreateSCP80keySetCommand = new DelegateCommand(DoCreateSCP80keySetCommand);
            CreateSCP81keySetCommand = new DelegateCommand(DoCreateSCP81keySetCommand);
          
            CATTPConfigurationManager CATTPmanager = new CATTPConfigurationManager();
            // Read() is called once for the null check and again for the loop. A null result
            // leaves the list empty, and Clear drops anything already in the list before the
            // entries are copied into the bound collection.
            if (CATTPmanager.Read() != null)
            {
                CATTPKeySetList.Clear();
                foreach (var keyvalue in CATTPmanager.Read())
                {
                    CATTPKeySetList.Add(keyvalue);
                }
            }
            SCP80ConfigurationManager SCP80manager = new SCP80ConfigurationManager();
            if (SCP80manager.Read() != null)
            {
                SCP80KeySetList.Clear();
                foreach (var keyvalue in SCP80manager.Read())
                {
                    SCP80KeySetList.Add(keyvalue);
                }
            }
            SCP81ConfigurationManager SCP81manager = new SCP81ConfigurationManager();
            if (SCP81manager.Read() != null)
            {
                SCP81KeySetList.Clear();
                foreach (var keyvalue in SCP81manager.Read())
                {
                    SCP81KeySetList.Add(keyvalue);
                }
            }
            // The protocol must be restored before the keysets, because the SelectedProtocol
            // setter sets all three keysets to null and builds Name from the protocol. Assigning a
            // keyset afterwards makes Name "protocol-keyset", for example "SCP80-Default".
            SelectedProtocol = SecurityProtocolObj.SelectedProtocol;
            SelectedCATTPKeyset = SecurityProtocolObj.SelectedCATTPKeyset;
            SelectedSCP80Keyset = SecurityProtocolObj.SelectedSCP80Keyset;
            SelectedSCP81Keyset = SecurityProtocolObj.SelectedSCP81Keyset;

            // A saved keyset is matched to a freshly read list entry by Name only. If no entry has
            // that name, IndexOf(null) gives -1 (no combo selection) and the saved object stays
            // selected. An empty list skips the lookup, so the index keeps its initial -1.
            if (SelectedSCP80Keyset != null)
            {
                if (SCP80KeySetList.Count > 0)
                {
                    // With duplicate names the first matching entry in list order wins.
                    var tempSelectedSCP80KeysetValue = SCP80KeySetList.Where(x => x.Name == SelectedSCP80Keyset.Name).AsEnumerable().FirstOrDefault();
                    SelectedIndexSCP80 = SCP80KeySetList.IndexOf(tempSelectedSCP80KeysetValue);
                    // The list entry stands in for the saved copy, so the keyset combo box can show it.
                    if (tempSelectedSCP80KeysetValue != null)
                        SelectedSCP80Keyset = tempSelectedSCP80KeysetValue;
                }
            }

            if (SelectedSCP81Keyset != null)
            {
                if (SCP81KeySetList.Count > 0)
                {
                    var tempSelectedSCP81KeysetValue = SCP81KeySetList.Where(x => x.Name == SelectedSCP81Keyset.Name).AsEnumerable().FirstOrDefault();
                    SelectedIndexSCP81 = SCP81KeySetList.IndexOf(tempSelectedSCP81KeysetValue);
                    // The list entry stands in for the saved copy, so the keyset combo box can show it.
                    if (tempSelectedSCP81KeysetValue != null)
                        SelectedSCP81Keyset = tempSelectedSCP81KeysetValue;
                }
            }

            if (SelectedCATTPKeyset != null)
            {
                if (CATTPKeySetList.Count > 0)
                {
                    var tempSelectedCATTPKeysetValue = CATTPKeySetList.Where(x => x.Name == SelectedCATTPKeyset.Name).AsEnumerable().FirstOrDefault();
                    SelectedIndexCATTP = CATTPKeySetList.IndexOf(tempSelectedCATTPKeysetValue);
                    // The list entry stands in for the saved copy, so the keyset combo box can show it.
                    if (tempSelectedCATTPKeysetValue != null)
                        SelectedCATTPKeyset = tempSelectedCATTPKeysetValue;
                }
            }
        }
        #endregion

        #region Delegate Command

        /// <summary>
        /// Bound with the radio button's protocol as parameter and handled by DoradioButtonSelect;
        /// each Create command opens the editor for one keyset type.
        /// </summary>
        public DelegateCommand<CommunicationProtocol?> radioButtonSelect { get; set; }
        public DelegateCommand CreateCATTPkeySetCommand { get; set; }
        public DelegateCommand CreateSCP80keySetCommand { get; set; }
        public DelegateCommand CreateSCP81keySetCommand { get; set; }
        #endregion

        #region Private Variable

        
        /// <summary>
        /// Starts at SCP80, which matches the initial tab index of 1.
        /// </summary>
        CommunicationProtocol m_SelectedProtocol = CommunicationProtocol.SCP80;
        private bool m_RadioButtonCATTPIschecked = true;
        private bool m_RadioButtonSCP80Ischecked;
        private bool m_RadioButtonSCP81Ischecked;
        /// <summary>
        /// Reference handed to each keyset editor so they work on the same tree.
        /// </summary>
        ObservableCollection<object> TreeObject;
        MainWindowViewModel mainWindowViewModel;
        String m_Name = string.Empty;
        ObservableCollection<CATTP> m_CATTPKeysetList = new ObservableCollection<CATTP>();
        ObservableCollection<SCP80> m_SCP80KeysetList = new ObservableCollection<SCP80>();
        ObservableCollection<SCP81> m_SCP81KeysetList = new ObservableCollection<SCP81>();
        CATTP m_SelectedCATTPKeyset;
        SCP80 m_SelectedSCP80Keyset;
        SCP81 m_SelectedSCP81Keyset;
        /// <summary>
        /// -1 means no entry selected in the matching keyset combo box, and it stays -1 until the
        /// constructor finds a saved keyset by name.
        /// </summary>
        int m_SelectedIndexSCP80 = -1;
        int m_SelectedIndexCATTP = -1;
        int m_SelectedIndexSCP81 = -1;
        /// <summary>
        /// Only read by the PSKTLSKey validation case.
        /// </summary>
        string m_PSKTLSKey = string.Empty;
        /// <summary>
        /// Tab order is 0 for CAT_TP, 1 for SCP80 and 2 for SCP81, as set by the SelectedProtocol
        /// setter.
        /// </summary>
        int m_TabSeletedIndex = 1;
        Boolean m_Enable_SIM_SCP = true;

        #endregion

        #region Public Variables

        public bool Enable_SIM_SCP
        {
            get
            {
                return m_Enable_SIM_SCP;
            }
            set
            {
                m_Enable_SIM_SCP = value;
                OnPropertyChanged("Enable_SIM_SCP");
            }
        }

        /// <summary>
        /// Every assignment, even of the current value, discards all three keyset selections.
        /// Callers that need a keyset must therefore set it after the protocol, as the constructor
        /// does.
        /// </summary>
        public CommunicationProtocol SelectedProtocol
        {
            get { return m_SelectedProtocol; }
            set
            {
                m_SelectedProtocol = value;
                OnPropertyChanged("SelectedProtocol");
                // Name first becomes just the protocol text, for example "SCP81". A later keyset
                // assignment with a non-empty name extends it.
                Name = m_SelectedProtocol.ToString();
                SelectedSCP80Keyset = null;
                SelectedSCP81Keyset = null;
                SelectedCATTPKeyset = null;
                // Besides choosing the tab, each case marks that protocol's radio flag as true.
                // The other flags are left unchanged, and an unlisted enum value only clears the
                // keysets and renames.
                switch (m_SelectedProtocol)
                {
                    case CommunicationProtocol.CAT_TP:
                        TabSeletedIndex = 0;
                        RadioButtonCATTPIschecked = true;
                        break;
                    case CommunicationProtocol.SCP80:
                        TabSeletedIndex = 1;
                        m_RadioButtonSCP80Ischecked = true;
                        break;
                    case CommunicationProtocol.SCP81:
                        TabSeletedIndex = 2;
                        m_RadioButtonSCP81Ischecked = true;
                        break;
                    default:
                        break;
                }
                // Raised a second time so bindings see the protocol after the keysets and tab have
                // changed.
                OnPropertyChanged("SelectedProtocol");
            }
        }

        public string Name
        {
            get
            {
                return this.m_Name;
            }

            set
            {
                this.m_Name = value;
                this.OnPropertyChanged("Name");
            }
        }


        public Boolean RadioButtonCATTPIschecked
        {
            get
            {
                return this.m_RadioButtonCATTPIschecked;
            }

            set
            {
                this.m_RadioButtonCATTPIschecked = value;

                OnPropertyChanged("RadioButtonCATTPIschecked");
            }
        }

        public Boolean RadioButtonSCP80Ischecked
        {
            get
            {
                return this.m_RadioButtonSCP80Ischecked;
            }

            set
            {
                this.m_RadioButtonSCP80Ischecked = value;

                OnPropertyChanged("RadioButtonSCP80Ischecked");
            }
        }

        public Boolean RadioButtonSCP81Ischecked
        {
            get
            {
                return this.m_RadioButtonSCP81Ischecked;
            }

            set
            {
                this.m_RadioButtonSCP81Ischecked = value;

                OnPropertyChanged("RadioButtonSCP81Ischecked");
            }
        }

        /// <summary>
        /// The three list setters raise a notification only when a different collection instance is
        /// assigned; adding to or clearing the current instance is reported by the
        /// ObservableCollection itself.
        /// </summary>
        public ObservableCollection<CATTP> CATTPKeySetList
        {
            get { return m_CATTPKeysetList; }
            set
            {
                if (m_CATTPKeysetList != value)
                {
                    m_CATTPKeysetList = value;
                    OnPropertyChanged("CATTPKeySetList");
                }
            }
        }

        public ObservableCollection<SCP80> SCP80KeySetList
        {
            get { return m_SCP80KeysetList; }
            set
            {
                if (m_SCP80KeysetList != value)
                {
                    m_SCP80KeysetList = value;
                    OnPropertyChanged("SCP80KeySetList");
                }

            }
        }

        public ObservableCollection<SCP81> SCP81KeySetList
        {
            get { return m_SCP81KeysetList; }
            set
            {

                if (m_SCP81KeysetList != value)
                {
                    m_SCP81KeysetList = value;
                    OnPropertyChanged("SCP81KeySetList");
                }
            }
        }

        /// <summary>
        /// Name is rebuilt from the current protocol, for example "CAT_TP-Key1". A null keyset or
        /// one with an empty name leaves Name as it was. The three keyset setters follow the same
        /// pattern.
        /// </summary>
        public CATTP SelectedCATTPKeyset
        {
            get { return m_SelectedCATTPKeyset; }
            set
            {
                m_SelectedCATTPKeyset = value;
                if (SelectedCATTPKeyset != null && !string.IsNullOrEmpty(SelectedCATTPKeyset.Name))
                {
                    Name = SelectedProtocol.ToString() + "-" + SelectedCATTPKeyset.Name;
                }
                OnPropertyChanged("SelectedCATTPKeyset");
            }
        }

        public SCP80 SelectedSCP80Keyset
        {
            get { return m_SelectedSCP80Keyset; }
            set
            {
                m_SelectedSCP80Keyset = value;
                if (SelectedSCP80Keyset != null && !string.IsNullOrEmpty(SelectedSCP80Keyset.Name))
                {
                    Name = SelectedProtocol.ToString() + "-" + SelectedSCP80Keyset.Name;
                }
                OnPropertyChanged("SelectedSCP80Keyset");
            }
        }

        public SCP81 SelectedSCP81Keyset
        {
            get { return m_SelectedSCP81Keyset; }
            set
            {
                m_SelectedSCP81Keyset = value;
                if (SelectedSCP81Keyset != null && !string.IsNullOrEmpty(SelectedSCP81Keyset.Name))
                {
                    Name = SelectedProtocol.ToString() + "-" + SelectedSCP81Keyset.Name;
                }
                OnPropertyChanged("SelectedSCP81Keyset");
            }
        }
        /// <summary>
        /// Combo-box positions for the keyset lists, set by the constructor from IndexOf; -1 stands
        /// for no selection.
        /// </summary>
        public int SelectedIndexSCP80
        {
            get { return m_SelectedIndexSCP80; }
            set
            {
                m_SelectedIndexSCP80 = value;
                OnPropertyChanged("SelectedIndexSCP80");
            }
        }
        public int SelectedIndexCATTP
        {
            get { return m_SelectedIndexCATTP; }
            set
            {
                m_SelectedIndexCATTP = value;
                OnPropertyChanged("SelectedIndexCATTP");
            }
        }
        public int SelectedIndexSCP81
        {
            get { return m_SelectedIndexSCP81; }
            set
            {
                m_SelectedIndexSCP81 = value;
                OnPropertyChanged("SelectedIndexSCP81");
            }
        }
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
        /// The value lives in a static field on MainWindowViewModel, so every instance of this view
        /// model reads and writes the same SCP80 counter.
        /// </summary>
        public String CurrentCounter
        {
            get
            {
                return MainWindowViewModel.retainedValueOfScp80Counter;
            }
            set
            {
                // The text is normalized as space-separated hex before being parsed.
                value = HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.Space);

                long CounterValue = HexStringConverter.HexStringToLong(value);
                // Only values that fit in 5 bytes, at most 0xFFFFFFFFFF, are stored. For example
                // "01 00 00 00 00 00" parses to 0x10000000000 and is rejected, leaving the
                // retained counter unchanged.
                if (CounterValue <= 0xFFFFFFFFFFL)
                {
                    SetProperty(ref MainWindowViewModel.retainedValueOfScp80Counter, value, "CurrentCounter");
                }
                // Raised even when the value was rejected, so the bound text box reads the
                // retained value back and drops the rejected input.
                OnPropertyChanged("CurrentCounter");
            }
        }
        #endregion

        #region Call back Method
        /// <summary>
        /// A null parameter or an unlisted protocol leaves the selection alone; otherwise the
        /// SelectedProtocol setter does the clearing and tab switching.
        /// </summary>
        private void DoradioButtonSelect(CommunicationProtocol? protocol)
        {
            switch (protocol)
            {
                case CommunicationProtocol.SCP80:
                    SelectedProtocol = CommunicationProtocol.SCP80;
                    break;
                case CommunicationProtocol.SCP81:
                    SelectedProtocol = CommunicationProtocol.SCP81;
                    break;
                case CommunicationProtocol.CAT_TP:
                    SelectedProtocol = CommunicationProtocol.CAT_TP;
                    break;
            }
        }

        /// <summary>
        /// The new view is placed in the main window first and then given a fresh editor view
        /// model. That view model shares the main window and tree, so this view model is no longer
        /// the displayed content afterwards.
        /// </summary>
        private void DoCreateSCP81keySetCommand()
        {
            mainWindowViewModel.ContentControlView = new SCP81ConfigurationView();
            mainWindowViewModel.ContentControlView.DataContext = new SCP81ConfigurationViewModel(mainWindowViewModel, TreeObject);
        }

        private void DoCreateSCP80keySetCommand()
        {
            mainWindowViewModel.ContentControlView = new SCP80ConfigurationView();
            mainWindowViewModel.ContentControlView.DataContext = new SCP80ConfigurationViewModel(mainWindowViewModel, TreeObject);
        }

        private void DoCreateCATTPkeySetCommand()
        {
            mainWindowViewModel.ContentControlView = new CAT_TPConfigurationView();
            mainWindowViewModel.ContentControlView.DataContext = new CATTPConfigurationViewModel(mainWindowViewModel, TreeObject);
        }
        
        /// <summary>
        /// An empty string means the property is valid, and any property not listed here always
        /// validates.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            string error = string.Empty;
            switch (propertyName)
            {
                // These three keyset checks do not look at SelectedProtocol, so every unset keyset
                // reports an error whichever protocol is chosen.
                case "SelectedCATTPKeyset":
                    if (SelectedCATTPKeyset == null)
                    {
                        error = "CAT-TP Configuration is required";
                    }
                    break;
                case "SelectedSCP80Keyset":
                    if (SelectedSCP80Keyset == null)
                    {
                        error = "SCP80 Configuration is required";
                    }
                    break;
                case "SelectedSCP81Keyset":
                    if (SelectedSCP81Keyset == null)
                    {
                        error = "SCP81 Configuration is required";
                    }
                    break;
                // The key is checked only while SCP81 is selected. Spaces are removed before
                // counting hex digits, so the count must be even and at least 2: "0A 1B" has 4
                // digits and passes, while "0A1" with 3 digits fails.
                case "PSKTLSKey":
                    if (SelectedProtocol == CommunicationProtocol.SCP81)
                    {
                        if (string.IsNullOrEmpty(this.m_PSKTLSKey.Trim()))
                        {
                            error = "PSK TLS Key is required";
                        }
                        else if ((this.m_PSKTLSKey.Trim().Replace(" ", "").Length % 2 == 1) || (this.m_PSKTLSKey.Trim().Replace(" ", "").Length < 2))
                        {
                            error = "PSK TLS Key should be 1-64 bytes";
                        }
                    }
                    break;

                // After spaces are removed, the counter needs an even count of at least 10 hex
                // digits (5 bytes). "00 00 00 00 01" passes with 10, and "00 00 01" fails with 6.
                case "CurrentCounter":
                    if (string.IsNullOrEmpty(this.CurrentCounter.Trim()))
                    {
                        error = "Current Counter is required";
                    }
                    else if (CurrentCounter.Trim().Replace(" ", "").Length % 2 == 1 || (CurrentCounter.Trim().Replace(" ", "").Length < 10))
                    {
                        error = "Current Counter must be of 5 bytes";
                    }
                    break;
            }

            // Only one message is returned per property; within each case the checks are tried in
            // order and the first failing one sets it.
            return error;
        }
        #endregion
    }
}
