/*
 * Drives a screen for editing named SCP02 keysets, held in memory as a dictionary keyed by name
 * and persisted as a whole list through SCP02ConfigurationManager. Key, mode and version fields
 * live on a nested SecureChannel02DialogViewModel, while the name lives here; selecting a keyset
 * copies its values into both. Save, delete, import and export all read those on-screen fields,
 * and each successful save or delete rewrites the full stored list before clearing the form. A
 * dirty flag on the main window view model, plus one on the nested view model, decides whether
 * leaving the screen asks for confirmation.
 */
using VelveNix.Common;
using VelveNix.Common.Controls;
using VelveNix.Enums;
using VelveNix.Exceptions;
using VelveNix.Models.Configurations;
using VelveNix.ViewModel;
using VelveNix.ViewModel.Base;
using VelveNix.Views;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Input;
using System.Windows.Forms;
using VelveNix.Service;

namespace VelveNix.ViewModels
{
    public class SCP02ConfigurationViewModel : BaseViewModel
    {
        MainWindowViewModel mainWindowViewModel;
        #region ICommands

        public DelegateCommand ExportCommand { get; set; }
        public DelegateCommand ImportCommand { get; set; }
        public DelegateCommand SaveCommand { get; set; }
        public DelegateCommand ClearCommand { get; set; }
        public DelegateCommand DeleteCommand { get; set; }

        ICommand mCloseCommand;
        public ICommand CloseCommand
        {
            get
            {
                // Created on first access and cached, so bindings always get the same command
                // instance.
                return mCloseCommand ?? (mCloseCommand = new DelegateCommand(ExecuteCloseCommand, CanExecuteCloseCommand));
            }
        }

        ICommand mGoBackCommand;
        public ICommand GoBackCommand
        {
            get
            {
                return mGoBackCommand ?? (mGoBackCommand = new DelegateCommand(ExecuteGoBackCommand, CanExecuteGoBackCommand));
            }
        }

        #endregion ICommands

        #region Constructor

        /// <summary>
        /// Only the first tree collection passed is kept; when one is given, going back returns to
        /// the loader view with it instead of the configurations list.
        /// </summary>
        public SCP02ConfigurationViewModel(MainWindowViewModel mainWindowViewModel, params ObservableCollection<object>[] treeview)
        {
            this.mainWindowViewModel = mainWindowViewModel;

            mSCP02VM = new SecureChannel02DialogViewModel();

            ExportCommand = new DelegateCommand(DoExport);
            ImportCommand = new DelegateCommand(DoImport);
            SaveCommand = new DelegateCommand(DoSave);
            ClearCommand = new DelegateCommand(DoClear);
            DeleteCommand = new DelegateCommand(DoDelete, CanDoDelete);

            LoadKeysets();
            if (treeview.Count() > 0)
            {
                TreeObject = treeview[0];
            }

            // Marks the freshly loaded screen as unchanged so leaving at once does not prompt.
            mainWindowViewModel.IsUiChange = false;
        }

        #endregion Constructor

        #region Properties

        ObservableCollection<object> TreeObject;
        SecureChannel02DialogViewModel mSCP02VM;
        public SecureChannel02DialogViewModel SCP02VM
        {
            get { return mSCP02VM; }
            set
            {
                mSCP02VM = value;
                OnPropertyChanged("SCP02VM");
            }
        }

        string m_Name = "";
        public string Name
        {
            get { return m_Name; }
            set 
            { 
                SetProperty(ref m_Name, value);
                OnPropertyChanged("Name");
                // Any name edit, including programmatic ones from import or selection, marks the
                // screen as changed.
                mainWindowViewModel.IsUiChange = true;
            }
        }

        string m_SelectedKeyset = "";
        public string SelectedKeyset
        {
            get { return m_SelectedKeyset; }
            set
            {
                // Null means deselect: fields are left as they are and only the selection, delete
                // command and flags are updated.
                if (value != null)
                {
                    // Loads the chosen entry into the form; the lookup expects a key that exists
                    // in Keysets.
                    SCP02 scp02 = Keysets[value];
                    Name = scp02.Name;
                    SCP02VM.ENC = scp02.ENC;
                    SCP02VM.MAC = scp02.MAC;
                    SCP02VM.KEK = scp02.KEK;
                    SCP02VM.SCP_Mode = scp02.SCP_Mode;
                    SCP02VM.Security_Mode = scp02.Security_Mode;
                    SCP02VM.KeyVersion = scp02.Key_Version;
                }
                SetProperty(ref m_SelectedKeyset, value);
                OnPropertyChanged("SelectedKeyset");
                DeleteCommand.RaiseCanExecuteChanged();
                // Reset last, because assigning Name above sets the flag to true; without this,
                // merely picking a keyset would count as an unsaved change.
                mainWindowViewModel.IsUiChange = false;
                mSCP02VM.IsUiChange = false;
            }
        }

        Dictionary<string, SCP02> m_Keysets = new Dictionary<string, SCP02>();
        public Dictionary<string, SCP02> Keysets
        {
            get { return m_Keysets; }
            set 
            { 
                SetProperty(ref m_Keysets, value);
                OnPropertyChanged("Keysets");
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Replaces Keysets with a dictionary keyed by each keyset's Name; if Read returns null the
        /// existing empty dictionary stays. Two stored keysets with the same name would make Add
        /// throw.
        /// </summary>
        private void LoadKeysets()
        {
            SCP02ConfigurationManager manager = new SCP02ConfigurationManager();

            List<SCP02> keysets = manager.Read();
            if (keysets != null)
            {
                Dictionary<string, SCP02> newList = new Dictionary<string, SCP02>();
                foreach (SCP02 keyset in keysets) newList.Add(keyset.Name, keyset);
                Keysets = newList;
            }
        }

        /// <summary>
        /// Writes the current form values, not the selected dictionary entry, to a .ks file;
        /// Keysets and the stored list are left untouched.
        /// </summary>
        private void DoExport()
        {
            if (!ValidateFields()) return;
            
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Title = "Export Configuration";
            sfd.Filter = "Keyset (.ks) | *.ks";
            if (sfd.ShowDialog() == DialogResult.OK)
            {
                SCP02 scp02 = new SCP02(m_Name.Trim(), SCP02VM.ENC, SCP02VM.MAC, SCP02VM.KEK, SCP02VM.SCP_Mode, SCP02VM.Security_Mode, SCP02VM.KeyVersion);
                SCP02ConfigurationManager manager = new SCP02ConfigurationManager();
                try
                {
                    manager.Export(sfd.FileName, scp02);
                }
                catch (SerializeDeserializeException sdex)
                {
                    // Only serialization failures are caught here; any other exception from Export
                    // propagates to the caller.
                    ServiceLocator.ShowError("Some problem occured in exporting the Configuration file.");
                }
            }
        }

        private void DoImport()
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title = "Import Configuration";
            ofd.Filter = "Keyset (.ks) | *.ks";
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                // Clears the selection first so the imported values are not tied to an existing
                // entry; the imported keyset only joins Keysets if the user then saves it.
                SelectedKeyset = null;
                SCP02ConfigurationManager manager = new SCP02ConfigurationManager();
                try
                {
                    SCP02 scp02 = manager.Import(ofd.FileName);
                    if (scp02 != null)
                    {
                        Name = scp02.Name;
                        SCP02VM.ENC = scp02.ENC;
                        SCP02VM.MAC = scp02.MAC;
                        SCP02VM.KEK = scp02.KEK;
                        SCP02VM.SCP_Mode = scp02.SCP_Mode;
                        SCP02VM.Security_Mode = scp02.Security_Mode;
                        SCP02VM.KeyVersion = scp02.Key_Version;
                    }
                }
                catch (SerializeDeserializeException sdex)
                {
                    ServiceLocator.ShowError("Some problem occured in importing the Configuration file" + Environment.NewLine + "File is not in correct format.");
                }
            }
            // Set after the dialog block, so the screen counts as changed even when no file was
            // chosen.
            mainWindowViewModel.IsUiChange = true;
        }

        private void DoSave()
        {
            if (!ValidateFields()) return;
            // Name matching is case-insensitive and ignores surrounding spaces, so " card a"
            // collides with a stored "Card A" and takes the update path.
            if (!Keysets.Keys.AsEnumerable().Any(x => x.ToString().ToUpper() == m_Name.Trim().ToUpper()))
            {
                // Builds a copy and assigns it back, so the Keysets setter runs and raises its
                // change notification for the bound list.
                Dictionary<string, SCP02> lstKeysets = Keysets.ToDictionary(item => item.Key, item => item.Value);
                lstKeysets.Add(m_Name.Trim(), new SCP02(m_Name.Trim(), SCP02VM.ENC, SCP02VM.MAC, SCP02VM.KEK, SCP02VM.SCP_Mode, SCP02VM.Security_Mode, SCP02VM.KeyVersion));
                Keysets = lstKeysets;
                // Selecting the new entry reloads the form from it and resets both dirty flags.
                SelectedKeyset = m_Name.Trim();
                OnPropertyChanged("SelectedKeyset");
                try
                {
                    SaveConfigurations();
                    ServiceLocator.ShowMessage("Configuration is saved successfully.");
                }
                catch (SerializeDeserializeException sdex)
                {
                    ServiceLocator.ShowError("Some problem occured in saving the Configuration.");
                    // Returning skips ClearFields, so the form keeps the values the user entered;
                    // the in-memory entry has already been added.
                    return;
                }
                ClearFields();
            }
            else
            {
                DialogResult result = ServiceLocator.ShowQuestion("Do you want to update existing Configuration?");
                if (result == DialogResult.Yes)
                {
                    // Swaps the typed name for the stored key with its original casing, so "card
                    // a" updates "Card A" instead of adding a second key. This writes the field
                    // directly and skips the Name setter's notification.
                    m_Name = Keysets.Keys.AsEnumerable().FirstOrDefault(x => x.ToUpper() == m_Name.Trim().ToUpper());
                    // Replaces the entry in place, so no Keysets change notification is raised for
                    // this path.
                    Keysets[m_Name] = new SCP02(m_Name.Trim(), SCP02VM.ENC, SCP02VM.MAC, SCP02VM.KEK, SCP02VM.SCP_Mode, SCP02VM.Security_Mode, SCP02VM.KeyVersion);
                    try
                    {
                        SaveConfigurations();
                        ServiceLocator.ShowMessage("Configuration is updated successfully.");
                    }
                    catch (SerializeDeserializeException sdex)
                    {
                        ServiceLocator.ShowError("Some problem occured in updating the Configuration.");
                        return;
                    }
                    ClearFields();
                }
            }
        }

        private void DoDelete()
        {
            // Guards against a selection that is no longer among the keys.
            if (SelectedKeyset != null && Keysets.ContainsKey(SelectedKeyset))
            {
                DialogResult result = ServiceLocator.ShowQuestion("Do you want to delete selected Configuration?");
                if (result == DialogResult.Yes)
                {
                    Dictionary<string, SCP02> lstKeysets = Keysets.ToDictionary(item => item.Key, item => item.Value);
                    lstKeysets.Remove(SelectedKeyset);
                    Keysets = lstKeysets;
                    try
                    {
                        SaveConfigurations();
                        ServiceLocator.ShowMessage("Configuration is deleted successfully.");
                    }
                    catch (SerializeDeserializeException sdex)
                    {
                        ServiceLocator.ShowError("Some problem occured in deleting the Configuration.");
                        return;
                    }
                    // Raised again after a successful save so bindings re-read the list before the
                    // form is cleared.
                    OnPropertyChanged("Keysets");
                    // ClearFields sets SelectedKeyset to null, which also disables this command
                    // through RaiseCanExecuteChanged.
                    ClearFields();
                }
            }
        }

        /// <summary>
        /// Enabled only while a keyset is selected; the SelectedKeyset setter refreshes this state.
        /// </summary>
        private bool CanDoDelete()
        {
            return SelectedKeyset == null ? false : true;
        }

        /// <summary>
        /// Always writes the complete current set of keysets, in the dictionary's value order,
        /// rather than a single change.
        /// </summary>
        private void SaveConfigurations()
        {
            SCP02ConfigurationManager manager = new SCP02ConfigurationManager();
            List<SCP02> keysets = Keysets.Values.ToList();
            manager.Save(keysets);
        }

        /// <summary>
        /// Restores the form defaults: empty keys, SCP_Mode_15, no security mode and key version
        /// "00".
        /// </summary>
        private void ClearFields()
        {
            Name = string.Empty;
            SCP02VM.ENC = string.Empty;
            SCP02VM.MAC = string.Empty;
            SCP02VM.KEK = string.Empty;
            SCP02VM.SCP_Mode = SCP02_SCPMode.SCP_Mode_15;
            SCP02VM.Security_Mode = SCP02_SecurityMode.None;
            SCP02VM.KeyVersion = "00";
            // Deselecting here does not reload any fields because the setter skips loading for
            // null.
            SelectedKeyset = null;
            // Reset after the field assignments, since setting Name marks the screen as changed.
            mainWindowViewModel.IsUiChange = false;
            mSCP02VM.IsUiChange = false;
        }

        private void DoClear()
        {
            ClearFields();
        }

        private bool CanExecuteCloseCommand()
        {
            return true;
        }

        private void ExecuteCloseCommand()
        {
            // Prompts unless the user has turned prompting off; the confirmation result is read
            // from a static flag after the modal dialog closes.
            if (!ResourceManager.IsDoNotPromptAgain)
            {
                ConfirmCloseView view = new ConfirmCloseView();
                view.ShowDialog();
                if (ConfirmCloseViewModel.ConfirmClose)
                {
                    mainWindowViewModel.ContentControlView = new ConfigurationsView();
                    mainWindowViewModel.ContentControlView.DataContext = new ConfigurationsViewModel(mainWindowViewModel);
                }
            }
            else
            {
                mainWindowViewModel.ContentControlView = new ConfigurationsView();
                mainWindowViewModel.ContentControlView.DataContext = new ConfigurationsViewModel(mainWindowViewModel);
            }
        }

        private bool CanExecuteGoBackCommand()
        {
            return true;
        }

        /// <summary>
        /// Chooses one of three destinations: the loader view when a tree was supplied, the
        /// explorer view when the current view carries a Tag, otherwise the configurations list.
        /// </summary>
        private void ExecuteGoBackCommand()
        {
            if (TreeObject != null) 
            {
                mainWindowViewModel.ContentControlView = new LoaderView();
                mainWindowViewModel.ContentControlView.DataContext = new LoaderViewModel(mainWindowViewModel, TreeObject);
                // Restores the loader's last file name so the rebuilt loader view shows it again.
                if (!string.IsNullOrEmpty(mainWindowViewModel.LoaderFileName))
                {
                    (mainWindowViewModel.ContentControlView.DataContext as LoaderViewModel).FileName = mainWindowViewModel.LoaderFileName;
                }
            }
            else
            {
                if (mainWindowViewModel.ContentControlView.Tag != null)
                {
                    // Treats the Tag as an ExplorerViewModel and returns to it only when its
                    // ViewName is "ExplorerView"; any other Tag leads nowhere.
                    if ((mainWindowViewModel.ContentControlView.Tag as ExplorerViewModel).ViewName.ToString().Equals("ExplorerView"))
                    {
                        ExplorerViewModel explorerViewModel = mainWindowViewModel.ContentControlView.Tag as ExplorerViewModel;
                        SCP02ConfigurationManager manager = new SCP02ConfigurationManager();
                        // Reloads the explorer's keyset list from storage so saves and deletes
                        // made here show up there.
                        if (manager.Read() != null)
                        {
                            explorerViewModel.SCP02KeySetList.Clear();
                            foreach (SCP02 scp in manager.Read())
                            {
                                explorerViewModel.SCP02KeySetList.Add(scp);
                            }
                            // A placeholder entry with empty keys is placed at index 0, ahead of
                            // the stored keysets.
                            explorerViewModel.SCP02KeySetList.Insert(0, new SCP02("Manual Configuration", "", "", "", SCP02_SCPMode.SCP_Mode_15, SCP02_SecurityMode.None, ""));
                            // ResourceManager picks which entry to select from the rebuilt list.
                            explorerViewModel.SelectedSCP02Keyset = ResourceManager.GetSelectedSCP02Keyset(explorerViewModel.SCP02KeySetList);
                            explorerViewModel.changeRadioButtonStatus(false, false, true, false);
                        }
                        mainWindowViewModel.ContentControlView = new ExplorerView();
                        mainWindowViewModel.ContentControlView.DataContext = explorerViewModel;
                    }
                }

                else if (mainWindowViewModel.IsUiChange || mSCP02VM.IsUiChange)
                {
                    if (mSCP02VM.IsUiChange == true)
                    {
                        // Copies the nested view model's flag onto the main window's flag before
                        // the prompt is shown.
                        mainWindowViewModel.IsUiChange = true;
                    }
                    if (!ResourceManager.IsDoNotPromptAgain)
                    {
                        ConfirmCloseView view = new ConfirmCloseView();
                        view.ShowDialog();
                        if (ConfirmCloseViewModel.ConfirmClose)
                        {
                            mainWindowViewModel.ContentControlView = new ConfigurationsView();
                            mainWindowViewModel.ContentControlView.DataContext = new ConfigurationsViewModel(mainWindowViewModel);
                        }
                    }
                    else
                    {
                        mainWindowViewModel.ContentControlView = new ConfigurationsView();
                        mainWindowViewModel.ContentControlView.DataContext = new ConfigurationsViewModel(mainWindowViewModel);
                    }
                }
                else
                {
                    // Nothing changed, so the configurations list is shown without asking.
                    mainWindowViewModel.ContentControlView = new ConfigurationsView();
                    mainWindowViewModel.ContentControlView.DataContext = new ConfigurationsViewModel(mainWindowViewModel);
                }
            }
        }

        /// <summary>
        /// Collects the name check and the nested view model's checks into one message shown once;
        /// isValid is passed by reference so the nested checks can also set it false. For example,
        /// an empty name plus a bad key yields two lines in a single error box.
        /// </summary>
        private bool ValidateFields()
        {
            StringBuilder errorbuilder = new StringBuilder();
            bool isValid = true;
            if (string.IsNullOrEmpty(m_Name.Trim()))
            {
                errorbuilder.AppendLine("Please enter Name.");
                isValid = false;
            }
            SCP02VM.ValidateFields(ref isValid, ref errorbuilder);

            if (errorbuilder.Length > 0)
            {
                ServiceLocator.ShowError(errorbuilder.ToString());
            }
            return isValid;
        }
        #endregion Methods

        #region Validations

        /// <summary>
        /// Gives per-property error text for data binding; only Name is checked, and an empty
        /// string means no error.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            string error = string.Empty;
            switch (propertyName)
            {
                #region Validation Properties

                case "Name":
                    // Null, empty or whitespace-only names such as "   " all produce the required
                    // message.
                    if (string.IsNullOrEmpty(Name) || string.IsNullOrEmpty(Name.Trim()))
                    {
                        error = "Name is required";
                    }
                    break;

                #endregion Validation Properties

                default:
                    break;
            }
            return error;
        }

        #endregion Validations

    }
}
