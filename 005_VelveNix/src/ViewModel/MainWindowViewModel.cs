/*
 * Main-window view model that swaps the page shown in the window's content area, holds menu and
 * status-bar state, and passes menu actions on as plain events that other code subscribes to. The
 * navigation commands (home, explorer, loader, configurations, compilation) share one rule.
 * Leaving a card, loader, loader-package or configurations page (depending on the target), or any
 * page once IsUiChange is set, can first show a ConfirmCloseView dialog and goes ahead only if
 * ConfirmClose is set; the free-memory text and IsUiChange are then reset. Assigning
 * ContentControlView works out which menu groups show by comparing the view's ToString text with
 * type names. Log commands act on the logControl of the hosted CardView or LoaderView. The
 * constructor sets mIsStaupUp before its start-up home navigation, and it also picks the displayed
 * card reader from settings and the live reader list.
 */
using VelveNix.Common;
using VelveNix.Models;
using VelveNix.Models.Configurations;
using VelveNix.Service;
using VelveNix.ViewModels;
using VelveNix.Views;
using Microsoft.Win32;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Forms = System.Windows.Forms;

using GALVENIX.IO.SmartCard;

using VelveNix.ViewModel.Base;

namespace VelveNix.ViewModel
{
    /// <summary>
    /// ExplorerViewModel, LoaderViewModel, ConfigurationsViewModel and CompilationViewModel are
    /// each built with this instance passed in, which gives them its public events, commands and
    /// status properties; the plain HomeViewModel is not.
    /// </summary>
    public class MainWindowViewModel : BaseViewModel
    {
        #region Constructor

        public MainWindowViewModel()
        {
            // Must be set before ExecuteHomeCommand runs below. This flag is what makes the first
            // call build a HomeView while ContentControlView is still null, since every other
            // branch of that method needs a non-null current page.
            mIsStaupUp = true;
            DeleteSelectedPackageApplet = new DelegateCommand(DoDeleteSelectedPackageApplet);
            // canExecuteInstallForMakeSelect always returns true, so this command is never
            // disabled through its can-execute check.
            InstallForMakeSelect = new DelegateCommand(ExecuteInstallForMakeSelect, canExecuteInstallForMakeSelect);
            InstallForExtradite = new DelegateCommand(DoInstallForExtradite);

            // Each loader command only raises the matching Loader*Event; the work itself belongs
            // to whatever has subscribed, and with no subscriber the command does nothing.
            LoaderNewCommand = new DelegateCommand(DoLoaderNew);
            LoaderOpenCommand = new DelegateCommand(DoLoaderOpen);
            LoaderSaveCommand = new DelegateCommand(DoLoaderSave);
            LoaderSaveAsCommand = new DelegateCommand(DoLoaderSaveAs);
            LoaderCheckConsistencyCommand = new DelegateCommand(DoLoaderCheckConsistency);
            LoaderExecuteCommand = new DelegateCommand(DoLoaderExecute);
            GenerateErrorCommand = new DelegateCommand(DoGenerateError);
            // Created before ExecuteHomeCommand and before any binding can read a command
            // property, because Get<T> indexes into this dictionary and would fail on null.
            propertyMapDictionary = new Dictionary<string, object>();
            // Runs the start-up branch of home navigation, so the window opens showing a HomeView,
            // and the ContentControlView setter has already disabled the log menu and collapsed
            // both menu groups.
            ExecuteHomeCommand();
            LogsCommand = new DelegateCommand(DoLogsEnableDisable);
            ActionsCommand = new DelegateCommand(DoActionsEnableDisable);
            // Optional setting: when the General/ReleaseCardReaderAfterScanning entry is missing,
            // the ResourceManager flag keeps whatever value it already had. When it is present its
            // Value goes through Convert.ToBoolean, which for string input accepts "True"/"False"
            // in any letter case and throws FormatException for other text.
            var configuration = ConfigurationManager.GetConfiguration("General", "ReleaseCardReaderAfterScanning");
            if (configuration != null)
                ResourceManager.IsReleaseCardReaderAfterScanning = Convert.ToBoolean(configuration.Value);

            // The stored reader name is shown only if it is still attached. An empty name, a name
            // missing from SmartCardIO.GetReaderList(), or a SmartcardException while listing all
            // display None; for example, a stored name of a reader that is no longer connected
            // gives "Selected Reader : None".
            string cardReaderName = ResourceManager.GetCardReaderName();
            if (string.IsNullOrEmpty(cardReaderName))
                SetSelectedReader("None");
            else
            {
                try
                {
                    if (SmartCardIO.GetReaderList().Contains(cardReaderName))
                        SetSelectedReader(cardReaderName);
                    else
                        SetSelectedReader("None");
                }
                catch (GALVENIX.IO.SmartCard.ExceptionTypes.SmartcardException ex)
                {
                    // The label falls back to None and the exception message is shown, and the
                    // constructor then carries on to completion instead of failing.
                    SetSelectedReader("None");
                    ServiceLocator.ShowError(ex.Message);
                }
            }
        }

        #endregion

        #region Private members
        /// <summary>
        /// Raised with EventArgs.Empty; if nothing has subscribed to InstallForExtradition the
        /// command has no effect.
        /// </summary>
        private void DoInstallForExtradite()
        {
            if (InstallForExtradition!=null)
                InstallForExtradition(this, EventArgs.Empty);
        }
        private bool canExecuteInstallForMakeSelect()
        {
            return true;
        }

        private void ExecuteInstallForMakeSelect()
        {
            DoInstallForMakeSelect();
        }

        /// <summary>
        /// Raises InstallForMakeSelectable with no payload, so a subscriber gets only the sender
        /// and must work out its own selection.
        /// </summary>
        private void DoInstallForMakeSelect()
        {
            if (InstallForMakeSelectable != null)
                InstallForMakeSelectable(this, EventArgs.Empty);

        }

        /// <summary>
        /// The delete command passes no data about what is selected; DeleteOperation subscribers
        /// receive only this instance and EventArgs.Empty.
        /// </summary>
        private void DoDeleteSelectedPackageApplet()
        {
            RaiseDeleteOperation();
        }

        private void DoLoaderNew()
        {
            RaiseLoaderNewEvent();
        }

        private void DoLoaderOpen()
        {
            RaiseLoaderOpenEvent();
        }

        private void DoLoaderSave()
        {
            RaiseLoaderSaveEvent();
        }

        private void DoLoaderSaveAs()
        {
            RaiseLoaderSaveAsEvent();
        }

        private void DoLoaderCheckConsistency()
        {
            RaiseLoaderCheckConsistencyEvent();
        }

        private void DoLoaderExecute()
        {
            RaiseLoaderExecuteEvent();
        }

        /// <summary>
        /// Every Raise* helper follows one pattern: a null check, then a synchronous call with this
        /// instance as sender. Handlers therefore run on the caller's thread and finish before the
        /// command returns.
        /// </summary>
        private void RaiseDeleteOperation()
        {
            if (DeleteOperation != null)
                DeleteOperation(this, EventArgs.Empty);
        }

        private void RaiseLoaderNewEvent()
        {
            if (LoaderNewEvent != null)
                LoaderNewEvent(this, EventArgs.Empty);
        }

        private void RaiseLoaderOpenEvent()
        {
            if (LoaderOpenEvent != null)
                LoaderOpenEvent(this, EventArgs.Empty);
        }

        private void RaiseLoaderSaveEvent()
        {
            if (LoaderSaveEvent != null)
                LoaderSaveEvent(this, EventArgs.Empty);
        }

        private void RaiseLoaderSaveAsEvent()
        {
            if (LoaderSaveAsEvent != null)
                LoaderSaveAsEvent(this, EventArgs.Empty);
        }

        private void RaiseLoaderCheckConsistencyEvent()
        {
            if (LoaderCheckConsistencyEvent != null)
                LoaderCheckConsistencyEvent(this, EventArgs.Empty);
        }

        private void RaiseLoaderExecuteEvent()
        {
            if (LoaderExecuteEvent != null)
                LoaderExecuteEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised by ActionsCommand through DoActionsEnableDisable; this class itself changes no
        /// enable or disable state here.
        /// </summary>
        private void RaiseActionsEvent()
        {
            if (ActionsEvent != null)
                ActionsEvent(this, EventArgs.Empty);
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// No handlers are attached inside this class; each event is raised only by its command,
        /// through the matching Raise* or Do* method.
        /// </summary>
        public event EventHandler ActionsEvent;
        public event EventHandler DeleteOperation;
        public event EventHandler InstallForMakeSelectable;
        public event EventHandler InstallForExtradition;

        public event EventHandler LoaderNewEvent;
        public event EventHandler LoaderOpenEvent;
        public event EventHandler LoaderSaveEvent;
        public event EventHandler LoaderSaveAsEvent;
        public event EventHandler LoaderCheckConsistencyEvent;
        public event EventHandler LoaderExecuteEvent;
        /// <summary>
        /// Both are assigned in the constructor rather than cached through Get&lt;T&gt;.
        /// LogsCommand refreshes IsEnableLogSubMenu, and ActionsCommand raises ActionsEvent.
        /// </summary>
        public DelegateCommand LogsCommand { get; set; }
        public DelegateCommand ActionsCommand { get; set; }

        /// <summary>
        /// SetProperty followed by an explicit OnPropertyChanged means a change notification for
        /// IsEnableDelete goes out on every assignment, even when the value is unchanged; the next
        /// three properties follow the same pattern.
        /// </summary>
        public bool m_isEnableDelete;
        public bool IsEnableDelete
        {
            get { return m_isEnableDelete; }
            set
            {
                SetProperty(ref m_isEnableDelete, value);
                this.OnPropertyChanged("IsEnableDelete");
            }
        }

        public bool m_isEnableInstallForSelect;
        public bool IsEnableInstallForSelect
        {
            get { return m_isEnableInstallForSelect; }
            set
            {
                SetProperty(ref m_isEnableInstallForSelect, value);
                this.OnPropertyChanged("IsEnableInstallForSelect");
            }
        }

        private bool m_isEnableInstallForExtradite;
        public bool IsEnableInstallForExtradite
        {
            get { return m_isEnableInstallForExtradite; }
            set
            {
                SetProperty(ref m_isEnableInstallForExtradite, value);
                this.OnPropertyChanged("IsEnableInstallForExtradite");
            }
        }
        /// <summary>
        /// Starts as the arrow cursor until some other code assigns a different Cursor.
        /// </summary>
        private Cursor m_Cursor=Cursors.Arrow;

        public Cursor Cursor
        {
            get { return m_Cursor; }
            set 
            { 
                SetProperty(ref m_Cursor, value);
                this.OnPropertyChanged("Cursor");
            }
        }

        /// <summary>
        /// The page currently hosted in the main content area. Each navigation command assigns a
        /// newly created view here rather than reusing an earlier instance.
        /// </summary>
        private FrameworkElement _contentControlView;
        public FrameworkElement ContentControlView
        {
            get { return _contentControlView; }
            set
            {
                // ContentControlView is notified first, and the menu flags below are updated
                // afterwards, each with its own notification.
                _contentControlView = value;
                OnPropertyChanged("ContentControlView");
                // The page kind comes from the value's ToString text compared with full type-name
                // strings, so the value must not be null or ToString throws. Example: a new
                // ExplorerView falls through to the last branch, which disables the log menu and
                // collapses both menu groups.
                if (_contentControlView.ToString() == "VelveNix.Views.CardView")//if cardmodule is being selected
                {
                    IsEnableLogMenu = true;
                    IsVisibleCardViewMenus = Visibility.Visible;//Made to Visible for Cardview tabbar
                    IsVisibleLoaderMenus = Visibility.Collapsed;
                }
                else if (_contentControlView.ToString() == "VelveNix.Views.LoaderView")//if loadermodule is selected
                {
                    IsEnableLogMenu = true;
                    IsVisibleCardViewMenus = Visibility.Collapsed;
                    IsVisibleLoaderMenus = Visibility.Visible;
                }
                else//if any other module is selected
                {
                    IsEnableLogMenu = false;
                    IsVisibleCardViewMenus = Visibility.Collapsed;
                    IsVisibleLoaderMenus = Visibility.Collapsed;
                }
            }
        }

        public DelegateCommand DeleteSelectedPackageApplet { get; set; }
        public DelegateCommand InstallForMakeSelect { get; set; }
        public DelegateCommand InstallForExtradite { get; set; }
        public DelegateCommand LoaderNewCommand { get; set; }
        public DelegateCommand LoaderOpenCommand { get; set; }
        public DelegateCommand LoaderSaveCommand { get; set; }
        public DelegateCommand LoaderSaveAsCommand { get; set; }
        public DelegateCommand LoaderCheckConsistencyCommand { get; set; }
        public DelegateCommand LoaderExecuteCommand { get; set; }

        public DelegateCommand HomeCommand
        {
            get
            {
                // Get caches by property name. The first read stores this DelegateCommand, and
                // later reads return that same stored instance while the newly built one is
                // dropped, so the command keeps one identity for bindings.
                return Get(() => HomeCommand, new DelegateCommand(ExecuteHomeCommand, CanExecuteHomeCommand));
            }
        }

        private bool CanExecuteHomeCommand()
        {
            return true;
        }

        /// <summary>
        /// Target is HomeView. On start-up it builds the home page directly. Afterwards it switches
        /// at once from an unguarded page when IsUiChange is false, and otherwise goes through the
        /// confirmation rules. Example: from an ExplorerView with IsUiChange false it switches
        /// without a dialog; from a CardView with IsDoNotPromptAgain false it shows
        /// ConfirmCloseView first.
        /// </summary>
        private void ExecuteHomeCommand()
        {
            if (mIsStaupUp)
            {
                ContentControlView = new HomeView();
                ContentControlView.DataContext = new HomeViewModel();
                ContentControlView.Name = EnumViews.HomeView.ToString();
                mIsStaupUp = false;
            }

            // Already on HomeView: nothing happens. This also holds straight after the start-up
            // branch above, because that branch has just made HomeView the current page.
            if (ContentControlView != null && ContentControlView.ToString() != typeof(HomeView).ToString())
            {
                // A direct switch happens only when the current page is not a card, loader or
                // configurations page and no UI change is flagged. Either condition failing sends
                // the request to the confirmation path.
                if (ContentControlView.ToString() != typeof(CardView).ToString() &&
                    ContentControlView.ToString() != typeof(LoaderView).ToString() &&
                    ContentControlView.ToString() != typeof(ConfigurationsView).ToString() &&
                    IsUiChange == false)
                {
                    ContentControlView = new HomeView();
                    ContentControlView.Name = EnumViews.HomeView.ToString();
                    ContentControlView.DataContext = new HomeViewModel();
                }
                else
                {
                    // Prompt when the user has not opted out of prompts, or always when leaving
                    // the configurations page, which ignores IsDoNotPromptAgain. Example: on
                    // CardView with IsDoNotPromptAgain true, the else branch below switches
                    // silently.
                    if (ResourceManager.IsDoNotPromptAgain == false || ContentControlView.ToString() == typeof(ConfigurationsView).ToString())
                    {
                        var confirmClose = new ConfirmCloseView();

                        //Disable Do not prompt again when click the Settings.
                        if (ContentControlView.ToString() == typeof(ConfigurationsView).ToString())
                        {
                            ((ConfirmCloseViewModel)confirmClose.DataContext).IsDoNotPromptAgainVisible = false;
                            ((ConfirmCloseViewModel)confirmClose.DataContext).IsDoNotPromptAgain = ResourceManager.IsDoNotPromptAgain;
                        }
                        // ShowDialog blocks until the dialog closes. ConfirmClose is then read as
                        // a static member of ConfirmCloseViewModel, not from this dialog's
                        // DataContext.
                        confirmClose.ShowDialog();

                        // If not confirmed, the current page, IsUiChange and the free-memory text
                        // all stay as they were.
                        if (ConfirmCloseViewModel.ConfirmClose)
                        {
                            // Reload the HomeView.
                            ContentControlView = new HomeView();
                            ContentControlView.Name = EnumViews.HomeView.ToString();
                            ContentControlView.DataContext = new HomeViewModel();
                            // After leaving a guarded page the free-memory text goes back to
                            // Undefined and IsUiChange is cleared, so the next navigation away
                            // from the home page takes the direct path.
                            UpdateUndefinedMemory();
                            IsUiChange = false;
                        }
                    }
                    else
                    {
                        ContentControlView = new HomeView();
                        ContentControlView.Name = EnumViews.HomeView.ToString();
                        ContentControlView.DataContext = new HomeViewModel();
                        UpdateUndefinedMemory();
                        IsUiChange = false;
                    }

                }
            }
        }

        public DelegateCommand ExplorerCommand
        {
            get
            {
                return Get(() => ExplorerCommand, new DelegateCommand(ExecuteExplorerCommand, CanExecuteExplorerCommand));
            }
        }

        private bool CanExecuteExplorerCommand()
        {
            return true;
        }

        /// <summary>
        /// Same decision flow as ExecuteHomeCommand but with ExplorerView as the target; there is
        /// no start-up branch, and the new ExplorerViewModel receives this instance.
        /// </summary>
        private void ExecuteExplorerCommand()
        {
            if (ContentControlView != null && ContentControlView.ToString() != typeof(ExplorerView).ToString())
            {
                if (ContentControlView.ToString() != typeof(CardView).ToString() &&
                    ContentControlView.ToString() != typeof(LoaderView).ToString() &&
                    ContentControlView.ToString() != typeof(ConfigurationsView).ToString() &&
                    IsUiChange == false)
                {
                    ContentControlView = new ExplorerView();
                    // The name comes from EnumViews.ExploreView, which is spelled differently from
                    // the ExplorerView type.
                    ContentControlView.Name = EnumViews.ExploreView.ToString();
                    ContentControlView.DataContext = new ExplorerViewModel(this);
                }
                else
                {
                    if (ResourceManager.IsDoNotPromptAgain == false || ContentControlView.ToString() == typeof(ConfigurationsView).ToString())
                    {
                        var confirmClose = new ConfirmCloseView();

                        //Disable Do not prompt again when click the Settings.
                        if (ContentControlView.ToString() == typeof(ConfigurationsView).ToString())
                        {
                            ((ConfirmCloseViewModel)confirmClose.DataContext).IsDoNotPromptAgainVisible = false;
                            ((ConfirmCloseViewModel)confirmClose.DataContext).IsDoNotPromptAgain = ResourceManager.IsDoNotPromptAgain;
                        }
                        confirmClose.ShowDialog();

                        if (ConfirmCloseViewModel.ConfirmClose)
                        {
                            ContentControlView = new ExplorerView();
                            ContentControlView.Name = EnumViews.ExploreView.ToString();
                            ContentControlView.DataContext = new ExplorerViewModel(this);
                            UpdateUndefinedMemory();
                            IsUiChange = false;
                        }
                    }
                    else
                    {
                        ContentControlView = new ExplorerView();
                        ContentControlView.Name = EnumViews.ExploreView.ToString();
                        ContentControlView.DataContext = new ExplorerViewModel(this);
                        UpdateUndefinedMemory();
                        IsUiChange = false;
                    }
                }
            }
        }

        public DelegateCommand LoaderCommand
        {
            get
            {
                return Get(() => LoaderCommand, new DelegateCommand(ExecuteLoaderCommand, CanExecuteLoaderCommand));
            }
        }

        private bool CanExecuteLoaderCommand()
        {
            return true;
        }

        /// <summary>
        /// Differs from the other navigations in two ways. LoaderFileName is cleared whenever a
        /// page is hosted, even when already on LoaderView. The guarded set is CardView,
        /// LoaderPackageView and ConfigurationsView, so leaving a LoaderPackageView needs
        /// confirmation, while LoaderView, being the target, is left out.
        /// </summary>
        private void ExecuteLoaderCommand()
        {
            if (ContentControlView != null)
            {
                // Cleared before any check or dialog, so a cancelled confirmation still leaves the
                // file name empty.
                LoaderFileName = string.Empty;
                if (ContentControlView.ToString() != typeof(LoaderView).ToString())
                {
                    if (ContentControlView.ToString() != typeof(CardView).ToString() &&
                        ContentControlView.ToString() != typeof(LoaderPackageView).ToString() &&
                        ContentControlView.ToString() != typeof(ConfigurationsView).ToString() &&
                        IsUiChange == false)
                    {
                        ContentControlView = new LoaderView();
                        ContentControlView.Name = EnumViews.LoaderView.ToString();
                        ContentControlView.DataContext = new LoaderViewModel(this);
                    }
                    else
                    {
                        if (ResourceManager.IsDoNotPromptAgain == false || ContentControlView.ToString() == typeof(ConfigurationsView).ToString())
                        {
                            var confirmClose = new ConfirmCloseView();

                            //Disable Do not prompt again when click the Settings.
                            if (ContentControlView.ToString() == typeof(ConfigurationsView).ToString())
                            {
                                ((ConfirmCloseViewModel)confirmClose.DataContext).IsDoNotPromptAgainVisible = false;
                                ((ConfirmCloseViewModel)confirmClose.DataContext).IsDoNotPromptAgain = ResourceManager.IsDoNotPromptAgain;
                            }
                            confirmClose.ShowDialog();

                            if (ConfirmCloseViewModel.ConfirmClose)
                            {
                                ContentControlView = new LoaderView();
                                ContentControlView.Name = EnumViews.LoaderView.ToString();
                                ContentControlView.DataContext = new LoaderViewModel(this);
                                UpdateUndefinedMemory();
                                IsUiChange = false;
                            }
                        }
                        else
                        {
                            ContentControlView = new LoaderView();
                            ContentControlView.Name = EnumViews.LoaderView.ToString();
                            ContentControlView.DataContext = new LoaderViewModel(this);
                            UpdateUndefinedMemory();
                            IsUiChange = false;
                        }
                    }
                }
            }
        }

        public DelegateCommand ConfigurationsCommand
        {
            get
            {
                return Get(() => ConfigurationsCommand, new DelegateCommand(ExecuteConfigurationsCommand, CanExecuteConfigurationsCommand));
            }
        }

        private bool CanExecuteConfigurationsCommand()
        {
            return true;
        }

        /// <summary>
        /// The guarded set here is only CardView and LoaderView, since this page is the target. The
        /// prompt is skipped whenever IsDoNotPromptAgain is true, and the dialog is shown without
        /// adjusting its do-not-prompt settings.
        /// </summary>
        private void ExecuteConfigurationsCommand()
        {
            if (ContentControlView != null && ContentControlView.ToString() != typeof(ConfigurationsView).ToString())
            {
                if (ContentControlView.ToString() != typeof(CardView).ToString() &&
                    ContentControlView.ToString() != typeof(LoaderView).ToString() &&
                    IsUiChange == false)
                {
                    ContentControlView = new ConfigurationsView();
                    ContentControlView.Name = EnumViews.ConfigurationsView.ToString();
                    ContentControlView.DataContext = new ConfigurationsViewModel(this);
                }
                else
                {
                    if (ResourceManager.IsDoNotPromptAgain == false)
                    {
                        var confirmClose = new ConfirmCloseView();
                        confirmClose.ShowDialog();

                        if (ConfirmCloseViewModel.ConfirmClose)
                        {
                            ContentControlView = new ConfigurationsView();
                            ContentControlView.Name = EnumViews.ConfigurationsView.ToString();
                            ContentControlView.DataContext = new ConfigurationsViewModel(this);
                            UpdateUndefinedMemory();
                            IsUiChange = false;
                        }
                    }
                    else
                    {
                        ContentControlView = new ConfigurationsView();
                        ContentControlView.Name = EnumViews.ConfigurationsView.ToString();
                        ContentControlView.DataContext = new ConfigurationsViewModel(this);
                        UpdateUndefinedMemory();
                        IsUiChange = false;
                    }
                }
            }
        }

        public DelegateCommand CompilationCommand
        {
            get
            {
                return Get(() => CompilationCommand, new DelegateCommand(ExecuteCompilationCommand, CanExecuteCompilationCommand));
            }
        }

        private bool CanExecuteCompilationCommand()
        {
            return true;
        }

        /// <summary>
        /// Same flow as home navigation with CompilationView as the target. Unlike the other pages,
        /// the new CompilationView gets no Name assigned.
        /// </summary>
        private void ExecuteCompilationCommand()
        {
            if (ContentControlView != null && ContentControlView.ToString() != typeof(CompilationView).ToString())
            {
                if (ContentControlView.ToString() != typeof(CardView).ToString() &&
                    ContentControlView.ToString() != typeof(LoaderView).ToString() &&
                    ContentControlView.ToString() != typeof(ConfigurationsView).ToString() &&
                    IsUiChange == false)
                {
                    ContentControlView = new CompilationView();
                    ContentControlView.DataContext = new CompilationViewModel(this);
                }
                else
                {
                    if (ResourceManager.IsDoNotPromptAgain == false || ContentControlView.ToString() == typeof(ConfigurationsView).ToString())
                    {
                        var confirmClose = new ConfirmCloseView();

                        //Disable Do not prompt again when click the Settings.
                        if (ContentControlView.ToString() == typeof(ConfigurationsView).ToString())
                        {
                            ((ConfirmCloseViewModel)confirmClose.DataContext).IsDoNotPromptAgainVisible = false;
                            ((ConfirmCloseViewModel)confirmClose.DataContext).IsDoNotPromptAgain = ResourceManager.IsDoNotPromptAgain;
                        }
                        confirmClose.ShowDialog();

                        if (ConfirmCloseViewModel.ConfirmClose)
                        {
                            ContentControlView = new CompilationView();
                            ContentControlView.DataContext = new CompilationViewModel(this);
                            UpdateUndefinedMemory();
                            IsUiChange = false;
                        }
                    }
                    else
                    {
                        ContentControlView = new CompilationView();
                        ContentControlView.DataContext = new CompilationViewModel(this);
                        UpdateUndefinedMemory();
                        IsUiChange = false;
                    }
                }
            }
        }

        public DelegateCommand AboutCommand
        {
            get
            {
                return Get(() => AboutCommand, new DelegateCommand(ExecuteAboutCommand, CanExecuteAboutCommand));
            }
        }

        private bool CanExecuteAboutCommand()
        {
            return true;
        }

        /// <summary>
        /// Opens modally with the main window as owner; it changes neither ContentControlView nor
        /// any menu state.
        /// </summary>
        private void ExecuteAboutCommand()
        {
            var aboutView = new AboutView()
            {
                Owner = Application.Current.MainWindow
            };
            aboutView.ShowDialog();
        }

        public DelegateCommand ShowCardReadersCommand
        {
            get
            {
                // Built without a can-execute delegate, so the command is always enabled; the same
                // holds for the three log commands below.
                return Get(() => ShowCardReadersCommand, new DelegateCommand(ShowCardReadersView));
            }
        }

        public DelegateCommand SaveLogsCommand
        {
            get
            {
                return Get(() => SaveLogsCommand, new DelegateCommand(DoSaveLogs));
            }
        }

        public DelegateCommand CopyLogsCommand
        {
            get
            {
                return Get(() => CopyLogsCommand, new DelegateCommand(DoCopyLogs));
            }
        }

        public DelegateCommand ClearLogsCommand
        {
            get
            {
                return Get(() => ClearLogsCommand, new DelegateCommand(DoClearLogs));
            }
        }

        public DelegateCommand GenerateErrorCommand { get; set; }

        /// <summary>
        /// Throws unconditionally, and nothing in this class catches it, so the exception
        /// propagates out of the command's execution.
        /// </summary>
        private void DoGenerateError()
        {
            throw new InvalidOperationException();
        }

        #endregion

        #region Private properties
        /// <summary>
        /// True only from construction until the first ExecuteHomeCommand finishes its start-up
        /// branch.
        /// </summary>
        private bool mIsStaupUp;
        private bool mIsUiChange;

        /// <summary>
        /// When true, every navigation command leaving a page other than its target goes through
        /// the confirmation path, even from pages that are otherwise unguarded. A completed guarded
        /// navigation sets it back to false.
        /// </summary>
        public bool IsUiChange
        {
            get { return mIsUiChange; }
            set
            {
                mIsUiChange = value;
                OnPropertyChanged("IsUiChange");
            }
        }

        private string m_LoaderFileName;

        /// <summary>
        /// Emptied by ExecuteLoaderCommand each time it runs with a page hosted.
        /// </summary>
        public string LoaderFileName
        {
            get { return m_LoaderFileName; }
            set
            {
                m_LoaderFileName = value;  
                this.OnPropertyChanged("LoaderFileName");
            }
        }

        string mSelectedReader;

        /// <summary>
        /// Holds the display text, including the "Selected Reader : " prefix, not the bare reader
        /// name.
        /// </summary>
        public string SelectedReader
        {
            get { return mSelectedReader; }
            set 
            { 
                mSelectedReader = value;
                OnPropertyChanged("SelectedReader");
            }
        }

        /// <summary>
        /// Default text, which UpdateUndefinedMemory restores after each guarded navigation goes
        /// through.
        /// </summary>
        string mCardFreeMemory = "Free Memory : Undefined";

        public string CardFreeMemory
        {
            get
            {
                return mCardFreeMemory;
            }
            set
            {
                mCardFreeMemory = value;
                OnPropertyChanged("CardFreeMemory");
            }
        }

        bool _IsFreeMemoryUpdated;
        /// <summary>
        /// Unlike the other properties here, this one notifies only when the value actually
        /// changes.
        /// </summary>
        public bool IsFreeMemoryUpdated
        {
            get
            {
                return _IsFreeMemoryUpdated;
            }
            set
            {
                if (value != _IsFreeMemoryUpdated)
                {
                    _IsFreeMemoryUpdated = value;
                    this.OnPropertyChanged("IsFreeMemoryUpdated"); ;
                }
            }
        }

        private string isdAID;

        /// <summary>
        /// Static, so one value is shared by every instance and keeps living independently of any
        /// single view model.
        /// </summary>
        public static string retainedValueOfScp80Counter = "00 00 00 00 01";

        /// <summary>
        /// Plain property with no change notification, so bindings are not told about later
        /// assignments.
        /// </summary>
        public string ISDAID
        {
            get { return isdAID; }
            set { isdAID = value; }
        }

        private bool m_IsEnableLogMenu;

        public bool IsEnableLogMenu
        {
            get { return m_IsEnableLogMenu; }
            set
            {
                m_IsEnableLogMenu = value;
                this.OnPropertyChanged("IsEnableLogMenu");
            }
        }


        private bool m_IsEnableLogSubMenu;

        /// <summary>
        /// Set only by DoLogsEnableDisable, from the log item count of the hosted card or loader
        /// view.
        /// </summary>
        public bool IsEnableLogSubMenu
        {
            get { return m_IsEnableLogSubMenu; }
            set
            {
                m_IsEnableLogSubMenu = value;
                this.OnPropertyChanged("IsEnableLogSubMenu");
            }
        }

        Visibility m_IsVisibleCardViewMenus = Visibility.Collapsed;

        public Visibility IsVisibleCardViewMenus
        {
            get
            {
                return m_IsVisibleCardViewMenus;
            }
            set
            {
                m_IsVisibleCardViewMenus = value;
                this.OnPropertyChanged("IsVisibleCardViewMenus");
            }
        }

        Visibility m_IsVisibleLoaderMenus = Visibility.Collapsed;

        public Visibility IsVisibleLoaderMenus
        {
            get
            {
                return m_IsVisibleLoaderMenus;
            }
            set
            {
                m_IsVisibleLoaderMenus = value;
                this.OnPropertyChanged("IsVisibleLoaderMenus");
            }
        }

        

        /// <summary>
        /// Starts enabled, and nothing inside this class changes it.
        /// </summary>
        private bool m_IsEnableExecuteMenu = true;
        public bool IsEnableExecuteMenu
        {
            get
            {
                return m_IsEnableExecuteMenu;
            }
            set
            {                
                m_IsEnableExecuteMenu = value;
                this.OnPropertyChanged("IsEnableExecuteMenu");
            }
        }

        /// <summary>
        /// Worked out again on every read by reading a file; no change notification is raised for
        /// it.
        /// </summary>
        public Visibility IsGenerateErrorVisible
        {
            get { return CheckGenerateErrorVisibility(); }
        }

        /// <summary>
        /// Plain flag with a notification on each assignment; this class never sets it itself.
        /// </summary>
        private bool m_IsRunningProgress;
        public bool IsRunningProgress
        {
            get
            {
                return m_IsRunningProgress;
            }
            set
            {
                m_IsRunningProgress = value;
                this.OnPropertyChanged("IsRunningProgress");
            }
        }
        #endregion

        readonly Dictionary<string, object> propertyMapDictionary;
        /// <summary>
        /// Convenience overload: the first read for an uncached name stores and returns default(T).
        /// </summary>
        protected T Get<T>(System.Linq.Expressions.Expression<Func<T>> propertyExpression)
        {
            return Get(propertyExpression, default(T));
        }

        /// <summary>
        /// Caches one value per property name taken from the expression. Example: the first
        /// HomeCommand read stores command A under "HomeCommand" and returns A; a second read
        /// builds B as the default but returns A, because the key is already present.
        /// </summary>
        protected T Get<T>(System.Linq.Expressions.Expression<Func<T>> propertyExpression, T defaultValue)
        {
            var propertyName = PropertySupport.ExtractPropertyName(propertyExpression);
            var value = defaultValue;
            if (propertyMapDictionary.ContainsKey(propertyName))
            {
                // The cast assumes a given property name is always read with the same T as when it
                // was first stored.
                value = (T)propertyMapDictionary[propertyName];
            }
            else
            {
                propertyMapDictionary[propertyName] = defaultValue;
            }

            return value;
        }

        #region private methods
        /// <summary>
        /// Refuses to open when the configuration file is missing and shows an error instead. Each
        /// call creates a new dialog and a new subscription on its view model.
        /// </summary>
        private void ShowCardReadersView()
        {
            if (!File.Exists(ResourceManager.ConfigurationFilePath))
            {
                ServiceLocator.ShowError("Configurations file does not exist.");
                return;
            }
            var cardReadersView = new CardReadersView();
            var viewModel = cardReadersView.DataContext as CardReadersViewModel;
            if (viewModel != null)
            {
                // If the DataContext is not a CardReadersViewModel, the dialog still opens, but
                // choosing a reader does not update the status text here.
                viewModel.CardReaderSelectionChanged += CardReaderViewModel_CardReaderSelectionChanged;
            }
            cardReadersView.Owner = Application.Current.MainWindow;
            cardReadersView.ShowDialog();
        }

        private void CardReaderViewModel_CardReaderSelectionChanged(object sender, GenericEventArgs<string> e)
        {
            SetSelectedReader(e.Argument);
        }

        /// <summary>
        /// Example: passing None gives "Selected Reader : None".
        /// </summary>
        private void SetSelectedReader(string value)
        {
            SelectedReader = "Selected Reader : " + value;
        }

        /// <summary>
        /// Enables the log sub-menu only when the hosted card or loader view has at least one log
        /// item. Zero items, any other page, or no page all disable it.
        /// </summary>
        private void DoLogsEnableDisable()
        {
            if (IsValidLogCommand())
            {
                switch (ContentControlView.ToString())
                {
                    case "VelveNix.Views.CardView":
                        // The cast with as is dereferenced directly; this relies on the ToString
                        // text matching the type named in the case label.
                        CardView cardview = ContentControlView as CardView;
                        if (cardview.logControl.Items.Count <= 0)
                        {
                            IsEnableLogSubMenu = false;
                        }
                        else
                        {
                            IsEnableLogSubMenu = true;
                        }
                        break;
                    case "VelveNix.Views.LoaderView":
                        LoaderView loaderview = ContentControlView as LoaderView;
                        if (loaderview.logControl.Items.Count <= 0)
                        {
                            IsEnableLogSubMenu = false;
                        }
                        else
                        {
                            IsEnableLogSubMenu = true;
                        }
                        break;
                    default:
                        IsEnableLogSubMenu = false;
                        break;
                }
            }
            else
            {
                IsEnableLogSubMenu = false;
            }
        }

        /// <summary>
        /// Saves the hosted view's log to a file the user picks in a WinForms SaveFileDialog.
        /// Cancelling the dialog does nothing, and failures are shown as messages instead of
        /// propagating.
        /// </summary>
        private void DoSaveLogs()
        {
            if (IsValidLogCommand())
            {
                try
                {
                    var dlgSave = new Forms.SaveFileDialog
                    {
                        DefaultExt = ".log",
                        Filter = "Log files (*.log)|*.log|All files (*.*)|*.*",
                        OverwritePrompt = true,
                        AutoUpgradeEnabled = true,
                    };

                    if (dlgSave.ShowDialog() == Forms.DialogResult.OK)
                    {
                        var path = dlgSave.FileName;
                        // Checked before saving, so a read-only target gets a plain message and
                        // the method returns without writing.
                        if (ServiceLocator.IsFileReadOnly(path))
                        {
                            ServiceLocator.ShowMessage("Access to the path '" + path + "' is denied");
                            return;
                        }
                        // There is no default case, so any other page saves nothing, although
                        // IsValidLogCommand already admits only these two.
                        switch (ContentControlView.ToString())
                        {
                            case "VelveNix.Views.CardView":
                                CardView cardview = ContentControlView as CardView;
                                cardview.logControl.Save(path, false);
                                break;
                            case "VelveNix.Views.LoaderView":
                                LoaderView loaderview = ContentControlView as LoaderView;
                                loaderview.logControl.Save(path, false);
                                break;
                        }
                    }
                }
                catch (PathTooLongException exception)
                {
                    // Over-long paths are shown as a warning; any other failure from the dialog or
                    // the save is shown as an error by the general handler below.
                    ServiceLocator.ShowWarning(exception.Message); 
                }
                catch (Exception ex)
                {
                    ServiceLocator.ShowError(ex.Message);
                }
            }
        }

        /// <summary>
        /// Copies the log of the hosted card or loader view; on any other page, or with no page, it
        /// does nothing.
        /// </summary>
        private void DoCopyLogs()
        {
            if (IsValidLogCommand())
            {
                switch (ContentControlView.ToString())
                {
                    case "VelveNix.Views.CardView":
                        CardView cardview = ContentControlView as CardView;
                        cardview.logControl.Copy();
                        break;
                    case "VelveNix.Views.LoaderView":
                        LoaderView loaderview = ContentControlView as LoaderView;
                        loaderview.logControl.Copy();
                        break;
                }
            }
        }

        /// <summary>
        /// Clears the log of the hosted card or loader view; on any other page, or with no page, it
        /// does nothing.
        /// </summary>
        private void DoClearLogs()
        {
            if (IsValidLogCommand())
            {
                switch (ContentControlView.ToString())
                {
                    case "VelveNix.Views.CardView":
                        CardView cardview = ContentControlView as CardView;
                        cardview.logControl.Clear();
                        break;
                    case "VelveNix.Views.LoaderView":
                        LoaderView loaderview = ContentControlView as LoaderView;
                        loaderview.logControl.Clear();
                        break;
                }
            }  
        }

        /// <summary>
        /// Gate for every log command: true only when a CardView or LoaderView is hosted, and false
        /// when ContentControlView is null.
        /// </summary>
        private bool IsValidLogCommand()
        {
            if (ContentControlView != null)
            {
                if (ContentControlView.ToString() == "VelveNix.Views.CardView" ||
                    ContentControlView.ToString() == "VelveNix.Views.LoaderView")
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        private void DoActionsEnableDisable()
        {
            RaiseActionsEvent();
        }

        /// <summary>
        /// ContentControlView must be non-null here, because ToString is called without a null
        /// check.
        /// </summary>
        private bool IsCardView()
        {
            if (ContentControlView.ToString() == "VelveNix.Views.CardView")
                return true;
            else
                return false;
        }

        /// <summary>
        /// Puts the free-memory status back to its initial Undefined text, the same text
        /// mCardFreeMemory starts with.
        /// </summary>
        private void UpdateUndefinedMemory()
        {
            CardFreeMemory = "Free Memory : Undefined";
        }

        /// <summary>
        /// Decides the visibility from one character of a configuration file inside the application
        /// directory.
        /// </summary>
        private Visibility CheckGenerateErrorVisibility()
        {
            // Resolved against the application's base directory, not the current working
            // directory.
            string filepath = AppDomain.CurrentDomain.BaseDirectory + "\\Resources\\Data" + "\\EmergencyHandler.config";
            // Reads the whole file on every call and takes the single character at index 5,
            // trimmed, so whitespace there gives an empty string. The file must exist and hold at
            // least six characters, or ReadAllText or Substring throws.
            var firstCharacter = File.ReadAllText(filepath).Substring(5, 1).Trim();

            // Only the exact text "1" makes it visible; any other character, or an empty string,
            // collapses it.
            if (firstCharacter == "1")
                return Visibility.Visible;
            else
                return Visibility.Collapsed;
        }
        #endregion        
    }
}
