namespace VelveNix.ViewModels
{
    #region Using Directives

    using Microsoft.Win32;
    using VelveNix.ViewModel;
    using Prism.Commands;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Xml;
    using VelveNix.Common;
    using VelveNix.Enums;
    using VelveNix.Loader;
    using VelveNix.Service;
    using VelveNix.ViewModel.Base;
    using VelveNix.Views;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;

    #endregion

    public partial class LoaderViewModel : BaseViewModel
    {
        private MainWindowViewModel mainWindowViewModel;

        private object selectedLoaderItem;

        private string m_FileName;

        private Logger logger;

        private bool m_IsLoaderError;

        private string m_ImportFileName;

        private XmlNode ota_App_Cfg;

        private FrameworkElement _contentControlView;

        /// <summary>
        /// Gets or sets the check consistency.
        /// </summary>
        /// <value>The check consistency.</value>
        public DelegateCommand CheckConsistency { get; set; }

        /// <summary>
        /// Gets or sets the execute command.
        /// </summary>
        /// <value>The execute command.</value>
        public DelegateCommand ExecuteCommand { get; set; }

        /// <summary>
        /// Gets or sets the selected item changed command.
        /// </summary>
        /// <value>The selected item changed command.</value>
        public DelegateCommand<object> SelectedItemChangedCommand { get; set; }

        /// <summary>
        /// Gets or sets the add command.
        /// </summary>
        /// <value>The add command.</value>
        public DelegateCommand<LoaderItemType?> AddCommand { get; set; }

        /// <summary>
        /// Gets or sets the Move command.
        /// </summary>
        /// <value>The Move command.</value>
        public DelegateCommand<MoveType?> MoveCommand { get; set; }

        /// <summary>
        /// Gets or sets the edit command.
        /// </summary>
        /// <value>The edit command.</value>
        public DelegateCommand<EditType?> EditCommand { get; set; }

        /// <summary>
        /// Gets or sets the enable disable command.
        /// </summary>
        /// <value>The enable disable command.</value>
        public DelegateCommand<bool?> EnableDisableCommand { get; set; }

        /// <summary>
        /// Gets or sets the loaded command.
        /// </summary>
        /// <value>The loaded command.</value>
        public DelegateCommand LoadedCommand { get; set; }

        /// <summary>
        /// Gets or sets the unloaded command.
        /// </summary>
        /// <value>The unloaded command.</value>
        public DelegateCommand UnloadedCommand { get; set; }

        /// <summary>
        /// Gets or sets the LoaderContent items.
        /// </summary>
        /// <value>The loader items.</value>
        public ObservableCollection<object> m_LoaderItems = new ObservableCollection<object>();

        /// <summary>
        /// Gets or sets the close command.
        /// </summary>
        /// <value>The close command.</value>
        private System.Windows.Input.ICommand m_CloseCommand;
        public System.Windows.Input.ICommand CloseCommand
        {
            // Created on first read and then reused, so every binding shares one command instance.
            get { return this.m_CloseCommand ?? (this.m_CloseCommand = new DelegateCommand(this.ExecuteCloseCommand)); }
        }

        private Dictionary<LoaderItemType, List<LoaderItemType>> LoaderItemTypesMappedDictionary =
                    new Dictionary<LoaderItemType, List<LoaderItemType>>();

        private bool m_IsAddEnabeled;

        private bool m_IsResetVisible;

        private bool m_IsApduVisible;

        private bool m_IsScriptVisible;

        private bool m_IsCommunicationProtocolVisible;

        private bool m_IsSecurityProtocolVisible;

        private bool m_IsPackageVisible;

        private bool m_IsAppletVisible;

        private bool m_IsMoveFirstEnabled;

        private bool m_IsMoveUpEnabeled;

        private bool m_IsMoveDownEnabeled;

        private bool m_IsMoveLastEnabeled;

        private bool m_IsDeleteEnabeled;

        private bool m_IsCutEnabeled;

        private bool m_IsCopyEnabeled;

        private bool m_IsPasteEnabeled;

        private bool m_IsEnableEnabeled;

        private bool m_IsDisableEnabeled;

        private object m_CopiedLoaderItem;

        private bool m_isCheckEnabled = true;

        private Visibility m_IsExecuteVisible = Visibility.Collapsed;

        public ObservableCollection<object> logList = new ObservableCollection<object>();

        private Visibility m_ProgressBarVisibility = Visibility.Collapsed;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is item selected.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is item selected; otherwise, <c>false</c>.
        /// </value>
        private bool m_IsNodeSelected = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="LoaderViewModel"/> class.
        /// </summary>
        /// <param name="mainWindowViewModel">The main window view model.</param>
        /// <param name="TreeObject">The tree object.</param>
        public LoaderViewModel(MainWindowViewModel mainWindowViewModel, params ObservableCollection<object>[] TreeObject)
        {
            this.mainWindowViewModel = mainWindowViewModel;
            // With no tree passed in, LoaderItems keeps the field's initial empty collection and a
            // root is added below. When one is passed, slot 0 must be the item collection and slot
            // 1 the item to select. A shorter first array throws here.
            if (TreeObject.Count() > 0)
            {
                this.LoaderItems = (ObservableCollection<object>)TreeObject[0][0];
                // Selection runs before the commands are created. It must therefore rely only on
                // state that is already set, such as mainWindowViewModel.
                this.DoSelectedItemChanged(TreeObject[0][1]);
            }

            // The type mapping is built before any item is added. The root added next, and any
            // later add, may depend on it.
            DoLoaderItemTypesMapped();
            // Guarantees the tree always has an item at index 0. The new, close and selection code
            // index LoaderItems[0] directly and cast it to LoaderItemRoot.
            if (this.LoaderItems.Count == 0)
            {
                this.LoaderItems.Add(GetNewLoaderItem(LoaderItemType.Root));
            }

            this.SelectedItemChangedCommand = new DelegateCommand<object>(this.DoSelectedItemChanged);
            this.AddCommand = new DelegateCommand<LoaderItemType?>(this.DoAdd);
            this.MoveCommand = new DelegateCommand<MoveType?>(this.DoMove);
            this.EditCommand = new DelegateCommand<EditType?>(this.DoEdit);
            this.EnableDisableCommand = new DelegateCommand<bool?>(this.DoEnableDisable);
            this.LoadedCommand = new DelegateCommand(this.DoLoaded);
            this.UnloadedCommand = new DelegateCommand(this.DoUnloaded);
            this.CheckConsistency = new DelegateCommand(this.DoCheckConsistency);
            this.ExecuteCommand = new DelegateCommand(this.DoLoaderExecute);
            // The logger receives the current LogList collection. Replacing LogList later through
            // the setter does not redirect the logger.
            logger = new Logger(LogList);
            // Construction is not a user edit, so the main window is told nothing has changed yet.
            mainWindowViewModel.IsUiChange = false;

            // Kept non-empty because this text is shown as the view's title. New and close restore
            // it to this value.
            ImportFileName = "Loader";//Import file name should not be blank
            mainWindowViewModel.IsEnableExecuteMenu = true;
            IsLoaderExecuteEnable = true;
        }
       
        private void MainWindowViewModel_LoaderNew(object sender, EventArgs e)
        {
            // If the Items contains any items other than the root, ask user for closing
            if (this.LoaderItems != null && this.LoaderItems[0] is LoaderItemRoot && (this.LoaderItems[0] as LoaderItemRoot).Items.Count > 0)
            {
                if (!ResourceManager.IsDoNotPromptAgain)
                {
                    var confirmCloseView = new ConfirmCloseView();
                    // Pressing OK only resets the import name. Whether the tree is cleared is
                    // decided by the shared ConfirmCloseViewModel.ConfirmClose flag that the
                    // dialog sets.
                    if (confirmCloseView.ShowDialog() == true)
                    {
                        //Clearing the imported file name while clicking on new menu
                        ImportFileName = "Loader";
                    }
                    if (ConfirmCloseViewModel.ConfirmClose)
                    {
                        FileName = string.Empty;
                        ImportFileName = "Loader";
                        (this.LoaderItems[0] as LoaderItemRoot).Items.Clear();
                    }
                    else
                    {
                        // Declining leaves the file name, import name and items untouched. It also
                        // skips the shared reset below.
                        return;
                    }
                }
                else
                {
                    // With "do not prompt again" set, the tree is cleared without asking.
                    FileName = string.Empty;
                    ImportFileName = "Loader";
                    (this.LoaderItems[0] as LoaderItemRoot).Items.Clear();
                }
            }
            //Clearing All Other Fields if Any Data Present
            ImportFileName = "Loader";
            FileName = string.Empty;
            mainWindowViewModel.LoaderFileName = FileName;
            // FileName is empty at this point, so the title becomes "Loader" followed by two
            // spaces.
            ImportFileName = "Loader  " + FileName;
            // A single root remains after a clear. It is deselected so that the buttons enabled
            // for a selected node do not stay active on the empty tree.
            if (LoaderItems.Count == 1)
            {
                (this.LoaderItems[0] as LoaderItemRoot).IsNodeSelected = false;
            }
        }

        public bool ValidateAccessApplication(LoaderItemApplet item)
        {
            // Stays false unless a check fails. Callers must treat true as a rejected value whose
            // field has already been emptied.
            Boolean validatestatus = false;
            //checking AccessApplication and AdminAccessApplication Parameters
            if (item.AccessApplication != null || item.AdminAccessApplication != null)
            {
                // The two counters start past the first two bytes. A string of four characters or
                // fewer is never inspected and is reported as valid (false).
                string UiccAccessMechanism = "";
                int countAccess = 4;
                int countAdminAccess = 4;

                // Walks the hex string two characters per byte. Index 4 is the third byte; the
                // byte just before the index (countAccess - 2) is read as the access domain length
                // or value for the mechanism byte at countAccess.
                while (item.AccessApplication != null && countAccess + 2 <= item.AccessApplication.Length)
                {
                    // The loop condition ensures at least two characters remain from countAccess,
                    // so a trailing single character is not read as a byte.
                    UiccAccessMechanism = item.AccessApplication.Substring(countAccess, 2);
                    switch (UiccAccessMechanism)
                    {
                        case "00":
                        case "80":
                        case "FF":
                            //Checking the  Access Domain value 00 - 04,FF for Access parameter
                            if (item.AccessApplication.Substring(countAccess - 2, 2) != "FF" && HexStringConverter.HexStringToDecimal(item.AccessApplication.Substring(countAccess - 2, 2)) > 4)
                            {
                                // On failure the field is cleared and true is returned. A true
                                // result means "invalid and reset", not "valid".
                                ServiceLocator.ShowWarning("Access Domain value for Access Application Parameters is incorrect.\nPlease enter appropriate value.", null);
                                item.AccessApplication = string.Empty;
                                validatestatus = true;
                                return validatestatus;
                            }
                            break;
                        case "02":
                            //Checking the  Access Domain value 04  for Access parameter
                            if (item.AccessApplication.Substring(countAccess - 2, 2) != "04")
                            {
                                ServiceLocator.ShowWarning("UICC Access Mechanism value in Access Application Parameters is incorrect.\nPlease enter appropriate value.", null);
                                item.AccessApplication = string.Empty;
                                validatestatus = true;
                                return validatestatus;
                            }

                            // The skip is the byte value times two characters. For example a
                            // preceding byte 04 advances by 8 characters, and 00 advances by 2 so
                            // the loop still moves forward.
                            if (HexStringConverter.HexStringToDecimal(item.AccessApplication.Substring(countAccess - 2, 2)) != 0)
                                countAccess = countAccess + (HexStringConverter.HexStringToDecimal(item.AccessApplication.Substring(countAccess - 2, 2)) * 2);
                            else
                                countAccess += 2;
                            // continue skips the shared advance after the switch, so mechanism 02
                            // advances only once.
                            continue;
                        default:
                            // An unrecognised mechanism byte is used as its own length: "03"
                            // advances by 6 characters. A "00" never reaches here, so an unlisted
                            // byte always moves forward; only the listed cases use the preceding
                            // byte.
                            countAccess = countAccess + (HexStringConverter.HexStringToDecimal(UiccAccessMechanism) * 2);
                            continue;
                    }
                    // This advance applies only to 00, 80 and FF after they pass. It skips by the
                    // preceding byte's value, or by 2 when that byte is zero, which guarantees
                    // progress and keeps the loop from spinning.
                    if (HexStringConverter.HexStringToDecimal(item.AccessApplication.Substring(countAccess - 2, 2)) != 0)
                        countAccess = countAccess + (HexStringConverter.HexStringToDecimal(item.AccessApplication.Substring(countAccess - 2, 2)) * 2);
                    else
                        countAccess += 2;
                }
                // Same walk as above, applied to the admin parameter with its own index, so a
                // failure in one field never moves the other's position. The admin loop runs only
                // if the access loop finished without returning.
                while (item.AdminAccessApplication != null && countAdminAccess + 2 <= item.AdminAccessApplication.Length)
                {
                    UiccAccessMechanism = item.AdminAccessApplication.Substring(countAdminAccess, 2);
                    switch (UiccAccessMechanism)
                    {
                        case "00":
                        case "80":
                        case "FF":
                            //Checking the  Access Domain value 00 - 04,FF for Admin Access parameter
                            if (item.AdminAccessApplication.Substring(countAdminAccess - 2, 2) != "FF" && HexStringConverter.HexStringToDecimal(item.AdminAccessApplication.Substring(countAdminAccess - 2, 2)) > 4)
                            {
                                ServiceLocator.ShowWarning("Access Domain value for Admin Access Application Parameters is incorrect.\nPlease enter appropriate value.", null);
                                item.AdminAccessApplication = string.Empty;
                                validatestatus = true;
                                return validatestatus;
                            }
                            break;
                        case "02":
                            //Checking the  Access Domain value 04  for Admin Access parameter
                            if (item.AdminAccessApplication.Substring(countAdminAccess - 2, 2) != "04")
                            {
                                ServiceLocator.ShowWarning("UICC Access Mechanism value for Admin Access Application Parameters is incorrect.\nPlease enter appropriate value.", null);
                                item.AdminAccessApplication = string.Empty;
                                validatestatus = true;
                                return validatestatus;
                            }
                            if (HexStringConverter.HexStringToDecimal(item.AdminAccessApplication.Substring(countAdminAccess - 2, 2)) != 0)
                                countAdminAccess = countAdminAccess + (HexStringConverter.HexStringToDecimal(item.AdminAccessApplication.Substring(countAdminAccess - 2, 2)) * 2);
                            else
                                countAdminAccess += 2;
                            continue;
                        default:
                            countAdminAccess = countAdminAccess + (HexStringConverter.HexStringToDecimal(UiccAccessMechanism) * 2);
                            continue;
                    }
                    if (HexStringConverter.HexStringToDecimal(item.AdminAccessApplication.Substring(countAdminAccess - 2, 2)) != 0)
                        countAdminAccess = countAdminAccess + (HexStringConverter.HexStringToDecimal(item.AdminAccessApplication.Substring(countAdminAccess - 2, 2)) * 2);
                    else
                        countAdminAccess += 2;
                }
            }
            return validatestatus;
        }
        private void MainWindowViewModel_LoaderOpen(object sender, EventArgs e)
        {
            this.DoOpenLoaderContent();
        }

        private void MainWindowViewModel_LoaderSave(object sender, EventArgs e)
        {
            this.DoSaveLoaderContent(false);
        }

        private void MainWindowViewModel_LoaderSaveAs(object sender, EventArgs e)
        {
            this.DoSaveLoaderContent(true);
        }

        private void MainWindowViewModel_LoaderCheckConsistency(object sender, EventArgs e)
        {
            this.LoaderCheckConsistency(m_LoaderItems);
        }

        private void MainWindowViewModel_LoaderExecute(object sender, EventArgs e)
        {
            this.DoLoaderExecute();
        }

        #region Properties

        /// <summary>
        /// Gets or sets the loader items.
        /// </summary>
        /// <value>The xap items.</value>
        public ObservableCollection<object> LoaderItems
        {
            get { return m_LoaderItems; }
            set
            {
                // SetProperty already raises the change when the value differs. The second call
                // raises it again even when the same collection is assigned, so bindings always
                // refresh.
                this.SetProperty(ref m_LoaderItems, value, "LoaderItems");
                this.OnPropertyChanged("LoaderItems");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is add enabled.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is add enabled; otherwise, <c>false</c>.
        /// </value>
        public Boolean IsAddEnabled
        {
            get { return m_IsAddEnabeled; }
            set
            {
                m_IsAddEnabeled = value;
                this.OnPropertyChanged(() => this.IsAddEnabled);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is erase visible.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is erase visible; otherwise, <c>false</c>.
        /// </value>
        public Boolean IsResetVisible
        {
            get { return m_IsResetVisible; }
            set
            {
                m_IsResetVisible = value;
                this.OnPropertyChanged(() => this.IsResetVisible);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is apdu visible.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is apdu visible; otherwise, <c>false</c>.
        /// </value>
        public Boolean IsApduVisible
        {
            get { return m_IsApduVisible; }
            set
            {
                m_IsApduVisible = value;
                this.OnPropertyChanged(() => this.IsApduVisible);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is script visible.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is script visible; otherwise, <c>false</c>.
        /// </value>
        public Boolean IsScriptVisible
        {
            get { return m_IsScriptVisible; }
            set
            {
                m_IsScriptVisible = value;
                this.OnPropertyChanged(() => this.IsScriptVisible);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is communication protocol visible.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is communication protocol visible; otherwise, <c>false</c>.
        /// </value>
        public Boolean IsCommunicationProtocolVisible
        {
            get { return m_IsCommunicationProtocolVisible; }
            set
            {
                m_IsCommunicationProtocolVisible = value;
                this.OnPropertyChanged(() => this.IsCommunicationProtocolVisible);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is security protocol visible.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is security protocol visible; otherwise, <c>false</c>.
        /// </value>
        public Boolean IsSecurityProtocolVisible
        {
            get { return m_IsSecurityProtocolVisible; }
            set
            {
                m_IsSecurityProtocolVisible = value;
                this.OnPropertyChanged(() => this.IsSecurityProtocolVisible);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is package visible.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is package visible; otherwise, <c>false</c>.
        /// </value>
        public Boolean IsPackageVisible
        {
            get { return m_IsPackageVisible; }
            set
            {
                m_IsPackageVisible = value;
                this.OnPropertyChanged(() => this.IsPackageVisible);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is applet visible.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is applet visible; otherwise, <c>false</c>.
        /// </value>
        public Boolean IsAppletVisible
        {
            get { return m_IsAppletVisible; }
            set
            {
                m_IsAppletVisible = value;
                this.OnPropertyChanged(() => this.IsAppletVisible);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is move first enabeled.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is move first enabeled; otherwise, <c>false</c>.
        /// </value>
        public Boolean IsMoveFirstEnabled
        {
            get { return m_IsMoveFirstEnabled; }
            set
            {
                m_IsMoveFirstEnabled = value;
                this.OnPropertyChanged(() => this.IsMoveFirstEnabled);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is move up enabeled.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is move up enabeled; otherwise, <c>false</c>.
        /// </value>
        public Boolean IsMoveUpEnabled
        {
            get { return m_IsMoveUpEnabeled; }
            set
            {
                m_IsMoveUpEnabeled = value;
                this.OnPropertyChanged(() => this.IsMoveUpEnabled);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is move down enabeled.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is move down enabeled; otherwise, <c>false</c>.
        /// </value>
        public Boolean IsMoveDownEnabled
        {
            get { return m_IsMoveDownEnabeled; }
            set
            {
                m_IsMoveDownEnabeled = value;
                this.OnPropertyChanged(() => this.IsMoveDownEnabled);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is move last enabeled.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is move last enabeled; otherwise, <c>false</c>.
        /// </value>
        public Boolean IsMoveLastEnabled
        {
            get { return m_IsMoveLastEnabeled; }
            set
            {
                m_IsMoveLastEnabeled = value;
                this.OnPropertyChanged(() => this.IsMoveLastEnabled);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is delete enabeled.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is delete enabeled; otherwise, <c>false</c>.
        /// </value>
        public Boolean IsDeleteEnabled
        {
            get { return m_IsDeleteEnabeled; }
            set
            {
                m_IsDeleteEnabeled = value;
                this.OnPropertyChanged(() => this.IsDeleteEnabled);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is cut enabeled.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is cut enabeled; otherwise, <c>false</c>.
        /// </value>
        public Boolean IsCutEnabled
        {
            get { return m_IsCutEnabeled; }
            set
            {
                m_IsCutEnabeled = value;
                this.OnPropertyChanged(() => this.IsCutEnabled);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is copy enabeled.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is copy enabeled; otherwise, <c>false</c>.
        /// </value>
        public Boolean IsCopyEnabled
        {
            get { return m_IsCopyEnabeled; }
            set
            {
                m_IsCopyEnabeled = value;
                this.OnPropertyChanged(() => this.IsCopyEnabled);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is paste enabeled.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is paste enabeled; otherwise, <c>false</c>.
        /// </value>
        public Boolean IsPasteEnabled
        {
            get { return m_IsPasteEnabeled; }
            set
            {
                m_IsPasteEnabeled = value;
                this.OnPropertyChanged(() => this.IsPasteEnabled);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is enable enabeled.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is enable enabeled; otherwise, <c>false</c>.
        /// </value>
        public Boolean IsEnableEnabled
        {
            get { return m_IsEnableEnabeled; }
            set
            {
                m_IsEnableEnabeled = value;
                this.OnPropertyChanged(() => this.IsEnableEnabled);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is disable enabeled.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is disable enabeled; otherwise, <c>false</c>.
        /// </value>
        public Boolean IsDisableEnabled
        {
            get { return m_IsDisableEnabeled; }
            set
            {
                m_IsDisableEnabeled = value;
                this.OnPropertyChanged(() => this.IsDisableEnabled);
            }
        }

        public bool isCheckEnabled
        {
            get { return m_isCheckEnabled; }
            set
            {
                m_isCheckEnabled = value;
                this.OnPropertyChanged(() => this.isCheckEnabled);
            }
        }

        public Visibility IsExecuteVisible
        {
            get { return m_IsExecuteVisible; }
            set
            {
                m_IsExecuteVisible = value;
                this.OnPropertyChanged(() => this.IsExecuteVisible);
            }
        }

        public bool IsNodeSelected
        {
            get
            { return m_IsNodeSelected; }
            set
            {
                m_IsNodeSelected = value;
                this.OnPropertyChanged(() => this.IsNodeSelected);
            }
        }

        public String ImportFileName
        {
            get
            {
                return m_ImportFileName;
            }
            set
            {
                m_ImportFileName = value;
                this.OnPropertyChanged(() => this.ImportFileName);
            }
        }
        public String FileName
        {
            get
            {
                return m_FileName;
            }
            set
            {
                m_FileName = value;
                this.OnPropertyChanged(() => this.FileName);
            }
        }

        /// <summary>
        /// Gets or sets the log model.
        /// </summary>
        /// <value>The log model.</value>
        public ObservableCollection<object> LogList
        {
            get
            {
                return this.logList;
            }
            set
            {
                this.SetProperty(ref logList, value, "LogList");
            }
        }

        /// <summary>
        /// Gets or sets the progressbar visibility.
        /// </summary>
        /// <value> The progressbar visibility.</value>
        public Visibility ProgressBarVisibility
        {
            get { return m_ProgressBarVisibility; }
            set
            {
                // SetProperty raises "ProgressBarVisibility". The extra notification uses a name
                // cased differently ("Progressbar"), so it matches no property here and WPF
                // bindings ignore it.
                this.SetProperty(ref m_ProgressBarVisibility, value, "ProgressBarVisibility");
                this.OnPropertyChanged("ProgressbarVisibility");
            }
        }

        private Boolean m_IsLoaderExecuteEnable;
        public Boolean IsLoaderExecuteEnable
        {
            get
            {
                return this.m_IsLoaderExecuteEnable;
            }
            set
            {
                this.m_IsLoaderExecuteEnable = value;
                this.OnPropertyChanged(() => this.IsLoaderExecuteEnable);
            }
        }
        #endregion
        #region Methods

        /// <summary>
        /// Executes the close command.
        /// </summary>
        private void ExecuteCloseCommand()
        {
            if (!ResourceManager.IsDoNotPromptAgain)
            {
                var confirmCloseView = new ConfirmCloseView();
                confirmCloseView.ShowDialog();
                // The result comes from the static flag, not from ShowDialog. A stale value from
                // an earlier dialog therefore decides as well.
                if (ConfirmCloseViewModel.ConfirmClose)
                {
                    // Closing replaces the main content with a new home view and view model. This
                    // view model is dropped without its items being cleared.
                    mainWindowViewModel.ContentControlView = new HomeView();
                    mainWindowViewModel.ContentControlView.DataContext = new HomeViewModel();
                    ImportFileName = "Loader";
                }
            }
            else
            {
                mainWindowViewModel.ContentControlView = new HomeView();
                mainWindowViewModel.ContentControlView.DataContext = new HomeViewModel();
                ImportFileName = "Loader";
            }
        }
        #endregion
        #region Count
        public int counter = 0;
        #endregion
    }
}
