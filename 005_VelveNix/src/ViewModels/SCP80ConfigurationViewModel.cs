/*
 * Edits SCP80 keysets, which are named sets of secure-channel settings whose field values live in
 * a SecureChannel80DialogViewModel and whose stored copies sit in a name-keyed dictionary. The
 * constructor loads the stored list through SCP80ConfigurationManager. Picking a name copies that
 * entry into the dialog fields. Save and Delete rebuild the dictionary and write the whole list
 * back, while Import and Export move a single keyset to or from a .ks file. An unsaved-edit flag
 * on the shared main window view model is raised by Name edits and cleared after loads, saves and
 * clears, and GoBack reads it to decide whether to ask before leaving.
 */
using VelveNix.Common.Controls;
using VelveNix.Exceptions;
using VelveNix.Models;
using VelveNix.Models.Configurations;
using VelveNix.Service;
using VelveNix.ViewModel;
using VelveNix.ViewModel.Base;
using VelveNix.Views;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Windows.Input;

namespace VelveNix.ViewModels
{
    public class SCP80ConfigurationViewModel : BaseViewModel
    {
        private SecureChannel80DialogViewModel mSCP80VM;
        /// <summary>
        /// Set only when the constructor receives at least one collection; a non-null value makes
        /// GoBack return to the loader view with this same collection.
        /// </summary>
        private ObservableCollection<Object> TreeObject;
        /// <summary>
        /// Shared window view model: this class reads and resets its IsUiChange flag and replaces
        /// its ContentControlView when navigating back.
        /// </summary>
        private MainWindowViewModel mainWindowViewModel;
        private string mName = "";
        private ICommand mGoBackCommand;

        public DelegateCommand ExportCommand { get; set; }
        public DelegateCommand ImportCommand { get; set; }
        public DelegateCommand SaveCommand { get; set; }
        public DelegateCommand ClearCommand { get; set; }
        public DelegateCommand DeleteCommand { get; set; }
        /// <summary>
        /// Created on first read and cached; the CanExecute delegate always returns true, so the
        /// button is never disabled.
        /// </summary>
        public ICommand GoBackCommand =>
            mGoBackCommand ?? (mGoBackCommand = new DelegateCommand(ExecuteGoBackCommand, CanExecuteGoBackCommand));

        /// <summary>
        /// Only the first collection in treeview is kept and any further ones are ignored. The flag
        /// is reset last, so opening the screen starts with no pending edits.
        /// </summary>
        public SCP80ConfigurationViewModel(MainWindowViewModel mainWindowViewModel, params ObservableCollection<Object>[] treeview)
        {
            this.mainWindowViewModel = mainWindowViewModel;
            mSCP80VM = new SecureChannel80DialogViewModel();
            ExportCommand = new DelegateCommand(DoExport);
            ImportCommand = new DelegateCommand(DoImport);
            SaveCommand = new DelegateCommand(DoSave);
            ClearCommand = new DelegateCommand(DoClear);
            // Delete is the only command with a CanExecute check, and the SelectedKeyset setter
            // calls RaiseCanExecuteChanged so the button follows the selection.
            DeleteCommand = new DelegateCommand(DoDelete, CanDoDelete);
            LoadKeysets();
            if (treeview.Count() > 0)
            {
                TreeObject = treeview[0];
            }
            mainWindowViewModel.IsUiChange = false;
        }

        public SecureChannel80DialogViewModel SCP80VM
        {
            get { return mSCP80VM; }
            set
            {
                mSCP80VM = value;
                OnPropertyChanged("SCP80VM");
            }
        }

        public string Name
        {
            get { return mName; }
            set
            {
                // Only a different value counts as an edit, so assigning the current name again
                // leaves IsUiChange as it was.
                if (value != mName)
                {
                    SetProperty(ref mName, value);
                    OnPropertyChanged("Name");
                    mainWindowViewModel.IsUiChange = true;
                }
            }
        }


        private string m_SelectedKeyset = "";
        public string SelectedKeyset
        {
            get => m_SelectedKeyset;
            set
            {
                // Null skips the copy and only clears the selection, which is how Import and
                // ClearFields deselect. A non-null value that is not a key makes the indexer throw
                // KeyNotFoundException.
                if (value != null)
                {
                    SCP80 scp80 = Keysets[value];
                    // Going through the Name setter raises the main unsaved flag here; the flag is
                    // cleared again at the end of this setter.
                    Name = scp80.Name;
                    SCP80VM.CounterMode = scp80.CounterMode;
                    SCP80VM.PORStatus = scp80.PORStatus;
                    SCP80VM.PORSecurity = scp80.PORSecurity;
                    SCP80VM.PORResponseMessageTypeDeliver = scp80.PORResponseMessageTypeDeliver;
                    SCP80VM.PORResponseMessageType = scp80.PORResponseMessageType;
                    SCP80VM.CipherMode = scp80.CipherMode;
                    SCP80VM.KICAlgoMode = scp80.KICAlgoMode;
                    SCP80VM.KICAlgoKeyIndex = scp80.KICAlgoKeyIndex;
                    SCP80VM.IntegrityMode = scp80.IntegrityMode;
                    SCP80VM.KIDAlgoMode = scp80.KIDAlgoMode;
                    SCP80VM.KIDAlgokeyIndex = scp80.KIDAlgokeyIndex;
                    SCP80VM.MACLengthMode = scp80.MACLengthMode;
                    // The CRC options are enabled only for the RedundancyCheck integrity mode, but
                    // CRCMode is copied either way so a stored value survives mode switches.
                    if (scp80.IntegrityMode == Enums.IntegrityMode.RedundancyCheck) { 
                    SCP80VM.CRCModeEnabled = true;
                    }
                    else
                    {
                        SCP80VM.CRCModeEnabled = false;
                    }
                    SCP80VM.CRCMode = scp80.CRCMode;
                    SCP80VM.KeyLengthKIC = scp80.KeyLengthKIC;
                    SCP80VM.KeyLengthKID = scp80.KeyLengthKID;
                    SCP80VM.KIC = scp80.KIC;
                    SCP80VM.KID = scp80.KID;
                    SCP80VM.TAR = scp80.TAR;
                    SCP80VM.TxtKICLength = scp80.TxtKICLength;
                    SCP80VM.TxtKIDLength = scp80.TxtKIDLength;
                    SCP80VM.SPI = scp80.SPI;
                    SCP80VM.KeyKIC = scp80.KeyKIC;
                    SCP80VM.KeyKID = scp80.KeyKID;
                    SCP80VM.CommandDataFormat = scp80.CommandDataFormat;
                }
                SetProperty(ref m_SelectedKeyset, value);
                OnPropertyChanged("SelectedKeyset");
                DeleteCommand.RaiseCanExecuteChanged();
                // Loading a stored keyset counts as unchanged, so both flags are cleared after the
                // field copies above have set them.
                mainWindowViewModel.IsUiChange = false;
                SCP80VM.IsUiChange = false;
            }
        }

        /// <summary>
        /// Save, Delete and LoadKeysets replace this dictionary with a new one instead of changing
        /// it in place, so the setter raises the change notification for bound views.
        /// </summary>
        private Dictionary<string, SCP80> m_Keysets = new Dictionary<string, SCP80>();
        public Dictionary<string, SCP80> Keysets
        {
            get => m_Keysets;
            set
            {
                SetProperty(ref m_Keysets, value);
                OnPropertyChanged("Keysets");
            }
        }
        /// <summary>
        /// When Read returns null the initial empty dictionary stays. Two stored entries with the
        /// same exact name make dict.Add throw ArgumentException, because keys here are
        /// case-sensitive.
        /// </summary>
        private void LoadKeysets()
        {
            SCP80ConfigurationManager scp80ConfigManager = new SCP80ConfigurationManager();
            var scp80Configs = scp80ConfigManager.Read();
            if (scp80Configs != null)
            {
                Dictionary<string, SCP80> dict = new Dictionary<string, SCP80>();
                foreach (SCP80 scp80 in scp80Configs)
                {
                    dict.Add(scp80.Name, scp80);
                }
                Keysets = dict;
            }
        }

        /// <summary>
        /// Exports what is currently in the fields, not the stored entry, and only after validation
        /// passes. A cancelled dialog does nothing, and only SerializeDeserializeException is
        /// caught and shown.
        /// </summary>
        private void DoExport()
        {
            if (!ValidateFields())
            {
                return;
            }
            SaveFileDialog exportFileDialog = new SaveFileDialog();
            exportFileDialog.Title = "Export Configuration";
            exportFileDialog.Filter = "Keyset (.ks) | *.ks";
            if (exportFileDialog.ShowDialog() == DialogResult.OK)
            {
                SCP80 scp80 = new SCP80(Name, SCP80VM);
                SCP80ConfigurationManager scp80ConfigManager = new SCP80ConfigurationManager();
                try
                {
                    scp80ConfigManager.Export(exportFileDialog.FileName, scp80);
                }
                catch (SerializeDeserializeException ex)
                {
                    ServiceLocator.ShowError("Some problem occured in exporting the Configuration file.");
                }
            }
        }

        private void DoImport()
        {
            OpenFileDialog importFileDialog = new OpenFileDialog();
            importFileDialog.Title = "Import Configuration";
            importFileDialog.Filter = "Keyset (.ks) | *.ks";
            if (importFileDialog.ShowDialog() == DialogResult.OK)
            {
                // Deselecting first detaches the imported values from any stored entry and
                // disables Delete. The imported keyset is not added to Keysets until the user
                // saves it.
                SelectedKeyset = null;
                SCP80ConfigurationManager scp80ConfigManager = new SCP80ConfigurationManager();
              
                try
                {
                    SCP80 scp80fromfile = scp80ConfigManager.Import(importFileDialog.FileName);
                    // A null result from Import leaves every field as it was.
                    if (scp80fromfile != null)
                    {
                        Name = scp80fromfile.Name;
                        SCP80VM.CounterMode = scp80fromfile.CounterMode;
                        SCP80VM.PORStatus = scp80fromfile.PORStatus;
                        SCP80VM.PORSecurity = scp80fromfile.PORSecurity;
                        SCP80VM.PORResponseMessageTypeDeliver = scp80fromfile.PORResponseMessageTypeDeliver;
                        SCP80VM.PORResponseMessageType = scp80fromfile.PORResponseMessageType;
                        SCP80VM.CipherMode = scp80fromfile.CipherMode;
                        SCP80VM.KICAlgoMode = scp80fromfile.KICAlgoMode;
                        SCP80VM.KICAlgoKeyIndex = scp80fromfile.KICAlgoKeyIndex;
                        SCP80VM.IntegrityMode = scp80fromfile.IntegrityMode;
                        SCP80VM.KIDAlgoMode = scp80fromfile.KIDAlgoMode;
                        SCP80VM.KIDAlgokeyIndex = scp80fromfile.KIDAlgokeyIndex;
                        SCP80VM.MACLengthMode = scp80fromfile.MACLengthMode;
                        SCP80VM.CRCMode = scp80fromfile.CRCMode;
                        SCP80VM.KeyLengthKIC = scp80fromfile.KeyLengthKIC;
                        SCP80VM.KeyLengthKID = scp80fromfile.KeyLengthKID;
                        SCP80VM.KIC = scp80fromfile.KIC;
                        SCP80VM.KID = scp80fromfile.KID;
                        SCP80VM.TAR = scp80fromfile.TAR;
                        SCP80VM.TxtKICLength = scp80fromfile.TxtKICLength;
                        SCP80VM.TxtKIDLength = scp80fromfile.TxtKIDLength;
                        SCP80VM.SPI = scp80fromfile.SPI;
                        SCP80VM.KeyKIC = scp80fromfile.KeyKIC;
                        SCP80VM.KeyKID = scp80fromfile.KeyKID;
                        SCP80VM.CommandDataFormat = scp80fromfile.CommandDataFormat;
                    }
                }
                catch (SerializeDeserializeException ex)
                {
                    // The file is read before any field is assigned, so the keyset keeps its
                    // unsaved-edit flag.
                    mainWindowViewModel.IsUiChange = false;
                    ServiceLocator.ShowError("Some problem occured in importing the Configuration file" + Environment.NewLine + "File is not in correct format.");
                }
            }
            // Assigning Name during the import raised the flag; it is cleared so freshly imported
            // values count as unchanged.
            mainWindowViewModel.IsUiChange = false;
        }

        private void DoSave()
        {
            // An invalid form stops here after ValidateFields has already shown its messages.
            if (!ValidateFields())
            {
                return;
            }
            // The name check ignores case, so with a stored "Test", typing "TEST" goes to the
            // update branch instead of adding a second entry.
            if (!Keysets.Keys.AsEnumerable().Any(x => x.ToString().ToUpper() == mName.ToUpper()))

            {
                // Copies the dictionary, adds to the copy and assigns it back, so the Keysets
                // setter fires.
                var dict = Keysets.ToDictionary(item => item.Key, item => item.Value);
                var scp80 = new SCP80(Name, SCP80VM);
                dict.Add(mName, scp80);
                Keysets = dict;
                // Selecting the new name copies the just-stored values back into the fields and
                // enables Delete.
                SelectedKeyset = mName;
                OnPropertyChanged("SelectedKeyset");
                try
                {
                    SaveConfigurations();
                    ServiceLocator.ShowMessage("Configuration is saved successfully.");
                }
                catch (SerializeDeserializeException ex)
                {
                    ServiceLocator.ShowError("Some problem occured in saving the Configuration.");
                }
                finally
                {
                    // The fields are cleared whatever the outcome, and the new entry stays in
                    // Keysets even when writing the file fails.
                    ClearFields();
                }
            }
            else
            {
                DialogResult result = ServiceLocator.ShowQuestion("Do you want to update existing Configuration?");
                if (result == DialogResult.Yes)
                {
                    // Swaps the typed name for the stored key's spelling, so typing "test" over
                    // "Test" overwrites "Test" and the saved keyset keeps the name "Test". Writing
                    // mName directly skips the Name setter, so no notification is raised and the
                    // flag is not set.
                    mName = Keysets.Keys.AsEnumerable().Where(x => x.ToUpper() == mName.ToUpper()).FirstOrDefault<string>();
                    // This path writes into the existing dictionary in place, so the Keysets
                    // setter and its notification are not triggered.
                    Keysets[mName] = new SCP80(Name, SCP80VM);
                    try
                    {
                        SaveConfigurations();
                        ServiceLocator.ShowMessage("Configuration is updated successfully.");
                    }
                    catch (SerializeDeserializeException ex)
                    {
                        ServiceLocator.ShowError("Some problem occured in updating the Configuration.");
                    }
                    finally
                    {
                        ClearFields();
                    }
                }
            }
        }
        private void DoDelete()
        {
            int count = Keysets.Count;
            // Guards against a selection that is no longer a key, for example after the dictionary
            // was replaced.
            if (SelectedKeyset != null && Keysets.ContainsKey(SelectedKeyset))
            {
                DialogResult result = ServiceLocator.ShowQuestion("Do you want to delete selected Configuration?");
                if (result == DialogResult.Yes)
                {
                    // Removes from a copy and assigns it back so the Keysets setter fires.
                    var filteredDict = Keysets.ToDictionary(item => item.Key, item => item.Value);
                    filteredDict.Remove(SelectedKeyset);
                    Keysets = filteredDict;
                    try
                    {
                        SaveConfigurations();
                        ServiceLocator.ShowMessage("Configuration is deleted successfully.");
                    }
                    catch (SerializeDeserializeException ex)
                    {
                        ServiceLocator.ShowError("Some problem occured in deleting the Configuration.");
                        // On a failed write the fields and selection are kept, but the entry is
                        // already gone from Keysets in memory.
                        return;
                    }
                    
                    OnPropertyChanged("Keysets");
                    ClearFields();
                }
            }
        }

        private bool CanDoDelete()
        {
            return SelectedKeyset != null;
        }
        /// <summary>
        /// Writes the full current list of keysets, not just the changed one. Exceptions thrown by
        /// Save reach the caller, and each caller catches only SerializeDeserializeException.
        /// </summary>
        private void SaveConfigurations()
        {
            SCP80ConfigurationManager scp80ConfigManager = new SCP80ConfigurationManager();
            List<SCP80> scp80List = Keysets.Values.ToList();
            scp80ConfigManager.Save(scp80List);
        }

        /// <summary>
        /// Emptying Name may raise the flag, and deselecting clears it again; the resets at the end
        /// leave both flags cleared after ClearValues has run.
        /// </summary>
        private void ClearFields()
        {
            Name = string.Empty;
            SCP80VM.ClearValues();
            SelectedKeyset = null;
            mainWindowViewModel.IsUiChange = false;
            mSCP80VM.IsUiChange = false;
        }
        private void DoClear()
        {
            ClearFields();
        }


        private bool CanExecuteGoBackCommand()
        {
            return true;
        }

        /// <summary>
        /// Picks the return target in a fixed order. If a tree collection was passed in, it goes
        /// back to the loader. Otherwise, if the current view has a Tag, it goes to the explorer.
        /// With neither, it goes to the configurations list, prompting about unsaved edits.
        /// </summary>
        private void ExecuteGoBackCommand()
        {
            if (TreeObject != null)
            {
                mainWindowViewModel.ContentControlView = new LoaderView();
                mainWindowViewModel.ContentControlView.DataContext = new LoaderViewModel(mainWindowViewModel, TreeObject);
                // Restores the loader's previous file name when the main view model still holds
                // one.
                if (!string.IsNullOrEmpty(mainWindowViewModel.LoaderFileName))
                {
                    ((LoaderViewModel)(mainWindowViewModel.ContentControlView.DataContext)).FileName = mainWindowViewModel.LoaderFileName;
                }
            }
            else if (mainWindowViewModel.ContentControlView.Tag != null)
            {
                // The direct cast throws InvalidCastException when the Tag is not an
                // ExplorerViewModel. Any view name other than "ExplorerView" leaves the screen
                // unchanged.
                String viewName = ((ExplorerViewModel)mainWindowViewModel.ContentControlView.Tag).ViewName.ToString();
                ExplorerViewModel explorerViewModel = (mainWindowViewModel.ContentControlView.Tag as ExplorerViewModel);

                if (viewName == "ExplorerView")
                {
                    SCP80ConfigurationManager scp80ConfigManager = new SCP80ConfigurationManager();
                    var selectedSCP80Keyset = explorerViewModel.SelectedSCP80Keyset;
                    // Reloads the stored keysets so the explorer list reflects saves and deletes
                    // made here; this branch does not check for unsaved edits.
                    if (scp80ConfigManager.Read() != null)
                    {
                        explorerViewModel.SCP80KeySetList.Clear();
                        foreach (var item in scp80ConfigManager.Read())
                        {
                            explorerViewModel.SCP80KeySetList.Add(item);
                        }

                    }
                    // Guarantees a "Manual Configuration" entry at index 0, built from default
                    // dialog values, without adding a second one when the list already starts with
                    // it.
                    if (explorerViewModel.SCP80KeySetList.Count > 0)
                    {
                        if (explorerViewModel.SCP80KeySetList[0].Name != "Manual Configuration")
                        {
                            explorerViewModel.SCP80KeySetList.Insert(0, new SCP80("Manual Configuration", new SecureChannel80DialogViewModel()));
                        }
                    }
                    else
                    {
                        explorerViewModel.SCP80KeySetList.Insert(0, new SCP80("Manual Configuration", new SecureChannel80DialogViewModel()));
                    }
                    explorerViewModel.SelectedSCP80Keyset = VelveNix.Common.ResourceManager.GetSelectedSCP80Keyset(explorerViewModel.SCP80KeySetList);
                    explorerViewModel.changeRadioButtonStatus(true, false, false, false);
                    mainWindowViewModel.ContentControlView = new ExplorerView();
                    mainWindowViewModel.ContentControlView.DataContext = explorerViewModel;
                }

            }
            else
            {
                if (mainWindowViewModel.IsUiChange || mSCP80VM.IsUiChange)
                {
                    // The dialog's own flag is copied into the main flag so both sources of edits
                    // count as unsaved.
                    if (mSCP80VM.IsUiChange)
                    {
                        mainWindowViewModel.IsUiChange = true;
                    }
                    // Unless the user turned off the prompt, leaving requires confirmation;
                    // declining keeps this screen open.
                    if (!VelveNix.Common.ResourceManager.IsDoNotPromptAgain)
                    {
                        var confirmCloseView = new ConfirmCloseView();
                        confirmCloseView.ShowDialog();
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
                    mainWindowViewModel.ContentControlView = new ConfigurationsView();
                    mainWindowViewModel.ContentControlView.DataContext = new ConfigurationsViewModel(mainWindowViewModel);
                }
            }
        }

        /// <summary>
        /// Copies the dialog fields listed below into the given model, in the reverse direction of
        /// the copy in the SelectedKeyset setter.
        /// </summary>
        private void SetValuesOfSCP80Model(ref SCP80 scp80, SecureChannel80DialogViewModel sCP80VM)
        {
            scp80.CounterMode = sCP80VM.CounterMode;
            scp80.PORStatus = sCP80VM.PORStatus;
            scp80.PORSecurity = sCP80VM.PORSecurity;
            scp80.PORResponseMessageTypeDeliver = sCP80VM.PORResponseMessageTypeDeliver;
            scp80.PORResponseMessageType = sCP80VM.PORResponseMessageType;
            scp80.CipherMode = sCP80VM.CipherMode;
            scp80.KICAlgoMode = sCP80VM.KICAlgoMode;
            scp80.KICAlgoKeyIndex = sCP80VM.KICAlgoKeyIndex;
            scp80.IntegrityMode = sCP80VM.IntegrityMode;
            scp80.KIDAlgoMode = sCP80VM.KIDAlgoMode;
            scp80.KIDAlgokeyIndex = sCP80VM.KIDAlgokeyIndex;
            scp80.MACLengthMode = sCP80VM.MACLengthMode;
            scp80.CRCMode = sCP80VM.CRCMode;
            scp80.KeyLengthKIC = sCP80VM.KeyLengthKIC;
            scp80.KeyLengthKID = sCP80VM.KeyLengthKID;
            scp80.KeyKIC = sCP80VM.KeyKIC;
            scp80.KeyKID = sCP80VM.KeyKID;
            scp80.TAR = sCP80VM.TAR;
            scp80.TxtKICLength = sCP80VM.TxtKICLength;
            scp80.TxtKIDLength = sCP80VM.TxtKIDLength;
            scp80.SPI = sCP80VM.SPI;
            scp80.KIC = sCP80VM.KIC;
            scp80.KID = sCP80VM.KID;
        }

        /// <summary>
        /// Collects every problem before showing anything, so the user sees all messages in one
        /// error box. The name is checked first, then the dialog view model adds its own checks
        /// through the shared builder and may clear valid.
        /// </summary>
        private bool ValidateFields()
        {
            string errorMessage = string.Empty;
            StringBuilder sb = new StringBuilder();
            bool valid = true;
            // Trim makes a name of only spaces count as empty.
            if (string.IsNullOrEmpty(mName.Trim()))
            {
                sb.AppendLine("Please enter Name.");
                valid = false;
            }
            SCP80VM.ValidateFields(ref valid, ref sb);
            if (sb.Length > 0)
            {
                ServiceLocator.ShowError(sb.ToString());
            }
            return valid;
        }

        /// <summary>
        /// Returns the binding error for one property. Only "Name" is checked, and an empty string
        /// means no error.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            string error = "";
            if (propertyName == "Name")
            {
                if (string.IsNullOrEmpty(mName.Trim()))
                    error = "Name is required";
            }
            return error;
        }
    }
}
