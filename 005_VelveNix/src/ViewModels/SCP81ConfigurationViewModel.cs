/*
 * Backs the page that edits stored SCP81 keysets. LoadKeysets reads them from
 * SCP81ConfigurationManager into a dictionary keyed by name. Choosing one through SelectedKeyset
 * copies its fields into the child SecureChannel81DialogViewModel and its nested SCP80VM. Save
 * adds or updates by a case-insensitive name match, writes the whole set, clears the form and
 * reloads; Delete removes the entry and writes the set; Import and Export move a single keyset
 * through a .ks file. IsUiChange dirty flags on the main and child view models are reset after
 * each programmatic fill, so GoBack prompts only after the user edits something.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using VelveNix.ViewModel;
using VelveNix.ViewModel.Base;
using Prism.Commands;
using VelveNix.Service;
using System.Windows.Input;
using VelveNix.Views;
using VelveNix.Common;
using VelveNix.Common.Controls;
using VelveNix.Exceptions;
using VelveNix.Models.Configurations;
using System.Windows.Forms;

namespace VelveNix.ViewModels
{
    public class SCP81ConfigurationViewModel : BaseViewModel
    {
        #region Members
        /// <summary>
        /// Child view model that holds every channel field shown on the page; its SCP80VM carries
        /// the security parameters copied to and from each SCP81.
        /// </summary>
        private SecureChannel81DialogViewModel mSCP81VM;
        /// <summary>
        /// Host view model, used to swap the displayed view and to hold the page-level IsUiChange
        /// dirty flag.
        /// </summary>
        MainWindowViewModel mainWindowViewModel;
        private ICommand mGoBackCommand;
        #endregion //Members

        #region Attributes
        public DelegateCommand ExportCommand
        {
            get;
            set;
        }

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

        #endregion //Attributes

        #region Properties

        public ICommand GoBackCommand
        {
            // Created on first read and reused afterwards; its can-execute check always returns
            // true.
            get { return mGoBackCommand ?? (mGoBackCommand = new DelegateCommand(ExecuteGoBackCommand, CanExecuteGoBackCommand)); }
        }

        private string mName = "";
        private string m_SelectedKeyset = "";
        /// <summary>
        /// Keyed by keyset name with the default case-sensitive comparer. Save and Delete change a
        /// copy and then assign it, so the Keysets setter sees a new instance and notifies
        /// bindings.
        /// </summary>
        private Dictionary<string, SCP81> m_Keysets = new Dictionary<string, SCP81>();


        /// <summary>
        /// The first collection passed to the constructor, if any. When it is non-null, GoBack
        /// returns to the loader view rather than the configurations view.
        /// </summary>
        ObservableCollection<object> TreeObject;
       
        #endregion Properties

        #region CTor

        public SCP81ConfigurationViewModel(MainWindowViewModel mainWindowViewModel, params ObservableCollection<object>[] treeview)
        {
            this.mainWindowViewModel = mainWindowViewModel;
            mSCP81VM = new SecureChannel81DialogViewModel();
            this.ExportCommand = new DelegateCommand(DoExport);
            this.ImportCommand = new DelegateCommand(DoImport);
            this.SaveCommand = new DelegateCommand(DoSave);
            this.ClearCommand = new DelegateCommand(DoClear);
            this.DeleteCommand = new DelegateCommand(DoDelete, CanDoDelete);

            LoadKeysets();

          
            
            // The params array may be empty; only the first collection is kept and any others are
            // ignored.
            if (treeview.Count() > 0)
            {
                TreeObject = treeview[0];

            }

            // Clears the dirty flags after setup, so opening the page does not count as an unsaved
            // change.
            mainWindowViewModel.IsUiChange = false;
            mSCP81VM.IsUiChange = false;
            mSCP81VM.SCP80VM.isChanged = true;
        }

        #endregion //CTor

        #region ViewModels

        public SecureChannel81DialogViewModel SCP81VM
        {
            get
            {
                return mSCP81VM;
            }
            set
            {
                mSCP81VM = value;
                OnPropertyChanged("SCP81VM");
            }
        }

        #endregion //ViewModels

        #region Other Properties

        public string Name
        {
            get { return mName; }
            set
            {
                // Only a real change marks the page dirty. This is why code that assigns Name,
                // such as SelectedKeyset or ClearFields, resets IsUiChange afterwards.
                if (value != mName)
                {
                    SetProperty(ref mName, value, "Name");
                    OnPropertyChanged("Name");
                    mainWindowViewModel.IsUiChange = true;
                }
            }
        }

        public string SelectedKeyset
        {
            get { return m_SelectedKeyset; }
            set
            {
                // A null value only clears the selection and leaves the fields as they are;
                // ClearFields and DoImport rely on this. A name that is not in Keysets makes the
                // indexer throw KeyNotFoundException.
                if (value != null)
                {
                    // The same field-by-field copy appears in DoImport, so a field added to SCP81
                    // has to be copied in both places to show up on the page.
                    SCP81 scp81 = Keysets[value];
                    Name = scp81.Name;
                    SCP81VM.SCP80VM.CounterMode = scp81.CounterMode;
                    SCP81VM.SCP80VM.PORStatus = scp81.PORStatus;
                    SCP81VM.SCP80VM.PORSecurity = scp81.PORSecurity;
                    SCP81VM.SCP80VM.PORResponseMessageTypeDeliver = scp81.PORResponseMessageTypeDeliver;
                    SCP81VM.SCP80VM.PORResponseMessageType = scp81.PORResponseMessageType;
                    SCP81VM.SCP80VM.CipherMode = scp81.CipherMode;
                    SCP81VM.SCP80VM.KICAlgoMode = scp81.KICAlgoMode;
                    SCP81VM.SCP80VM.KICAlgoKeyIndex = scp81.KICAlgoKeyIndex;
                    SCP81VM.SCP80VM.IntegrityMode = scp81.IntegrityMode;
                    SCP81VM.SCP80VM.KIDAlgoMode = scp81.KIDAlgoMode;
                    SCP81VM.SCP80VM.KIDAlgokeyIndex = scp81.KIDAlgokeyIndex;
                    SCP81VM.SCP80VM.MACLengthMode = scp81.MACLengthMode;
                    SCP81VM.SCP80VM.CRCMode = scp81.CRCMode;
                    SCP81VM.SCP80VM.KeyLengthKIC = scp81.KeyLengthKIC;
                    SCP81VM.SCP80VM.KeyLengthKID = scp81.KeyLengthKID;
                    SCP81VM.SCP80VM.KIC = scp81.KIC;
                    SCP81VM.SCP80VM.KID = scp81.KID;
                    SCP81VM.SCP80VM.TAR = scp81.TAR;
                    SCP81VM.SCP80VM.TxtKICLength = scp81.TxtKICLength;
                    SCP81VM.SCP80VM.TxtKIDLength = scp81.TxtKIDLength;
                    SCP81VM.SCP80VM.SPI = scp81.SPI;
                    SCP81VM.SCP80VM.KeyKIC = scp81.KeyKIC;
                    SCP81VM.SCP80VM.KeyKID = scp81.KeyKID;
                    SCP81VM.SCP80VM.CommandDataFormat = scp81.CommandDataFormat;
                    SCP81VM.BearerDescriptionType = scp81.BearerDescriptionType;
                    SCP81VM.TransportProtocolType = scp81.TransportProtocolType;
                    SCP81VM.IPType = scp81.IPType;
                    SCP81VM.BearerDescriptionParameter = scp81.BearerDescriptionParameter;
                    SCP81VM.BearerParameterMaxLength = scp81.BearerParameterMaxLength;
                    SCP81VM.BufferSize = scp81.BufferSize;
                    SCP81VM.NetworkAccessName = scp81.NetworkAccessName;
                    SCP81VM.PortNumber = scp81.PortNumber;
                    SCP81VM.IpAddress = scp81.IpAddress;
                    SCP81VM.UserLogin = scp81.UserLogin;
                    SCP81VM.Password = scp81.Password;
                    SCP81VM.PSKIdentity = scp81.PSKIdentity;
                    SCP81VM.PSKTLSKey = scp81.PSKTLSKey;
                    SCP81VM.KeyVersion = scp81.KeyVersion;
                    SCP81VM.AdminHost = scp81.AdminHost;
                    SCP81VM.AdminURI = scp81.AdminURI;
                    SCP81VM.AgentID = scp81.AgentID;
                    SCP81VM.CipherSuites = scp81.CipherSuites;
                    SCP81VM.ChannelID = scp81.ChannelID;
                    SCP81VM.TargetApplicationAID = scp81.TargetApplicationAID;
                }
                SetProperty(ref m_SelectedKeyset, value, "SelectedKeyset");
                OnPropertyChanged("SelectedKeyset");
                // Delete's enabled state depends on the selection, so it is re-queried on every
                // change.
                DeleteCommand.RaiseCanExecuteChanged();
                // Assigning Name above set the dirty flag, so the flags are cleared again; loading
                // a stored keyset is not a user edit.
                mainWindowViewModel.IsUiChange = false;
        		mSCP81VM.IsUiChange = false;
            }
        }
        public Dictionary<string, SCP81> Keysets
        {
            get { return m_Keysets; }
            set
            {
                SetProperty(ref m_Keysets, value, "Keysets");
                OnPropertyChanged("Keysets");
            }
        }
        #endregion //Other Properties

        #region Command Methods

        /// <summary>
        /// Replaces Keysets with a fresh dictionary built from storage. A null list leaves the
        /// current dictionary as it is, and two stored keysets with exactly the same name make Add
        /// throw ArgumentException.
        /// </summary>
        void LoadKeysets()
        {
            SCP81ConfigurationManager manager = new SCP81ConfigurationManager();
            List<SCP81> list = manager.Read();
            if (list != null)
            {
                Dictionary<string, SCP81> keysets = new Dictionary<string, SCP81>();
                foreach (SCP81 scp81 in list)
                {
                    keysets.Add(scp81.Name, scp81);
                }

                Keysets = keysets;
            }
        }

        void DoExport()
        {
            // ValidateFields has already shown the reasons when this returns.
            if (!ValidateFields())
                return;

            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog.Title = "Export Configuration";
            saveFileDialog.Filter = "Keyset (.ks) | *.ks";
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                // Builds the keyset from what is currently on screen, whether or not it matches a
                // stored keyset.
                SCP81 scp81 = new SCP81(Name, SCP81VM);

                SCP81ConfigurationManager manager = new SCP81ConfigurationManager();
                try
                {
                    // Only SerializeDeserializeException is caught and reported; other exceptions
                    // from Export propagate.
                    manager.Export(saveFileDialog.FileName, scp81);
                }
                catch (SerializeDeserializeException)
                {

                    ServiceLocator.ShowError("Some problem occured in exporting the Configuration file.");

                }
            }
        }

        void DoImport()
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Title = "Import Configuration";
            openFileDialog.Filter = "Keyset (.ks) | *.ks";
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                // Drops the selection first, so the imported values are not tied to a stored
                // keyset. The import is added to Keysets only if the user saves it afterwards.
                SelectedKeyset = null;
                SCP81ConfigurationManager manager = new SCP81ConfigurationManager();
                try
                {
                    SCP81 scp81 = manager.Import(openFileDialog.FileName);
                    // A null result from Import leaves the current fields unchanged.
                    if (scp81 != null)
                    {
                        Name = scp81.Name;
                        SCP81VM.SCP80VM.CounterMode = scp81.CounterMode;
                        SCP81VM.SCP80VM.PORStatus = scp81.PORStatus;
                        SCP81VM.SCP80VM.PORSecurity = scp81.PORSecurity;
                        SCP81VM.SCP80VM.PORResponseMessageTypeDeliver = scp81.PORResponseMessageTypeDeliver;
                        SCP81VM.SCP80VM.PORResponseMessageType = scp81.PORResponseMessageType;
                        SCP81VM.SCP80VM.CipherMode = scp81.CipherMode;
                        SCP81VM.SCP80VM.KICAlgoMode = scp81.KICAlgoMode;
                        SCP81VM.SCP80VM.KICAlgoKeyIndex = scp81.KICAlgoKeyIndex;
                        SCP81VM.SCP80VM.IntegrityMode = scp81.IntegrityMode;
                        SCP81VM.SCP80VM.KIDAlgoMode = scp81.KIDAlgoMode;
                        SCP81VM.SCP80VM.KIDAlgokeyIndex = scp81.KIDAlgokeyIndex;
                        SCP81VM.SCP80VM.MACLengthMode = scp81.MACLengthMode;
                        SCP81VM.SCP80VM.CRCMode = scp81.CRCMode;
                        SCP81VM.SCP80VM.KeyLengthKIC = scp81.KeyLengthKIC;
                        SCP81VM.SCP80VM.KeyLengthKID = scp81.KeyLengthKID;
                        SCP81VM.SCP80VM.KIC = scp81.KIC;
                        SCP81VM.SCP80VM.KID = scp81.KID;
                        SCP81VM.SCP80VM.TAR = scp81.TAR;
                        SCP81VM.SCP80VM.TxtKICLength = scp81.TxtKICLength;
                        SCP81VM.SCP80VM.TxtKIDLength = scp81.TxtKIDLength;
                        SCP81VM.SCP80VM.SPI = scp81.SPI;
                        SCP81VM.SCP80VM.KeyKIC = scp81.KeyKIC;
                        SCP81VM.SCP80VM.KeyKID = scp81.KeyKID;
                        SCP81VM.SCP80VM.CommandDataFormat = scp81.CommandDataFormat;
                        SCP81VM.BearerDescriptionType = scp81.BearerDescriptionType;
                        SCP81VM.TransportProtocolType = scp81.TransportProtocolType;
                        SCP81VM.IPType = scp81.IPType;
                        SCP81VM.BearerDescriptionParameter = scp81.BearerDescriptionParameter;
                        SCP81VM.BearerParameterMaxLength = scp81.BearerParameterMaxLength;
                        SCP81VM.BufferSize = scp81.BufferSize;
                        SCP81VM.NetworkAccessName = scp81.NetworkAccessName;
                        SCP81VM.PortNumber = scp81.PortNumber;
                        SCP81VM.IpAddress = scp81.IpAddress;
                        SCP81VM.UserLogin = scp81.UserLogin;
                        SCP81VM.Password = scp81.Password;
                        SCP81VM.PSKIdentity = scp81.PSKIdentity;
                        SCP81VM.PSKTLSKey = scp81.PSKTLSKey;
                        SCP81VM.KeyVersion = scp81.KeyVersion;
                        SCP81VM.AdminHost = scp81.AdminHost;
                        SCP81VM.AdminURI = scp81.AdminURI;
                        SCP81VM.AgentID = scp81.AgentID;
                        SCP81VM.CipherSuites = scp81.CipherSuites;
                        SCP81VM.ChannelID = scp81.ChannelID;
                        SCP81VM.TargetApplicationAID = scp81.TargetApplicationAID;
                    }

                }
                catch (SerializeDeserializeException)
                {
                    mainWindowViewModel.IsUiChange = false;
                    ServiceLocator.ShowError("Some problem occured in importing the Configuration file" + Environment.NewLine + "File is not in correct format.");

                }

            }
              
                  // Runs on every path, including a cancelled dialog, because the assignments
                  // above go through setters that mark the page dirty.
                  mainWindowViewModel.IsUiChange = false;
                  mSCP81VM.IsUiChange = false;
        }

        /// <summary>
        /// Takes one of two paths. For a new name, it adds the keyset, writes and reports. For a
        /// name that matches an existing key ignoring case, it asks before replacing. Both paths
        /// clear the form, and LoadKeysets then re-reads storage. A failed write returns early and
        /// skips that reload.
        /// </summary>
        void DoSave()
        {
            if (!ValidateFields())
                return;

            // Case-insensitive check: with "Lab" stored, entering "LAB" goes to the update branch
            // rather than adding a second entry.
            if (!Keysets.Keys.Any(x => x.ToString().ToUpper() == mName.ToUpper()))
            {
                Dictionary<string, SCP81> dict = Keysets.ToDictionary(item => item.Key, item => item.Value);
                dict.Add(mName, new SCP81(Name, SCP81VM));
                Keysets = dict;
                // Selecting the new entry raises Delete's can-execute change and resets the dirty
                // flags; the values copied back are the ones that were just saved.
                SelectedKeyset = mName;
                OnPropertyChanged("SelectedKeyset");

                try
                {
                    SaveConfigurations();
                    ServiceLocator.ShowMessage("Configuration is saved successfully.");


                }
                catch (SerializeDeserializeException)
                {
                    ServiceLocator.ShowError("Some problem occured in saving the Configuration.");
                    return;

                }

                finally
                {
                    // The finally block runs even when the catch returns, so the fields are
                    // cleared after a failed write as well.
                    ClearFields();

                }

            }
            else
            {
                if (ServiceLocator.ShowQuestion("Do you want to update existing Configuration?") == DialogResult.Yes)
                {
                    // Takes the stored key's casing, e.g. "LAB" becomes "Lab", so the indexer
                    // replaces the entry instead of adding one. It writes the field directly, so
                    // no change notification fires and the dirty flag is not touched.
                    mName = Keysets.Keys.FirstOrDefault(x => x.ToUpper() == mName.ToUpper());
                    Keysets[mName] = new SCP81(Name, SCP81VM);
                    try
                    {
                        SaveConfigurations();
                        ServiceLocator.ShowMessage("Configuration is updated successfully.");
                    }
                    catch (SerializeDeserializeException)
                    {
                        ServiceLocator.ShowError("Some problem occured in updating the Configuration.");
                        return;
                    }

                    finally
                    {
                        ClearFields();
                    }

                }
            }

            // Reached after a successful write or when the user declines the update, so the
            // dictionary matches what storage holds.
            try
            {
                LoadKeysets();
            }
            catch (SerializeDeserializeException)
            {
                ServiceLocator.ShowError("Some problem occured in loading the Configuration.");
            }
        }



        /// <summary>
        /// Works only when the selection names a stored keyset. The initial selection is an empty
        /// string, not null, so Delete can be enabled before anything is chosen; the ContainsKey
        /// check is what stops it then.
        /// </summary>
        void DoDelete()
        {
            if (SelectedKeyset != null && Keysets.ContainsKey(SelectedKeyset))
            {
                if (ServiceLocator.ShowQuestion("Do you want to delete selected Configuration?") == DialogResult.Yes)
                {
                    Dictionary<string, SCP81> dict = Keysets.ToDictionary(item => item.Key, item => item.Value);
                    dict.Remove(SelectedKeyset);

                    // The keyset is removed in memory before the write. If the write fails, it
                    // stays removed in memory, and the form is not cleared because the catch
                    // returns.
                    Keysets = dict;

                    try
                    {
                        SaveConfigurations();
                        ServiceLocator.ShowMessage("Configuration is deleted successfully.");

                    }
                    catch (SerializeDeserializeException)
                    {
                        ServiceLocator.ShowError("Some problem occured in deleting the Configuration.");
                        return;

                    }

                    OnPropertyChanged("Keysets");
                    ClearFields();
                }
            }
        }

        /// <summary>
        /// Can-execute check for DeleteCommand, re-evaluated through RaiseCanExecuteChanged in the
        /// SelectedKeyset setter.
        /// </summary>
        bool CanDoDelete()
        {
            return (SelectedKeyset != null);
        }

        /// <summary>
        /// Writes every keyset on each save, update or delete, in the dictionary's enumeration
        /// order, rather than writing only the changed entry.
        /// </summary>
        void SaveConfigurations()
        {
            SCP81ConfigurationManager manager = new SCP81ConfigurationManager();
            List<SCP81> list = Keysets.Values.ToList();
            manager.Save(list);
        }

        /// <summary>
        /// The order matters: Name and the child values are emptied first, and the selection is set
        /// to null last, because a null selection copies nothing. The flags are then reset, since
        /// clearing Name through its setter marks the page dirty.
        /// </summary>
        void ClearFields()
        {
            Name = String.Empty;
            SCP81VM.ClearValues();
            SelectedKeyset = null;
            mainWindowViewModel.IsUiChange = false;
            mSCP81VM.IsUiChange = false;
        }

        void DoClear()
        {
            ClearFields();
        }

        private bool CanExecuteGoBackCommand()
        {
            return true;
        }
        /// <summary>
        /// Chooses where to go back to. A loader tree means the loader view is rebuilt; an
        /// ExplorerViewModel in the current view's Tag means the explorer view, with a refreshed
        /// keyset list; unsaved edits mean a confirmation prompt first; otherwise it goes straight
        /// to the configurations view.
        /// </summary>
        private void ExecuteGoBackCommand()
        {
            if (TreeObject != null)
            {
                mainWindowViewModel.ContentControlView = new LoaderView();
                mainWindowViewModel.ContentControlView.DataContext = new LoaderViewModel(mainWindowViewModel, TreeObject);
                // Carries the loader's file name over to the rebuilt loader view model, so the
                // loaded file still shows.
                if (!string.IsNullOrEmpty(mainWindowViewModel.LoaderFileName))
                {
                    ((LoaderViewModel)mainWindowViewModel.ContentControlView.DataContext).FileName = mainWindowViewModel.LoaderFileName;
                }
            }
            // in case "Back" button is pressed in SCP81 configuration page..
            else if (mainWindowViewModel.ContentControlView.Tag != null)
            {
                // Tag is expected to be an ExplorerViewModel; this direct cast throws
                // InvalidCastException if it holds anything else.
                string s = ((ExplorerViewModel)mainWindowViewModel.ContentControlView.Tag).ViewName.ToString();
                ExplorerViewModel GObj =
                                mainWindowViewModel.ContentControlView.Tag as ExplorerViewModel;
                if (s == "ExplorerView")
                {
                    SCP81ConfigurationManager manager = new SCP81ConfigurationManager();
                    // Storage is read here and again in the loop, so the list shown is from the
                    // second read.
                    if (manager.Read() != null)
                    {
                        GObj.SCP81KeySetList.Clear();

                        foreach (SCP81 keyset1 in manager.Read())
                        {
                            GObj.SCP81KeySetList.Add(keyset1);
                        }
                    }

                    // The manual entry is always put at index 0, ahead of the stored keysets,
                    // before the selection is restored through ResourceManager.
                    GObj.SCP81KeySetList.Insert(0, new SCP81("Manual Configuration", new SecureChannel81DialogViewModel()));
                    GObj.SelectedSCP81Keyset = ResourceManager.GetSelectedSCP81Keyset(GObj.SCP81KeySetList);
                    GObj.changeRadioButtonStatus(false, true, false, false);

                    mainWindowViewModel.ContentControlView = new ExplorerView();
                    mainWindowViewModel.ContentControlView.DataContext = GObj;

                }
            }

            else if (mainWindowViewModel.IsUiChange || mSCP81VM.IsUiChange || mSCP81VM.SCP80VM.IsUiChange)
            {
                // Moves child-level edits up into the page flag before the prompt is decided.
                if (mSCP81VM.IsUiChange || mSCP81VM.SCP80VM.IsUiChange)
                    mainWindowViewModel.IsUiChange = true;

                if (!ResourceManager.IsDoNotPromptAgain)
                {
                    VelveNix.Views.ConfirmCloseView confirmCloseView = new VelveNix.Views.ConfirmCloseView();
                    confirmCloseView.ShowDialog();
                    // ConfirmClose is a static value read after the modal dialog closes; when it
                    // is false the page stays as it is.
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

        #endregion //Command Methods

        #region Validation Methods

        /// <summary>
        /// Collects every message in one builder, both the name check here and the child view
        /// model's checks, and shows them in a single error box. The result is false if any check
        /// failed.
        /// </summary>
        private bool ValidateFields()
        {
            StringBuilder builder = new StringBuilder();
            bool result = true;
            if (String.IsNullOrEmpty(mName.Trim()))
            {
                builder.AppendLine("Please enter Name.");
                result = false;
            }

            SCP81VM.ValidateFields(ref result, ref builder);
           
            if (builder.Length > 0)
            {
                ServiceLocator.ShowError(builder.ToString());
            }
            return result;
        }

        /// <summary>
        /// Per-property validation used by the base view model; only Name is checked, and an empty
        /// string means no error.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            String errMessage = "";

            if (propertyName == "Name")
            {
                    if (String.IsNullOrEmpty(mName.Trim()))
                    {
                        errMessage = "Name is required";
                    }
            }

            return errMessage;
        }

        #endregion
    }


}
