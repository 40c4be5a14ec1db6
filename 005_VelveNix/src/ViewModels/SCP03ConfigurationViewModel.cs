/*
 * Lets the user create, update, delete, import and export SCP03 keysets (name, ENC, MAC, DEK,
 * security level, key version), and navigates back to whichever screen opened it. Stored keysets
 * are read once through SCP03ConfigurationManager into a name-keyed dictionary. Name lives here,
 * while the key fields live on the SecureChannel03DialogViewModel, and each save or delete
 * rewrites the whole stored list from that dictionary. The IsUiChange flags on the main window
 * view model and the key-field view model track unsaved edits, and going back asks for
 * confirmation when either is set.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Input;
using VelveNix.Common;
using VelveNix.Common.Controls;
using VelveNix.Enums;
using VelveNix.Exceptions;
using VelveNix.Models.Configurations;
using VelveNix.Service;
using VelveNix.ViewModel;
using VelveNix.ViewModel.Base;
using VelveNix.Views;
using Prism.Commands;
using System.IO;
using System.Windows.Forms;
using FileDialog = Microsoft.Win32.FileDialog;
#endregion

namespace VelveNix.ViewModels
{
    public class SCP03ConfigurationViewModel : BaseViewModel
    {
        #region fields
        /// <summary>
        /// Shared main window view model: its ContentControlView is swapped to navigate, and its
        /// IsUiChange flag marks unsaved edits on this screen.
        /// </summary>
        private MainWindowViewModel mainWindowViewModel = null;
        private System.Windows.Input.ICommand mCloseCommand = null;
        private System.Windows.Input.ICommand mGoBackCommand = null;
        /// <summary>
        /// Holds the ENC, MAC, DEK, security level and key version fields being edited, and
        /// validates them for ValidateFields.
        /// </summary>
        private SecureChannel03DialogViewModel mSCP03VM = null;
        /// <summary>
        /// First tree collection handed to the constructor; when non-null, GoBack returns to the
        /// loader view with it instead of the explorer or configurations view.
        /// </summary>
        private ObservableCollection<object> TreeObject = null;
        #endregion

        #region Properties
        public DelegateCommand ExportCommand { get; set; }
        public DelegateCommand ImportCommand
        {
            get;
            set;
        }

        public DelegateCommand SaveCommand
        {
            get;
            set;
        }

        public DelegateCommand ClearCommand
        {
            get;
            set;
        }

        public DelegateCommand DeleteCommand
        {
            get;
            set;
        }


        public System.Windows.Input.ICommand CloseCommand
        {
            get
            {
                // Created on first read and cached, so bindings always get the same command
                // instance.
                return mCloseCommand
                ?? (mCloseCommand = new DelegateCommand(ExecuteCloseCommand, CanExecuteCloseCommand));
            }
        }

        public System.Windows.Input.ICommand GoBackCommand
        {
            get
            {
                return mGoBackCommand
                ?? (mGoBackCommand = new DelegateCommand(ExecuteGoBackCommand, CanExecuteGoBackCommand));
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Callers may pass no tree collection at all; only the first one is kept.
        /// </summary>
        public SCP03ConfigurationViewModel(MainWindowViewModel mainWindowViewModel, params ObservableCollection<object>[] treeView)
        {
            this.mainWindowViewModel = mainWindowViewModel;

            mSCP03VM = new SecureChannel03DialogViewModel();

            // Initialize command objects.
            ExportCommand = new DelegateCommand(DoExport);
            ImportCommand = new DelegateCommand(DoImport);
            SaveCommand = new DelegateCommand(DoSave);
            ClearCommand = new DelegateCommand(DoClear);
            // Delete is enabled only while a keyset is selected; the SelectedKeyset setter raises
            // RaiseCanExecuteChanged so the button follows the selection.
            DeleteCommand = new DelegateCommand(DoDelete, CanDoDelete);

            //Load automatically SCP03 KeySets
            LoadKeysets();

            if (treeView.Count() > 0)
            {
                TreeObject = treeView[0];
            }
            // Cleared last so a freshly opened screen counts as having no unsaved edits.
            mainWindowViewModel.IsUiChange = false;
        }

        #endregion

        #region Methods


        public SecureChannel03DialogViewModel SCP03VM
        {
            get { return mSCP03VM; }
            set
            {
                mSCP03VM = value;
                OnPropertyChanged("SCP03VM");
            }
        }

        private string m_Name = "";
        public string Name
        {
            get { return m_Name; }
            set
            {
                this.SetProperty(ref m_Name, value, "Name");
                OnPropertyChanged("Name");
                // Any change to Name, including programmatic ones, marks the screen as edited;
                // callers that load stored data reset the flag afterwards.
                mainWindowViewModel.IsUiChange = true;
            }
        }

        private string m_SelectedKeyset = "";
        public string SelectedKeyset
        {
            get { return m_SelectedKeyset; }
            set
            {

                // The value must be a key of Keysets, or the indexer throws KeyNotFoundException.
                // Null only clears the selection and leaves the fields as they are, which DoImport
                // and ClearFields rely on.
                if (value != null)
                {
                    SCP03 keyset = Keysets[value];
                    Name = keyset.Name;
                    SCP03VM.ENC = keyset.ENC;
                    SCP03VM.MAC = keyset.MAC;
                    SCP03VM.DEK = keyset.DEK;
                    SCP03VM.SecurityLevel = keyset.SecurityLevel;
                    SCP03VM.KeyVersion = keyset.keyVersion;
                }
                this.SetProperty(ref m_SelectedKeyset, value, "SelectedKeyset");
                OnPropertyChanged("SelectedKeyset");
                DeleteCommand.RaiseCanExecuteChanged();
                // Copying a stored keyset into the fields set the flag through Name, so it is
                // reset here because nothing has been edited yet.
                mainWindowViewModel.IsUiChange = false;
                mSCP03VM.IsUiChange = false;
            }
        }

        private Dictionary<string, SCP03> m_Keysets = new Dictionary<string, SCP03>();
        /// <summary>
        /// Changed by assigning a new dictionary rather than mutating it, so the property-change
        /// notification fires; DoSave and DoDelete build copies for this reason.
        /// </summary>
        public Dictionary<string, SCP03> Keysets
        {
            get { return m_Keysets; }
            set
            {
                this.SetProperty(ref m_Keysets, value, "Keysets");
                OnPropertyChanged("Keysets");
            }
        }

        private void LoadKeysets()
        {
            SCP03ConfigurationManager manager = new SCP03ConfigurationManager();
            List<SCP03> list = manager.Read();

            // When Read returns null, Keysets keeps its current value, which is the empty
            // dictionary during construction. Two stored keysets with the same name would make Add
            // throw ArgumentException.
            if (list != null)
            {
                Dictionary<string, SCP03> dictList = new Dictionary<string, SCP03>();
                foreach (SCP03 item in list)
                {
                    dictList.Add(item.Name, item);
                }

                Keysets = dictList;
            }
        }

        /// <summary>
        /// Exports the values currently in the fields, not a stored entry, after the same
        /// validation as saving; cancelling the dialog does nothing.
        /// </summary>
        private void DoExport()
        {
            if (!ValidateFields())
                return;

            SaveFileDialog sFile = new SaveFileDialog();

            sFile.Title = "Export Configuration";

            sFile.Filter = "Keyset (.ks) | *.ks";

            if (sFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                SCP03 keyset = new SCP03(m_Name, SCP03VM.ENC, SCP03VM.MAC, SCP03VM.DEK, SCP03VM.SecurityLevel, SCP03VM.KeyVersion);
                SCP03ConfigurationManager manager = new SCP03ConfigurationManager();
                try
                {
                    manager.Export(sFile.FileName, keyset);

                }
                catch (SerializeDeserializeException ex)
                {
                    ServiceLocator.ShowError("Some problem occured in exporting the Configuration file.");
                }
            }
        }

        /// <summary>
        /// Only fills the editing fields; the imported keyset is not added to Keysets or stored
        /// until the user saves it.
        /// </summary>
        private void DoImport()
        {
            OpenFileDialog oFile = new OpenFileDialog();
            oFile.Title = "Import Configuration";
            oFile.Filter = "Keyset (.ks) | *.ks";

            if (oFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Selection is dropped first so the fields no longer belong to a stored entry.
                SelectedKeyset = null;
                SCP03ConfigurationManager manager = new SCP03ConfigurationManager();
                try
                {
                    SCP03 keyset = manager.Import(oFile.FileName);
                    if (keyset != null)
                    {
                        Name = keyset.Name;
                        SCP03VM.ENC = keyset.ENC;
                        SCP03VM.MAC = keyset.MAC;
                        SCP03VM.DEK = keyset.DEK;
                        SCP03VM.SecurityLevel = keyset.SecurityLevel;
                        // A missing or empty key version falls back to "00".
                        SCP03VM.KeyVersion = !string.IsNullOrEmpty(keyset.keyVersion) ? keyset.keyVersion : "00";
                    }
                }
                catch (SerializeDeserializeException ex)
                {
                    ServiceLocator.ShowError("Some problem occured in importing the Configuration file" + Environment.NewLine + "File is not in correct format.");
                }
            }
            // Set even when the dialog is cancelled or the file fails to load.
            mainWindowViewModel.IsUiChange = true;
        }

        /// <summary>
        /// Names are compared case-insensitively. A new name is added to a copy of the dictionary,
        /// selected and saved. An existing name updates that entry after confirmation, e.g. with
        /// "Test" stored, entering "TEST" overwrites "Test".
        /// </summary>
        private void DoSave()
        {
            try
            {
                #region Shared Key Length Validation
                if (!ValidateFields())
                    return;
                #endregion
                
                if (!Keysets.Keys.AsEnumerable().Any(x => x.ToString().ToUpper() == m_Name.ToUpper()))
                {
                    Dictionary<string, SCP03> dictList = Keysets.ToDictionary(item => item.Key, item => item.Value);

                    dictList.Add(m_Name, new SCP03(m_Name, SCP03VM.ENC, SCP03VM.MAC, SCP03VM.DEK, SCP03VM.SecurityLevel, SCP03VM.KeyVersion));

                    Keysets = dictList;
                    // Selecting the new entry copies the same values back into the fields and
                    // resets the edit flags.
                    SelectedKeyset = m_Name;
                    OnPropertyChanged("SelectedKeyset");

                    try
                    {
                        SaveConfigurations();
                        ServiceLocator.ShowMessage("Configuration is saved successfully.");
                    }
                    catch (SerializeDeserializeException ex)
                    {
                        ServiceLocator.ShowError("Some problem occured in saving the Configuration.");
                        return;
                    }

                    // Reached only after a successful write. If the write fails, the fields are
                    // kept, but the new entry is already in Keysets.
                    ClearFields();
                }
                else
                {
                    if (ServiceLocator.ShowQuestion("Do you want to update existing Configuration?") == System.Windows.Forms.DialogResult.Yes)
                    {

                        // Takes the stored spelling of the name so the existing key is overwritten
                        // rather than a second, differently cased one being added.
                        m_Name = Keysets.Keys.AsEnumerable().FirstOrDefault(x => x.ToUpper() == m_Name.ToUpper());
                        // Replaced in place on the existing dictionary, so the Keysets setter and
                        // its change notification are not triggered here.
                        Keysets[m_Name] = new SCP03(m_Name, SCP03VM.ENC, SCP03VM.MAC, SCP03VM.DEK, SCP03VM.SecurityLevel, SCP03VM.KeyVersion);
                        try
                        {
                            SaveConfigurations();
                            ServiceLocator.ShowMessage("Configuration is updated successfully.");
                        }
                        catch (SerializeDeserializeException ex)
                        {
                            ServiceLocator.ShowError("Some problem occured in updating the Configuration.");
                            return;
                        }
                        ClearFields();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other exception from validation, lookup or the prompts ends up here with the
                // same message.
                ServiceLocator.ShowError("Some problem occured in updating the Configuration.");
            }
        }

        /// <summary>
        /// After confirmation, removes the selected keyset from a copy of the dictionary and
        /// rewrites the stored list without it. Nothing happens if the selection is not in Keysets.
        /// </summary>
        private void DoDelete()
        {
            if (SelectedKeyset != null && Keysets.ContainsKey(SelectedKeyset))
            {
                if (ServiceLocator.ShowQuestion("Do you want to delete selected Configuration?") == System.Windows.Forms.DialogResult.Yes)
                {
                    Dictionary<string, SCP03> dictList = Keysets.ToDictionary(item => item.Key, item => item.Value);

                    dictList.Remove(SelectedKeyset);

                    Keysets = dictList;

                    try
                    {
                        SaveConfigurations();
                        ServiceLocator.ShowMessage("Configuration is deleted successfully.");
                    }
                    catch (SerializeDeserializeException ex)
                    {
                        ServiceLocator.ShowError("Some problem occured in deleting the Configuration.");
                        return;
                    }

                    // Raised again once the file has been written; on a failed write the method
                    // returns before this, with the entry already removed in memory.
                    OnPropertyChanged("Keysets");

                    ClearFields();
                }
            }
        }

        private bool CanDoDelete()
        {
            return SelectedKeyset != null ? true : false;
        }

        private void SaveConfigurations()
        {
            SCP03ConfigurationManager mamanger = new SCP03ConfigurationManager();
            List<SCP03> listKeysets = Keysets.Values.ToList<SCP03>();
            // The stored configuration is rewritten from every value in Keysets, so adds, updates
            // and deletes all go through this same full write.
            mamanger.Save(listKeysets);
        }

        private void ClearFields()
        {
            Name = string.Empty;
            SCP03VM.ENC = string.Empty;
            SCP03VM.MAC = string.Empty;
            SCP03VM.DEK = string.Empty;
            SCP03VM.SecurityLevel = SCP03_SecurityLevel.NoSecurity;
            SCP03VM.KeyVersion = "00";
            SelectedKeyset = null;
            mainWindowViewModel.IsUiChange = false;
            mSCP03VM.IsUiChange = false;
        }

        private void DoClear()
        {
            ClearFields();
        }

        private bool CanExecuteCloseCommand()
        {
            return true;
        }
        /// <summary>
        /// Goes to the configurations view without checking for unsaved edits. It asks first unless
        /// the user chose not to be prompted again. ConfirmCloseViewModel.ConfirmClose is a static
        /// value read after the modal dialog closes.
        /// </summary>
        private void ExecuteCloseCommand()
        {
            if (ResourceManager.IsDoNotPromptAgain == false)
            {
                ConfirmCloseView cView = new ConfirmCloseView();
                cView.ShowDialog();
                if (ConfirmCloseViewModel.ConfirmClose == true)
                {
                    mainWindowViewModel.ContentControlView = new ConfigurationsView();
                    mainWindowViewModel.ContentControlView.DataContext = new ConfigurationsViewModel(this.mainWindowViewModel);
                }
            }
            else
            {
                mainWindowViewModel.ContentControlView = new ConfigurationsView();
                mainWindowViewModel.ContentControlView.DataContext = new ConfigurationsViewModel(this.mainWindowViewModel);
            }
        }

        private bool CanExecuteGoBackCommand()
        {
            return true;
        }

        /// <summary>
        /// Picks the target from how this screen was reached: the loader when a tree collection was
        /// supplied, the explorer when the current view's Tag holds its view model, and otherwise
        /// the configurations view.
        /// </summary>
        private void ExecuteGoBackCommand()
        {
            if (TreeObject != null)
            {
                mainWindowViewModel.ContentControlView = new LoaderView();
                // The new loader view model gets the stored tree collection, and the last loader
                // file name is restored from the main window view model when one is kept.
                mainWindowViewModel.ContentControlView.DataContext = new LoaderViewModel(mainWindowViewModel, TreeObject);
                if (!string.IsNullOrEmpty(mainWindowViewModel.LoaderFileName))
                {
                    (mainWindowViewModel.ContentControlView.DataContext as LoaderViewModel).FileName = mainWindowViewModel.LoaderFileName;
                }

            }
            else
            {
                if (mainWindowViewModel.ContentControlView.Tag != null)
                {
                    // Tag must be an ExplorerViewModel here, or this cast throws
                    // InvalidCastException. For any ViewName other than "ExplorerView", nothing
                    // navigates.
                    string viewName = ((ExplorerViewModel)mainWindowViewModel.ContentControlView.Tag).ViewName.ToString();
                    ExplorerViewModel evm = mainWindowViewModel.ContentControlView.Tag as ExplorerViewModel;
                    if (viewName.Equals("ExplorerView"))
                    {
                        SCP03ConfigurationManager manager = new SCP03ConfigurationManager();
                        SCP03 keyset = evm.SelectedSCP03Keyset;
                        // Reloads the explorer's keyset list from storage so keysets added or
                        // deleted on this screen show up there.
                        if (manager.Read() != null)
                        {
                            evm.SCP03KeySetList.Clear();
                            foreach (SCP03 item in manager.Read())
                            {
                                evm.SCP03KeySetList.Add(item);
                            }
                            //FOR MC SUPPORT
                            evm.SCP03KeySetList.Insert(0, new SCP03("Manual Configuration", "", "", "", SCP03_SecurityLevel.NoSecurity, "00"));
                            // The "Manual Configuration" entry is kept first at index 0, and the
                            // selection is chosen again from the rebuilt list through
                            // ResourceManager.
                            evm.SelectedSCP03Keyset = ResourceManager.GetSelectedSCP03Keyset(evm.SCP03KeySetList);
                            evm.changeRadioButtonStatus(false, false, false, true);
                        }
                        mainWindowViewModel.ContentControlView = new ExplorerView();
                        mainWindowViewModel.ContentControlView.DataContext = evm;
                    }
                }
                else
                {
                    // Asks for confirmation only when the name or the key fields were edited and
                    // not saved.
                    if (mainWindowViewModel.IsUiChange || mSCP03VM.IsUiChange)
                    {
                        if (mSCP03VM.IsUiChange)
                        {
                            // A change flagged only on the key-field view model is copied to the
                            // main window's flag before the confirmation is shown.
                            mainWindowViewModel.IsUiChange = true;
                        }

                        if (ResourceManager.IsDoNotPromptAgain == false)
                        {
                            ConfirmCloseView cView = new ConfirmCloseView();
                            cView.ShowDialog();
                            if (ConfirmCloseViewModel.ConfirmClose == true)
                            {
                                mainWindowViewModel.ContentControlView = new ConfigurationsView();
                                mainWindowViewModel.ContentControlView.DataContext = new ConfigurationsViewModel(this.mainWindowViewModel);
                            }
                        }
                        else
                        {
                            mainWindowViewModel.ContentControlView = new ConfigurationsView();
                            mainWindowViewModel.ContentControlView.DataContext = new ConfigurationsViewModel(this.mainWindowViewModel);
                        }
                    }
                    else
                    {
                        mainWindowViewModel.ContentControlView = new ConfigurationsView();
                        mainWindowViewModel.ContentControlView.DataContext = new ConfigurationsViewModel(this.mainWindowViewModel);
                    }
                }
            }
        }

        /// <summary>
        /// Collects every problem into one message and shows it in a single error dialog. The
        /// key-field view model may append lines and clear isValid through the ref arguments.
        /// </summary>
        private bool ValidateFields()
        {
            StringBuilder message = new StringBuilder();
            bool isValid = true;

            // A name that is only whitespace counts as missing here.
            if (string.IsNullOrEmpty(m_Name.Trim()))
            {
                message.AppendLine("Please enter Name.");
                isValid = false;
            }

            SCP03VM.ValidateFields(ref isValid, ref message);

            if (message.Length > 0)
            {
                ServiceLocator.ShowError(message.ToString());
            }

            return isValid;
        }

        /// <summary>
        /// Per-property error text for binding validation. Only Name is checked, and unlike
        /// ValidateFields a whitespace-only name passes.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            string error = string.Empty;

            if (propertyName == "Name")
            {
                if (string.IsNullOrEmpty(Name))
                    error = "Name is required";
            }

            return error;
        }
        #endregion
    }
}
