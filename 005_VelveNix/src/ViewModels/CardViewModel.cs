namespace VelveNix.ViewModels
{
    using VelveNix.Common;
    using VelveNix.Common.Controls;
    using VelveNix.Enums;
    using VelveNix.Exceptions;
    using VelveNix.Models.Configurations;
    using VelveNix.Service;
    using VelveNix.ViewModel;
    using VelveNix.ViewModel.Base;
    using VelveNix.Views;
    using Microsoft.WindowsAPICodePack.Dialogs;
    using Prism.Commands;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using VelveNix.CardManager;

    /// <summary>
    /// Class for card managment
    /// </summary>
    public class CardViewModel : BaseViewModel
    {
        #region Variables

        /// <summary>
        /// The pop up window
        /// </summary>
        private Window popUpWindow;

        /// <summary>
        /// The text box token
        /// </summary>
        private TextBox txtToken;

        /// <summary>
        /// The value
        /// </summary>
        private string value;

        /// <summary>
        /// The combo box SD
        /// </summary>
        private ComboBox cmbSD;

        /// <summary>
        /// The explorer view model
        /// </summary>
        private ExplorerViewModel explorerViewModel;

         /// <summary>
        /// The secure channel02 dialog view model
        /// </summary>
        private SecureChannel02DialogViewModel SCP02VM;

        /// <summary>
        /// The secure channel03 dialog view model
        /// </summary>
        private SecureChannel03DialogViewModel SCP03VM;

        /// <summary>
        /// The secure channel80 dialog view model
        /// </summary>
        private SecureChannel80DialogViewModel SCP80VM;

        /// <summary>
        /// The secure channel81 dialog view model
        /// </summary>
        private SecureChannel81DialogViewModel SCP81VM;

        /// <summary>
        /// The main window view model
        /// </summary>
        private MainWindowViewModel mainWindowViewModel;

        /// <summary>
        /// The card manager
        /// </summary>
        private CardManager cardManager;

        /// <summary> 
        /// The logger
        /// </summary>
        private Logger logger;

        /// <summary>
        /// The current selected instance id
        /// </summary>
        private string currentSelectedInstanceId = string.Empty;

        /// <summary>
        /// The token
        /// </summary>
        private string tokenValue;

        /// <summary>
        /// The is enable delete
        /// </summary>
        private bool m_isEnableDelete;

        /// <summary>
        /// The is enable install for select
        /// </summary>
        private bool m_isEnableInstallForSelect;

        /// <summary>
        /// The is enable install for extradite
        /// </summary>
        private bool m_isEnableInstallForExtradite;

        /// <summary>
        /// The is enable logger
        /// </summary>
        private bool m_isEnableLogger;

        /// <summary>
        /// The log list
        /// </summary>
        public ObservableCollection<object> logList = new ObservableCollection<object>();

        /// <summary>
        /// The m_selected value path
        /// </summary>
        private string m_SelectedValuePath;

        /// <summary>
        /// The m_tree view item list
        /// </summary>                              
        private ObservableCollection<TreeViewItem> m_treeViewItemList = new ObservableCollection<TreeViewItem>();

        /// <summary>
        /// The m_card item contents
        /// </summary>
        private ObservableCollection<CardItemContent> m_cardItemContents = new ObservableCollection<CardItemContent>();

        /// <summary>
        /// The m_tree view selected item
        /// </summary>
        private CardItem m_treeViewSelectedItem;

        /// <summary>
        /// The card items
        /// </summary>
        public ObservableCollection<CardItem> cardItems = new ObservableCollection<CardItem>();

        /// <summary>
        /// The check box clicked
        /// </summary>
        public string checkBoxClicked = "";

        /// <summary>
        /// The m_check package check box
        /// </summary>
        private bool m_checkpakageCheckBox;

        /// <summary>
        /// The m_check applet check box
        /// </summary>
        private bool m_checkAppletCheckBox;

        /// <summary>
        /// The m_check applet check box sub
        /// </summary>
        private bool m_checkAppletCheckBoxSub;

        /// <summary>
        /// The m_check pakage check box sub
        /// </summary>
        private bool m_checkPaklageCheckBoxSub;

        /// <summary>
        /// The Security Domain details
        /// </summary>
        public Dictionary<string, Dictionary<GetStatusCommandTags, string>> SecurityDomaindetail = new Dictionary<string, Dictionary<GetStatusCommandTags, string>>();
        #endregion

        #region Public COmmand Properties

        /// <summary>
        /// Gets or sets the loaded command.
        /// </summary>
        /// <value>
        /// The loaded command.
        /// </value>
        public DelegateCommand LoadedCommand { get; set; }

        /// <summary>
        /// Gets or sets the unloaded command.
        /// </summary>
        /// <value>
        /// The unloaded command.
        /// </value>
        public DelegateCommand UnloadedCommand { get; set; }

        /// <summary>
        /// Gets or sets the close command.
        /// </summary>
        /// <value>
        /// The close command.
        /// </value>
        public DelegateCommand CloseCommand { get; set; }

        /// <summary>
        /// Gets or sets the selected item changed command.
        /// </summary>
        /// <value>
        /// The selected item changed command.
        /// </value>
        public DelegateCommand<object> SelectedItemChangedCommand { get; set; }

        /// <summary>
        /// Gets or sets the delete selected package applet.
        /// </summary>
        /// <value>
        /// The delete selected package applet.
        /// </value>
        public DelegateCommand DeleteSelectedPackageApplet { get; set; }

        /// <summary>
        /// Gets or sets the install for make select.
        /// </summary>
        /// <value>
        /// The install for make select.
        /// </value>
        public DelegateCommand InstallForMakeSelect { get; set; }

        /// <summary>
        /// Gets or sets the install for extradition.
        /// </summary>
        /// <value>
        /// The install for extradition.
        /// </value>
        public DelegateCommand InstallForExtradition { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CardViewModel"/> class.
        /// </summary>
        /// <param name="mainWindowViewModel">The main window view model.</param>
        /// <param name="explorerViewModel">The explorer view model.</param>

        public CardViewModel(MainWindowViewModel mainWindowViewModel, ExplorerViewModel explorerViewModel)
        {
            InstallForMakeSelect = new DelegateCommand(DoInstallForMakeSelect);
            InstallForExtradition = new DelegateCommand(DoInstallForExtradition);
          this.DeleteSelectedPackageApplet = new DelegateCommand(this.DoDeleteSelectedPackageApplet);

            this.mainWindowViewModel = mainWindowViewModel;
            // These subscriptions let main-window menu actions run in this view model. DoUnloaded
            // removes them so that a closed card view stops reacting.
            this.mainWindowViewModel.ActionsEvent += new EventHandler(this.MainWindowViewModel_ActionsEvent);
           this.mainWindowViewModel.DeleteOperation += new EventHandler(this.MainWindowViewModel_DeleteOperation);
            this.mainWindowViewModel.InstallForMakeSelectable += new EventHandler(this.MainViewModel_InstallForMakeSelectOpration);
            mainWindowViewModel.InstallForExtradition += new EventHandler(MainWindowViewModel_InstallForExtradition);

            this.explorerViewModel = explorerViewModel;
            this.SCP02VM = explorerViewModel.SCP02VM;
            this.SCP03VM = explorerViewModel.SCP03VM;
            this.SCP80VM = explorerViewModel.SCP80VM;
            this.SCP81VM = explorerViewModel.SCP81VM;

            this.LoadedCommand = new DelegateCommand(this.DoLoaded);
            this.UnloadedCommand = new DelegateCommand(this.DoUnloaded);
            this.CloseCommand = new DelegateCommand(this.DoClose);
            this.SelectedItemChangedCommand = new DelegateCommand<object>(this.DoSelectedItemChanged);
            // The logger writes into LogList, the same collection the view binds to. Replacing
            // LogList later would leave the logger writing to the old instance.
            this.logger = new Logger(this.LogList);
            this.IsEnableLogger = true;
        }
        #endregion

        #region Method

        /// <summary>
        /// Method to handle install for extradition event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void MainWindowViewModel_InstallForExtradition(object sender, EventArgs e)
        {
            this.DoInstallForExtradition();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether [is enable delete].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is enable delete]; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnableDelete
        {
            get
            {
                return this.m_isEnableDelete;
            }

            set
            {
                this.SetProperty(ref this.m_isEnableDelete, value, "IsEnableDelete");
                OnPropertyChanged("IsEnableDelete");
                // The main window's copy of this flag is kept in step, so its menu or toolbar
                // follows the same enable state.
                this.mainWindowViewModel.IsEnableDelete = this.m_isEnableDelete;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is enable install for extradite].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is enable install for extradite]; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnableInstallForExtradite
        {
            get
            {
                return this.m_isEnableInstallForExtradite;
            }

            set
            {
                this.SetProperty(ref this.m_isEnableInstallForExtradite, value, "IsEnableInstallForExtradite");
                OnPropertyChanged("IsEnableInstallForExtradite");
                // This is mirrored to the main window just as IsEnableDelete is.
                this.mainWindowViewModel.IsEnableInstallForExtradite = this.m_isEnableInstallForExtradite;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is enable logger].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is enable logger]; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnableLogger
        {
            get
            {
                return this.m_isEnableLogger;
            }

            set
            {
                this.SetProperty(ref this.m_isEnableLogger, value, "IsEnableLogger");
                OnPropertyChanged("IsEnableLogger");
            }
        }

        /// <summary>
        /// Method to install for extradition.
        /// </summary>
        /// <param name="sd">The sd.</param>
        /// <param name="token">The token.</param>
        /// <param name="AppletID">The applet identifier.</param>
        private void DoInstallForExtradite(string sd, string token, string AppletID)
        {
          string protocolname = explorerViewModel.SelectedProtocolName;
          switch (protocolname)
            {
              case "SCP02":
                  SCP02 scp02config = new SCP02(string.Empty, this.SCP02VM.ENC, this.SCP02VM.MAC, this.SCP02VM.KEK, this.SCP02VM.SCP_Mode, this.SCP02VM.Security_Mode, this.SCP02VM.KeyVersion);
                    break;
                case "SCP03":
                  SCP03 scp03config = new SCP03(string.Empty, this.SCP03VM.ENC, this.SCP03VM.MAC, this.SCP03VM.DEK, this.SCP03VM.SecurityLevel, this.SCP03VM.KeyVersion);
                    break;
                case "SCP80":
                  SCP80 scp80config = new SCP80(string.Empty, this.SCP80VM);
                    break;
                case "SCP81":
                  SCP81 scp81config = new SCP81(string.Empty, this.SCP81VM);
                    break;
                default:
                    return;
            }

            try
            {
                    // The card is rescanned and the tree rebuilt only when the card manager
                    // reports success; a false result leaves the current tree as it is.
                    if (this.cardManager.InstallForExtradite(sd, token, AppletID))
                    {

                        this.cardManager.ScanCard();

                        this.CreateTreeStructure();
                        Mouse.OverrideCursor = Cursors.Arrow;
                    }
            }
            catch (Exception ex)
            {
                ServiceLocator.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Method to install for make select.
        /// </summary>
        private void DoInstallForMakeSelect()
        {
            // Only an explicit Yes proceeds. Any other answer leaves the card untouched.
            if (ServiceLocator.ShowQuestion("Do you want to install for make select?") == System.Windows.Forms.DialogResult.Yes)
            {
              string protocolname = explorerViewModel.SelectedProtocolName;
              switch (protocolname) 
              {
                 case "SCP02" :
                    SCP02 scp02config = new SCP02(string.Empty, this.SCP02VM.ENC, this.SCP02VM.MAC, this.SCP02VM.KEK, this.SCP02VM.SCP_Mode, this.SCP02VM.Security_Mode, this.SCP02VM.KeyVersion);
                    break;
                case "SCP03" :
                    SCP03 scp03config = new SCP03(string.Empty, this.SCP03VM.ENC, this.SCP03VM.MAC, this.SCP03VM.DEK, this.SCP03VM.SecurityLevel, this.SCP03VM.KeyVersion);
                    break;

                case "SCP80" :
                    SCP80 scp80config = new SCP80(string.Empty, this.SCP80VM);
                    break;

                case "SCP81" :
                    SCP81 scp81config = new SCP81(string.Empty, this.SCP81VM);
                    break;

                default:
                    return;
              }
                try
                {
                  TokenView tokenView = new TokenView();
                  tokenView.DataContext = new TokenViewModel();
                  tokenView.Owner = System.Windows.Application.Current.MainWindow;
                  // The dialog blocks until closed. The token is then read from its view model,
                  // whatever the user entered.
                  tokenView.ShowDialog();
                  this.tokenValue = ((TokenViewModel)tokenView.DataContext).Token;
                  // CardItemContents[0] holds the AID of the tree item selected last, because
                  // DoSelectedItemChanged adds AID first. With nothing selected the list is empty
                  // and the indexer throws, which the catch below reports.
                  this.cardManager.InstallForMakeSelectable(this.CardItemContents[0].Value, this.tokenValue);

                  // The card is rescanned and the tree rebuilt so the changed status shows up. If
                  // the command throws, both steps are skipped.
                  this.cardManager.ScanCard();

                  this.CreateTreeStructure();
                  Mouse.OverrideCursor = Cursors.Arrow;
                }
                catch (Exception ex)
                {
                    ServiceLocator.ShowError(ex.Message);
                }
            }
        }

        /// <summary>
        /// Method to handle the delete operation event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void MainWindowViewModel_DeleteOperation(object sender, EventArgs e)
        {
            this.DoDeleteSelectedPackageApplet();
        }

        /// <summary>
        /// Mains the view model_ install for make select opration.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void MainViewModel_InstallForMakeSelectOpration(object sender, EventArgs e)
        {
            this.DoInstallForMakeSelect();
        }

        /// <summary>
        /// Method to delete selected package applet.
        /// </summary>
        private void DoDeleteSelectedPackageApplet()
        {
            // The logger is switched off for the whole delete sequence. Every exit path below
            // switches it back on, including the No answer.
            this.IsEnableLogger = false;

            string protocolname = explorerViewModel.SelectedProtocolName;
            switch (protocolname)
            {
                case "SCP02":
                    SCP02 scp02config = new SCP02(string.Empty, this.SCP02VM.ENC, this.SCP02VM.MAC, this.SCP02VM.KEK, this.SCP02VM.SCP_Mode, this.SCP02VM.Security_Mode, this.SCP02VM.KeyVersion);
                    break;
                case "SCP03":
                    SCP03 scp03config = new SCP03(string.Empty, this.SCP03VM.ENC, this.SCP03VM.MAC, this.SCP03VM.DEK, this.SCP03VM.SecurityLevel, this.SCP03VM.KeyVersion);
                    break;

                case "SCP80":
                    SCP80 scp80config = new SCP80(string.Empty, this.SCP80VM);
                    break;

                case "SCP81":
                    SCP81 scp81config = new SCP81(string.Empty, this.SCP81VM);
                    break;

                default:
                    return;
            }
            try
            {
                // Only an explicit No cancels. Any other answer continues to the token prompt.
                if (ServiceLocator.ShowQuestion("Do you really want to delete the Security Domain/Package/Applet?") == System.Windows.Forms.DialogResult.No)
                {
                    this.IsEnableLogger = true;
                    return;
                }

                TokenView tokenView = new TokenView();
                tokenView.DataContext = new TokenViewModel();
                tokenView.Owner = System.Windows.Application.Current.MainWindow;
                tokenView.ShowDialog();
                this.tokenValue = ((TokenViewModel)tokenView.DataContext).Token;

                this.IsEnableLogger = false;
                    this.cardManager.DeleteApplet(this.tokenValue);

                    this.cardManager.ScanCard();

                    this.CreateTreeStructure();
                    this.IsEnableLogger = true;
                    Mouse.OverrideCursor = Cursors.Arrow;
            }
            catch (Exception ex)
            {
                ServiceLocator.ShowError(ex.Message);
                // After a failed delete the card is rescanned, so the tree reflects whatever the
                // card actually holds now.
                try
                {
                    this.cardManager.ScanCard();
                    this.CreateTreeStructure();
                    this.IsEnableLogger = true;
                    Mouse.OverrideCursor = Cursors.Arrow;
                }
                catch
                {
                    this.CreateTreeStructure();
                    this.IsEnableLogger = true;
                    Mouse.OverrideCursor = Cursors.Arrow;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is enable install for select].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is enable install for select]; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnableInstallForSelect
        {
            get
            {
                return this.m_isEnableInstallForSelect;
            }

            set
            {
                // This setter does not use SetProperty, so it raises change notification even when
                // the value is unchanged, and always pushes the value to the main window.
                this.m_isEnableInstallForSelect = value;
                OnPropertyChanged("IsEnableInstallForSelect");
                this.mainWindowViewModel.IsEnableInstallForSelect = this.m_isEnableInstallForSelect;
            }
        }

        /// <summary>
        /// Gets or sets the log list.
        /// </summary>
        /// <value>
        /// The log list.
        /// </value>
        public ObservableCollection<object> LogList
        {
            get
            {
                return this.logList;
            }

            set
            {
                this.SetProperty(ref this.logList, value, "LogList");
            }
        }

        /// <summary>
        /// Gets or sets the card items.
        /// </summary>
        /// <value>
        /// The card items.
        /// </value>
        public ObservableCollection<CardItem> CardItems
        {
            get
            {
                return this.cardItems;
            }

            set
            {
                this.SetProperty(ref this.cardItems, value, "CardItems");
            }
        }

        /// <summary>
        /// Gets or sets the card items tree.
        /// </summary>
        /// <value>
        /// The card items tree.
        /// </value>
        public ObservableCollection<TreeViewItem> CardItemsTree
        {
            get
            {
                return this.m_treeViewItemList;
            }

            set
            {
                this.SetProperty(ref this.m_treeViewItemList, value, "CardItemsTree");
                OnPropertyChanged("CardItemsTree");
            }
        }

        /// <summary>
        /// Gets or sets the card item contents.
        /// </summary>
        /// <value>
        /// The card item contents.
        /// </value>
        public ObservableCollection<CardItemContent> CardItemContents
        {
            get
            {
                return this.m_cardItemContents;
            }

            set
            {
                this.SetProperty(ref this.m_cardItemContents, value, "CardItemContents");
                OnPropertyChanged("CardItemContents");
            }
        }

        /// <summary>
        /// Gets or sets the selected value path.
        /// </summary>
        /// <value>
        /// The selected value path.
        /// </value>
        public string SelectedValuePath
        {
            get
            {
                return this.m_SelectedValuePath;
            }

            set
            {
                this.SetProperty(ref this.m_SelectedValuePath, value, "SelectedValuePath");
                OnPropertyChanged("SelectedValuePath");
            }
        }

        /// <summary>
        /// Gets or sets the tree view selected item.
        /// </summary>
        /// <value>
        /// The tree view selected item.
        /// </value>
        public CardItem TreeViewSelectedItem
        {
            get
            {
                return this.m_treeViewSelectedItem;
            }

            set
            {
                this.SetProperty(ref this.m_treeViewSelectedItem, value, "TreeViewSelectedItem");
                OnPropertyChanged("TreeViewSelectedItem");
            }
        }

        #region TreeView helpers
        /// <summary>
        /// Method to load.
        /// </summary>
        private void DoLoaded()
        {
            try
            {
              object scpConfiguration = null;
              // An unknown protocol name stops here, before any CardManager exists. Every later
              // action that uses cardManager depends on this load having succeeded.
              switch (explorerViewModel.SelectedProtocolName) {
                case "SCP02":
                  scpConfiguration = new SCP02(string.Empty, this.SCP02VM.ENC, this.SCP02VM.MAC, this.SCP02VM.KEK, this.SCP02VM.SCP_Mode, this.SCP02VM.Security_Mode, this.SCP02VM.KeyVersion);
                  // Only SCP02 and SCP03 set the instance ID. With SCP80 or SCP81,
                  // currentSelectedInstanceId keeps its current value, which is an empty string on
                  // first load.
                  this.currentSelectedInstanceId = this.explorerViewModel.SCP02ISDInstanceID;
                  break;
                case "SCP03":
                  scpConfiguration = new SCP03(string.Empty, this.SCP03VM.ENC, this.SCP03VM.MAC, this.SCP03VM.DEK, this.SCP03VM.SecurityLevel, this.SCP03VM.KeyVersion);
                  this.currentSelectedInstanceId = this.explorerViewModel.SCP03ISDInstanceID;
                  break;
                case "SCP80":
                  scpConfiguration = new SCP80 (string.Empty, this.SCP80VM);
                  break;
                case "SCP81":
                  scpConfiguration = new SCP81(string.Empty, this.SCP81VM);
                  break;
                default:
                  ServiceLocator.ShowMessage("Invalid SCP Configuration.");
                  return;
              }

                try
                {
                  // CardManager gets cardItems and SecurityDomaindetail by ref, so the scan fills
                  // these same collections. CreateTreeStructure and the extradition lookups then
                  // read from them.
                  this.cardManager = new CardManager(this.currentSelectedInstanceId, scpConfiguration, ref cardItems, ref SecurityDomaindetail);
                    this.cardManager.ApduCommandSent += new EventHandler<GenericEventArgs<string>>(this.CardManager_ApduCommandSent);
                    this.cardManager.ApduResponseReceived += new EventHandler<GenericEventArgs<string>>(this.CardManager_ApduResponseReceived);
                    this.cardManager.UpdateFreeMemory += new EventHandler<GenericEventArgs<string>>(this.CardManager_UpdateFreeMemory);
                    this.cardManager.CustomMessageSent += new EventHandler<GenericEventArgs<string>>(this.CardManager_CustomMessageSent);

                    // The wait cursor stays on through session setup and the scan. Every exit path
                    // below resets it to Arrow.
                    Mouse.OverrideCursor = Cursors.Wait;
                    // The card is scanned only when a session is established. If it is not, the
                    // tree is built from whatever cardItems already holds.
                    if (this.cardManager.EstablishSession())
                    {
                        this.cardManager.ScanCard();
                    }
                }
                catch (Exception ex)
                {
                    Mouse.OverrideCursor = Cursors.Arrow;
                    ServiceLocator.ShowError(ex.Message);
                    // The tree is rebuilt even after a failure, so the view shows the items
                    // collected before the error (possibly none) instead of an old tree.
                    CreateTreeStructure();
                    return;
                }

                CreateTreeStructure();
                Mouse.OverrideCursor = Cursors.Arrow;
            }
            catch (VelveNixException catException)
            {
                ServiceLocator.ShowError(catException.Message);
                Mouse.OverrideCursor = Cursors.Arrow;
            }
            catch (Exception ex)
            {
                ServiceLocator.ShowError(ex.Message);
                Mouse.OverrideCursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Method to handle actions event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void MainWindowViewModel_ActionsEvent(object sender, EventArgs e)
        {
            // This applies the same enable rules as DoSelectedItemChanged, re-evaluated from the
            // current selection and checked items whenever the main window raises the actions
            // event.
            if (this.cardItems != null && (this.cardItems.AsEnumerable().Where(x => x.IsItemChecked)).Count() > 0)
            {
                IsEnableDelete = true;
            }
            else
            {
                IsEnableDelete = false;
            }

            if ((this.TreeViewSelectedItem != null) && (this.TreeViewSelectedItem.Type == CardItemType.Applet) && (this.TreeViewSelectedItem.Status == "Installed"))
            {
                if ((this.cardItems.AsEnumerable().Where(x => x.IsItemChecked)).Count() <= 1)
                {
                    this.IsEnableInstallForSelect = true;
                }
                else
                {
                    this.IsEnableInstallForSelect = false;
                }
            }
            else
            {
                this.IsEnableInstallForSelect = false;
            }

            // Extradition is possible only when more than one security domain exists, and only for
            // a selected applet or package with at most one item checked.
            if ((((this.cardItems.AsEnumerable().Where(x => x.Type == CardItemType.SecurityDomain)).Select(y => y.AID)).ToList<string>()).Count() > 1)
            {
                if ((this.TreeViewSelectedItem != null) && ((this.TreeViewSelectedItem.Type == CardItemType.Applet) || (this.TreeViewSelectedItem.Type == CardItemType.Package)))
                {
                    if ((this.cardItems.AsEnumerable().Where(x => x.IsItemChecked)).Count() <= 1)
                    {
                        this.IsEnableInstallForExtradite = true;
                    }
                    else
                    {
                        this.IsEnableInstallForExtradite = false;
                    }
                }
                else
                {
                    this.IsEnableInstallForExtradite = false;
                }
            }
            else
            {
                this.IsEnableInstallForExtradite = false;
            }
        }

        /// <summary>
        /// Method to close.
        /// </summary>
        private void DoClose()
        {
            // The confirmation dialog is skipped once the user has chosen not to be prompted
            // again. Either way, closing replaces the content with a new explorer view.
            if (!ResourceManager.IsDoNotPromptAgain)
            {
                ConfirmCloseView confirmCloseView = new ConfirmCloseView();
                confirmCloseView.ShowDialog();
                // The result is read from a static on ConfirmCloseViewModel, not from the dialog's
                // return value.
                if (ConfirmCloseViewModel.ConfirmClose)
                {
                    this.mainWindowViewModel.ContentControlView = new ExplorerView();
                    this.mainWindowViewModel.ContentControlView.DataContext = new ExplorerViewModel(mainWindowViewModel);
                }
            }
            else
            {
                this.mainWindowViewModel.ContentControlView = new ExplorerView();
                this.mainWindowViewModel.ContentControlView.DataContext = new ExplorerViewModel(mainWindowViewModel);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [check package check box].
        /// </summary>
        /// <value>
        /// <c>true</c> if [check package check box]; otherwise, <c>false</c>.
        /// </value>
        public bool checkpakageCheckBox
        {
            get
            {
                return this.m_checkpakageCheckBox;
            }

            set
            {
                this.m_checkpakageCheckBox = value;
                OnPropertyChanged("checkpakageCheckBox");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [check applet check box].
        /// </summary>
        /// <value>
        /// <c>true</c> if [check applet check box]; otherwise, <c>false</c>.
        /// </value>
        public bool checkAppletCheckBox
        {
            get
            {
                return this.m_checkAppletCheckBox;
            }

            set
            {
                this.m_checkAppletCheckBox = value;
                OnPropertyChanged("checkAppletCheckBox");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [check applet check box sub].
        /// </summary>
        /// <value>
        /// <c>true</c> if [check applet check box sub]; otherwise, <c>false</c>.
        /// </value>
        public bool checkAppletCheckBoxSub
        {
            get
            {
                return this.m_checkAppletCheckBoxSub;
            }

            set
            {
                this.m_checkAppletCheckBoxSub = value;
                OnPropertyChanged("checkAppletCheckBoxSub");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [check pakage check box sub].
        /// </summary>
        /// <value>
        /// <c>true</c> if [check pakage check box sub]; otherwise, <c>false</c>.
        /// </value>
        public bool checkPaklageCheckBoxSub
        {
            get
            {
                return this.m_checkPaklageCheckBoxSub;
            }

            set
            {
                this.m_checkPaklageCheckBoxSub = value;
                OnPropertyChanged("checkPaklageCheckBoxSub");
            }
        }

        #region Treeview Helpers

        /// <summary>
        /// Method to create tree structure.
        /// </summary>
        private void CreateTreeStructure()
        {
            // The tree is cleared first because this method runs after every scan. Without the
            // clear, each rebuild would append another full copy.
            this.CardItemsTree.Clear();
            TreeViewItem treevwCardManager = null;
            TreeViewItem treevwPackageManager = null;
            TreeViewItem treevwAppletManager = null;
            treevwCardManager = new TreeViewItem { Header = "Card Manager", Margin = new Thickness(3) };
            treevwCardManager.IsExpanded = true;
            this.m_treeViewItemList.Add(treevwCardManager);
            treevwPackageManager = new TreeViewItem { Header = "Packages", Margin = new Thickness(3) };
            treevwPackageManager.IsExpanded = true;
            treevwAppletManager = new TreeViewItem { Header = "Applets", Margin = new Thickness(3) };
            treevwAppletManager.IsExpanded = true;
            // First pass: only the card manager and security domains are added. They must exist
            // before the second pass, which hangs packages and applets under them by matching
            // header text.
            foreach (CardItem cardItem in this.cardItems)
            {
              if (cardItem.Type == CardItemType.CardManager || cardItem.Type == CardItemType.SecurityDomain)
                {
                    TreeViewItem treevwTemp = new TreeViewItem { Header = cardItem.TypeName() + " - " + cardItem.AID.Replace(" ", string.Empty), Margin = new Thickness(3) };
                    treevwTemp.Tag = cardItem;
                    treevwTemp.IsExpanded = true;
                    if (cardItem.Type == CardItemType.SecurityDomain)
                    {
                        treevwTemp.HeaderTemplate = this.GetTemplate(cardItem.TypeName() + " - " + cardItem.AID.Replace(" ", string.Empty));
                    }

                    treevwCardManager.Items.Add(treevwTemp);
                }
            }

            foreach (var cardItem in this.cardItems)
            {
                try
                {
                    // SecurityDomaindetail keys are compared with the AID stripped of spaces. For
                    // example, "A0 00 00 01" matches the key "A0000001".
                    var data = this.SecurityDomaindetail.FirstOrDefault(x => x.Key.ToString() == cardItem.AID.Trim().Replace(" ", ""));
                    // An empty string means no associated security domain was reported. This sends
                    // the item down the parent or root-group path below.
                    string associateISD = data.Value == null || (!data.Value.Keys.Contains(GetStatusCommandTags.AssociateSecurityDomain)) ?
                        "" : data.Value[GetStatusCommandTags.AssociateSecurityDomain].ToString();

                    if (cardItem.Type != CardItemType.CardManager && cardItem.Type != CardItemType.SecurityDomain)
                    {
                        TreeViewItem treevwTemp = new TreeViewItem { Header = cardItem.TypeName() + " - " + cardItem.AID.Replace(" ", string.Empty), Margin = new Thickness(3) };
                        treevwTemp.Tag = cardItem;
                        treevwTemp.IsExpanded = true;
                        treevwTemp.HeaderTemplate = this.GetTemplate(cardItem.TypeName() + " - " + cardItem.AID.Replace(" ", string.Empty));

                        if (associateISD != "")
                        {
                            if (cardItem.ParentItem != null)
                            {
                                foreach (TreeViewItem itm in this.m_treeViewItemList)
                                {
                                    TreeViewItem itm1 = GetTreeViewItem(itm, cardItem.ParentItem);
                                    if (itm1 != null)
                                    {
                                        itm1.Items.Add(treevwTemp);
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                foreach (TreeViewItem itm in treevwCardManager.Items)
                                {
                                    // The match is a substring test on the header "TypeName -
                                    // AID". An associated AID that is a prefix or part of another
                                    // domain's AID attaches to the first such header.
                                    if (itm.Header.ToString().Contains(associateISD))
                                    {
                                        itm.Items.Add(treevwTemp);
                                        break;
                                    }
                                }
                            }                       
                        }
                        else
                        {
                            if (cardItem.ParentItem != null)
                            {
                                TreeViewItem treeViewItem1 = null;
                                foreach (TreeViewItem itm in this.m_treeViewItemList)
                                {
                                    treeViewItem1 = GetTreeViewItem(itm, cardItem.ParentItem);
                                    if (treeViewItem1 != null)
                                    {
                                        treeViewItem1.Items.Add(treevwTemp);
                                        break;
                                    }
                                }

                                // The "Packages" root is not yet under m_treeViewItemList; it is
                                // attached only after this loop. So the search above cannot find
                                // an applet's parent package, and this second search looks under
                                // the package root directly.
                                if (treeViewItem1 == null && cardItem.Type == CardItemType.Applet)
                                {
                                    foreach (TreeViewItem itm in treevwPackageManager.Items)
                                    {
                                        treeViewItem1 = GetTreeViewItem(itm, cardItem.ParentItem);
                                        if (treeViewItem1 != null)
                                        {
                                            treeViewItem1.Items.Add(treevwTemp);
                                            break;
                                        }
                                    }
                                }
                            }
                            else if (cardItem.Type == CardItemType.Package)
                            {
                                treevwPackageManager.Items.Add(treevwTemp);
                            }
                            else if (cardItem.Type == CardItemType.Applet)
                            {
                                treevwAppletManager.Items.Add(treevwTemp);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure on one item is shown and skipped, so the remaining items are still
                    // placed.
                    MessageBox.Show(ex.Message);
                }
            }

            // The Packages and Applets roots are added only after every item has been placed, and
            // removed again if they stayed empty. This keeps empty groups out of the tree.
            treevwCardManager.Items.Add(treevwPackageManager);
            treevwCardManager.Items.Add(treevwAppletManager);

            if (treevwPackageManager.Items.Count == 0)
            {
                treevwCardManager.Items.Remove(treevwPackageManager);
            }

            if (treevwAppletManager.Items.Count == 0)
            {
                treevwCardManager.Items.Remove(treevwAppletManager);
            }
        }

        /// <summary>
        /// Method to uncheck applets check box.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void AppletsCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox cbAppletsCheckBox = sender as CheckBox;
                int i = 0;

                // DataContext is the header text, e.g. "Package - A0 00 01". With spaces removed
                // this becomes "Package-A00001", and the text after the first '-' is "A00001".
                string datacontext = cbAppletsCheckBox.DataContext.ToString().Replace(" ", "");
                datacontext = datacontext.Trim().Substring(datacontext.IndexOf('-') + 1);

                // The loop finds the index of the item whose space-free AID matches. If none
                // matches, i ends equal to Count, the indexer throws, and the empty catch ignores
                // the click.
                foreach (CardItem cardItm in this.cardItems)
                {
                    if (datacontext == cardItm.AID.Replace(" ", ""))
                    {
                        break;
                    }

                    i++;
                }

                this.cardItems[i].IsItemChecked = false;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Method to check check box.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox cbAppletsCheckBox = sender as CheckBox;
                int i = 0;

                // Same header parsing as in AppletsCheckBox_Unchecked: the part after the first
                // '-' in the space-free header is taken as the AID.
                string datacontext = cbAppletsCheckBox.DataContext.ToString().Replace(" ", "");
                datacontext = datacontext.Trim().Substring(datacontext.IndexOf('-') + 1);

                foreach (CardItem cardItm in this.cardItems)
                {
                    if (datacontext == cardItm.AID.Replace(" ", ""))
                    {
                        break;
                    }

                    i++;
                }

                this.cardItems[i].IsItemChecked = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Method to uncheck check box.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void CheckBox_UnChecked(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox cbAppletsCheckBox = sender as CheckBox;
                int i = 0;

                // Same header parsing as in CheckBox_Checked. The matching item's IsItemChecked
                // flag drives the enable rules for delete, select and extradite.
                string datacontext = cbAppletsCheckBox.DataContext.ToString().Replace(" ", "");
                datacontext = datacontext.Trim().Substring(datacontext.IndexOf('-') + 1);

                foreach (CardItem cardItm in this.cardItems)
                {
                    if (datacontext == cardItm.AID.Replace(" ", ""))
                    {
                        break;
                    }

                    i++;
                }

                this.cardItems[i].IsItemChecked = false;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Method to check applets check box.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void AppletsCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            this.checkAppletCheckBoxSub = true;
        }

        /// <summary>
        /// Method to get the template.
        /// </summary>
        /// <param name="itemName">Name of the item.</param>
        /// <returns>Datatemplate.</returns>
        private DataTemplate GetTemplate(string itemName)
        {
            if (itemName.Contains("Package"))
            {
                return TemplateGenerator.CreateDataTemplate(() =>
                {
                    var stackPanel = new StackPanel { Orientation = Orientation.Horizontal };

                    var cbAppletsCheckBox = new CheckBox();
                    // Each checkbox writes its checked state back to the matching CardItem. This
                    // is how the checkbox clicks reach the enable rules in the actions handler.
                    cbAppletsCheckBox.Checked += new RoutedEventHandler(this.CheckBox_Checked);
                    cbAppletsCheckBox.Unchecked += new RoutedEventHandler(this.CheckBox_UnChecked);

                    var txtitemName = new TextBlock
                    {
                        Text = itemName,
                        Margin = new Thickness(5, 0, 5, 0),
                        Width = double.NaN
                    };

                    stackPanel.Children.Add(cbAppletsCheckBox);
                    stackPanel.Children.Add(txtitemName);

                    return stackPanel;
                });
            }
            else
            {
                return TemplateGenerator.CreateDataTemplate(() =>
                {
                    var stackPanel = new StackPanel { Orientation = Orientation.Horizontal };

                    var cbAppletsCheckBox = new CheckBox();
                    cbAppletsCheckBox.Checked += new RoutedEventHandler(this.CheckBox_Checked);
                    cbAppletsCheckBox.Unchecked += new RoutedEventHandler(this.CheckBox_UnChecked);

                    var txtitemName = new TextBlock
                    {
                        Text = itemName,
                        Margin = new Thickness(5, 0, 5, 0),
                        Width = double.NaN
                    };

                    stackPanel.Children.Add(cbAppletsCheckBox);
                    stackPanel.Children.Add(txtitemName);

                    return stackPanel;
                });
            }
        }
        #endregion

        /// <summary>
        /// Method to get treeview item
        /// </summary>
        /// <param name="parentItem"></param>
        /// <param name="cardItem"></param>
        /// <returns></returns>
        private static TreeViewItem GetTreeViewItem(TreeViewItem parentItem, CardItem cardItem)
        {
            // Tags are compared by reference, so only the exact CardItem instance attached during
            // tree building matches.
            if (parentItem.Tag == cardItem)
            {
                return parentItem;
            }
            else
            {
                // This is a depth-first search over the whole subtree; the first node that matches
                // is returned.
                foreach (TreeViewItem itm in parentItem.Items)
                {
                    {
                        if (GetTreeViewItem(itm, cardItem) != null)
                        {
                            return GetTreeViewItem(itm, cardItem);
                        }
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Method to handle selected item changed.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void DoSelectedItemChanged(object obj)
        {
            // The details panel is emptied first, so selecting a group node such as "Packages",
            // which has no CardItem tag, leaves it empty.
            this.CardItemContents.Clear();

            if (obj is TreeViewItem)
            {
                CardItem item = (obj as TreeViewItem).Tag as CardItem;
                this.TreeViewSelectedItem = item;
                if (item != null && ((item.Type == CardItemType.CardManager) || (item.Type == CardItemType.SecurityDomain) || (item.Type == CardItemType.Package) || (item.Type == CardItemType.Applet)))
                {
                        // Delete depends on the checked items, not on the selected node. It is
                        // enabled as soon as any item is checked.
                        if (this.cardItems.AsEnumerable().Where(x => x.IsItemChecked).Count() > 0)
                        {
                            this.IsEnableDelete = true;
                        }
                        else
                        {
                            this.IsEnableDelete = false;
                        }

                        // Make-selectable is offered only for an applet in status "Installed",
                        // with at most one item checked.
                        if ((item.Type == CardItemType.Applet) && (item.Status == "Installed"))
                        {
                            if ((this.cardItems.AsEnumerable().Where(x => x.IsItemChecked)).Count() <= 1)
                            {
                                this.IsEnableInstallForSelect = true;
                            }
                            else
                            {
                                this.IsEnableInstallForSelect = false;
                            }
                        }
                        else
                        {
                            this.IsEnableInstallForSelect = false;
                        }

                        // Extradition needs at least two security domains, the current one and a
                        // target, so with one or none it is turned off.
                        if ((((this.cardItems.AsEnumerable().Where(x => x.Type == CardItemType.SecurityDomain)).Select(y => y.AID)).ToList<string>()).Count() > 1)
                        {
                            if ((item.Type == CardItemType.Applet) || (item.Type == CardItemType.Package))
                            {
                                if ((this.cardItems.AsEnumerable().Where(x => x.IsItemChecked)).Count() <= 1)
                                {
                                    this.IsEnableInstallForExtradite = true;
                                }
                                else
                                {
                                    this.IsEnableInstallForExtradite = false;
                                }
                            }
                            else
                            {
                                this.IsEnableInstallForExtradite = false;
                            }
                        }
                        else
                        {
                            this.IsEnableInstallForExtradite = false;
                        }

                        // AID is always added first. The make-selectable and extradition code read
                        // CardItemContents[0] as the selected item's AID.
                        this.CardItemContents.Add(new CardItemContent("AID", item.AID));
                        this.CardItemContents.Add(new CardItemContent("Status", item.Status));
                        this.CardItemContents.Add(new CardItemContent("Privilege", item.Privilege));
                        this.CardItemContents.Add(new CardItemContent("File version", item.FileVersion));

                        // Memory figures and the installed-application count are shown only for
                        // the card manager, and menu parameters only for applets.
                        if (item.Type == CardItemType.CardManager)
                        {
                            this.CardItemContents.Add(new CardItemContent("Number of Installed Applications", item.InstalledApplicationsCount));
                            this.CardItemContents.Add(new CardItemContent("Free Non Volatile Memory", item.FreeNonVolatileMemory));
                            this.CardItemContents.Add(new CardItemContent("Free Volatile Memory", item.FreeVolatileMemory));
                        }
                        else if (item.Type == CardItemType.Applet)
                        {
                            this.CardItemContents.Add(new CardItemContent("Menu Parameters", item.MenuParameters));
                        }

                        OnPropertyChanged("CardItemContents");
                }
                else
                {
                    this.IsEnableInstallForSelect = false;
                    this.IsEnableInstallForExtradite = false;
                    OnPropertyChanged("CardItemContents");
                    return;
                }
            }
        }
        #endregion

        #region Card manager event handlers

        /// <summary>
        /// Method to handle apdu response received.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="GenericEventArgs{String}"/> instance containing the event data.</param>
        private void CardManager_ApduResponseReceived(object sender, GenericEventArgs<string> e)
        {
            // Responses and commands are logged with "Response : " and "Command : " prefixes, so
            // the two directions can be told apart in the log.
            this.logger.AddLog("Response : " + e.Argument);
            OnPropertyChanged("logList");
        }

        /// <summary>
        /// Method to handle apdu command sent.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="GenericEventArgs{String}"/> instance containing the event data.</param>
        private void CardManager_ApduCommandSent(object sender, GenericEventArgs<string> e)
        {
            this.logger.AddLog("Command : " + e.Argument);
        }

        /// <summary>
        /// Method to handle update free memory.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="GenericEventArgs{String}"/> instance containing the event data.</param>
        private void CardManager_UpdateFreeMemory(object sender, GenericEventArgs<string> e)
        {
            // Free-memory updates from the card manager go straight to the main window's display.
            this.mainWindowViewModel.CardFreeMemory = e.Argument;
        }

        /// <summary>
        /// Cards the manager_ custom message sent.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="GenericEventArgs{System.String}"/> instance containing the event data.</param>
        private void CardManager_CustomMessageSent(object sender, GenericEventArgs<string> e)
        {
            this.logger.AddLog(e.Argument);
        }
        #endregion

        /// <summary>
        /// Method to install for extradition.
        /// </summary>
        private void DoInstallForExtradition()
        {
            // Any answer other than No, including Cancel, goes ahead with extradition.
            if (ServiceLocator.ShowQuestion("Do you want to Extradite?") != System.Windows.Forms.DialogResult.No)
            {
                // An empty details list means no card item is selected, so there is no AID to
                // extradite.
                if (this.CardItemContents.Count > 0)
                {
                    string AppletID = CardItemContents[0].Value.Trim().Replace(" ", "");
                    // The applet's current associated domain is looked up by its space-free AID.
                    // An AID that is not a key gives an empty string, so no domain is left out of
                    // the target list.
                    string AssoiactedID = SecurityDomaindetail.ContainsKey(AppletID) && SecurityDomaindetail[AppletID].ContainsKey(GetStatusCommandTags.AssociateSecurityDomain) ? SecurityDomaindetail[AppletID][GetStatusCommandTags.AssociateSecurityDomain] : "";
                    // Targets are the security domains other than the one the item is already
                    // associated with.
                    var sdList = (((this.cardItems.AsEnumerable().Where(x => x.Type == CardItemType.SecurityDomain))
                        .Where(y => y.AID.Trim().Replace(" ", "") != AssoiactedID)).Select(y => y.AID)).ToList<string>();

                    if (sdList.Count > 0)
                    {
                        // The card manager AID is put at the top of the choices, but only when at
                        // least one other domain is a target.
                        string cardManager = ((((this.cardItems.AsEnumerable().Where(x => x.Type == CardItemType.CardManager))
                       .Select(y => y.AID)).ToList<string>()).FirstOrDefault());
                        sdList.Insert(0, cardManager);
                    }

                    InstallForExtraditionView installForExtraditionView = new InstallForExtraditionView();
                    installForExtraditionView.DataContext = new InstallForExtraditionViewModel(sdList);
                    installForExtraditionView.Owner = System.Windows.Application.Current.MainWindow;
                    installForExtraditionView.ShowDialog();
                    string sdAID = ((InstallForExtraditionViewModel)installForExtraditionView.DataContext).SelectedSD;
                    this.tokenValue = ((InstallForExtraditionViewModel)installForExtraditionView.DataContext).Token;
                    // A dialog closed without a token gives null. It becomes "00" so the trimming
                    // and upper-casing below do not fail.
                    if (this.tokenValue == null)
                    {
                        this.tokenValue = "00";
                    }

                    if (sdAID == null)
                    {
                        return;
                    }

                    // The domain AID, token and item AID are all passed without spaces, and the
                    // token is upper-cased. For example, " a1 b2 " becomes "A1B2".
                    this.DoInstallForExtradite(sdAID.Trim().Replace(" ", ""), tokenValue.Trim().Replace(" ", "").ToUpper(), this.CardItemContents[0].Value.Trim().Replace(" ", ""));
                }
            }
        }

        /// <summary>
        /// Method to unload
        /// </summary>
        private void DoUnloaded()
        {
            try
            {
                // Delegates built from the same instance method compare equal, so these new
                // EventHandler objects remove the handlers added in the constructor.
                this.mainWindowViewModel.ActionsEvent -= new EventHandler(this.MainWindowViewModel_ActionsEvent);
                this.mainWindowViewModel.DeleteOperation -= new EventHandler(this.MainWindowViewModel_DeleteOperation);
                this.mainWindowViewModel.InstallForMakeSelectable -= new EventHandler(this.MainViewModel_InstallForMakeSelectOpration);
                this.mainWindowViewModel.InstallForExtradition -= new EventHandler(this.MainWindowViewModel_InstallForExtradition);
                // The log is cleared on unload, so a new card view starts with an empty
                // command/response history.
                this.logList.Clear();
                if (this.cardManager != null)
                {
                  // The session is released and the reference dropped, so a later load creates a
                  // fresh CardManager and session.
                  this.cardManager.ReleaseSessionManager();
                    this.cardManager = null;
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.ShowError(ex.Message);
            }
        }
        #endregion


    }
}
