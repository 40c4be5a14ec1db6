/*
 * Edits a contactless configuration as a tree of nodes inside a dialog, keeps the parameter
 * strings held by the shared LoaderAppletViewModel in step with it, and loads or saves the tree as
 * XML. The constructor registers those strings under constant keys, builds or deep-clones the tree
 * and selects its root. After that, a selection change replaces the editor view with a fresh view
 * model, whose property changes are copied back into the selected node. Add, move, cut, copy and
 * paste work on the tree through parent lookups and a parent-to-child type map, with one clipboard
 * field shared between the edit commands. OK and Check Consistency run the same recursive
 * validator into one shared message buffer; OK then concatenates the string pieces and closes,
 * import rebuilds the whole tree from a schema-checked file, and export writes it back out element
 * by element.
 */
using VelveNix.Common;
using VelveNix.Contactless.Models;
using VelveNix.Contactless.Views;
using VelveNix.Enums;
using VelveNix.Exceptions;
using VelveNix.Service;
using VelveNix.ViewModel.Base;
using VelveNix.ViewModels;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Xml;

namespace VelveNix.Contactless.ViewModels
{
    /// <summary>
    /// Holds the node tree in ContactlessItems, the current selection, the editor element in
    /// ContentControlView, the menu flags that are recomputed on selection and after edits, and the
    /// dialog outcome in DialogResult. Change notification comes from BaseViewModel through
    /// OnPropertyChanged and SetProperty.
    /// </summary>
    public class ContactlessConfigurationsViewModel : BaseViewModel
    {
        #region Variable Declarations
        /// <summary>
        /// Receives the node reported as selected and forwards it to DoSelectedItemChanged, which
        /// rebuilds the editor and the menu flags. The constructor calls that handler directly
        /// once, for the initial root selection.
        /// </summary>
        public DelegateCommand<object> SelectedItemChangedCommand { get; set; }
        /// <summary>
        /// The parameter is the kind of child to create under the selected container. A null value
        /// adds nothing, because GetNewContactlessItem returns null for it and DoAdd stops.
        /// </summary>
        public DelegateCommand<ContactlessItemType?> AddCommand { get; set; }
        /// <summary>
        /// Moves the selected node within its parent's list. DoMove itself refuses only the root;
        /// the group nodes are kept in place because the move flags are false for them.
        /// </summary>
        public DelegateCommand<MoveType?> MoveCommand { get; set; }
        /// <summary>
        /// Delete, cut, copy or paste on the selected node. DoEdit refuses the first three for the
        /// root and the three group nodes, and it refreshes the menu flags after every edit.
        /// </summary>
        public DelegateCommand<EditType?> EditCommand { get; set; }
        /// <summary>
        /// Import and export are enabled only while the root is selected, but both act on the whole
        /// tree whatever the selection is.
        /// </summary>
        public DelegateCommand ImportCommand { get; set; }
        public DelegateCommand ExportCommand { get; set; }
        /// <summary>
        /// Runs the same validator as OK, but leaves the dialog open and reports success instead of
        /// closing.
        /// </summary>
        public DelegateCommand CheckConsistencyCommand { get; set; }
        /// <summary>
        /// Backing field of ContactlessItems. The constructor casts element 0 to
        /// ContactlessItemRoot, so the first element is expected to be the root node. Import
        /// replaces the whole collection.
        /// </summary>
        public ObservableCollection<Object> m_ContactlessItems = new ObservableCollection<Object>();
        /// <summary>
        /// Visibility of the child entries in the Add menu. The three protocol entries appear while
        /// a protocol-parameters node is selected, and the three list entries appear while a
        /// user-interaction node is selected.
        /// </summary>
        private bool m_Is_Contactless_Protocol_Profiles_Visible;
        private bool m_Is_Protocol_Parameters_For_Type_A_Visible;
        private bool m_Is_Protocol_Parameters_For_Type_B_Visible;
        private bool m_Is_Group_Authorization_List_Visible;
        private bool m_Is_CREL_List_Visible;
        private bool m_Is_Policy_Restricted_Applications_Visible;
        /// <summary>
        /// The node most recently passed to DoSelectedItemChanged. The add, move and edit handlers
        /// act on it, and right after a delete or cut it still refers to the node that was removed.
        /// </summary>
        private Object m_SelectedContactlessItem;
        /// <summary>
        /// Clipboard shared by cut, copy and paste. It holds a reference, not a copy, and paste
        /// deep-clones it each time. One copy can therefore be pasted repeatedly, and edits made to
        /// the copied node before pasting appear in the pasted clone.
        /// </summary>
        private Object m_CopiedContactlessItem;
        private bool m_IsAddEnabeled;
        /// <summary>
        /// Whether a profile, a Type A entry or a Type B entry may be added. EnableDisableMenuItems
        /// recomputes these from the existing children only while a protocol-parameters node is
        /// selected, and leaves them unchanged otherwise.
        /// </summary>
        private bool m_Is_Contactless_Protocol_Profiles_Enabled;
        private bool m_Is_Protocol_Parameters_Type_A_Enabled;
        private bool m_Is_Protocol_Parameters_Type_B_Enabled;
        /// <summary>
        /// The move, delete, cut and copy flags share one rule: true for the six leaf kinds, false
        /// for the root and the groups.
        /// </summary>
        private bool m_IsMoveFirstEnabled;
        private bool m_IsMoveUpEnabeled;
        private bool m_IsMoveDownEnabeled;
        private bool m_IsMoveLastEnabeled;
        private bool m_IsDeleteEnabeled;
        private bool m_IsCutEnabeled;
        private bool m_IsCopyEnabeled;
        /// <summary>
        /// True when the clipboard's kind is an allowed child of the selected node's kind, and the
        /// profile/Type A/Type B mix rules in GetIsValidPaste permit it.
        /// </summary>
        private bool m_IsPasteEnabeled;
        /// <summary>
        /// Import, export and consistency check are switched together, and are true only while the
        /// root is selected.
        /// </summary>
        private bool m_IsImportEnabeled;
        private bool m_IsExportEnabeled;
        private bool m_IsCheckConsistencyEnabled;
        /// <summary>
        /// Shared buffer for validation messages, one line per failed rule. ExecuteOkCommand and
        /// DoCheckConsistency clear it before walking the tree, so it holds the messages of a
        /// single run.
        /// </summary>
        StringBuilder errorMessages = new StringBuilder();
        /// <summary>
        /// Editor element for the selected node. A non-null selection recreates it, with a new view
        /// model as its DataContext.
        /// </summary>
        FrameworkElement _contentControlView;
        /// <summary>
        /// Allowed children for each container kind, filled once in the constructor by
        /// DoContactlessItemTypesMapped. GetIsValidPaste looks up the selected node's kind as the
        /// key; PasteContactlessItem looks up the paste target's kind.
        /// </summary>
        private Dictionary<ContactlessItemType, List<ContactlessItemType>> ContactlessItemTypesMappedDictionary = new Dictionary<ContactlessItemType, List<ContactlessItemType>>();
        /// <summary>
        /// Outcome of the dialog: true after OK passes validation, false after Cancel, false by
        /// default.
        /// </summary>
        private bool m_DialogResult;
        /// <summary>
        /// Owner of the composed parameter strings for the three groups and their separate pieces.
        /// This class reads and writes them directly on OK, on delete and cut, and during import.
        /// </summary>
        LoaderAppletViewModel loaderAppletViewModel;
        #endregion

        #region Constructor

        /// <summary>
        /// Requires a non-null loaderAppletViewModel. When items is given, its first element must
        /// be a ContactlessItemRoot; an empty collection, or a first element of another type, makes
        /// the root selection at the end throw. When items is null, a default tree is created.
        /// Either way the root ends up selected with its editor shown.
        /// </summary>
        public ContactlessConfigurationsViewModel(ObservableCollection<Object> items, LoaderAppletViewModel loaderAppletViewModel)
        {
            this.loaderAppletViewModel = loaderAppletViewModel;
            // Stores the values the applet's composite and piece properties hold right now under
            // constant keys in the applet's dictionary, before any edit in this dialog changes
            // them.
            loaderAppletViewModel.ContactlessConfigurationsDictionary["ContactlessProtocolParameters"] = loaderAppletViewModel.ContactlessProtocolParameters;
            loaderAppletViewModel.ContactlessConfigurationsDictionary["UserInteractionParameters"] = loaderAppletViewModel.UserInteractionParameters;
            loaderAppletViewModel.ContactlessConfigurationsDictionary["ReaderModeParameters"] = loaderAppletViewModel.ReaderModeParameters;
            loaderAppletViewModel.ContactlessConfigurationsDictionary["ContactlessProtocolParametersData"] = loaderAppletViewModel.ContactlessProtocolParametersData;
            loaderAppletViewModel.ContactlessConfigurationsDictionary["ContactlessProtocolParametersProfileStructure"] = loaderAppletViewModel.ContactlessProtocolParametersProfileStructure;
            loaderAppletViewModel.ContactlessConfigurationsDictionary["ProtocolParameterTypeA"] = loaderAppletViewModel.ProtocolParameterTypeA;
            loaderAppletViewModel.ContactlessConfigurationsDictionary["ProtocolParameterTypeB"] = loaderAppletViewModel.ProtocolParameterTypeB;
            loaderAppletViewModel.ContactlessConfigurationsDictionary["UserInteractionParametersData"] = loaderAppletViewModel.UserInteractionParametersData;
            loaderAppletViewModel.ContactlessConfigurationsDictionary["Group_Authorization_List"] = loaderAppletViewModel.Group_Authorization_List;
            loaderAppletViewModel.ContactlessConfigurationsDictionary["CREL_List"] = loaderAppletViewModel.CREL_List;
            loaderAppletViewModel.ContactlessConfigurationsDictionary["Policy_Restricted_Application"] = loaderAppletViewModel.Policy_Restricted_Application;

            // Must run before the first DoSelectedItemChanged below, because
            // EnableDisableMenuItems calls GetIsValidPaste, which reads this map. Running it a
            // second time would throw, since Dictionary.Add rejects a key that already exists.
            DoContactlessItemTypesMapped();

            if (items != null)
            {
                // The dialog edits a deep clone, so changes to nodes do not reach the caller's
                // collection. The applet's string properties, by contrast, are written in place by
                // delete, cut and import in this class.
                ContactlessItems = ResourceManager.DeepClone<ObservableCollection<Object>>(items);
            }
            else if (ContactlessItems.Count == 0)
            {
                // The field starts as a new empty collection, so a null items argument always
                // reaches this branch. It builds the default tree: a root holding the protocol,
                // user-interaction and reader-mode groups in that order, with no leaves.
                Object objectToAddRoot = GetNewContactlessItem(ContactlessItemType.Root);
                Object objectToAdd = GetNewContactlessItem(ContactlessItemType.ContactlessProtocolParameters);
                ((ContactlessItemRoot)objectToAddRoot).Items.Add(objectToAdd);
                Object objectToAddTheree = GetNewContactlessItem(ContactlessItemType.UserInteractionParameters);
                ((ContactlessItemRoot)objectToAddRoot).Items.Add(objectToAddTheree);
                Object objectToAddReactder = GetNewContactlessItem(ContactlessItemType.ReaderModeParameters);
                ((ContactlessItemRoot)objectToAddRoot).Items.Add(objectToAddReactder);
                // The root joins the collection after its three groups are attached to it.
                ContactlessItems.Add(objectToAddRoot);
            }

            // Commands are wired after the tree exists, because their handlers read
            // ContactlessItems or SelectedContactlessItem.
            SelectedItemChangedCommand = new DelegateCommand<object>(DoSelectedItemChanged);
            AddCommand = new DelegateCommand<ContactlessItemType?>(DoAdd);
            MoveCommand = new DelegateCommand<MoveType?>(DoMove);
            EditCommand = new DelegateCommand<EditType?>(DoEdit);
            ImportCommand = new DelegateCommand(DoImport);
            ExportCommand = new DelegateCommand(DoExport);
            CheckConsistencyCommand = new DelegateCommand(DoCheckConsistency);

            ((ContactlessItemRoot)(ContactlessItems[0])).IsNodeSelected = true;
            // Builds the root editor and computes the initial menu flags. The tree node was marked
            // as selected just before, so the marked node and SelectedContactlessItem agree.
            DoSelectedItemChanged(ContactlessItems[0]);

        }
        #endregion

        #region Commands

        private ICommand mOkCommand;
        /// <summary>
        /// Created on first access and cached, so every read returns the same command instance.
        /// </summary>
        public ICommand OkCommand
        {
            get { return mOkCommand ?? (mOkCommand = new RelayCommand(ExecuteOkCommand)); }
        }

        /// <summary>
        /// Stops at the first validation run that produces any message, showing the messages and
        /// keeping the dialog open. On success it rebuilds the two composite strings from their
        /// current pieces, clears the selected node's IsNodeSelected flag and closes with
        /// DialogResult true.
        /// </summary>
        private void ExecuteOkCommand()
        {
            // Removes messages left by an earlier check or OK attempt, so that only this run's
            // failures are shown.
            errorMessages.Clear();
            ContactlessValidationChecker(ContactlessItems);
            if (errorMessages.Length > 0)
            {
                ServiceLocator.ShowError(errorMessages.ToString());
                return;
            }
            // The protocol composite is the plain concatenation of data, profile structure, Type A
            // and Type B, in that order. For example, the pieces "01", "", "0203" and "" give
            // "010203". ReaderModeParameters is not recomposed here.
            loaderAppletViewModel.ContactlessProtocolParameters = loaderAppletViewModel.ContactlessProtocolParametersData +
                loaderAppletViewModel.ContactlessProtocolParametersProfileStructure + loaderAppletViewModel.ProtocolParameterTypeA +
                loaderAppletViewModel.ProtocolParameterTypeB;
            // The user-interaction composite follows the same pattern: the data piece, then the
            // group authorization, CREL and policy-restricted list strings, in that order.
            loaderAppletViewModel.UserInteractionParameters = loaderAppletViewModel.UserInteractionParametersData + loaderAppletViewModel.Group_Authorization_List +
                loaderAppletViewModel.CREL_List + loaderAppletViewModel.Policy_Restricted_Application;
            // Passing false clears IsNodeSelected on the selected node before the dialog closes.
            SelectCurrentItem(ContactlessHelper.GetContactlessItemType(SelectedContactlessItem), SelectedContactlessItem, false);
            // Set before CloseDialog, so the result is already in place when the dialog is closed.
            DialogResult = true;
            ServiceLocator.CloseDialog(this);
        }

        private ICommand mCancelCommand;
        public ICommand CancelCommand
        {
            get { return mCancelCommand ?? (mCancelCommand = new RelayCommand(ExecuteCancelCommand)); }
        }

        /// <summary>
        /// Closes with DialogResult false. The cloned tree is dropped, but this method does not
        /// restore values already written to the applet's string properties during the dialog, for
        /// example by a delete or an import.
        /// </summary>
        private void ExecuteCancelCommand()
        {
            DialogResult = false;
            ServiceLocator.CloseDialog(this);
        }

        /// <summary>
        /// Walks the tree depth first and calls the validator for each node's kind, so messages
        /// appear in tree order, with a group's own messages before those of its children. Only the
        /// root and the protocol and user-interaction groups are descended into. A kind without a
        /// case adds nothing.
        /// </summary>
        private void ContactlessValidationChecker(ObservableCollection<object> contactlessItems)
        {
            foreach (object item in contactlessItems)
            {
                switch (ContactlessHelper.GetContactlessItemType(item))
                {
                    case ContactlessItemType.Root:
                        // The root has no rules of its own; only its children are checked.
                        ContactlessValidationChecker(((ContactlessItemRoot)item).Items);
                        break;
                    case ContactlessItemType.ContactlessProtocolParameters:
                        ValidateContactlessProtocolParameters((ContactlessItemProtocolParameters)item);
                        ContactlessValidationChecker(((ContactlessItemProtocolParameters)item).Items);
                        break;
                    case ContactlessItemType.UserInteractionParameters:
                        ValidateUserInteractionParameters((ContactlessItemUserInteractionParameters)item);
                        ContactlessValidationChecker(((ContactlessItemUserInteractionParameters)item).Items);
                        break;
                    case ContactlessItemType.ReaderModeParameters:
                        ValidateReaderModeParameters((ContactlessItemReaderModeParameters)item);
                        break;
                    case ContactlessItemType.ContactlessProtocolProfiles:
                        ValidateContactlessProtocolProfiles((ContactlessItemProtocolProfiles)item);
                        break;
                    case ContactlessItemType.ProtocolParametersForTypeA:
                        ValidateProtocolParametersForTypeA((ContactlessItemProtocolParametersTypeA)item);
                        break;
                    case ContactlessItemType.ProtocolParametersForTypeB:
                        ValidateProtocolParametersForTypeB((ContactlessItemProtocolParametersTypeB)item);
                        break;
                    case ContactlessItemType.GroupAuthorizationList:
                        ValidateGroupAuthorizationList((ContactlessItemGroupAuthorizationList)item);
                        break;
                    case ContactlessItemType.CRELList:
                        ValidateCRELList((ContactlessItemCRELList)item);
                        break;
                    case ContactlessItemType.PolicyRestrictedApplications:
                        ValidatePolicyRestrictedApplications((ContactlessItemPolicyRestrictedApplications)item);
                        break;
                }
            }
        }

        /// <summary>
        /// The algorithm identifier and parameter must be given together. Example: identifier None
        /// with parameter "0A0B" reports a missing identifier, and an identifier with parameter
        /// "0A0" reports the byte-format rule. The first test fires only for an even, non-empty
        /// parameter.
        /// </summary>
        private void ValidateContactlessProtocolParameters(ContactlessItemProtocolParameters item)
        {
            if (!string.IsNullOrEmpty(item.AlgorithmParameter) && item.AlgorithmParameter.Length % 2 == 0 && item.AlgorithmIdentifier == AlgoIdentifier.None)
            {
                errorMessages.AppendLine("Contactless Protocal Parameters: Algorithm Identifier is required.");
            }
            // With an identifier chosen, an empty parameter is reported as required; otherwise its
            // character count must be even.
            if (item.AlgorithmIdentifier != AlgoIdentifier.None)
            {
                if (item.AlgorithmIdentifier != AlgoIdentifier.None && string.IsNullOrEmpty(item.AlgorithmParameter))
                {
                    errorMessages.AppendLine("Contactless Protocal Parameters: Algorithm Parameter is required.");
                }
                else if (item.AlgorithmParameter.Length % 2 != 0)
                {
                    errorMessages.AppendLine("Contactless Protocal Parameters: Algorithm Parameter should be in byte format.");
                }
            }
            // Optional, but when present it must hold whole bytes, meaning an even character
            // count.
            if (!string.IsNullOrEmpty(item.CommunicationInterfaceAccess) && item.CommunicationInterfaceAccess.Length % 2 != 0)
            {
                errorMessages.AppendLine("Contactless Protocal Parameters: Communication Interface Access should be in byte format");
            }
        }

        /// <summary>
        /// Most free-text fields here are optional, but when present they must have an even
        /// character count. Two further rules apply: a chosen display-message format requires
        /// content, and a head application must have at least 10 characters, the 5 bytes of the
        /// message, before its evenness is checked.
        /// </summary>
        private void ValidateUserInteractionParameters(ContactlessItemUserInteractionParameters item)
        {
            if (!string.IsNullOrEmpty(item.UniformResourceLocator) && item.UniformResourceLocator.Length % 2 != 0)
            {
                errorMessages.AppendLine("User Interaction Parameters: Uniform Resource Locator should be in byte format.");
            }
            if (!string.IsNullOrEmpty(item.ApplicationImage) && item.ApplicationImage.Length % 2 != 0)
            {
                errorMessages.AppendLine("User Interaction Parameters: Application Image should be in byte format.");
            }
            if (!string.IsNullOrEmpty(item.ImageEncodingFormat) && item.ImageEncodingFormat.Length % 2 != 0)
            {
                errorMessages.AppendLine("User Interaction Parameters: Image Encoding Format should be in byte format.");
            }
            // Content is checked only when a format is chosen; with format None any content passes
            // here.
            if (item.DisplayMessage != DisplayMessageType.None)
            {
                if (string.IsNullOrEmpty(item.DisplayMessageContent))
                {
                    errorMessages.AppendLine("User Interaction Parameters: Display Message Content is required.");
                }
                else if (item.DisplayMessageContent.Length % 2 != 0)
                {
                    errorMessages.AppendLine("User Interaction Parameters: Display Message Contant should be in byte format.");
                }
            }
            if (!string.IsNullOrEmpty(item.HeadApplication))
            {
                // Length is tested before evenness. "A0000001" (8 characters) reports the minimum;
                // an 11-character value passes the minimum and then fails the even-count check.
                if (item.HeadApplication.Length < 10)
                {
                    errorMessages.AppendLine("User Interaction Parameters: Head Application should not be less than 5 bytes.");
                }
                else if (item.HeadApplication.Length % 2 != 0)
                {
                    errorMessages.AppendLine("User Interaction Parameters: Head Application should be in byte format.");
                }
            }
            if (!string.IsNullOrEmpty(item.ApplicationDiscretionaryData) && item.ApplicationDiscretionaryData.Length % 2 != 0)
            {
                errorMessages.AppendLine("User Interaction Parameters: Application Discretionary Data should be in byte format.");
            }
            if (!string.IsNullOrEmpty(item.ApplicationFamily) && item.ApplicationFamily.Length % 2 != 0)
            {
                errorMessages.AppendLine("User Interaction Parameters: Application Family should be in byte format.");
            }
            if (!string.IsNullOrEmpty(item.DisplayRequiredIndicator) && item.DisplayRequiredIndicator.Length % 2 != 0)
            {
                errorMessages.AppendLine("User Interaction Parameters: Display Required Indicator should be in byte format.");
            }
        }

        /// <summary>
        /// Higher layer data and application family ID must be given together, and both must have
        /// an even length, as must Type A protocol data. Example: data "0102" with an empty ID
        /// reports the ID as required; ID "01" with empty data reports the data as required and
        /// returns. Odd values produce byte-format messages rather than triggering the pairing
        /// rule.
        /// </summary>
        private void ValidateReaderModeParameters(ContactlessItemReaderModeParameters item)
        {
            if (!string.IsNullOrEmpty(item.ReaderModeProtocolDataTypeA) && item.ReaderModeProtocolDataTypeA.Length % 2 != 0)
            {
                errorMessages.AppendLine("Reader Mode Parameters: Reader Mode Protocol Data Type A should be in byte format.");
            }
            // This else branch checks the ID's format only when the case of data without an ID did
            // not fire.
            if (!string.IsNullOrEmpty(item.HigherLayerData) && item.HigherLayerData.Length % 2 == 0 && string.IsNullOrEmpty(item.ApplicationFamilyID))
            {
                errorMessages.AppendLine("Reader Mode Parameters: Application Family ID is required.");
            }
            else if (!string.IsNullOrEmpty(item.ApplicationFamilyID) && item.ApplicationFamilyID.Length % 2 != 0)
            {
                errorMessages.AppendLine("Reader Mode Parameters: Application Family ID should be in byte format.");
            }
            if (!string.IsNullOrEmpty(item.ApplicationFamilyID) && item.ApplicationFamilyID.Length % 2 == 0 && string.IsNullOrEmpty(item.HigherLayerData))
            {
                errorMessages.AppendLine("Reader Mode Parameters: Higher Layer Data is required.");
                // Returning here skips only the final data-format check, which could not fire on
                // this path because the data is empty.
                return;
            }
            if (!string.IsNullOrEmpty(item.HigherLayerData) && item.HigherLayerData.Length % 2 != 0)
            {
                errorMessages.AppendLine("Reader Mode Parameters: Higher Layer Data should be in byte format.");
            }
        }

        /// <summary>
        /// The type, the identifier and the 2-byte name (4 characters) of a protocol profile must
        /// be set together. In these conditions &amp;&amp; binds tighter than ||, so each reads as
        /// "name present with 4 characters, or the other enum chosen". Example: type TypeA with
        /// identifier None and an empty name reports the identifier as required, then the name, and
        /// returns.
        /// </summary>
        private void ValidateContactlessProtocolProfiles(ContactlessItemProtocolProfiles item)
        {
            if (!string.IsNullOrEmpty(item.ContactlessProtocolProfileIdentifierName) && item.ContactlessProtocolProfileIdentifierName.Length == 4 ||
                item.ContactlessProtocolProfileIdentifier != ProtocolProfileIdentifier.None)
            {
                if (item.ContactlessProtocolParametersProfileType == ProtocolProfileType.None)
                {
                    errorMessages.AppendLine("Contactless Protocol Profiles: Contactless Protocol Parameters Profile Type is required.");
                }
            }
            if (!string.IsNullOrEmpty(item.ContactlessProtocolProfileIdentifierName) && item.ContactlessProtocolProfileIdentifierName.Length == 4 ||
                item.ContactlessProtocolParametersProfileType != ProtocolProfileType.None)
            {
                if (item.ContactlessProtocolProfileIdentifier == ProtocolProfileIdentifier.None)
                {
                    errorMessages.AppendLine("Contactless Protocol Profiles: Contactless Protocol Profile Identifier is required.");
                }
            }

            // With type or identifier set, an empty name is reported and the method stops. A
            // name that is given must be 2 bytes.
            if (item.ContactlessProtocolParametersProfileType != ProtocolProfileType.None || item.ContactlessProtocolProfileIdentifier != ProtocolProfileIdentifier.None)
            {
                if (string.IsNullOrEmpty(item.ContactlessProtocolProfileIdentifierName))
                {
                    errorMessages.AppendLine("Contactless Protocol Profiles: Contactless Protocol Profile Identifier Name is required.");
                    return;
                }
            }
            // A name of any length other than 4, such as "01" or "010203", reports the 2-byte
            // rule.
            if (!string.IsNullOrEmpty(item.ContactlessProtocolProfileIdentifierName) && item.ContactlessProtocolProfileIdentifierName.Length != 4)
            {
                errorMessages.AppendLine("Contactless Protocol Profiles: Contactless Protocol Profile Identifier Name must be of 2 bytes.");
            }
        }

        /// <summary>
        /// Checks each Type A field against its mandatory mask. The first block requires data when
        /// the matching mask is set and checks data formats. The block after the marker requires
        /// masks when data is present and checks mask formats. The UID and historical-bytes
        /// requirements apply only when their enable flags are on, while their format checks apply
        /// regardless. The three data-rate mask bytes must be chosen together.
        /// </summary>
        private void ValidateProtocolParametersForTypeA(ContactlessItemProtocolParametersTypeA item)
        {
            // With UID enabled, either a chosen length mask or an even value mask makes the UID LV
            // itself required. The else-if keeps this to one message when both masks are set.
            if (item.IsUniqueIdentifier_LV_Enabled && item.MandatoryMask_LV_UID_Length_Mask != LV_UID_Length_Mask.None && string.IsNullOrEmpty(item.UniqueIdentifier_LV))
            {
                errorMessages.AppendLine("Protocol Parameters for Type A: Unique Identifier LV (UID LV) is required.");
            }
            else if (item.IsUniqueIdentifier_LV_Enabled && !string.IsNullOrEmpty(item.MandatoryMask_LV_UID_Value_Mask) && item.MandatoryMask_LV_UID_Value_Mask.Length % 2 == 0 && string.IsNullOrEmpty(item.UniqueIdentifier_LV))
            {
                errorMessages.AppendLine("Protocol Parameters for Type A: Unique Identifier LV (UID LV) is required.");
            }

            // The UID format is checked whether or not UID is enabled.
            if (!string.IsNullOrEmpty(item.UniqueIdentifier_LV) && item.UniqueIdentifier_LV.Length % 2 != 0)
            {
                errorMessages.AppendLine("Protocol Parameters for Type A: Unique Identifier LV (UID LV) should be in byte format.");
            }

            // SAK pair: an even, non-empty mask needs a SAK value; otherwise a SAK that is present
            // must be even. An odd mask is reported later, in the mask block, not here.
            if (!string.IsNullOrEmpty(item.Mandatory_Bits_Mask_SAK) && item.Mandatory_Bits_Mask_SAK.Length % 2 == 0 && string.IsNullOrEmpty(item.PreformattedSelectAcknowledge))
            {
                errorMessages.AppendLine("Protocol Parameters for Type A: Preformatted Select Acknowledge (SAK) is required.");
            }
            else if (!string.IsNullOrEmpty(item.PreformattedSelectAcknowledge) && item.PreformattedSelectAcknowledge.Length % 2 != 0)
            {
                errorMessages.AppendLine("Protocol Parameters for Type A: Preformatted Select Acknowledge (SAK) should be in byte format.");
            }

            // ATQA coding is 2 bytes. A 4-character mask requires the coding, and a coding of any
            // other length, such as "04" or "004400", is rejected.
            if (!string.IsNullOrEmpty(item.Mandatory_Bits_Mask_ATQA) && item.Mandatory_Bits_Mask_ATQA.Length == 4 && string.IsNullOrEmpty(item.ATQA_Coding))
            {
                errorMessages.AppendLine("Protocol Parameters for Type A: Coding of the ATQA (ATQA) is required.");
            }
            else if (!string.IsNullOrEmpty(item.ATQA_Coding) && item.ATQA_Coding.Length != 4)
            {
                errorMessages.AppendLine("Protocol Parameters for Type A: Coding of the ATQA (ATQA) must be of 2 bytes.");
            }

            // Historical bytes follow the UID pattern and apply only with
            // IsHistoricalBytes_Enabled set: a chosen length mask or an even value mask requires
            // the LV structure.
            if (item.IsHistoricalBytes_Enabled && item.Mandatory_Mask_LV_ATS_Historical_Bytes_Length_Mask != LV_ATS_Length_Mask.None && string.IsNullOrEmpty(item.ATS_Historical_Byte_LV_Structure))
            {
                errorMessages.AppendLine("Protocol Parameters for Type A: ATS Historical Bytes LV Structure is required.");
            }
            else if (item.IsHistoricalBytes_Enabled && !string.IsNullOrEmpty(item.Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask) && item.Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask.Length % 2 == 0 && string.IsNullOrEmpty(item.ATS_Historical_Byte_LV_Structure))
            {
                errorMessages.AppendLine("Protocol Parameters for Type A: ATS Historical Bytes LV Structure is required.");
            }
            // The format of the historical-bytes structure is checked regardless of the enable
            // flag.
            if (!string.IsNullOrEmpty(item.ATS_Historical_Byte_LV_Structure) && item.ATS_Historical_Byte_LV_Structure.Length % 2 != 0)
            {
                errorMessages.AppendLine("Protocol Parameters for Type A: ATS Historical Byte LV Structure should be in byte format.");
            }

            // A chosen FWI/SFGI mask requires the value; otherwise a value that is present must be
            // even.
            if (item.Mask_FWI_SFGI != FWI_SFGI_Mask.None && string.IsNullOrEmpty(item.FWI_SFGI))
            {
                errorMessages.AppendLine("Protocol Parameters for Type A: Frame Waiting Time (FWI) and Start-up Frame Guard Time (SFGI) is required.");
            }
            else if (!string.IsNullOrEmpty(item.FWI_SFGI) && item.FWI_SFGI.Length % 2 != 0)
            {
                errorMessages.AppendLine("Protocol Parameters for Type A: Frame Waiting Time (FWI) and Start-up Frame Guard Time (SFGI) should be in byte format.");
            }


            // CID support is an enum, so the reverse rule reads: an even mask with support None
            // reports support as required. The mask's own checks come later.
            if (item.CardIdentifierFieldSupport == Card_Identifier_Field_Support.None && !string.IsNullOrEmpty(item.Mandatory_Bits_Mask_CID_Support) && item.Mandatory_Bits_Mask_CID_Support.Length % 2 == 0)
            {
                errorMessages.AppendLine("Protocol Parameters for Type A: Support of the Card Identifier Field (CID Support) is required.");
            }

            // When present, the maximum data rate must be exactly 6 characters (3 bytes). In Type
            // A the byte choices do not demand it; the Type B checks do.
            if (!string.IsNullOrEmpty(item.MaximumDataRate_Type_A) && item.MaximumDataRate_Type_A.Length != 6)
            {
                errorMessages.AppendLine("Protocol Parameters for Type A: Maximum Data Rate for Type A must be of 3 bytes.");
            }
            // Mask Parameters Checker Starts Here
            if (item.IsUniqueIdentifier_LV_Enabled && item.MandatoryMask_LV_UID_Length_Mask == LV_UID_Length_Mask.None && ((!string.IsNullOrEmpty(item.MandatoryMask_LV_UID_Value_Mask) && item.MandatoryMask_LV_UID_Value_Mask.Length % 2 == 0) || (!string.IsNullOrEmpty(item.UniqueIdentifier_LV) && item.UniqueIdentifier_LV.Length % 2 == 0)))
            {
                // Reached when UID is enabled, no length mask is chosen, and either the value mask
                // or the UID itself is non-empty with an even length.
                errorMessages.AppendLine("Protocol Parameters for Type A: Mandatory Mask LV UID - Length Mask is required.");
            }
            // A chosen UID length mask, or an even UID with UID enabled, requires the value mask.
            // The else-if avoids a second message when both hold.
            if (item.IsUniqueIdentifier_LV_Enabled && item.MandatoryMask_LV_UID_Length_Mask != LV_UID_Length_Mask.None && string.IsNullOrEmpty(item.MandatoryMask_LV_UID_Value_Mask))
            {
                errorMessages.AppendLine("Protocol Parameters for Type A: Mandatory Mask LV UID - Value Mask is required.");
            }
            else if (item.IsUniqueIdentifier_LV_Enabled && !string.IsNullOrEmpty(item.UniqueIdentifier_LV) && item.UniqueIdentifier_LV.Length % 2 == 0 && string.IsNullOrEmpty(item.MandatoryMask_LV_UID_Value_Mask))
            {
                errorMessages.AppendLine("Protocol Parameters for Type A: Mandatory Mask LV UID - Value Mask is required.");
            }
            // The value-mask format is checked regardless of the enable flag.
            if (!string.IsNullOrEmpty(item.MandatoryMask_LV_UID_Value_Mask) && item.MandatoryMask_LV_UID_Value_Mask.Length % 2 != 0)
            {
                errorMessages.AppendLine("Protocol Parameters for Type A: Mandatory Mask LV UID - Value Mask should be in byte format.");
            }
            // Mirror of the SAK rule above: an even SAK needs its mask; otherwise a mask that is
            // present must be even.
            if (!string.IsNullOrEmpty(item.PreformattedSelectAcknowledge) && item.PreformattedSelectAcknowledge.Length % 2 == 0 && string.IsNullOrEmpty(item.Mandatory_Bits_Mask_SAK))
            {
                errorMessages.AppendLine("Protocol Parameters for Type A: Mask for Mandatory bits within SAK is required.");
            }
            else if (!string.IsNullOrEmpty(item.Mandatory_Bits_Mask_SAK) && item.Mandatory_Bits_Mask_SAK.Length % 2 != 0)
            {
                errorMessages.AppendLine("Protocol Parameters for Type A: Mask for Mandatory bits within SAK should be in byte format.");
            }
            // Mirror of the ATQA rule: a 4-character coding needs the mask, and the mask, when
            // present, must also be exactly 4 characters.
            if (!string.IsNullOrEmpty(item.ATQA_Coding) && item.ATQA_Coding.Length == 4 && string.IsNullOrEmpty(item.Mandatory_Bits_Mask_ATQA))
            {
                errorMessages.AppendLine("Protocol Parameters for Type A: Mask for Mandatory bits within ATQA is required.");
            }
            else if (!string.IsNullOrEmpty(item.Mandatory_Bits_Mask_ATQA) && item.Mandatory_Bits_Mask_ATQA.Length != 4)
            {
                errorMessages.AppendLine("Protocol Parameters for Type A: Mask for Mandatory bits within ATQA must be of 2 bytes.");
            }
            // Historical-bytes counterpart of the UID length-mask rule, again limited to the
            // enabled case.
            if (item.IsHistoricalBytes_Enabled && item.Mandatory_Mask_LV_ATS_Historical_Bytes_Length_Mask == LV_ATS_Length_Mask.None && ((!string.IsNullOrEmpty(item.Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask) && item.Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask.Length % 2 == 0) || (!string.IsNullOrEmpty(item.ATS_Historical_Byte_LV_Structure) && item.ATS_Historical_Byte_LV_Structure.Length % 2 == 0)))
            {
                errorMessages.AppendLine("Protocol Parameters for Type A: Mandatory Mask of LV ATS Historical Bytes - Length Mask is required.");
            }
            // The historical-bytes value mask is required by a chosen length mask or by an even
            // structure, but only while historical bytes are enabled.
            if (item.IsHistoricalBytes_Enabled && item.Mandatory_Mask_LV_ATS_Historical_Bytes_Length_Mask != LV_ATS_Length_Mask.None && string.IsNullOrEmpty(item.Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask))
            {
                errorMessages.AppendLine("Protocol Parameters for Type A: Mandatory Mask of LV ATS Historical Bytes - Value Mask is required.");
            }
            else if (item.IsHistoricalBytes_Enabled && !string.IsNullOrEmpty(item.ATS_Historical_Byte_LV_Structure) && item.ATS_Historical_Byte_LV_Structure.Length % 2 == 0 && string.IsNullOrEmpty(item.Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask))
            {
                errorMessages.AppendLine("Protocol Parameters for Type A: Mandatory Mask of LV ATS Historical Bytes - Value Mask is required.");
            }
            if (!string.IsNullOrEmpty(item.Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask) && item.Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask.Length % 2 != 0)
            {
                errorMessages.AppendLine("Protocol Parameters for Type A: Mandatory Mask of LV ATS Historical Bytes - Value Mask should be in byte format.");
            }
            // Mirror of the FWI/SFGI rule: an even value with mask None requires the mask.
            if (item.Mask_FWI_SFGI == FWI_SFGI_Mask.None && !string.IsNullOrEmpty(item.FWI_SFGI) && item.FWI_SFGI.Length % 2 == 0)
            {
                errorMessages.AppendLine("Protocol Parameters for Type A: Mask for FWI, SFGI is required.");
            }
            // A chosen CID support value requires its mask; otherwise a mask that is present must
            // be even.
            if (item.CardIdentifierFieldSupport != Card_Identifier_Field_Support.None && string.IsNullOrEmpty(item.Mandatory_Bits_Mask_CID_Support))
            {
                errorMessages.AppendLine("Protocol Parameters for Type A: Mask for Mandatory bits in CID Support is required.");
            }
            else if (!string.IsNullOrEmpty(item.Mandatory_Bits_Mask_CID_Support) && item.Mandatory_Bits_Mask_CID_Support.Length % 2 != 0)
            {
                errorMessages.AppendLine("Protocol Parameters for Type A: Mask for Mandatory bits in CID Support should be in byte format.");
            }
            // The Byte 1 to Byte 3 data-rate masks are all-or-none: choosing any one of them makes
            // the other two required. Example: only Byte1 chosen reports Byte 2 and Byte 3 as
            // required; nothing chosen reports nothing.
            if (item.Byte1_Type_A == Type_Byte1.None)
            {
                if (item.Byte2_Type_A != Type_Byte2.None || item.Byte3_Type_A != Type_Byte3.None)
                {
                    errorMessages.AppendLine("Protocol Parameters for Type A: Byte 1 for Type A is required.");
                }
            }
            if (item.Byte2_Type_A == Type_Byte2.None)
            {
                if (item.Byte1_Type_A != Type_Byte1.None || item.Byte3_Type_A != Type_Byte3.None)
                {
                    errorMessages.AppendLine("Protocol Parameters for Type A: Byte 2 for Type A is required.");
                }
            }
            if (item.Byte3_Type_A == Type_Byte3.None)
            {
                if (item.Byte1_Type_A != Type_Byte1.None || item.Byte2_Type_A != Type_Byte2.None)
                {
                    errorMessages.AppendLine("Protocol Parameters for Type A: Byte 3 for Type A is required.");
                }
            }
        }

        /// <summary>
        /// Same two-part layout as Type A, for the Type B fields, with set lengths: PUPI and its
        /// value mask 8 characters (4 bytes), ATQB coding and its mask 8 characters, maximum data
        /// rate 6 characters. Here the data rate and the three mask bytes require each other.
        /// </summary>
        private void ValidateProtocolParametersForTypeB(ContactlessItemProtocolParametersTypeB item)
        {
            // With PUPI enabled, an 8-character value mask requires the PUPI. Otherwise a PUPI
            // that is present with any length other than 8 is rejected, whether or not PUPI is
            // enabled.
            if (item.Is_Pseudo_Unique_PICC_Identifier_Enabled && !string.IsNullOrEmpty(item.MandatoryMask_LV_PUPI_Value_Mask) &&
                   item.MandatoryMask_LV_PUPI_Value_Mask.Length == 8 && string.IsNullOrEmpty(item.Pseudo_Unique_PICC_Identifier))
            {
                errorMessages.AppendLine("Protocol Parameters for Type B: Pseudo Unique PICC Identifier (PUPI) - 80 is required.");
            }
            else if (!string.IsNullOrEmpty(item.Pseudo_Unique_PICC_Identifier) && item.Pseudo_Unique_PICC_Identifier.Length != 8)
            {
                errorMessages.AppendLine("Protocol Parameters for Type B: Pseudo Unique PICC Identifier (PUPI) - 80 should be 0 or 4 bytes.");
            }

            // AFI pair: an even mask needs the AFI; otherwise an AFI that is present must be even.
            if (!string.IsNullOrEmpty(item.Mandatory_Bits_Mask_AFI) && item.Mandatory_Bits_Mask_AFI.Length % 2 == 0 &&
                    string.IsNullOrEmpty(item.ApplicationFamilyIdentifier))
            {
                errorMessages.AppendLine("Protocol Parameters for Type B: Application Family Identifier (AFI) - 81 is required.");
            }
            else if (!string.IsNullOrEmpty(item.ApplicationFamilyIdentifier) && item.ApplicationFamilyIdentifier.Length % 2 != 0)
            {
                errorMessages.AppendLine("Protocol Parameters for Type B: Application Family Identifier (AFI) - 81 should be in byte format.");
            }

            // ATQB pair, with the coding held to exactly 8 characters.
            if (!string.IsNullOrEmpty(item.Mandatory_Bits_Mask_ATQB) && item.Mandatory_Bits_Mask_ATQB.Length == 8 && string.IsNullOrEmpty(item.ATQB_Coding))
            {
                errorMessages.AppendLine("Protocol Parameters for Type B: Coding of the ATQB (ATQB) - 82 is required.");
            }
            else if (!string.IsNullOrEmpty(item.ATQB_Coding) && item.ATQB_Coding.Length != 8)
            {
                errorMessages.AppendLine("Protocol Parameters for Type B: Coding of the ATQB (ATQB) - 82 must be of 4 bytes.");
            }

            // The higher layer response is required by a chosen length mask or by an even value
            // mask; no enable flag is involved.
            if (item.Mandatory_Mask_LV_Higher_Layer_Response_Length_Mask != HigherLayerResponseLengthMask.None && string.IsNullOrEmpty(item.HigherLayerResponse))
            {
                errorMessages.AppendLine("Protocol Parameters for Type B: Higher Layer Response - 83 is required.");
            }
            else if (!string.IsNullOrEmpty(item.Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask) && item.Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask.Length % 2 == 0 && string.IsNullOrEmpty(item.HigherLayerResponse))
            {
                errorMessages.AppendLine("Protocol Parameters for Type B: Higher Layer Response - 83 is required.");
            }
            if (!string.IsNullOrEmpty(item.HigherLayerResponse) && item.HigherLayerResponse.Length % 2 != 0)
            {
                errorMessages.AppendLine("Protocol Parameters for Type B: Higher Layer Response - 83 should be in byte format.");
            }

            // Choosing any of the three byte masks makes the maximum data rate required.
            if (item.Byte1_Type_B != Type_Byte1.None || item.Byte2_Type_B != Type_Byte2.None || item.Byte3_Type_B != Type_Byte3.None)
            {
                if (string.IsNullOrEmpty(item.MaximumDataRate_Type_B))
                {
                    errorMessages.AppendLine("Protocol Parameters for Type B: Maximum Data Rate for Type B is required.");
                }
            }

            // A rate that is present must be exactly 6 characters, e.g. "0A0B0C".
            if (!string.IsNullOrEmpty(item.MaximumDataRate_Type_B) && item.MaximumDataRate_Type_B.Length != 6)
            {
                errorMessages.AppendLine("Protocol Parameters for Type B: Maximum Data Rate for Type B must be of 3 bytes.");
            }

            // Mask Parameters Checker Starts Here
            if (item.Is_Pseudo_Unique_PICC_Identifier_Enabled && item.MandatoryMask_LV_PUPI_Length_Mask == LV_PUPI_Length_Mask.None && ((!string.IsNullOrEmpty(item.MandatoryMask_LV_PUPI_Value_Mask) && item.MandatoryMask_LV_PUPI_Value_Mask.Length == 8) || (!string.IsNullOrEmpty(item.Pseudo_Unique_PICC_Identifier) && item.Pseudo_Unique_PICC_Identifier.Length == 8)))
            {
                // Reached when PUPI is enabled, no PUPI length mask is chosen, and either the
                // value mask or the PUPI is exactly 8 characters.
                errorMessages.AppendLine("Protocol Parameters for Type B: Mandatory Mask of LV PUPI - Length Mask is required.");
            }
            // Unlike the Type A counterpart, the first test here ignores the enable flag: a chosen
            // PUPI length mask alone requires the value mask.
            if (item.MandatoryMask_LV_PUPI_Length_Mask != LV_PUPI_Length_Mask.None && string.IsNullOrEmpty(item.MandatoryMask_LV_PUPI_Value_Mask))
            {
                errorMessages.AppendLine("Protocol Parameters for Type B: Mandatory Mask of LV PUPI - Value Mask is required.");
            }
            else if (item.Is_Pseudo_Unique_PICC_Identifier_Enabled && !string.IsNullOrEmpty(item.Pseudo_Unique_PICC_Identifier) && item.Pseudo_Unique_PICC_Identifier.Length == 8 && string.IsNullOrEmpty(item.MandatoryMask_LV_PUPI_Value_Mask))
            {
                errorMessages.AppendLine("Protocol Parameters for Type B: Mandatory Mask of LV PUPI - Value Mask is required.");
            }
            // When present, the PUPI value mask must be exactly 8 characters.
            if (!string.IsNullOrEmpty(item.MandatoryMask_LV_PUPI_Value_Mask) && item.MandatoryMask_LV_PUPI_Value_Mask.Length != 8)
            {
                errorMessages.AppendLine("Protocol Parameters for Type B: Mandatory Mask of LV PUPI - Value Mask should be 0 or 4 bytes.");
            }
            // Mirror of the AFI rule: an even AFI needs its mask; otherwise a mask that is present
            // must be even.
            if (!string.IsNullOrEmpty(item.ApplicationFamilyIdentifier) && item.ApplicationFamilyIdentifier.Length % 2 == 0 && string.IsNullOrEmpty(item.Mandatory_Bits_Mask_AFI))
            {
                errorMessages.AppendLine("Protocol Parameters for Type B: Mask for Mandatory bits within AFI - 81 is required.");
            }
            else if (!string.IsNullOrEmpty(item.Mandatory_Bits_Mask_AFI) && item.Mandatory_Bits_Mask_AFI.Length % 2 != 0)
            {
                errorMessages.AppendLine("Protocol Parameters for Type B: Mask for Mandatory bits within AFI - 81 should be in byte format.");
            }
            // Mirror of the ATQB rule, with the 8-character length applied to the mask.
            if (!string.IsNullOrEmpty(item.ATQB_Coding) && item.ATQB_Coding.Length == 8 && string.IsNullOrEmpty(item.Mandatory_Bits_Mask_ATQB))
            {
                errorMessages.AppendLine("Protocol Parameters for Type B: Mask for Mandatory bits within ATQB - 82 is required.");
            }
            else if (!string.IsNullOrEmpty(item.Mandatory_Bits_Mask_ATQB) && item.Mandatory_Bits_Mask_ATQB.Length != 8)
            {
                errorMessages.AppendLine("Protocol Parameters for Type B: Mask for Mandatory bits within ATQB - 82 must be of 4 bytes.");
            }
            // An even value mask or an even response, with no length mask chosen, requires the
            // length mask.
            if (item.Mandatory_Mask_LV_Higher_Layer_Response_Length_Mask == HigherLayerResponseLengthMask.None && ((!string.IsNullOrEmpty(item.Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask) && item.Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask.Length % 2 == 0) || (!string.IsNullOrEmpty(item.HigherLayerResponse) && item.HigherLayerResponse.Length % 2 == 0)))
            {
                errorMessages.AppendLine("Protocol Parameters for Type B: Mandatory Mask of Higher Layer Response - Length Mask is required.");
            }
            // A chosen length mask or an even response requires the value mask; the else-if keeps
            // this to one message.
            if (item.Mandatory_Mask_LV_Higher_Layer_Response_Length_Mask != HigherLayerResponseLengthMask.None && string.IsNullOrEmpty(item.Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask))
            {
                errorMessages.AppendLine("Protocol Parameters for Type B: Mandatory Mask of Higher Layer Response - Value Mask is required.");
            }
            else if (!string.IsNullOrEmpty(item.HigherLayerResponse) && item.HigherLayerResponse.Length % 2 == 0 && string.IsNullOrEmpty(item.Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask))
            {
                errorMessages.AppendLine("Protocol Parameters for Type B: Mandatory Mask of Higher Layer Response - Value Mask is required.");
            }
            // Format of the response value mask, checked whenever it is present.
            if (!string.IsNullOrEmpty(item.Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask) && item.Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask.Length % 2 != 0)
            {
                errorMessages.AppendLine("Protocol Parameters for Type B: Mandatory Mask of Higher Layer Response - Value Mask should be in byte format.");
            }
            // All-or-none rule for the three byte masks, where a valid 6-character rate also
            // counts as a choice. Example: rate "0A0B0C" with no bytes chosen reports all three
            // bytes as required. Byte2 alone reports Byte 1, Byte 3 and, from the earlier rule,
            // the rate.
            if (item.Byte1_Type_B == Type_Byte1.None)
            {
                if (item.Byte2_Type_B != Type_Byte2.None || item.Byte3_Type_B != Type_Byte3.None || (!string.IsNullOrEmpty(item.MaximumDataRate_Type_B) && item.MaximumDataRate_Type_B.Length == 6))
                {
                    errorMessages.AppendLine("Protocol Parameters for Type B: Byte 1 for Type B is required.");
                }
            }
            if (item.Byte2_Type_B == Type_Byte2.None)
            {
                if (item.Byte1_Type_B != Type_Byte1.None || item.Byte3_Type_B != Type_Byte3.None || (!string.IsNullOrEmpty(item.MaximumDataRate_Type_B) && item.MaximumDataRate_Type_B.Length == 6))
                {
                    errorMessages.AppendLine("Protocol Parameters for Type B: Byte 2 for Type B is required.");
                }
            }
            if (item.Byte3_Type_B == Type_Byte3.None)
            {
                if (item.Byte1_Type_B != Type_Byte1.None || item.Byte2_Type_B != Type_Byte2.None || (!string.IsNullOrEmpty(item.MaximumDataRate_Type_B) && item.MaximumDataRate_Type_B.Length == 6))
                {
                    errorMessages.AppendLine("Protocol Parameters for Type B: Byte 3 for Type B is required.");
                }
            }
        }

        /// <summary>
        /// An entry's AID is optional. When present it needs at least 10 characters and an even
        /// count: "0102030405" passes, while "01020304" (8 characters) and any 11-character value
        /// fail.
        /// </summary>
        private void ValidateGroupAuthorizationList(ContactlessItemGroupAuthorizationList item)
        {
            if (!string.IsNullOrEmpty(item.Group_Authorization_AID))
            {
                if (item.Group_Authorization_AID.Length < 10 || item.Group_Authorization_AID.Length % 2 != 0)
                {
                    errorMessages.AppendLine("AID of an Application of the Group Authorization List: AID should be 5-16 bytes.");
                }
            }
        }

        /// <summary>
        /// Same length rule as the group authorization entry, applied to the CREL AID.
        /// </summary>
        private void ValidateCRELList(ContactlessItemCRELList item)
        {
            if (!string.IsNullOrEmpty(item.CREL_AID))
            {
                if (item.CREL_AID.Length < 10 || item.CREL_AID.Length % 2 != 0)
                {
                    errorMessages.AppendLine("AID of an Application of the CREL List: AID should be 5-16 bytes.");
                }
            }
        }

        /// <summary>
        /// Same length rule again, for the policy-restricted application AID.
        /// </summary>
        private void ValidatePolicyRestrictedApplications(ContactlessItemPolicyRestrictedApplications item)
        {
            if (!string.IsNullOrEmpty(item.Policy_Restricted_Application_AID))
            {
                if (item.Policy_Restricted_Application_AID.Length < 10 || item.Policy_Restricted_Application_AID.Length % 2 != 0)
                {
                    errorMessages.AppendLine("AID of the Policy Restricted Application: AID should be 5-16 bytes.");
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// TraverseNodes replaces the whole collection through this setter on import. The setter
        /// does not rebuild the editor shown at that moment, and editors created earlier keep the
        /// collection they were given.
        /// </summary>
        public ObservableCollection<Object> ContactlessItems
        {
            get
            {
                return m_ContactlessItems;
            }
            set
            {
                SetProperty(ref m_ContactlessItems, value, "ContactlessItems");
                OnPropertyChanged("ContactlessItems");
            }
        }
        /// <summary>
        /// The six Add-menu visibility flags are plain fields with a manual change notification.
        /// SetMenuItemsVisibility writes all six on every selection change.
        /// </summary>
        public bool Is_Contactless_Protocol_Profiles_Visible
        {
            get
            {
                return m_Is_Contactless_Protocol_Profiles_Visible;
            }
            set
            {
                m_Is_Contactless_Protocol_Profiles_Visible = value;
                OnPropertyChanged("Is_Contactless_Protocol_Profiles_Visible");
            }
        }
        public bool Is_Protocol_Parameters_For_Type_A_Visible
        {
            get
            {
                return m_Is_Protocol_Parameters_For_Type_A_Visible;
            }
            set
            {
                m_Is_Protocol_Parameters_For_Type_A_Visible = value;
                OnPropertyChanged("Is_Protocol_Parameters_For_Type_A_Visible");
            }
        }
        public bool Is_Protocol_Parameters_For_Type_B_Visible
        {
            get
            {
                return m_Is_Protocol_Parameters_For_Type_B_Visible;
            }
            set
            {
                m_Is_Protocol_Parameters_For_Type_B_Visible = value;
                OnPropertyChanged("Is_Protocol_Parameters_For_Type_B_Visible");
            }
        }
        public bool Is_Group_Authorization_List_Visible
        {
            get
            {
                return m_Is_Group_Authorization_List_Visible;
            }
            set
            {
                m_Is_Group_Authorization_List_Visible = value;
                OnPropertyChanged("Is_Group_Authorization_List_Visible");
            }
        }
        public bool Is_CREL_List_Visible
        {
            get
            {
                return m_Is_CREL_List_Visible;
            }
            set
            {
                m_Is_CREL_List_Visible = value;
                OnPropertyChanged("Is_CREL_List_Visible");
            }
        }
        public bool Is_Policy_Restricted_Applications_Visible
        {
            get
            {
                return m_Is_Policy_Restricted_Applications_Visible;
            }
            set
            {
                m_Is_Policy_Restricted_Applications_Visible = value;
                OnPropertyChanged("Is_Policy_Restricted_Applications_Visible");
            }
        }
        /// <summary>
        /// True while a protocol-parameters or user-interaction node is selected. Which child
        /// entries can be used is then narrowed by the visibility flags and the three protocol
        /// enabled flags.
        /// </summary>
        public bool IsAddEnabled
        {
            get
            {
                return m_IsAddEnabeled;
            }
            set
            {
                m_IsAddEnabeled = value;
                OnPropertyChanged("IsAddEnabled");
            }
        }
        /// <summary>
        /// Whether a profile may be added under the selected protocol group; false once a Type A or
        /// Type B child exists.
        /// </summary>
        public bool Is_Contactless_Protocol_Profiles_Enabled
        {
            get
            {
                return m_Is_Contactless_Protocol_Profiles_Enabled;
            }
            set
            {
                m_Is_Contactless_Protocol_Profiles_Enabled = value;
                OnPropertyChanged("Is_Contactless_Protocol_Profiles_Enabled");
            }
        }
        /// <summary>
        /// False once a profile or a Type A child exists, so at most one Type A is offered.
        /// </summary>
        public bool Is_Protocol_Parameters_Type_A_Enabled
        {
            get
            {
                return m_Is_Protocol_Parameters_Type_A_Enabled;
            }
            set
            {
                m_Is_Protocol_Parameters_Type_A_Enabled = value;
                OnPropertyChanged("Is_Protocol_Parameters_Type_A_Enabled");
            }
        }
        /// <summary>
        /// False once a profile or a Type B child exists, so at most one Type B is offered.
        /// </summary>
        public bool Is_Protocol_Parameters_Type_B_Enabled
        {
            get
            {
                return m_Is_Protocol_Parameters_Type_B_Enabled;
            }
            set
            {
                m_Is_Protocol_Parameters_Type_B_Enabled = value;
                OnPropertyChanged("Is_Protocol_Parameters_Type_B_Enabled");
            }
        }
        /// <summary>
        /// The move, delete, cut and copy properties below are true together, for the six leaf
        /// kinds, as set in EnableDisableMenuItems.
        /// </summary>
        public bool IsMoveFirstEnabled
        {
            get
            {
                return m_IsMoveFirstEnabled;
            }
            set
            {
                m_IsMoveFirstEnabled = value;
                OnPropertyChanged("IsMoveFirstEnabled");
            }
        }
        public bool IsMoveUpEnabled
        {
            get
            {
                return m_IsMoveUpEnabeled;
            }
            set
            {
                m_IsMoveUpEnabeled = value;
                OnPropertyChanged("IsMoveUpEnabled");
            }
        }
        public bool IsMoveDownEnabled
        {
            get
            {
                return m_IsMoveDownEnabeled;
            }
            set
            {
                m_IsMoveDownEnabeled = value;
                OnPropertyChanged("IsMoveDownEnabled");
            }
        }
        public bool IsMoveLastEnabled
        {
            get
            {
                return m_IsMoveLastEnabeled;
            }
            set
            {
                m_IsMoveLastEnabeled = value;
                OnPropertyChanged("IsMoveLastEnabled");
            }
        }
        public bool IsDeleteEnabled
        {
            get
            {
                return m_IsDeleteEnabeled;
            }
            set
            {
                m_IsDeleteEnabeled = value;
                OnPropertyChanged("IsDeleteEnabled");
            }
        }
        public bool IsCutEnabled
        {
            get
            {
                return m_IsCutEnabeled;
            }
            set
            {
                m_IsCutEnabeled = value;
                OnPropertyChanged("IsCutEnabled");
            }
        }
        public bool IsCopyEnabled
        {
            get
            {
                return m_IsCopyEnabeled;
            }
            set
            {
                m_IsCopyEnabeled = value;
                OnPropertyChanged("IsCopyEnabled");
            }
        }
        /// <summary>
        /// Recomputed after every edit command as well as on selection, so a copy makes paste
        /// available right away.
        /// </summary>
        public bool IsPasteEnabled
        {
            get
            {
                return m_IsPasteEnabeled;
            }
            set
            {
                m_IsPasteEnabeled = value;
                OnPropertyChanged("IsPasteEnabled");
            }
        }
        /// <summary>
        /// Import, export and consistency check are offered only while the root is selected.
        /// </summary>
        public bool IsImportEnabled
        {
            get
            {
                return m_IsImportEnabeled;
            }
            set
            {
                m_IsImportEnabeled = value;
                OnPropertyChanged("IsImportEnabled");
            }
        }
        public bool IsExportEnabled
        {
            get
            {
                return m_IsExportEnabeled;
            }
            set
            {
                m_IsExportEnabeled = value;
                OnPropertyChanged("IsExportEnabled");
            }
        }
        public bool IsCheckConsistencyEnabled
        {
            get
            {
                return m_IsCheckConsistencyEnabled;
            }
            set
            {
                m_IsCheckConsistencyEnabled = value;
                OnPropertyChanged("IsCheckConsistencyEnabled");
            }
        }
        /// <summary>
        /// Unlike the other properties here, it raises no change notification. It is set in
        /// DoSelectedItemChanged and read by the command handlers.
        /// </summary>
        public Object SelectedContactlessItem
        {
            get
            {
                return m_SelectedContactlessItem;
            }
            set
            {
                m_SelectedContactlessItem = value;
            }
        }
        /// <summary>
        /// Replaced whenever a non-null node is selected; null for a node kind that has no editor.
        /// </summary>
        public FrameworkElement ContentControlView
        {
            get
            {
                return _contentControlView;
            }
            set
            {
                _contentControlView = value;
                OnPropertyChanged("ContentControlView");
            }
        }
        /// <summary>
        /// True only after ExecuteOkCommand passes validation; false after Cancel and before either
        /// runs.
        /// </summary>
        public bool DialogResult
        {
            get
            {
                return m_DialogResult;
            }
            set
            {
                SetProperty(ref m_DialogResult, value, "DialogResult");
                OnPropertyChanged("DialogResult");
            }
        }

        #endregion

        #region Functions and Methods

        /// <summary>
        /// Factory for an empty node of the given kind. It returns null for a null argument and for
        /// any kind without a case, such as None, so callers must check the result before casting
        /// or adding it.
        /// </summary>
        public object GetNewContactlessItem(ContactlessItemType? itemType)
        {
            if (!itemType.HasValue)
            {
                return null;
            }
            object returnObject = null;
            switch (itemType)
            {
                case ContactlessItemType.Root:
                    returnObject = new ContactlessItemRoot();
                    break;
                case ContactlessItemType.ContactlessProtocolParameters:
                    returnObject = new ContactlessItemProtocolParameters();
                    break;
                case ContactlessItemType.UserInteractionParameters:
                    returnObject = new ContactlessItemUserInteractionParameters();
                    break;
                case ContactlessItemType.ReaderModeParameters:
                    returnObject = new ContactlessItemReaderModeParameters();
                    break;
                case ContactlessItemType.ContactlessProtocolProfiles:
                    returnObject = new ContactlessItemProtocolProfiles();
                    break;
                case ContactlessItemType.ProtocolParametersForTypeA:
                    returnObject = new ContactlessItemProtocolParametersTypeA();
                    break;
                case ContactlessItemType.ProtocolParametersForTypeB:
                    returnObject = new ContactlessItemProtocolParametersTypeB();
                    break;
                case ContactlessItemType.GroupAuthorizationList:
                    returnObject = new ContactlessItemGroupAuthorizationList();
                    break;
                case ContactlessItemType.CRELList:
                    returnObject = new ContactlessItemCRELList();
                    break;
                case ContactlessItemType.PolicyRestrictedApplications:
                    returnObject = new ContactlessItemPolicyRestrictedApplications();
                    break;
            }
            return returnObject;
        }

        /// <summary>
        /// Selection handler. It stores the node, recomputes the menu flags and visibility, then
        /// creates a new editor view and view model for the node's kind. Each view model receives
        /// the node and the applet view model, and a handler on its PropertyChanged copies the
        /// editor's field set back into the node on any property change, whatever its name. A null
        /// item updates the flags but leaves the previous editor on screen.
        /// </summary>
        private void DoSelectedItemChanged(object item)
        {
            // Stored first, because both flag methods read SelectedContactlessItem.
            SelectedContactlessItem = item;
            EnableDisableMenuItems();
            SetMenuItemsVisibility();
            if (item != null)
            {
                switch (ContactlessHelper.GetContactlessItemType(item))
                {
                    case ContactlessItemType.Root:
                        // The root editor works on the applet view model rather than on the node;
                        // its AppletViewModel value is copied onto the root node.
                        ContentControlView = new ContactlessRootView();
                        ContentControlView.DataContext = new ContactlessRootViewModel(loaderAppletViewModel);
                        ((INotifyPropertyChanged)ContentControlView.DataContext).PropertyChanged += delegate (object sender, PropertyChangedEventArgs args)
                        {
                            ((ContactlessItemRoot)item).AppletViewModel = ((ContactlessRootViewModel)sender).AppletViewModel;
                        };
                        break;
                    case ContactlessItemType.ContactlessProtocolParameters:
                        ContentControlView = new ContactlessProtocolParametersView();
                        // The handler captures item, so updates from this editor go to the node
                        // that was selected when the editor was built. Sixteen protocol fields are
                        // copied back on each notification.
                        ContentControlView.DataContext = new ContactlessProtocolParametersViewModel((ContactlessItemProtocolParameters)item, loaderAppletViewModel);
                        ((INotifyPropertyChanged)ContentControlView.DataContext).PropertyChanged += delegate (object sender, PropertyChangedEventArgs args)
                        {
                            ((ContactlessItemProtocolParameters)item).ContactlessProtocolParameters = ((ContactlessProtocolParametersViewModel)sender).ContactlessProtocolParameters;
                            ((ContactlessItemProtocolParameters)item).ImplicitProtocolsSelection = ((ContactlessProtocolParametersViewModel)sender).ImplicitProtocolsSelection;
                            ((ContactlessItemProtocolParameters)item).IsTypeA = ((ContactlessProtocolParametersViewModel)sender).IsTypeA;
                            ((ContactlessItemProtocolParameters)item).IsTypeB = ((ContactlessProtocolParametersViewModel)sender).IsTypeB;
                            ((ContactlessItemProtocolParameters)item).IsTypeF = ((ContactlessProtocolParametersViewModel)sender).IsTypeF;
                            ((ContactlessItemProtocolParameters)item).ContactlessActivationState = ((ContactlessProtocolParametersViewModel)sender).ContactlessActivationState;
                            ((ContactlessItemProtocolParameters)item).RecognitionAlgorithm = ((ContactlessProtocolParametersViewModel)sender).RecognitionAlgorithm;
                            ((ContactlessItemProtocolParameters)item).AlgorithmIdentifier = ((ContactlessProtocolParametersViewModel)sender).AlgorithmIdentifier;
                            ((ContactlessItemProtocolParameters)item).AlgorithmParameter = ((ContactlessProtocolParametersViewModel)sender).AlgorithmParameter;
                            ((ContactlessItemProtocolParameters)item).ContinuousProcessingSelected = ((ContactlessProtocolParametersViewModel)sender).ContinuousProcessingSelected;
                            ((ContactlessItemProtocolParameters)item).ContinuousProcessing = ((ContactlessProtocolParametersViewModel)sender).ContinuousProcessing;
                            ((ContactlessItemProtocolParameters)item).CommunicationInterfaceAccessParameters = ((ContactlessProtocolParametersViewModel)sender).CommunicationInterfaceAccessParameters;
                            ((ContactlessItemProtocolParameters)item).CommunicationInterfaceAccess = ((ContactlessProtocolParametersViewModel)sender).CommunicationInterfaceAccess;
                            ((ContactlessItemProtocolParameters)item).ContactlessProtocolParametersProfileStructure = ((ContactlessProtocolParametersViewModel)sender).ContactlessProtocolParametersProfileStructure;
                            ((ContactlessItemProtocolParameters)item).ProtocolParametersTypeA = ((ContactlessProtocolParametersViewModel)sender).ProtocolParametersTypeA;
                            ((ContactlessItemProtocolParameters)item).ProtocolParametersTypeB = ((ContactlessProtocolParametersViewModel)sender).ProtocolParametersTypeB;
                        };
                        break;
                    case ContactlessItemType.UserInteractionParameters:
                        ContentControlView = new UserInteractionParametersView();
                        // The handler copies twelve user-interaction fields back on any change,
                        // keeping the node in step with the editor field by field.
                        ContentControlView.DataContext = new UserInteractionParametersViewModel((ContactlessItemUserInteractionParameters)item, loaderAppletViewModel);
                        ((INotifyPropertyChanged)ContentControlView.DataContext).PropertyChanged += delegate (object sender, PropertyChangedEventArgs args)
                        {
                            ((ContactlessItemUserInteractionParameters)item).UserInteractionProtocol = ((UserInteractionParametersViewModel)sender).UserInteractionProtocol;
                            ((ContactlessItemUserInteractionParameters)item).DisplayControlTemplate = ((UserInteractionParametersViewModel)sender).DisplayControlTemplate;
                            ((ContactlessItemUserInteractionParameters)item).UniformResourceLocator = ((UserInteractionParametersViewModel)sender).UniformResourceLocator;
                            ((ContactlessItemUserInteractionParameters)item).ApplicationImageTemplate = ((UserInteractionParametersViewModel)sender).ApplicationImageTemplate;
                            ((ContactlessItemUserInteractionParameters)item).ApplicationImage = ((UserInteractionParametersViewModel)sender).ApplicationImage;
                            ((ContactlessItemUserInteractionParameters)item).ImageEncodingFormat = ((UserInteractionParametersViewModel)sender).ImageEncodingFormat;
                            ((ContactlessItemUserInteractionParameters)item).DisplayMessage = ((UserInteractionParametersViewModel)sender).DisplayMessage;
                            ((ContactlessItemUserInteractionParameters)item).DisplayMessageContent = ((UserInteractionParametersViewModel)sender).DisplayMessageContent;
                            ((ContactlessItemUserInteractionParameters)item).HeadApplication = ((UserInteractionParametersViewModel)sender).HeadApplication;
                            ((ContactlessItemUserInteractionParameters)item).ApplicationDiscretionaryData = ((UserInteractionParametersViewModel)sender).ApplicationDiscretionaryData;
                            ((ContactlessItemUserInteractionParameters)item).ApplicationFamily = ((UserInteractionParametersViewModel)sender).ApplicationFamily;
                            ((ContactlessItemUserInteractionParameters)item).DisplayRequiredIndicator = ((UserInteractionParametersViewModel)sender).DisplayRequiredIndicator;
                        };
                        break;
                    case ContactlessItemType.ReaderModeParameters:
                        ContentControlView = new ReaderModeParametersView();
                        // Reader-mode editor: five fields are copied back, including the node's
                        // composed ReaderModeParameters string.
                        ContentControlView.DataContext = new ReaderModeParametersViewModel((ContactlessItemReaderModeParameters)item, loaderAppletViewModel);
                        ((INotifyPropertyChanged)ContentControlView.DataContext).PropertyChanged += delegate (object sender, PropertyChangedEventArgs args)
                        {
                            ((ContactlessItemReaderModeParameters)item).ReaderModeParameters = ((ReaderModeParametersViewModel)sender).ReaderModeParameters;
                            ((ContactlessItemReaderModeParameters)item).ReaderModeProtocolDataTypeA = ((ReaderModeParametersViewModel)sender).ReaderModeProtocolDataTypeA;
                            ((ContactlessItemReaderModeParameters)item).ReaderModeProtocolDataTypeB = ((ReaderModeParametersViewModel)sender).ReaderModeProtocolDataTypeB;
                            ((ContactlessItemReaderModeParameters)item).ApplicationFamilyID = ((ReaderModeParametersViewModel)sender).ApplicationFamilyID;
                            ((ContactlessItemReaderModeParameters)item).HigherLayerData = ((ReaderModeParametersViewModel)sender).HigherLayerData;
                        };
                        break;
                    case ContactlessItemType.ContactlessProtocolProfiles:
                        ContentControlView = new ContactlessProtocolProfilesView();
                        // The profile editor, and the three AID-list editors below, also receive
                        // the whole tree through ContactlessItems in addition to the node.
                        ContentControlView.DataContext = new ContactlessProtocolProfilesViewModel((ContactlessItemProtocolProfiles)item, loaderAppletViewModel, ContactlessItems);
                        ((INotifyPropertyChanged)ContentControlView.DataContext).PropertyChanged += delegate (object sender, PropertyChangedEventArgs args)
                        {
                            ((ContactlessItemProtocolProfiles)item).ContactlessProtocolParametersProfileType = ((ContactlessProtocolProfilesViewModel)sender).ContactlessProtocolParametersProfileType;
                            ((ContactlessItemProtocolProfiles)item).ContactlessProtocolProfileIdentifier = ((ContactlessProtocolProfilesViewModel)sender).ContactlessProtocolProfileIdentifier;
                            ((ContactlessItemProtocolProfiles)item).ContactlessProtocolProfileIdentifierName = ((ContactlessProtocolProfilesViewModel)sender).ContactlessProtocolProfileIdentifierName;
                        };
                        break;
                    case ContactlessItemType.ProtocolParametersForTypeA:
                        ContentControlView = new ProtocolParametersTypeAView();
                        // The Type A handler copies 26 fields back on each notification, enable
                        // flags and masks included.
                        ContentControlView.DataContext = new ProtocolParametersTypeAViewModel((ContactlessItemProtocolParametersTypeA)item, loaderAppletViewModel);
                        ((INotifyPropertyChanged)ContentControlView.DataContext).PropertyChanged += delegate (object sender, PropertyChangedEventArgs args)
                        {
                            ((ContactlessItemProtocolParametersTypeA)item).ProtocolParameterTypeA = ((ProtocolParametersTypeAViewModel)sender).ProtocolParameterTypeA;
                            ((ContactlessItemProtocolParametersTypeA)item).ProtocolParameterDataTypeA = ((ProtocolParametersTypeAViewModel)sender).ProtocolParameterDataTypeA;
                            ((ContactlessItemProtocolParametersTypeA)item).IsUniqueIdentifier_LV_Enabled = ((ProtocolParametersTypeAViewModel)sender).IsUniqueIdentifier_LV_Enabled;
                            ((ContactlessItemProtocolParametersTypeA)item).UniqueIdentifier_LV = ((ProtocolParametersTypeAViewModel)sender).UniqueIdentifier_LV;
                            ((ContactlessItemProtocolParametersTypeA)item).PreformattedSelectAcknowledge = ((ProtocolParametersTypeAViewModel)sender).PreformattedSelectAcknowledge;
                            ((ContactlessItemProtocolParametersTypeA)item).ATQA_Coding = ((ProtocolParametersTypeAViewModel)sender).ATQA_Coding;
                            ((ContactlessItemProtocolParametersTypeA)item).IsHistoricalBytes_Enabled = ((ProtocolParametersTypeAViewModel)sender).IsHistoricalBytes_Enabled;
                            ((ContactlessItemProtocolParametersTypeA)item).ATS_Historical_Byte_LV_Structure = ((ProtocolParametersTypeAViewModel)sender).ATS_Historical_Byte_LV_Structure;
                            ((ContactlessItemProtocolParametersTypeA)item).FWI_SFGI = ((ProtocolParametersTypeAViewModel)sender).FWI_SFGI;
                            ((ContactlessItemProtocolParametersTypeA)item).CardIdentifierFieldSupport = ((ProtocolParametersTypeAViewModel)sender).CardIdentifierFieldSupport;
                            ((ContactlessItemProtocolParametersTypeA)item).MaximumDataRate_Type_A = ((ProtocolParametersTypeAViewModel)sender).MaximumDataRate_Type_A;
                            ((ContactlessItemProtocolParametersTypeA)item).ProtocolParameterMandatoryMask_Type_A = ((ProtocolParametersTypeAViewModel)sender).ProtocolParameterMandatoryMask_Type_A;
                            ((ContactlessItemProtocolParametersTypeA)item).MandatoryMask_LV_UID = ((ProtocolParametersTypeAViewModel)sender).MandatoryMask_LV_UID;
                            ((ContactlessItemProtocolParametersTypeA)item).MandatoryMask_LV_UID_Length_Mask = ((ProtocolParametersTypeAViewModel)sender).MandatoryMask_LV_UID_Length_Mask;
                            ((ContactlessItemProtocolParametersTypeA)item).MandatoryMask_LV_UID_Value_Mask = ((ProtocolParametersTypeAViewModel)sender).MandatoryMask_LV_UID_Value_Mask;
                            ((ContactlessItemProtocolParametersTypeA)item).Mandatory_Bits_Mask_SAK = ((ProtocolParametersTypeAViewModel)sender).Mandatory_Bits_Mask_SAK;
                            ((ContactlessItemProtocolParametersTypeA)item).Mandatory_Bits_Mask_ATQA = ((ProtocolParametersTypeAViewModel)sender).Mandatory_Bits_Mask_ATQA;
                            ((ContactlessItemProtocolParametersTypeA)item).Mandatory_Mask_LV_ATS_Historical_Bytes = ((ProtocolParametersTypeAViewModel)sender).Mandatory_Mask_LV_ATS_Historical_Bytes;
                            ((ContactlessItemProtocolParametersTypeA)item).Mandatory_Mask_LV_ATS_Historical_Bytes_Length_Mask = ((ProtocolParametersTypeAViewModel)sender).Mandatory_Mask_LV_ATS_Historical_Bytes_Length_Mask;
                            ((ContactlessItemProtocolParametersTypeA)item).Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask = ((ProtocolParametersTypeAViewModel)sender).Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask;
                            ((ContactlessItemProtocolParametersTypeA)item).Mask_FWI_SFGI = ((ProtocolParametersTypeAViewModel)sender).Mask_FWI_SFGI;
                            ((ContactlessItemProtocolParametersTypeA)item).Mandatory_Bits_Mask_CID_Support = ((ProtocolParametersTypeAViewModel)sender).Mandatory_Bits_Mask_CID_Support;
                            ((ContactlessItemProtocolParametersTypeA)item).Mandatory_Bits_Mask_Data_Rate_Max = ((ProtocolParametersTypeAViewModel)sender).Mandatory_Bits_Mask_Data_Rate_Max;
                            ((ContactlessItemProtocolParametersTypeA)item).Byte1_Type_A = ((ProtocolParametersTypeAViewModel)sender).Byte1_Type_A;
                            ((ContactlessItemProtocolParametersTypeA)item).Byte2_Type_A = ((ProtocolParametersTypeAViewModel)sender).Byte2_Type_A;
                            ((ContactlessItemProtocolParametersTypeA)item).Byte3_Type_A = ((ProtocolParametersTypeAViewModel)sender).Byte3_Type_A;
                        };
                        break;
                    case ContactlessItemType.ProtocolParametersForTypeB:
                        ContentControlView = new ProtocolParametersTypeBView();
                        // The Type B handler copies 21 fields back on each notification, in the
                        // same way as Type A.
                        ContentControlView.DataContext = new ProtocolParametersTypeBViewModel((ContactlessItemProtocolParametersTypeB)item, loaderAppletViewModel);
                        ((INotifyPropertyChanged)ContentControlView.DataContext).PropertyChanged += delegate (object sender, PropertyChangedEventArgs args)
                        {
                            ((ContactlessItemProtocolParametersTypeB)item).ProtocolParameterTypeB = ((ProtocolParametersTypeBViewModel)sender).ProtocolParameterTypeB;
                            ((ContactlessItemProtocolParametersTypeB)item).ProtocolParameterDataTypeB = ((ProtocolParametersTypeBViewModel)sender).ProtocolParameterDataTypeB;
                            ((ContactlessItemProtocolParametersTypeB)item).Is_Pseudo_Unique_PICC_Identifier_Enabled = ((ProtocolParametersTypeBViewModel)sender).Is_Pseudo_Unique_PICC_Identifier_Enabled;
                            ((ContactlessItemProtocolParametersTypeB)item).Pseudo_Unique_PICC_Identifier = ((ProtocolParametersTypeBViewModel)sender).Pseudo_Unique_PICC_Identifier;
                            ((ContactlessItemProtocolParametersTypeB)item).ApplicationFamilyIdentifier = ((ProtocolParametersTypeBViewModel)sender).ApplicationFamilyIdentifier;
                            ((ContactlessItemProtocolParametersTypeB)item).ATQB_Coding = ((ProtocolParametersTypeBViewModel)sender).ATQB_Coding;
                            ((ContactlessItemProtocolParametersTypeB)item).HigherLayerResponse = ((ProtocolParametersTypeBViewModel)sender).HigherLayerResponse;
                            ((ContactlessItemProtocolParametersTypeB)item).MaximumDataRate_Type_B = ((ProtocolParametersTypeBViewModel)sender).MaximumDataRate_Type_B;
                            ((ContactlessItemProtocolParametersTypeB)item).ProtocolParameterMandatoryMask_Type_B = ((ProtocolParametersTypeBViewModel)sender).ProtocolParameterMandatoryMask_Type_B;
                            ((ContactlessItemProtocolParametersTypeB)item).MandatoryMask_LV_PUPI = ((ProtocolParametersTypeBViewModel)sender).MandatoryMask_LV_PUPI;
                            ((ContactlessItemProtocolParametersTypeB)item).MandatoryMask_LV_PUPI_Length_Mask = ((ProtocolParametersTypeBViewModel)sender).MandatoryMask_LV_PUPI_Length_Mask;
                            ((ContactlessItemProtocolParametersTypeB)item).MandatoryMask_LV_PUPI_Value_Mask = ((ProtocolParametersTypeBViewModel)sender).MandatoryMask_LV_PUPI_Value_Mask;
                            ((ContactlessItemProtocolParametersTypeB)item).Mandatory_Bits_Mask_AFI = ((ProtocolParametersTypeBViewModel)sender).Mandatory_Bits_Mask_AFI;
                            ((ContactlessItemProtocolParametersTypeB)item).Mandatory_Bits_Mask_ATQB = ((ProtocolParametersTypeBViewModel)sender).Mandatory_Bits_Mask_ATQB;
                            ((ContactlessItemProtocolParametersTypeB)item).Mandatory_Mask_LV_Higher_Layer_Response = ((ProtocolParametersTypeBViewModel)sender).Mandatory_Mask_LV_Higher_Layer_Response;
                            ((ContactlessItemProtocolParametersTypeB)item).Mandatory_Mask_LV_Higher_Layer_Response_Length_Mask = ((ProtocolParametersTypeBViewModel)sender).Mandatory_Mask_LV_Higher_Layer_Response_Length_Mask;
                            ((ContactlessItemProtocolParametersTypeB)item).Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask = ((ProtocolParametersTypeBViewModel)sender).Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask;
                            ((ContactlessItemProtocolParametersTypeB)item).Mandatory_Bits_Mask_Data_Rate_Max = ((ProtocolParametersTypeBViewModel)sender).Mandatory_Bits_Mask_Data_Rate_Max;
                            ((ContactlessItemProtocolParametersTypeB)item).Byte1_Type_B = ((ProtocolParametersTypeBViewModel)sender).Byte1_Type_B;
                            ((ContactlessItemProtocolParametersTypeB)item).Byte2_Type_B = ((ProtocolParametersTypeBViewModel)sender).Byte2_Type_B;
                            ((ContactlessItemProtocolParametersTypeB)item).Byte3_Type_B = ((ProtocolParametersTypeBViewModel)sender).Byte3_Type_B;
                        };
                        break;
                    case ContactlessItemType.GroupAuthorizationList:
                        ContentControlView = new GroupAuthorizationListView();
                        // Single-AID editor; only the AID is copied back.
                        ContentControlView.DataContext = new GroupAuthorizationListViewModel((ContactlessItemGroupAuthorizationList)item, loaderAppletViewModel, ContactlessItems);
                        ((INotifyPropertyChanged)ContentControlView.DataContext).PropertyChanged += delegate (object sender, PropertyChangedEventArgs args)
                        {
                            ((ContactlessItemGroupAuthorizationList)item).Group_Authorization_AID = ((GroupAuthorizationListViewModel)sender).Group_Authorization_AID;
                        };
                        break;
                    case ContactlessItemType.CRELList:
                        ContentControlView = new CRELListView();
                        // Single-AID editor for a CREL entry; only the AID is copied back.
                        ContentControlView.DataContext = new CRELListViewModel((ContactlessItemCRELList)item, loaderAppletViewModel, ContactlessItems);
                        ((INotifyPropertyChanged)ContentControlView.DataContext).PropertyChanged += delegate (object sender, PropertyChangedEventArgs args)
                        {
                            ((ContactlessItemCRELList)item).CREL_AID = ((CRELListViewModel)sender).CREL_AID;
                        };
                        break;
                    case ContactlessItemType.PolicyRestrictedApplications:
                        ContentControlView = new PolicyRestrictedApplicationView();
                        // Single-AID editor for a policy-restricted application; only the AID is
                        // copied back.
                        ContentControlView.DataContext = new PolicyRestrictedApplicationViewModel((ContactlessItemPolicyRestrictedApplications)item, loaderAppletViewModel, ContactlessItems);
                        ((INotifyPropertyChanged)ContentControlView.DataContext).PropertyChanged += delegate (object sender, PropertyChangedEventArgs args)
                        {
                            ((ContactlessItemPolicyRestrictedApplications)item).Policy_Restricted_Application_AID = ((PolicyRestrictedApplicationViewModel)sender).Policy_Restricted_Application_AID;
                        };
                        break;
                    default:
                        // Kinds without an editor, such as None, clear the pane.
                        ContentControlView = null;
                        break;
                }
            }
        }

        /// <summary>
        /// Shows the three protocol child entries while a protocol group is selected and the three
        /// list entries while a user-interaction group is selected; any other selection hides all
        /// six.
        /// </summary>
        private void SetMenuItemsVisibility()
        {
            Is_Contactless_Protocol_Profiles_Visible = (SelectedContactlessItem is ContactlessItemProtocolParameters);
            Is_Protocol_Parameters_For_Type_A_Visible = (SelectedContactlessItem is ContactlessItemProtocolParameters);
            Is_Protocol_Parameters_For_Type_B_Visible = (SelectedContactlessItem is ContactlessItemProtocolParameters);
            Is_Group_Authorization_List_Visible = (SelectedContactlessItem is ContactlessItemUserInteractionParameters);
            Is_CREL_List_Visible = (SelectedContactlessItem is ContactlessItemUserInteractionParameters);
            Is_Policy_Restricted_Applications_Visible = (SelectedContactlessItem is ContactlessItemUserInteractionParameters);
        }

        /// <summary>
        /// Recomputes the command flags from the selected node's kind, then the paste flag from the
        /// clipboard. Under a protocol group, profiles exclude Type A and Type B: a profile child
        /// disables both Type entries, an existing Type A disables profiles and a second Type A,
        /// and Type B works the same way. Example: children [Type A] give profiles off, Type A off,
        /// Type B on; children [profile, profile] give profiles on and both Types off.
        /// </summary>
        private void EnableDisableMenuItems()
        {
            ContactlessItemType itemType = ContactlessHelper.GetContactlessItemType(SelectedContactlessItem);
            IsAddEnabled = (itemType == ContactlessItemType.ContactlessProtocolParameters || itemType == ContactlessItemType.UserInteractionParameters);
            if (itemType == ContactlessItemType.ContactlessProtocolParameters)
            {
                Is_Contactless_Protocol_Profiles_Enabled = true;
                Is_Protocol_Parameters_Type_A_Enabled = true;
                Is_Protocol_Parameters_Type_B_Enabled = true;
                // The loop stops at the first profile it meets; entries after it are not examined.
                foreach (Object item in ((ContactlessItemProtocolParameters)SelectedContactlessItem).Items)
                {
                    if (item is ContactlessItemProtocolProfiles)
                    {
                        Is_Protocol_Parameters_Type_A_Enabled = false;
                        Is_Protocol_Parameters_Type_B_Enabled = false;
                        break;
                    }
                    else if (item is ContactlessItemProtocolParametersTypeA)
                    {
                        Is_Contactless_Protocol_Profiles_Enabled = false;
                        Is_Protocol_Parameters_Type_A_Enabled = false;
                    }
                    else if (item is ContactlessItemProtocolParametersTypeB)
                    {
                        Is_Contactless_Protocol_Profiles_Enabled = false;
                        Is_Protocol_Parameters_Type_B_Enabled = false;
                    }
                }
            }
            // Only the six leaf kinds get the move, delete, cut and copy flags; the root and the
            // three groups stay where they are.
            IsMoveFirstEnabled = (itemType == ContactlessItemType.ContactlessProtocolProfiles || itemType == ContactlessItemType.ProtocolParametersForTypeA || itemType == ContactlessItemType.ProtocolParametersForTypeB || itemType == ContactlessItemType.GroupAuthorizationList || itemType == ContactlessItemType.CRELList || itemType == ContactlessItemType.PolicyRestrictedApplications);
            IsMoveUpEnabled = (itemType == ContactlessItemType.ContactlessProtocolProfiles || itemType == ContactlessItemType.ProtocolParametersForTypeA || itemType == ContactlessItemType.ProtocolParametersForTypeB || itemType == ContactlessItemType.GroupAuthorizationList || itemType == ContactlessItemType.CRELList || itemType == ContactlessItemType.PolicyRestrictedApplications);
            IsMoveDownEnabled = (itemType == ContactlessItemType.ContactlessProtocolProfiles || itemType == ContactlessItemType.ProtocolParametersForTypeA || itemType == ContactlessItemType.ProtocolParametersForTypeB || itemType == ContactlessItemType.GroupAuthorizationList || itemType == ContactlessItemType.CRELList || itemType == ContactlessItemType.PolicyRestrictedApplications);
            IsMoveLastEnabled = (itemType == ContactlessItemType.ContactlessProtocolProfiles || itemType == ContactlessItemType.ProtocolParametersForTypeA || itemType == ContactlessItemType.ProtocolParametersForTypeB || itemType == ContactlessItemType.GroupAuthorizationList || itemType == ContactlessItemType.CRELList || itemType == ContactlessItemType.PolicyRestrictedApplications);
            IsDeleteEnabled = (itemType == ContactlessItemType.ContactlessProtocolProfiles || itemType == ContactlessItemType.ProtocolParametersForTypeA || itemType == ContactlessItemType.ProtocolParametersForTypeB || itemType == ContactlessItemType.GroupAuthorizationList || itemType == ContactlessItemType.CRELList || itemType == ContactlessItemType.PolicyRestrictedApplications);
            IsCutEnabled = (itemType == ContactlessItemType.ContactlessProtocolProfiles || itemType == ContactlessItemType.ProtocolParametersForTypeA || itemType == ContactlessItemType.ProtocolParametersForTypeB || itemType == ContactlessItemType.GroupAuthorizationList || itemType == ContactlessItemType.CRELList || itemType == ContactlessItemType.PolicyRestrictedApplications);
            IsCopyEnabled = (itemType == ContactlessItemType.ContactlessProtocolProfiles || itemType == ContactlessItemType.ProtocolParametersForTypeA || itemType == ContactlessItemType.ProtocolParametersForTypeB || itemType == ContactlessItemType.GroupAuthorizationList || itemType == ContactlessItemType.CRELList || itemType == ContactlessItemType.PolicyRestrictedApplications);
            IsImportEnabled = (itemType == ContactlessItemType.Root);
            IsExportEnabled = (itemType == ContactlessItemType.Root);
            IsCheckConsistencyEnabled = (itemType == ContactlessItemType.Root);
            // Both kinds are looked up again here. The first is the selected node's kind, used as
            // the map key; the second is the clipboard's kind, which must be among that key's
            // allowed children.
            ContactlessItemType sourceItemType = ContactlessHelper.GetContactlessItemType(SelectedContactlessItem);
            ContactlessItemType targetItemType = ContactlessHelper.GetContactlessItemType(m_CopiedContactlessItem);
            Boolean isValidPaste = GetIsValidPaste(sourceItemType, targetItemType);
            IsPasteEnabled = isValidPaste;
        }

        /// <summary>
        /// Whatever the parameter names suggest, sourceItemType is used as the parent kind and
        /// targetItemType as the kind to paste. Paste is refused when the parent kind has no entry
        /// in the map or does not list the child kind. Under a protocol group the mix rules apply
        /// to the selection's children: a profile is refused next to any Type A or Type B, and a
        /// Type A or Type B is refused next to a profile or another entry of its own kind.
        /// </summary>
        private bool GetIsValidPaste(ContactlessItemType sourceItemType, ContactlessItemType targetItemType)
        {
            bool isValidPaste = true;
            if (ContactlessItemTypesMappedDictionary.Keys.Contains(sourceItemType) && ContactlessItemTypesMappedDictionary[sourceItemType].Contains(targetItemType))
            {
                if (sourceItemType == ContactlessItemType.ContactlessProtocolParameters)
                {
                    // Reads SelectedContactlessItem directly, so the first argument is expected to
                    // be the selected node's kind, as it is in EnableDisableMenuItems.
                    ObservableCollection<object> items = ((ContactlessItemProtocolParameters)SelectedContactlessItem).Items;
                    if (targetItemType == ContactlessItemType.ContactlessProtocolProfiles)
                    {
                        // A profile may join other profiles, but not a group that already has a
                        // Type A or Type B child.
                        if (items.Where(x => (x.GetType() == typeof(ContactlessItemProtocolParametersTypeA)) || (x.GetType() == typeof(ContactlessItemProtocolParametersTypeB))).Count() > 0)
                        {
                            isValidPaste = false;
                        }
                    }
                    else if (targetItemType == ContactlessItemType.ProtocolParametersForTypeA)
                    {
                        // Example: children [profile] with a Type A on the clipboard; the filter
                        // finds the profile, the count is 1 and paste is refused.
                        if (items.Where(x => (x.GetType() == typeof(ContactlessItemProtocolProfiles)) || (x.GetType() == typeof(ContactlessItemProtocolParametersTypeA))).Count() > 0)
                        {
                            isValidPaste = false;
                        }
                    }
                    else if (targetItemType == ContactlessItemType.ProtocolParametersForTypeB)
                    {
                        if (items.Where(x => (x.GetType() == typeof(ContactlessItemProtocolProfiles)) || (x.GetType() == typeof(ContactlessItemProtocolParametersTypeB))).Count() > 0)
                        {
                            isValidPaste = false;
                        }
                    }
                }
            }
            else
            {
                isValidPaste = false;
            }
            return isValidPaste;
        }

        /// <summary>
        /// Depth-first search of the given list for the node that Equals item, descending into the
        /// root and the two groups that have children. It returns the matching instance from the
        /// tree, or null when nothing matches.
        /// </summary>
        private object GetContactlessItem(ObservableCollection<object> sourceItems, object item)
        {
            object returnItem = null;
            foreach (object sourceItem in sourceItems)
            {
                if (sourceItem.Equals(item))
                {
                    return sourceItem;
                }
                else if (sourceItem is ContactlessItemRoot)
                {
                    ContactlessItemRoot contactlessItemRoot = sourceItem as ContactlessItemRoot;
                    returnItem = GetContactlessItem(contactlessItemRoot.Items, item);
                    // A miss in this subtree moves on to the next sibling instead of ending the
                    // search.
                    if (returnItem == null)
                    {
                        continue;
                    }
                    return returnItem;
                }
                else if (sourceItem is ContactlessItemProtocolParameters)
                {
                    ContactlessItemProtocolParameters contactlessItemProtocolParameters = sourceItem as ContactlessItemProtocolParameters;
                    returnItem = GetContactlessItem(contactlessItemProtocolParameters.Items, item);
                    if (returnItem == null)
                    {
                        continue;
                    }
                    return returnItem;
                }
                else if (sourceItem is ContactlessItemUserInteractionParameters)
                {
                    ContactlessItemUserInteractionParameters contactlessItemUserInteractionParameters = sourceItem as ContactlessItemUserInteractionParameters;
                    returnItem = GetContactlessItem(contactlessItemUserInteractionParameters.Items, item);
                    if (returnItem != null)
                    {
                        return returnItem;
                    }
                }
            }
            return returnItem;
        }

        /// <summary>
        /// Sets IsNodeSelected through a cast chosen by the given kind, so the kind must match the
        /// node's actual class. A null kind, or one without a branch, leaves the node untouched.
        /// The value defaults to true, which DoAdd relies on to mark a new node; ExecuteOkCommand
        /// passes false.
        /// </summary>
        private static void SelectCurrentItem(ContactlessItemType? contactlessItemType, object itemToAdd, bool value = true)
        {
            if (contactlessItemType == ContactlessItemType.Root)
            {
                ((ContactlessItemRoot)itemToAdd).IsNodeSelected = value;
            }
            else if (contactlessItemType == ContactlessItemType.ContactlessProtocolParameters)
            {
                ((ContactlessItemProtocolParameters)itemToAdd).IsNodeSelected = value;
            }
            else if (contactlessItemType == ContactlessItemType.UserInteractionParameters)
            {
                ((ContactlessItemUserInteractionParameters)itemToAdd).IsNodeSelected = value;
            }
            else if (contactlessItemType == ContactlessItemType.ReaderModeParameters)
            {
                ((ContactlessItemReaderModeParameters)itemToAdd).IsNodeSelected = value;
            }
            else if (contactlessItemType == ContactlessItemType.ContactlessProtocolProfiles)
            {
                ((ContactlessItemProtocolProfiles)itemToAdd).IsNodeSelected = value;
            }
            else if (contactlessItemType == ContactlessItemType.ProtocolParametersForTypeA)
            {
                ((ContactlessItemProtocolParametersTypeA)itemToAdd).IsNodeSelected = value;
            }
            else if (contactlessItemType == ContactlessItemType.ProtocolParametersForTypeB)
            {
                ((ContactlessItemProtocolParametersTypeB)itemToAdd).IsNodeSelected = value;
            }
            else if (contactlessItemType == ContactlessItemType.GroupAuthorizationList)
            {
                ((ContactlessItemGroupAuthorizationList)itemToAdd).IsNodeSelected = value;
            }
            else if (contactlessItemType == ContactlessItemType.CRELList)
            {
                ((ContactlessItemCRELList)itemToAdd).IsNodeSelected = value;
            }
            else if (contactlessItemType == ContactlessItemType.PolicyRestrictedApplications)
            {
                ((ContactlessItemPolicyRestrictedApplications)itemToAdd).IsNodeSelected = value;
            }
        }

        /// <summary>
        /// Creates a new node of the requested kind and appends it at the end of the selected
        /// container's children, marked as selected. Nothing is added when the selection is not
        /// found in the tree or the kind is null. If the selection is not a protocol or
        /// user-interaction group, the new node is created and then dropped. The profile/Type mix
        /// rules are not checked here; only the menu flags limit which kinds can be requested.
        /// </summary>
        private void DoAdd(ContactlessItemType? value)
        {
            // Looks the selection up in the tree, so the append goes to the instance that
            // ContactlessItems actually holds.
            Object objectToAppend = GetContactlessItem(ContactlessItems, SelectedContactlessItem);
            if (objectToAppend == null)
            {
                return;
            }
            ContactlessItemType contactlessItemType = ContactlessHelper.GetContactlessItemType(objectToAppend);
            Object objectToAdd = GetNewContactlessItem(value);
            if (objectToAdd == null)
            {
                return;
            }
            // Marked before insertion, so its IsNodeSelected is already true when it joins the
            // collection.
            SelectCurrentItem(value, objectToAdd);
            switch (contactlessItemType)
            {
                case ContactlessItemType.ContactlessProtocolParameters:
                    (objectToAppend as ContactlessItemProtocolParameters).Items.Add(objectToAdd);
                    break;
                case ContactlessItemType.UserInteractionParameters:
                    (objectToAppend as ContactlessItemUserInteractionParameters).Items.Add(objectToAdd);
                    break;
            }
        }

        /// <summary>
        /// Moves the selected leaf within its parent's child list. The parent comes from
        /// GetParentContactlessItem, which returns the node itself for a top-level node; the guard
        /// then refuses the root. Example: children [P1, P2, P3] with P3 selected and Up give [P1,
        /// P3, P2].
        /// </summary>
        private void DoMove(MoveType? value)
        {
            Object parentContactlessItem = GetParentContactlessItem(ContactlessItems, null, SelectedContactlessItem);
            ObservableCollection<Object> items = GetItems(parentContactlessItem);
            if (items == null || SelectedContactlessItem == null || SelectedContactlessItem is ContactlessItemRoot)
            {
                return;
            }
            // A null or unknown move kind changes nothing, but the editor is still rebuilt below.
            switch (value)
            {
                case MoveType.First:
                    MoveFirst(items, SelectedContactlessItem);
                    break;
                case MoveType.Up:
                    MoveUp(items, SelectedContactlessItem);
                    break;
                case MoveType.Down:
                    MoveDown(items, SelectedContactlessItem);
                    break;
                case MoveType.Last:
                    MoveLast(items, SelectedContactlessItem);
                    break;
            }
            // Rebuilding the editor of the moved entry recalculates its list in the new order.
            DoSelectedItemChanged(SelectedContactlessItem);
        }

        /// <summary>
        /// Applies one edit to the selection. Delete, cut and copy are refused for the root and the
        /// three groups. Paste is let through for any node, but only a container kind listed in the
        /// type map accepts anything. The parent list is looked up first because delete and cut
        /// remove from it; copy and paste use it only for the null check.
        /// </summary>
        private void DoEdit(EditType? value)
        {
            Object parentContactlessItem = GetParentContactlessItem(ContactlessItems, null, SelectedContactlessItem);
            ObservableCollection<Object> items = GetItems(parentContactlessItem);
            // For the top-level root the parent lookup returns the root itself, so items is the
            // root's own child list and a paste onto the root passes this guard.
            if (items == null || SelectedContactlessItem == null || (value == EditType.Delete || value == EditType.Cut || value == EditType.Copy) && (SelectedContactlessItem is ContactlessItemRoot || SelectedContactlessItem is ContactlessItemProtocolParameters || SelectedContactlessItem is ContactlessItemUserInteractionParameters || SelectedContactlessItem is ContactlessItemReaderModeParameters))
            {
                return;
            }
            switch (value)
            {
                case EditType.Delete:
                    DeleteContactlessItem(items, SelectedContactlessItem);
                    break;
                case EditType.Cut:
                    CutContactlessItem(items, SelectedContactlessItem);
                    break;
                case EditType.Copy:
                    CopyContactlessItem(SelectedContactlessItem);
                    break;
                case EditType.Paste:
                    PasteContactlessItem(SelectedContactlessItem);
                    break;
            }
            // Refreshes the flags after the edit, e.g. enabling paste after a copy. After a delete
            // or cut, SelectedContactlessItem still refers to the removed node, so the flags
            // reflect that node's kind.
            EnableDisableMenuItems();
        }

        /// <summary>
        /// Replaces the tree with the content of a chosen file once the user confirms. The file is
        /// parsed, then read a second time with schema validation against Contactless.xsd in the
        /// application folder; a parse or schema error is shown and the tree stays as it was. A
        /// root element other than CP_CONFIG returns without a message. Other exceptions, including
        /// a failed Enum.Parse during traversal, are shown by the outer handler; the old tree then
        /// stays, though applet strings already read from CP_CONFIG have changed.
        /// </summary>
        private void DoImport()
        {
            XmlDocument xmlDocument = new XmlDocument();
            // Without a resolver, loading the document does not fetch external resources such as
            // DTDs.
            xmlDocument.XmlResolver = null;
            try
            {
                // Asks before anything is read; any answer but Yes leaves the dialog as it is.
                if (ServiceLocator.ShowQuestion("Any changes made on the current page will be discarded, Do you want to continue?") != System.Windows.Forms.DialogResult.Yes)
                {
                    return;
                }

                System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
                openFileDialog.Filter = "Applet Contactless Configuration (*.acc)|*.acc";
                openFileDialog.Title = "Import Applet Contactless Configuration";
                openFileDialog.FilterIndex = 0;
                openFileDialog.DefaultExt = "acc";
                // Cancelling the file dialog returns without a message.
                if (openFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }
                try
                {
                    // Loading first rejects files that are not well-formed XML, through the
                    // XmlException handler below.
                    xmlDocument.Load(openFileDialog.FileName);
                    XmlReaderSettings readerSetting = new XmlReaderSettings();
                    readerSetting.Schemas.Add("", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Contactless.xsd"));
                    readerSetting.ValidationType = ValidationType.Schema;
                    // A separate reader performs validation; the loaded document itself is not
                    // validated.
                    XmlReader xmlReader = XmlReader.Create(openFileDialog.FileName, readerSetting);
                    try
                    {
                        // Reading to the end drives the validation. With no validation handler
                        // set, the first schema error is thrown as XmlSchemaValidationException.
                        while (xmlReader.Read()) { }
                    }
                    catch (System.Xml.Schema.XmlSchemaValidationException ex)
                    {
                        ServiceLocator.ShowError(ex.Message);
                        return;
                    }
                    finally
                    {
                        // The reader is closed whether validation succeeded or threw.
                        if (xmlReader != null)
                        {
                            xmlReader.Close();
                            xmlReader = null;
                        }
                    }
                }
                catch (XmlException xmlEx)
                {
                    ServiceLocator.ShowError(xmlEx.Message);
                    return;
                }
                catch (System.Xml.Schema.XmlSchemaException ex)
                {
                    ServiceLocator.ShowError(ex.Message);
                    return;
                }
                // Only a CP_CONFIG root is accepted; any other valid document is ignored without a
                // message.
                if (xmlDocument.DocumentElement.Name != "CP_CONFIG")
                {
                    return;
                }

                // The document's child nodes include the declaration as well as the root;
                // TraverseNodes picks out the CP_CONFIG element by name.
                TraverseNodes(xmlDocument.ChildNodes);
                ServiceLocator.ShowMessage("File  Imported Successfully.");
            }
            catch (Exception ex)
            {
                // The ?? "" guards against a null message.
                ServiceLocator.ShowMessage(ex.Message ?? "");
            }
            finally
            {
                xmlDocument = null;
            }
        }

        /// <summary>
        /// traverse xml nodes and fill the tree. If it is Backward Compatibility then its value will be true.
        /// By default is set to false.
        /// </summary>
        /// <param name="nodes">The child nodes of the loaded configuration document.</param>
        bool isBackwardTraverse;
        /// <summary>
        /// Builds a complete replacement tree and assigns it to ContactlessItems only at the end.
        /// The mode goes into the isBackwardTraverse field first, because the Traverse_ helpers
        /// read that field instead of taking a parameter. For each CP_CONFIG node it reads the
        /// group strings, then turns each known child element into a group node with its leaves in
        /// file order; unknown element names are skipped. Without a CP_CONFIG node the result is a
        /// root with no groups.
        /// </summary>
        public void TraverseNodes(XmlNodeList nodes, bool isBackwardTraverse = false)
        {

            this.isBackwardTraverse = isBackwardTraverse;
            ObservableCollection<Object> items = new ObservableCollection<Object>();
            // A fresh root; the groups read below are appended to it in the order they appear in
            // the file, and a group absent from the file is absent from the tree.
            Object itemNew = GetNewContactlessItem(ContactlessItemType.Root);
            items.Add(itemNew);

            foreach (XmlNode node in nodes)
            {
                if (node.Name == "CP_CONFIG")
                {
                    // Older files carry only the three composite strings on CP_CONFIG; their
                    // pieces are derived later, while the group elements are read.
                    if (isBackwardTraverse)
                    {
                        Traverse_CP_CONFIG_BackwardCompatibility(node);
                    }
                    else
                    {
                        Traverse_CP_CONFIG(node);
                    }

                    foreach (XmlNode item in node.ChildNodes)
                    {
                        switch (item.Name)
                        {
                            case "TAG_CONTACTLESS_PROTOCOL_PARAMETERS":
                                #region TAG_CONTACTLESS_PROTOCOL_PARAMETERS

                                // The group is filled from its own attributes first; then each
                                // profile, Type A or Type B child element becomes one leaf under
                                // it.
                                ContactlessItemProtocolParameters contactlessProtocolParameters = GetNewContactlessItem(ContactlessItemType.ContactlessProtocolParameters) as ContactlessItemProtocolParameters;
                                Traverse_Contactless_Protocol_Parameters(contactlessProtocolParameters, item);

                                foreach (XmlNode itemSubChild in item.ChildNodes)
                                {
                                    switch (itemSubChild.Name)
                                    {
                                        case "CONTACTLESS_PROTOCOL_PROFILES":
                                            Traverse_Protocol_Parameters_Profile(contactlessProtocolParameters, itemSubChild);
                                            break;
                                        case "PROTOCOL_PARAMETER_TYPE_A":
                                            Traverse_Protocol_Parameter_Type_A(contactlessProtocolParameters, itemSubChild);
                                            break;
                                        case "PROTOCOL_PARAMETER_TYPE_B":
                                            Traverse_Protocol_Parameter_Type_B(contactlessProtocolParameters, itemSubChild);
                                            break;
                                    }
                                }

                                #endregion

                                ((ContactlessItemRoot)itemNew).Items.Add(contactlessProtocolParameters);

                                break;

                            case "TAG_USER_INTERACTION_PARAMETERS":
                                #region TAG_USER_INTERACTION_PARAMETERS

                                ContactlessItemUserInteractionParameters userIntractionParameters = GetNewContactlessItem(ContactlessItemType.UserInteractionParameters) as ContactlessItemUserInteractionParameters;
                                // User-interaction attributes come first, then one leaf per list
                                // element; CREL_LIST and ADD_TO_CREL_LIST both produce CREL
                                // entries.
                                Traverse_User_Interaction_Parameters(userIntractionParameters, item);

                                foreach (XmlNode itemSubChild in item.ChildNodes)
                                {
                                    switch (itemSubChild.Name)
                                    {
                                        case "GROUP_AUTHORIZATION_LIST":
                                            Traverse_Group_Authorization_List(userIntractionParameters, itemSubChild);
                                            break;
                                        case "CREL_LIST":
                                        case "ADD_TO_CREL_LIST":
                                            Traverse_CREL_List(userIntractionParameters, itemSubChild);
                                            break;
                                        case "POLICY_RESTRICTED_APPLICATIONS":
                                            Traverse_Policy_Restricted_Application(userIntractionParameters, itemSubChild);
                                            break;
                                    }
                                }

                                #endregion

                                ((ContactlessItemRoot)itemNew).Items.Add(userIntractionParameters);

                                //This is from Backwards Compatibility. To fill the User Interaction Parameter lists
                                if (isBackwardTraverse)
                                {
                                    // In backward mode the three list strings are recalculated
                                    // from the tree built so far, wrapped in a temporary one-root
                                    // collection, and also stored on the applet's CurrentItem.
                                    loaderAppletViewModel.Group_Authorization_List = ContactlessHelper.Calculate_Group_Authorization_List(new ObservableCollection<object> { (ContactlessItemRoot)itemNew });
                                    loaderAppletViewModel.CurrentItem.Group_Authorization_List = loaderAppletViewModel.Group_Authorization_List;
                                    loaderAppletViewModel.CREL_List = ContactlessHelper.Calculate_CREL_List_Data(new ObservableCollection<object> { (ContactlessItemRoot)itemNew });
                                    loaderAppletViewModel.CurrentItem.CREL_List = loaderAppletViewModel.CREL_List;
                                    loaderAppletViewModel.Policy_Restricted_Application = ContactlessHelper.Calculate_Policy_Restricted_Applications(new ObservableCollection<object> { (ContactlessItemRoot)itemNew });
                                    loaderAppletViewModel.CurrentItem.Policy_Restricted_Application = loaderAppletViewModel.Policy_Restricted_Application;
                                }
                                break;

                            case "TAG_READER_MODE_PARAMETERS":
                                #region TAG_READER_MODE_PARAMETERS

                                // Reader mode has no child elements; everything comes from its
                                // attributes.
                                ContactlessItemReaderModeParameters readerModeParameters = GetNewContactlessItem(ContactlessItemType.ReaderModeParameters) as ContactlessItemReaderModeParameters;
                                Traverse_Reader_Mode_Parameters(readerModeParameters, item);

                                #endregion

                                ((ContactlessItemRoot)itemNew).Items.Add(readerModeParameters);
                                break;
                        }
                    }
                }
            }
            // Assigning here replaces the tree in one step, after every element has been read.
            ContactlessItems = items;
        }

        //Traverse for CP Congif
        private void Traverse_CP_CONFIG(XmlNode item)
        {
            // Reads the composites and their pieces from the CP_CONFIG attributes that
            // DoExportRoot writes. A missing attribute becomes an empty string rather than null.
            loaderAppletViewModel.ContactlessProtocolParameters = item.Attributes["CONTACTLESS_PROTOCOL_PARAMETERS"] != null ? item.Attributes["CONTACTLESS_PROTOCOL_PARAMETERS"].Value : string.Empty;
            loaderAppletViewModel.UserInteractionParameters = item.Attributes["USER_INTERACTION_PARAMETERS"] != null ? item.Attributes["USER_INTERACTION_PARAMETERS"].Value : string.Empty;
            loaderAppletViewModel.ReaderModeParameters = item.Attributes["READER_MODE_PARAMETERS"] != null ? item.Attributes["READER_MODE_PARAMETERS"].Value : string.Empty;
            loaderAppletViewModel.ContactlessProtocolParametersData = item.Attributes["CONTACTLESS_PROTOCOL_PARAMETERS_DATA"] != null ? item.Attributes["CONTACTLESS_PROTOCOL_PARAMETERS_DATA"].Value : string.Empty;
            loaderAppletViewModel.ContactlessProtocolParametersProfileStructure = item.Attributes["CONTACTLESS_PROTOCOL_PARAMETERS_PROFILE_STRUCTURE"] != null ? item.Attributes["CONTACTLESS_PROTOCOL_PARAMETERS_PROFILE_STRUCTURE"].Value : string.Empty;
            loaderAppletViewModel.ProtocolParameterTypeA = item.Attributes["PROTOCOL_PARAMETER_TYPE_A"] != null ? item.Attributes["PROTOCOL_PARAMETER_TYPE_A"].Value : string.Empty;
            loaderAppletViewModel.ProtocolParameterTypeB = item.Attributes["PROTOCOL_PARAMETER_TYPE_B"] != null ? item.Attributes["PROTOCOL_PARAMETER_TYPE_B"].Value : string.Empty;
            loaderAppletViewModel.UserInteractionParametersData = item.Attributes["USER_INTERACTION_PARAMETERS_DATA"] != null ? item.Attributes["USER_INTERACTION_PARAMETERS_DATA"].Value : string.Empty;
            loaderAppletViewModel.Group_Authorization_List = item.Attributes["GROUP_AUTHORIZATION_LIST"] != null ? item.Attributes["GROUP_AUTHORIZATION_LIST"].Value : string.Empty;
            loaderAppletViewModel.CREL_List = item.Attributes["CREL_LIST"] != null ? item.Attributes["CREL_LIST"].Value : string.Empty;
            loaderAppletViewModel.Policy_Restricted_Application = item.Attributes["POLICY_RESTRICTED_APPLICATION"] != null ? item.Attributes["POLICY_RESTRICTED_APPLICATION"].Value : string.Empty;
        }

        private void Traverse_CP_CONFIG_BackwardCompatibility(XmlNode item)
        {
            // Backward variant: only the three composites are present, under other attribute
            // names, and missing ones become empty strings.
            loaderAppletViewModel.ContactlessProtocolParameters = item.Attributes["MA_CONTACTLESS_PROTOCOL_PATAMETERS"] != null ? item.Attributes["MA_CONTACTLESS_PROTOCOL_PATAMETERS"].Value : string.Empty;
            loaderAppletViewModel.UserInteractionParameters = item.Attributes["MA_USER_INTERACTION_PARAMETERS"] != null ? item.Attributes["MA_USER_INTERACTION_PARAMETERS"].Value : string.Empty;
            loaderAppletViewModel.ReaderModeParameters = item.Attributes["MA_READER_MODE_PARAMETERS"] != null ? item.Attributes["MA_READER_MODE_PARAMETERS"].Value : string.Empty;
        }

        /// <summary>
        /// Copies the group's attributes onto the new node by name, ignoring names without a case,
        /// such as the CPP_COMPOSED_DATA that export writes. Booleans compare case-insensitively
        /// with TRUE, so the True written by bool.ToString reads back correctly. Enums are parsed
        /// by member name in the current format and by set display strings in backward mode. In
        /// backward mode the protocol pieces are then derived from the composite.
        /// </summary>
        private void Traverse_Contactless_Protocol_Parameters(ContactlessItemProtocolParameters contactlessProtocolParameters, XmlNode node)
        {
            foreach (XmlAttribute attribute in node.Attributes)
            {
                switch (attribute.Name)
                {
                    case "TAG_80":
                        contactlessProtocolParameters.ImplicitProtocolsSelection = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_80_81":
                        // Any value other than a case variant of TRUE, such as "yes" or "1", reads
                        // as false.
                        contactlessProtocolParameters.IsTypeA = attribute != null && (attribute.Value.ToString().ToUpper() == "TRUE") ? true : false;
                        break;
                    case "TAG_80_82":
                        contactlessProtocolParameters.IsTypeB = attribute != null && (attribute.Value.ToString().ToUpper() == "TRUE") ? true : false;
                        break;
                    case "TAG_80_84":
                        contactlessProtocolParameters.IsTypeF = attribute != null && (attribute.Value.ToString().ToUpper() == "TRUE") ? true : false;
                        break;
                    case "TAG_ACTIVATION_STATE":
                        if (!isBackwardTraverse)
                        {
                            // Enum.Parse here is case-sensitive and throws ArgumentException for a
                            // name that is not a member; DoImport's outer handler shows that
                            // message.
                            contactlessProtocolParameters.ContactlessActivationState = (ActivationState)Enum.Parse(typeof(ActivationState), attribute.Value);
                        }
                        else
                        {
                            // Backward display strings must match exactly, spelling included; any
                            // other string gives None.
                            if (attribute.Value == "00 (00) Deactiveted")
                            {
                                contactlessProtocolParameters.ContactlessActivationState = ActivationState.Deactivated;
                            }
                            else if (attribute.Value == "01 (01) Activated")
                            {
                                contactlessProtocolParameters.ContactlessActivationState = ActivationState.Activated;
                            }
                            else
                            {
                                contactlessProtocolParameters.ContactlessActivationState = ActivationState.None;
                            }
                        }
                        break;
                    case "TAG_83":
                        contactlessProtocolParameters.RecognitionAlgorithm = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_ALGORITHM_IDENTIFIER":
                        if (!isBackwardTraverse)
                        {
                            contactlessProtocolParameters.AlgorithmIdentifier = (AlgoIdentifier)Enum.Parse(typeof(AlgoIdentifier), attribute.Value);
                        }
                        else
                        {
                            if (attribute.Value == "01 String Recognition")
                            {
                                contactlessProtocolParameters.AlgorithmIdentifier = AlgoIdentifier.StringRecognition;
                            }
                            else if (attribute.Value == "02 Bitmap recognition")
                            {
                                contactlessProtocolParameters.AlgorithmIdentifier = AlgoIdentifier.BitmapRecognition;
                            }
                            else
                            {
                                contactlessProtocolParameters.AlgorithmIdentifier = AlgoIdentifier.None;
                            }
                        }
                        break;
                    case "TAG_ALGORITHM_PARAMETER":
                        contactlessProtocolParameters.AlgorithmParameter = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_84":
                        contactlessProtocolParameters.ContinuousProcessingSelected = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_CONTINUOUS_PROCESSING":
                        if (!isBackwardTraverse)
                        {
                            contactlessProtocolParameters.ContinuousProcessing = (Continuous_Processing)Enum.Parse(typeof(Continuous_Processing), attribute.Value);
                        }
                        else
                        {
                            if (attribute.Value == "01 Continuous Processing disabled")
                            {
                                contactlessProtocolParameters.ContinuousProcessing = Continuous_Processing.ContinuousProcessingDisabled;
                            }
                            else if (attribute.Value == "02 Continuous Processing enabled")
                            {
                                contactlessProtocolParameters.ContinuousProcessing = Continuous_Processing.ContinuousProcessingEnabled;
                            }
                            else
                            {
                                contactlessProtocolParameters.ContinuousProcessing = Continuous_Processing.None;
                            }
                        }
                        break;
                    case "TAG_A5":
                        contactlessProtocolParameters.CommunicationInterfaceAccessParameters = attribute != null ? attribute.Value : string.Empty;
                        break;
                    // Either attribute name fills CommunicationInterfaceAccess; if both exist, the
                    // one later in the attribute list wins.
                    case "TAG_COMMUNICATION_INTERFACE_ACCESS":
                    case "TAG_A5_82_ACCESS_CONFIGURATION_PARAMETER":
                        contactlessProtocolParameters.CommunicationInterfaceAccess = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_A2":
                        contactlessProtocolParameters.ContactlessProtocolParametersProfileStructure = attribute != null ? attribute.Value : string.Empty;
                        // In backward mode the profile structure also becomes the applet's piece,
                        // which the block below uses to split the composite.
                        if (isBackwardTraverse)
                        {
                            loaderAppletViewModel.ContactlessProtocolParametersProfileStructure = attribute != null ? attribute.Value : string.Empty;
                        }
                        break;
                    case "ATTR_TYPE_A":
                        contactlessProtocolParameters.ProtocolParametersTypeA = attribute != null ? attribute.Value : string.Empty;
                        if (isBackwardTraverse)
                        {
                            loaderAppletViewModel.ProtocolParameterTypeA = attribute != null ? attribute.Value : string.Empty;
                        }
                        break;
                    case "ATTR_TYPE_B":
                        contactlessProtocolParameters.ProtocolParametersTypeB = attribute != null ? attribute.Value : string.Empty;
                        if (isBackwardTraverse)
                        {
                            loaderAppletViewModel.ProtocolParameterTypeB = attribute != null ? attribute.Value : string.Empty;
                        }
                        break;
                }
            }
            // Backward split of the protocol composite: the data piece is the composite with the
            // profile structure, Type A and Type B pieces removed by string.Replace. Example:
            // composite "0102AABBCC", profile "AA", Type A "BBCC" and an empty Type B give data
            // "0102". The results are mirrored onto CurrentItem.
            if (isBackwardTraverse)
            {
                // The composite read from CP_CONFIG is stored on CurrentItem and on the node
                // before it is split.
                loaderAppletViewModel.CurrentItem.ContactlessProtocolParameters = loaderAppletViewModel.ContactlessProtocolParameters;
                contactlessProtocolParameters.ContactlessProtocolParameters = loaderAppletViewModel.ContactlessProtocolParameters;
                loaderAppletViewModel.ContactlessProtocolParametersData = loaderAppletViewModel.ContactlessProtocolParameters;
                if (!string.IsNullOrEmpty(loaderAppletViewModel.ContactlessProtocolParametersProfileStructure))
                {
                    loaderAppletViewModel.ContactlessProtocolParametersData = loaderAppletViewModel.ContactlessProtocolParametersData.Replace(loaderAppletViewModel.ContactlessProtocolParametersProfileStructure, "");
                }
                if (!string.IsNullOrEmpty(loaderAppletViewModel.ProtocolParameterTypeA))
                {
                    loaderAppletViewModel.ContactlessProtocolParametersData = loaderAppletViewModel.ContactlessProtocolParametersData.Replace(loaderAppletViewModel.ProtocolParameterTypeA, "");
                }
                if (!string.IsNullOrEmpty(loaderAppletViewModel.ProtocolParameterTypeB))
                {
                    loaderAppletViewModel.ContactlessProtocolParametersData = loaderAppletViewModel.ContactlessProtocolParametersData.Replace(loaderAppletViewModel.ProtocolParameterTypeB, "");
                }
                loaderAppletViewModel.CurrentItem.ContactlessProtocolParametersData = loaderAppletViewModel.ContactlessProtocolParametersData;
                loaderAppletViewModel.CurrentItem.ContactlessProtocolParametersProfileStructure = loaderAppletViewModel.ContactlessProtocolParametersProfileStructure;
                loaderAppletViewModel.CurrentItem.ProtocolParameterTypeA = loaderAppletViewModel.ProtocolParameterTypeA;
                loaderAppletViewModel.CurrentItem.ProtocolParameterTypeB = loaderAppletViewModel.ProtocolParameterTypeB;
            }
        }

        /// <summary>
        /// Creates one profile leaf from a CONTACTLESS_PROTOCOL_PROFILES element and appends it to
        /// the protocol group. In backward mode the type strings map to members, with None as the
        /// default; an unmatched identifier string leaves the identifier at the value the new node
        /// starts with, since that switch has no default.
        /// </summary>
        private void Traverse_Protocol_Parameters_Profile(ContactlessItemProtocolParameters contactlessProtocolParameters, XmlNode node)
        {
            ContactlessItemProtocolProfiles contactlessItemProtocolProfiles = GetNewContactlessItem(ContactlessItemType.ContactlessProtocolProfiles) as ContactlessItemProtocolProfiles;
            foreach (XmlAttribute attribute in node.Attributes)
            {
                switch (attribute.Name)
                {
                    case "TAG_PROTOCOL_TYPE_TAG":
                        if (!isBackwardTraverse)
                        {
                            contactlessItemProtocolProfiles.ContactlessProtocolParametersProfileType = (ProtocolProfileType)Enum.Parse(typeof(ProtocolProfileType), attribute.Value);
                        }
                        else
                        {
                            #region Backward Compatibility
                            switch (attribute.Value)
                            {
                                case "A0 Type A":
                                    contactlessItemProtocolProfiles.ContactlessProtocolParametersProfileType = ProtocolProfileType.TypeA;
                                    break;
                                case "A1 Type B":
                                    contactlessItemProtocolProfiles.ContactlessProtocolParametersProfileType = ProtocolProfileType.TypeB;
                                    break;
                                case "A2 Reserved for use by GP - A2":
                                    contactlessItemProtocolProfiles.ContactlessProtocolParametersProfileType = ProtocolProfileType.Reserved_GP_A2;
                                    break;
                                case "A3 Reserved for use by GP - A3":
                                    contactlessItemProtocolProfiles.ContactlessProtocolParametersProfileType = ProtocolProfileType.Reserved_GP_A3;
                                    break;
                                case "A4 Reserved for use by GP - A4":
                                    contactlessItemProtocolProfiles.ContactlessProtocolParametersProfileType = ProtocolProfileType.Reserved_GP_A4;
                                    break;
                                case "A5 Reserved for use by GP - A5":
                                    contactlessItemProtocolProfiles.ContactlessProtocolParametersProfileType = ProtocolProfileType.Reserved_GP_A5;
                                    break;
                                case "A6 Reserved for use by GP - A6":
                                    contactlessItemProtocolProfiles.ContactlessProtocolParametersProfileType = ProtocolProfileType.Reserved_GP_A6;
                                    break;
                                case "A7 Reserved for use by GP - A7":
                                    contactlessItemProtocolProfiles.ContactlessProtocolParametersProfileType = ProtocolProfileType.Reserved_GP_A7;
                                    break;
                                case "A8 Reserved for use by GP - A8":
                                    contactlessItemProtocolProfiles.ContactlessProtocolParametersProfileType = ProtocolProfileType.Reserved_GP_A8;
                                    break;
                                case "A9 Reserved for use by GP - A9":
                                    contactlessItemProtocolProfiles.ContactlessProtocolParametersProfileType = ProtocolProfileType.Reserved_GP_A9;
                                    break;
                                case "AA Reserved for use by GP - AA":
                                    contactlessItemProtocolProfiles.ContactlessProtocolParametersProfileType = ProtocolProfileType.Reserved_GP_AA;
                                    break;
                                case "AB Reserved for use by GP -AB":
                                    contactlessItemProtocolProfiles.ContactlessProtocolParametersProfileType = ProtocolProfileType.Reserved_GP_AB;
                                    break;
                                case "AC Reserved for use by GP - AC":
                                    contactlessItemProtocolProfiles.ContactlessProtocolParametersProfileType = ProtocolProfileType.Reserved_GP_AC;
                                    break;
                                case "AD Reserved for use by GP - AD":
                                    contactlessItemProtocolProfiles.ContactlessProtocolParametersProfileType = ProtocolProfileType.Reserved_GP_AD;
                                    break;
                                case "AF Reserved for use by GP - AF":
                                    contactlessItemProtocolProfiles.ContactlessProtocolParametersProfileType = ProtocolProfileType.Reserved_GP_AF;
                                    break;
                                case "B0 Reserved for property usage - B0":
                                    contactlessItemProtocolProfiles.ContactlessProtocolParametersProfileType = ProtocolProfileType.Reserved_Proprietary_B0;
                                    break;
                                case "B1 Reserved for property usage - B1":
                                    contactlessItemProtocolProfiles.ContactlessProtocolParametersProfileType = ProtocolProfileType.Reserved_Proprietary_B1;
                                    break;
                                case "B2 Reserved for property usage - B2":
                                    contactlessItemProtocolProfiles.ContactlessProtocolParametersProfileType = ProtocolProfileType.Reserved_Proprietary_B2;
                                    break;
                                case "B3 Reserved for property usage - B3":
                                    contactlessItemProtocolProfiles.ContactlessProtocolParametersProfileType = ProtocolProfileType.Reserved_Proprietary_B3;
                                    break;
                                case "B4 Reserved for property usage - B4":
                                    contactlessItemProtocolProfiles.ContactlessProtocolParametersProfileType = ProtocolProfileType.Reserved_Proprietary_B4;
                                    break;
                                case "B5 Reserved for property usage - B5":
                                    contactlessItemProtocolProfiles.ContactlessProtocolParametersProfileType = ProtocolProfileType.Reserved_Proprietary_B5;
                                    break;
                                case "B6 Reserved for property usage - B6":
                                    contactlessItemProtocolProfiles.ContactlessProtocolParametersProfileType = ProtocolProfileType.Reserved_Proprietary_B6;
                                    break;
                                case "B7 Reserved for property usage - B7":
                                    contactlessItemProtocolProfiles.ContactlessProtocolParametersProfileType = ProtocolProfileType.Reserved_Proprietary_B7;
                                    break;
                                case "B8 Reserved for property usage - B8":
                                    contactlessItemProtocolProfiles.ContactlessProtocolParametersProfileType = ProtocolProfileType.Reserved_Proprietary_B8;
                                    break;
                                case "B9 Reserved for property usage - B9":
                                    contactlessItemProtocolProfiles.ContactlessProtocolParametersProfileType = ProtocolProfileType.Reserved_Proprietary_B9;
                                    break;
                                case "BA Reserved for property usage - BA":
                                    contactlessItemProtocolProfiles.ContactlessProtocolParametersProfileType = ProtocolProfileType.Reserved_Proprietary_BA;
                                    break;
                                case "BB Reserved for property usage - BB":
                                    contactlessItemProtocolProfiles.ContactlessProtocolParametersProfileType = ProtocolProfileType.Reserved_Proprietary_BB;
                                    break;
                                case "BC Reserved for property usage - BC":
                                    contactlessItemProtocolProfiles.ContactlessProtocolParametersProfileType = ProtocolProfileType.Reserved_Proprietary_BC;
                                    break;
                                case "BD Reserved for property usage - BD":
                                    contactlessItemProtocolProfiles.ContactlessProtocolParametersProfileType = ProtocolProfileType.Reserved_Proprietary_BD;
                                    break;
                                case "BE Reserved for property usage - BE":
                                    contactlessItemProtocolProfiles.ContactlessProtocolParametersProfileType = ProtocolProfileType.Reserved_Proprietary_BE;
                                    break;
                                default:
                                    contactlessItemProtocolProfiles.ContactlessProtocolParametersProfileType = ProtocolProfileType.None;
                                    break;
                            }
                            #endregion
                        }
                        break;
                    case "TAG_PROTOCOL_PROFILE_IDENTIFIER":
                        if (!isBackwardTraverse)
                        {
                            contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifier = (ProtocolProfileIdentifier)Enum.Parse(typeof(ProtocolProfileIdentifier), attribute.Value);
                        }
                        else
                        {
                            #region Backward Compatibility
                            switch (attribute.Value)
                            {
                                case "80 Reserved for use by EMV - 80":
                                    contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifier = ProtocolProfileIdentifier.Reserved_EMV_80;
                                    break;
                                case "81 Reserved for use by GP - 81":
                                    contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifier = ProtocolProfileIdentifier.Reserved_GP_81;
                                    break;
                                case "82 Reserved for use by GP - 82":
                                    contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifier = ProtocolProfileIdentifier.Reserved_GP_82;
                                    break;
                                case "83 Reserved for use by GP - 83":
                                    contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifier = ProtocolProfileIdentifier.Reserved_GP_83;
                                    break;
                                case "84 Reserved for use by GP - 84":
                                    contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifier = ProtocolProfileIdentifier.Reserved_GP_84;
                                    break;
                                case "85 Reserved for use by GP - 85":
                                    contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifier = ProtocolProfileIdentifier.Reserved_GP_85;
                                    break;
                                case "86 Reserved for use by GP - 86":
                                    contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifier = ProtocolProfileIdentifier.Reserved_GP_86;
                                    break;
                                case "87 Reserved for use by GP - 87":
                                    contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifier = ProtocolProfileIdentifier.Reserved_GP_87;
                                    break;
                                case "88 Reserved for use by GP - 88":
                                    contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifier = ProtocolProfileIdentifier.Reserved_GP_88;
                                    break;
                                case "89 Reserved for use by GP - 89":
                                    contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifier = ProtocolProfileIdentifier.Reserved_GP_89;
                                    break;
                                case "8A Reserved for use by GP - 8A":
                                    contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifier = ProtocolProfileIdentifier.Reserved_GP_8A;
                                    break;
                                case "8B Reserved for use by GP - 8B":
                                    contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifier = ProtocolProfileIdentifier.Reserved_GP_8B;
                                    break;
                                case "8C Reserved for use by GP - 8C":
                                    contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifier = ProtocolProfileIdentifier.Reserved_GP_8C;
                                    break;
                                case "8D Reserved for use by GP - 8D":
                                    contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifier = ProtocolProfileIdentifier.Reserved_GP_8D;
                                    break;
                                case "8E Reserved for use by GP - 8E":
                                    contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifier = ProtocolProfileIdentifier.Reserved_GP_8E;
                                    break;
                                case "8F Reserved for use by GP - 8F":
                                    contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifier = ProtocolProfileIdentifier.Reserved_GP_8F;
                                    break;
                                case "90 Reserved for proprietary usage - 90":
                                    contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifier = ProtocolProfileIdentifier.Reserved_Proprietary_90;
                                    break;
                                case "91 Reserved for proprietary usage - 91":
                                    contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifier = ProtocolProfileIdentifier.Reserved_Proprietary_91;
                                    break;
                                case "92 Reserved for proprietary usage - 92":
                                    contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifier = ProtocolProfileIdentifier.Reserved_Proprietary_92;
                                    break;
                                case "93 Reserved for proprietary usage - 93":
                                    contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifier = ProtocolProfileIdentifier.Reserved_Proprietary_93;
                                    break;
                                case "94 Reserved for proprietary usage - 94":
                                    contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifier = ProtocolProfileIdentifier.Reserved_Proprietary_94;
                                    break;
                                case "95 Reserved for proprietary usage - 95":
                                    contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifier = ProtocolProfileIdentifier.Reserved_Proprietary_95;
                                    break;
                                case "96 Reserved for proprietary usage - 96":
                                    contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifier = ProtocolProfileIdentifier.Reserved_Proprietary_96;
                                    break;
                                case "97 Reserved for proprietary usage - 97":
                                    contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifier = ProtocolProfileIdentifier.Reserved_Proprietary_97;
                                    break;
                                case "98 Reserved for proprietary usage - 98":
                                    contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifier = ProtocolProfileIdentifier.Reserved_Proprietary_98;
                                    break;
                                case "99 Reserved for proprietary usage - 99":
                                    contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifier = ProtocolProfileIdentifier.Reserved_Proprietary_99;
                                    break;
                                case "9A Reserved for proprietary usage - 9A":
                                    contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifier = ProtocolProfileIdentifier.Reserved_Proprietary_9A;
                                    break;
                                case "9B Reserved for proprietary usage - 9B":
                                    contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifier = ProtocolProfileIdentifier.Reserved_Proprietary_9B;
                                    break;
                                case "9C Reserved for proprietary usage - 9C":
                                    contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifier = ProtocolProfileIdentifier.Reserved_Proprietary_9C;
                                    break;
                                case "9D Reserved for proprietary usage - 9D":
                                    contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifier = ProtocolProfileIdentifier.Reserved_Proprietary_9D;
                                    break;
                                case "9E Reserved for proprietary usage - 9E":
                                    contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifier = ProtocolProfileIdentifier.Reserved_Proprietary_9E;
                                    break;
                            }
                            #endregion
                        }
                        break;
                    case "TAG_PROTOCOL_NAME":
                        // The name is copied without checks; its 4-character rule is enforced by
                        // the validator.
                        contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifierName = (attribute != null) ? attribute.Value : string.Empty;
                        break;
                }
            }
            // Appended after all of its attributes are read, so the leaf joins the group complete.
            contactlessProtocolParameters.Items.Add(contactlessItemProtocolProfiles);
        }

        /// <summary>
        /// Creates one Type A leaf from a PROTOCOL_PARAMETER_TYPE_A element. Enum attributes follow
        /// the same split between current and backward formats. In backward mode an unmatched
        /// string leaves the enum at the new node's initial value, because these chains have no
        /// final else.
        /// </summary>
        private void Traverse_Protocol_Parameter_Type_A(ContactlessItemProtocolParameters contactlessProtocolParameters, XmlNode node)
        {
            ContactlessItemProtocolParametersTypeA contactlessItemProtocolParametersTypeA = GetNewContactlessItem(ContactlessItemType.ProtocolParametersForTypeA) as ContactlessItemProtocolParametersTypeA;
            foreach (XmlAttribute attribute in node.Attributes)
            {
                switch (attribute.Name)
                {
                    case "TAG_86":
                        contactlessItemProtocolParametersTypeA.ProtocolParameterTypeA = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_86_A0_PROTOCOL_PARAMETER_DATA":
                        contactlessItemProtocolParametersTypeA.ProtocolParameterDataTypeA = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_86_A0_80_ENABLE":
                        // Enable flags use the same TRUE comparison as the group's booleans.
                        contactlessItemProtocolParametersTypeA.IsUniqueIdentifier_LV_Enabled = attribute != null && (attribute.Value.ToString().ToUpper() == "TRUE") ? true : false;
                        break;
                    case "TAG_86_A0_80":
                        contactlessItemProtocolParametersTypeA.UniqueIdentifier_LV = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_86_A0_81":
                        contactlessItemProtocolParametersTypeA.PreformattedSelectAcknowledge = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_86_A0_82":
                        contactlessItemProtocolParametersTypeA.ATQA_Coding = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_86_A0_83_ENABLE":
                        contactlessItemProtocolParametersTypeA.IsHistoricalBytes_Enabled = attribute != null && (attribute.Value.ToString().ToUpper() == "TRUE") ? true : false;
                        break;
                    case "TAG_86_A0_83":
                        contactlessItemProtocolParametersTypeA.ATS_Historical_Byte_LV_Structure = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_86_A0_84":
                        contactlessItemProtocolParametersTypeA.FWI_SFGI = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_86_A0_85":
                        if (!isBackwardTraverse)
                        {
                            contactlessItemProtocolParametersTypeA.CardIdentifierFieldSupport = (Card_Identifier_Field_Support)Enum.Parse(typeof(Card_Identifier_Field_Support), attribute.Value);
                        }
                        else
                        {
                            if (attribute.Value == "0 None")
                            {
                                contactlessItemProtocolParametersTypeA.CardIdentifierFieldSupport = Card_Identifier_Field_Support.None;
                            }
                            else if (attribute.Value == "00 CID not supported")
                            {
                                contactlessItemProtocolParametersTypeA.CardIdentifierFieldSupport = Card_Identifier_Field_Support.CID_Not_Supported;
                            }
                            else if (attribute.Value == "01 CID supported")
                            {
                                contactlessItemProtocolParametersTypeA.CardIdentifierFieldSupport = Card_Identifier_Field_Support.CID_Supported;
                            }
                        }
                        break;
                    case "TAG_86_A0_86":
                        contactlessItemProtocolParametersTypeA.MaximumDataRate_Type_A = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_86_A1_PROTOCOL_PARAMETER_MANDATORY_MASK":
                        contactlessItemProtocolParametersTypeA.ProtocolParameterMandatoryMask_Type_A = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_86_A1_MANDATORY_MASK_LV_UID":
                        contactlessItemProtocolParametersTypeA.MandatoryMask_LV_UID = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_86_A1_80_LENGTH":
                        if (!isBackwardTraverse)
                        {
                            contactlessItemProtocolParametersTypeA.MandatoryMask_LV_UID_Length_Mask = (LV_UID_Length_Mask)Enum.Parse(typeof(LV_UID_Length_Mask), attribute.Value);
                        }
                        else
                        {
                            if (attribute.Value == "0 None")
                            {
                                contactlessItemProtocolParametersTypeA.MandatoryMask_LV_UID_Length_Mask = LV_UID_Length_Mask.None;
                            }
                            else if (attribute.Value == "00 Application doesn't care about UID Length - 00")
                            {
                                contactlessItemProtocolParametersTypeA.MandatoryMask_LV_UID_Length_Mask = LV_UID_Length_Mask.Application_Not_Care_UID_Length;
                            }
                            else if (attribute.Value == "FF Application does care about UID Length - FF")
                            {
                                contactlessItemProtocolParametersTypeA.MandatoryMask_LV_UID_Length_Mask = LV_UID_Length_Mask.Application_Care_UID_Length;
                            }
                        }
                        break;
                    case "TAG_86_A1_80_VALUE":
                        contactlessItemProtocolParametersTypeA.MandatoryMask_LV_UID_Value_Mask = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_86_A1_81":
                        contactlessItemProtocolParametersTypeA.Mandatory_Bits_Mask_SAK = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_86_A1_82":
                        contactlessItemProtocolParametersTypeA.Mandatory_Bits_Mask_ATQA = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_86_A1_83":
                        contactlessItemProtocolParametersTypeA.Mandatory_Mask_LV_ATS_Historical_Bytes = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_86_A1_83_LENGTH":
                        if (!isBackwardTraverse)
                        {
                            contactlessItemProtocolParametersTypeA.Mandatory_Mask_LV_ATS_Historical_Bytes_Length_Mask = (LV_ATS_Length_Mask)Enum.Parse(typeof(LV_ATS_Length_Mask), attribute.Value);
                        }
                        else
                        {
                            if (attribute.Value == "0 None")
                            {
                                contactlessItemProtocolParametersTypeA.Mandatory_Mask_LV_ATS_Historical_Bytes_Length_Mask = LV_ATS_Length_Mask.None;
                            }
                            else if (attribute.Value == "00 Application doesn't care about ATS historical bytes length - 00")
                            {
                                contactlessItemProtocolParametersTypeA.Mandatory_Mask_LV_ATS_Historical_Bytes_Length_Mask = LV_ATS_Length_Mask.Application_Not_Care_ATS_Length;
                            }
                            else if (attribute.Value == "FF Application requests that &#xA; ATS historical bytes does not exceed a maximum - FF")
                            {
                                contactlessItemProtocolParametersTypeA.Mandatory_Mask_LV_ATS_Historical_Bytes_Length_Mask = LV_ATS_Length_Mask.Application_Care_ATS_Maximum;
                            }
                        }
                        break;
                    case "TAG_86_A1_83_VALUE":
                        contactlessItemProtocolParametersTypeA.Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_86_A1_84":
                        if (!isBackwardTraverse)
                        {
                            contactlessItemProtocolParametersTypeA.Mask_FWI_SFGI = (FWI_SFGI_Mask)Enum.Parse(typeof(FWI_SFGI_Mask), attribute.Value);
                        }
                        else
                        {
                            if (attribute.Value == "0 None")
                            {
                                contactlessItemProtocolParametersTypeA.Mask_FWI_SFGI = FWI_SFGI_Mask.None;
                            }
                            else if (attribute.Value == "00 (00) FWI and SFGI are not influent")
                            {
                                contactlessItemProtocolParametersTypeA.Mask_FWI_SFGI = FWI_SFGI_Mask.FWI_SFGI_Not_Influent;
                            }
                            else if (attribute.Value == "F0 (F0) FWI mustn't exceed the specified value. SFGI isn't influent")
                            {
                                contactlessItemProtocolParametersTypeA.Mask_FWI_SFGI = FWI_SFGI_Mask.FWI_Not_Exceed_SFGI_Not_Influent;
                            }
                            else if (attribute.Value == "FF (FF) FWI SFGI mustn't exceed their specified values")
                            {
                                contactlessItemProtocolParametersTypeA.Mask_FWI_SFGI = FWI_SFGI_Mask.FWI_SFGI_Not_Exceed;
                            }
                            else if (attribute.Value == "0F (0F) SFGI mustn't exceed the specified value. FWI isn't influent")
                            {
                                contactlessItemProtocolParametersTypeA.Mask_FWI_SFGI = FWI_SFGI_Mask.SFGI_Not_Exceed_FWI_Not_Influent;
                            }
                        }
                        break;
                    case "TAG_86_A1_85":
                        contactlessItemProtocolParametersTypeA.Mandatory_Bits_Mask_CID_Support = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_86_A1_86":
                        contactlessItemProtocolParametersTypeA.Mandatory_Bits_Mask_Data_Rate_Max = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_86_A1_86_BYTE1":
                        if (!isBackwardTraverse)
                        {
                            contactlessItemProtocolParametersTypeA.Byte1_Type_A = (Type_Byte1)Enum.Parse(typeof(Type_Byte1), attribute.Value);
                        }
                        else
                        {
                            if (attribute.Value == "0 None")
                            {
                                contactlessItemProtocolParametersTypeA.Byte1_Type_A = Type_Byte1.None;
                            }
                            else if (attribute.Value == "00 The Maximum bit rate in the PCD to PICC direction is not influent - 00")
                            {
                                contactlessItemProtocolParametersTypeA.Byte1_Type_A = Type_Byte1.PCD_PICC_Not_Influent;
                            }
                            else if (attribute.Value == "FF The indicated Maximum bit rate in the PCD to PICC direction mustn't exceed - FF")
                            {
                                contactlessItemProtocolParametersTypeA.Byte1_Type_A = Type_Byte1.PCD_PICC_Not_Exceed;
                            }
                        }
                        break;
                    case "TAG_86_A1_86_BYTE2":
                        if (!isBackwardTraverse)
                        {
                            contactlessItemProtocolParametersTypeA.Byte2_Type_A = (Type_Byte2)Enum.Parse(typeof(Type_Byte2), attribute.Value);
                        }
                        else
                        {
                            if (attribute.Value == "0 None")
                            {
                                contactlessItemProtocolParametersTypeA.Byte2_Type_A = Type_Byte2.None;
                            }
                            else if (attribute.Value == "00 The Maximum bit rate in the PICC to PCD direction is not influent - 00")
                            {
                                contactlessItemProtocolParametersTypeA.Byte2_Type_A = Type_Byte2.PCD_PICC_Not_Influent;
                            }
                            else if (attribute.Value == "FF The indicated Maximum bit rate in the PICC to PCD direction mustn't exceed - FF")
                            {
                                contactlessItemProtocolParametersTypeA.Byte2_Type_A = Type_Byte2.PCD_PICC_Not_Exceed;
                            }
                        }
                        break;
                    case "TAG_86_A1_86_BYTE3":
                        if (!isBackwardTraverse)
                        {
                            contactlessItemProtocolParametersTypeA.Byte3_Type_A = (Type_Byte3)Enum.Parse(typeof(Type_Byte3), attribute.Value);
                        }
                        else
                        {
                            if (attribute.Value == "0 None")
                            {
                                contactlessItemProtocolParametersTypeA.Byte3_Type_A = Type_Byte3.None;
                            }
                            else if (attribute.Value == "00 Application doesn't care about this parameter - 00")
                            {
                                contactlessItemProtocolParametersTypeA.Byte3_Type_A = Type_Byte3.PCD_PICC_Not_Influent;
                            }
                            else if (attribute.Value == "FF Application requests the value of Byte 3 of Data Rate Max is respected - FF")
                            {
                                contactlessItemProtocolParametersTypeA.Byte3_Type_A = Type_Byte3.PCD_PICC_Not_Exceed;
                            }
                        }
                        break;
                }
            }
            // In both modes, the leaf's composed Type A string becomes the applet's Type A piece,
            // replacing the value CP_CONFIG provided. With several Type A elements, the last one
            // read wins.
            loaderAppletViewModel.ProtocolParameterTypeA = contactlessItemProtocolParametersTypeA.ProtocolParameterTypeA;
            contactlessProtocolParameters.Items.Add(contactlessItemProtocolParametersTypeA);
        }

        /// <summary>
        /// Type B counterpart of the Type A reader, with the same enum handling and the same
        /// treatment of unmatched backward strings.
        /// </summary>
        private void Traverse_Protocol_Parameter_Type_B(ContactlessItemProtocolParameters contactlessProtocolParameters, XmlNode node)
        {
            ContactlessItemProtocolParametersTypeB contactlessItemProtocolParametersTypeB = GetNewContactlessItem(ContactlessItemType.ProtocolParametersForTypeB) as ContactlessItemProtocolParametersTypeB;
            foreach (XmlAttribute attribute in node.Attributes)
            {
                switch (attribute.Name)
                {
                    case "TAG_87":
                        contactlessItemProtocolParametersTypeB.ProtocolParameterTypeB = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_87_A0_PROTOCOL_PARAMETER_DATA":
                        contactlessItemProtocolParametersTypeB.ProtocolParameterDataTypeB = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_87_B0_80_ENABLE":
                        contactlessItemProtocolParametersTypeB.Is_Pseudo_Unique_PICC_Identifier_Enabled = attribute != null && (attribute.Value.ToString().ToUpper() == "TRUE") ? true : false;
                        break;
                    case "TAG_87_A0_80":
                        contactlessItemProtocolParametersTypeB.Pseudo_Unique_PICC_Identifier = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_87_A0_81":
                        contactlessItemProtocolParametersTypeB.ApplicationFamilyIdentifier = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_87_A0_82":
                        contactlessItemProtocolParametersTypeB.ATQB_Coding = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_87_A0_83":
                        contactlessItemProtocolParametersTypeB.HigherLayerResponse = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_87_A0_84":
                        contactlessItemProtocolParametersTypeB.MaximumDataRate_Type_B = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_87_A1_PROTOCOL_PARAMETER_MANDATORY_MASK":
                        contactlessItemProtocolParametersTypeB.ProtocolParameterMandatoryMask_Type_B = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_87_A1_MANDATORY_MASK_LV_PUPI":
                        contactlessItemProtocolParametersTypeB.MandatoryMask_LV_PUPI = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_87_A1_80_LENGTH":
                        if (!isBackwardTraverse)
                        {
                            contactlessItemProtocolParametersTypeB.MandatoryMask_LV_PUPI_Length_Mask = (LV_PUPI_Length_Mask)Enum.Parse(typeof(LV_PUPI_Length_Mask), attribute.Value);
                        }
                        else
                        {
                            if (attribute.Value == "0 None")
                            {
                                contactlessItemProtocolParametersTypeB.MandatoryMask_LV_PUPI_Length_Mask = LV_PUPI_Length_Mask.None;
                            }
                            else if (attribute.Value == "00 Application doesn't care about PUPI Length - 00")
                            {
                                contactlessItemProtocolParametersTypeB.MandatoryMask_LV_PUPI_Length_Mask = LV_PUPI_Length_Mask.Application_Not_Care_PUPI_Length;
                            }
                            else if (attribute.Value == "FF Application does care about PUPI Length - FF")
                            {
                                contactlessItemProtocolParametersTypeB.MandatoryMask_LV_PUPI_Length_Mask = LV_PUPI_Length_Mask.Application_Care_PUPI_Length;
                            }
                        }
                        break;
                    case "TAG_87_A1_80_VALUE":
                        contactlessItemProtocolParametersTypeB.MandatoryMask_LV_PUPI_Value_Mask = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_87_A1_81":
                        contactlessItemProtocolParametersTypeB.Mandatory_Bits_Mask_AFI = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_87_A1_82":
                        contactlessItemProtocolParametersTypeB.Mandatory_Bits_Mask_ATQB = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_87_A1_83":
                        contactlessItemProtocolParametersTypeB.Mandatory_Mask_LV_Higher_Layer_Response = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_87_A1_83_LENGTH":
                        if (!isBackwardTraverse)
                        {
                            contactlessItemProtocolParametersTypeB.Mandatory_Mask_LV_Higher_Layer_Response_Length_Mask = (HigherLayerResponseLengthMask)Enum.Parse(typeof(HigherLayerResponseLengthMask), attribute.Value);
                        }
                        else
                        {
                            if (attribute.Value == "0 None")
                            {
                                contactlessItemProtocolParametersTypeB.Mandatory_Mask_LV_Higher_Layer_Response_Length_Mask = HigherLayerResponseLengthMask.None;
                            }
                            else if (attribute.Value == "00 Application doesn't care about Higher Layer Response Length - 00")
                            {
                                contactlessItemProtocolParametersTypeB.Mandatory_Mask_LV_Higher_Layer_Response_Length_Mask = HigherLayerResponseLengthMask.Application_Not_Care_HigherLayerResponse_Length;
                            }
                            else if (attribute.Value == "FF The Higher Layer Response mustn't exceed the specified value - FF")
                            {
                                contactlessItemProtocolParametersTypeB.Mandatory_Mask_LV_Higher_Layer_Response_Length_Mask = HigherLayerResponseLengthMask.HigherLayerResponse_Not_Exceed;
                            }
                        }
                        break;
                    case "TAG_87_A1_83_VALUE":
                        contactlessItemProtocolParametersTypeB.Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_87_A1_84":
                        contactlessItemProtocolParametersTypeB.Mandatory_Bits_Mask_Data_Rate_Max = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_87_A1_84_BYTE1":
                        if (!isBackwardTraverse)
                        {
                            contactlessItemProtocolParametersTypeB.Byte1_Type_B = (Type_Byte1)Enum.Parse(typeof(Type_Byte1), attribute.Value);
                        }
                        else
                        {
                            if (attribute.Value == "0 None")
                            {
                                contactlessItemProtocolParametersTypeB.Byte1_Type_B = Type_Byte1.None;
                            }
                            else if (attribute.Value == "00 The Maximum bit rate in the PCD to PICC direction is not influent - 00")
                            {
                                contactlessItemProtocolParametersTypeB.Byte1_Type_B = Type_Byte1.PCD_PICC_Not_Influent;
                            }
                            else if (attribute.Value == "FF The indicated Maximum bit rate in the PCD to PICC direction mustn't exceed - FF")
                            {
                                contactlessItemProtocolParametersTypeB.Byte1_Type_B = Type_Byte1.PCD_PICC_Not_Exceed;
                            }
                        }
                        break;
                    case "TAG_87_A1_84_BYTE2":
                        if (!isBackwardTraverse)
                        {
                            contactlessItemProtocolParametersTypeB.Byte2_Type_B = (Type_Byte2)Enum.Parse(typeof(Type_Byte2), attribute.Value);
                        }
                        else
                        {
                            if (attribute.Value == "0 None")
                            {
                                contactlessItemProtocolParametersTypeB.Byte2_Type_B = Type_Byte2.None;
                            }
                            else if (attribute.Value == "00 The Maximum bit rate in the PICC to PCD direction is not influent - 00")
                            {
                                contactlessItemProtocolParametersTypeB.Byte2_Type_B = Type_Byte2.PCD_PICC_Not_Influent;
                            }
                            else if (attribute.Value == "FF The indicated Maximum bit rate in the PICC to PCD direction mustn't exceed - FF")
                            {
                                contactlessItemProtocolParametersTypeB.Byte2_Type_B = Type_Byte2.PCD_PICC_Not_Exceed;
                            }
                        }
                        break;
                    case "TAG_87_A1_84_BYTE3":
                        if (!isBackwardTraverse)
                        {
                            contactlessItemProtocolParametersTypeB.Byte3_Type_B = (Type_Byte3)Enum.Parse(typeof(Type_Byte3), attribute.Value);
                        }
                        else
                        {
                            if (attribute.Value == "0 None")
                            {
                                contactlessItemProtocolParametersTypeB.Byte3_Type_B = Type_Byte3.None;
                            }
                            else if (attribute.Value == "00 Application doesn't care about this parameter - 00")
                            {
                                contactlessItemProtocolParametersTypeB.Byte3_Type_B = Type_Byte3.PCD_PICC_Not_Influent;
                            }
                            else if (attribute.Value == "FF Application requests the value of Byte 3 of Data Rate Max is respected - FF")
                            {
                                contactlessItemProtocolParametersTypeB.Byte3_Type_B = Type_Byte3.PCD_PICC_Not_Exceed;
                            }
                        }
                        break;
                }
            }
            // As for Type A, the leaf's composed string becomes the applet's Type B piece, and the
            // last element read wins.
            loaderAppletViewModel.ProtocolParameterTypeB = contactlessItemProtocolParametersTypeB.ProtocolParameterTypeB;
            contactlessProtocolParameters.Items.Add(contactlessItemProtocolParametersTypeB);
        }

        /// <summary>
        /// Copies user-interaction attributes onto the node. Either composite attribute triggers
        /// the first case, which reads UIP_COMPOSED_DATA into the applet's composite; in backward
        /// mode UIP_TOTAL also becomes the data piece on the applet and on its CurrentItem. When
        /// both attributes exist, the case runs twice with the same result.
        /// </summary>
        private void Traverse_User_Interaction_Parameters(ContactlessItemUserInteractionParameters userIntractionParameters, XmlNode node)
        {
            foreach (XmlAttribute attribute in node.Attributes)
            {
                switch (attribute.Name)
                {
                    case "UIP_COMPOSED_DATA":
                    case "UIP_TOTAL":
                        // Reads by name from node.Attributes rather than from the current
                        // attribute, so it yields the same value under either case label.
                        loaderAppletViewModel.UserInteractionParameters = node.Attributes["UIP_COMPOSED_DATA"] != null ? node.Attributes["UIP_COMPOSED_DATA"].Value : string.Empty;
                        if (!isBackwardTraverse)
                        {
                            // Current-format files stop here; their data piece was already read
                            // from CP_CONFIG.
                            break;
                        }
                        loaderAppletViewModel.UserInteractionParametersData = node.Attributes["UIP_TOTAL"] != null ? node.Attributes["UIP_TOTAL"].Value : string.Empty;
                        loaderAppletViewModel.CurrentItem.UserInteractionParametersData = loaderAppletViewModel.UserInteractionParametersData;
                        break;
                    case "TAG_A1_7F20_DISPLAY_CONTROL_TEMPLATE":
                        userIntractionParameters.DisplayControlTemplate = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_A1_7F20_5F50_UNIFORM_RESOURCE_LOCATOR":
                        userIntractionParameters.UniformResourceLocator = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_A1_7F20_6D_APPLICATION_IMAGE_TEMPLATE":
                        userIntractionParameters.ApplicationImageTemplate = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_A1_7F20_6D_5F44_APPLICATION_IMAGE":
                        userIntractionParameters.ApplicationImage = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_A1_7F20_6D_67_AUTHENTICATION_DATA":
                        userIntractionParameters.ImageEncodingFormat = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_A1_7F20_5F45_DISPLAY_MESSAGE":
                        if (!isBackwardTraverse)
                        {
                            // The display format is parsed by member name in the current format
                            // and by display string in backward mode; an unmatched backward string
                            // leaves the initial value.
                            userIntractionParameters.DisplayMessage = (DisplayMessageType)Enum.Parse(typeof(DisplayMessageType), attribute.Value);
                        }
                        else
                        {
                            if (attribute.Value == "0 None")
                            {
                                userIntractionParameters.DisplayMessage = DisplayMessageType.None;
                            }
                            else if (attribute.Value == "01 Format ASCII")
                            {
                                userIntractionParameters.DisplayMessage = DisplayMessageType.FormatASCII;
                            }
                            else if (attribute.Value == "02 Format BCD")
                            {
                                userIntractionParameters.DisplayMessage = DisplayMessageType.FormatBCD;
                            }
                            else if (attribute.Value == "03 Format HEX")
                            {
                                userIntractionParameters.DisplayMessage = DisplayMessageType.FormatHEX;
                            }
                            else if (attribute.Value == "04 Format UTF-8")
                            {
                                userIntractionParameters.DisplayMessage = DisplayMessageType.FormatUTF8;
                            }
                        }
                        break;
                    case "TAG_A1_7F20_5F45_DISPLAY_MESSAGE_CONTENT":
                        userIntractionParameters.DisplayMessageContent = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_A1_A0_HEAD_APPLICATION":
                        userIntractionParameters.HeadApplication = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_A1_A6_APPLICATION_DISCRETIONARY_DATA":
                        userIntractionParameters.ApplicationDiscretionaryData = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_A1_87_APPLICATION_FAMILY":
                        userIntractionParameters.ApplicationFamily = attribute != null ? attribute.Value : string.Empty;
                        break;
                    case "TAG_A1_88_DISPLAY_REQUIRED_INDICATOR":
                        userIntractionParameters.DisplayRequiredIndicator = attribute != null ? attribute.Value : string.Empty;
                        break;
                }
            }
        }

        /// <summary>
        /// One group authorization entry per list element, with its AID taken from a single
        /// attribute. A missing attribute gives an empty AID, which the validator accepts.
        /// </summary>
        private void Traverse_Group_Authorization_List(ContactlessItemUserInteractionParameters userIntractionParameters, XmlNode node)
        {
            ContactlessItemGroupAuthorizationList contactlessItemGroupAuthorizationList = GetNewContactlessItem(ContactlessItemType.GroupAuthorizationList) as ContactlessItemGroupAuthorizationList;
            contactlessItemGroupAuthorizationList.Group_Authorization_AID = node.Attributes["TAG_A1_A1_4F"] != null ? node.Attributes["TAG_A1_A1_4F"].Value : string.Empty;
            userIntractionParameters.Items.Add(contactlessItemGroupAuthorizationList);
        }

        /// <summary>
        /// Same for one CREL entry, created from either CREL element name.
        /// </summary>
        private void Traverse_CREL_List(ContactlessItemUserInteractionParameters userIntractionParameters, XmlNode node)
        {
            ContactlessItemCRELList contactlessItemCRELList = GetNewContactlessItem(ContactlessItemType.CRELList) as ContactlessItemCRELList;
            contactlessItemCRELList.CREL_AID = node.Attributes["TAG_A1_A3_4F"] != null ? node.Attributes["TAG_A1_A3_4F"].Value : string.Empty;
            userIntractionParameters.Items.Add(contactlessItemCRELList);
        }

        /// <summary>
        /// Same for one policy-restricted application entry.
        /// </summary>
        private void Traverse_Policy_Restricted_Application(ContactlessItemUserInteractionParameters userIntractionParameters, XmlNode node)
        {
            ContactlessItemPolicyRestrictedApplications contactlessItemPolicyRestricted = GetNewContactlessItem(ContactlessItemType.PolicyRestrictedApplications) as ContactlessItemPolicyRestrictedApplications;
            contactlessItemPolicyRestricted.Policy_Restricted_Application_AID = node.Attributes["TAG_A1_A5_4F"] != null ? node.Attributes["TAG_A1_A5_4F"].Value : string.Empty;
            userIntractionParameters.Items.Add(contactlessItemPolicyRestricted);
        }

        /// <summary>
        /// Fills the reader-mode node from constant attribute names, each missing one becoming an
        /// empty string. TAG_B0 holds the composite, which export writes from the applet's value.
        /// </summary>
        private void Traverse_Reader_Mode_Parameters(ContactlessItemReaderModeParameters readerModeParameters, XmlNode node)
        {
            readerModeParameters.ReaderModeParameters = node.Attributes["TAG_B0"] != null ? node.Attributes["TAG_B0"].Value : string.Empty;
            readerModeParameters.ReaderModeProtocolDataTypeA = node.Attributes["TAG_B0_86"] != null ? node.Attributes["TAG_B0_86"].Value : string.Empty;
            readerModeParameters.ReaderModeProtocolDataTypeB = node.Attributes["TAG_B0_87"] != null ? node.Attributes["TAG_B0_87"].Value : string.Empty;
            readerModeParameters.ApplicationFamilyID = node.Attributes["TAG_B0_87_AFI"] != null ? node.Attributes["TAG_B0_87_AFI"].Value : string.Empty;
            readerModeParameters.HigherLayerData = node.Attributes["TAG_B0_87_HIGHER_LAYER_DATA"] != null ? node.Attributes["TAG_B0_87_HIGHER_LAYER_DATA"].Value : string.Empty;
        }

        /// <summary>
        /// Writes the whole tree to a chosen file; no consistency check runs first. Errors while
        /// writing are shown in an error box, and cancelling the dialog writes nothing.
        /// </summary>
        private void DoExport()
        {
            try
            {
                System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                saveFileDialog.Title = "Export Applet Contactless Configuration";
                saveFileDialog.Filter = "Applet Contactless Configuration | *.acc";

                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // With a null encoding, XmlTextWriter writes UTF-8 and omits the encoding from
                    // the declaration.
                    XmlTextWriter textWriter = new XmlTextWriter((saveFileDialog.FileName), null);
                    textWriter.WriteStartDocument();
                    // Formatting is set before the first element is written, so the whole tree
                    // comes out indented.
                    textWriter.Formatting = Formatting.Indented;

                    // The tree is written between the declaration and WriteEndDocument, which
                    // closes any element still open.
                    ExportTreeContent(textWriter, ContactlessItems);

                    textWriter.WriteEndDocument();
                    textWriter.Close();
                    ServiceLocator.ShowMessage("File Exported Successfully.");
                }
            }
            catch (VelveNixException mbException)
            {
                ServiceLocator.ShowError(mbException.Message);
            }
            catch (Exception ex)
            {
                ServiceLocator.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Writes one element per node, in tree order. Container exporters open their element and
        /// leave it open; this method writes their children inside it and then closes it with
        /// WriteEndElement. Leaf exporters open and close their own element. A new container kind
        /// has to follow the first pattern, or the nesting of the output changes.
        /// </summary>
        public void ExportTreeContent(XmlTextWriter textWriter, ObservableCollection<Object> contactlessItems)
        {
            foreach (Object item in contactlessItems)
            {
                switch (ContactlessHelper.GetContactlessItemType(item))
                {
                    case ContactlessItemType.Root:
                        DoExportRoot(textWriter, item);
                        ExportTreeContent(textWriter, ((ContactlessItemRoot)item).Items);
                        textWriter.WriteEndElement();
                        break;
                    case ContactlessItemType.ContactlessProtocolParameters:
                        DoExportContactlessProtocolParameters(textWriter, item);
                        ExportTreeContent(textWriter, ((ContactlessItemProtocolParameters)item).Items);
                        textWriter.WriteEndElement();
                        break;
                    case ContactlessItemType.UserInteractionParameters:
                        DoExportUserInteractionParameters(textWriter, item);
                        ExportTreeContent(textWriter, ((ContactlessItemUserInteractionParameters)item).Items);
                        textWriter.WriteEndElement();
                        break;
                    case ContactlessItemType.ReaderModeParameters:
                        DoExportReaderModeParameters(textWriter, item);
                        break;
                    case ContactlessItemType.ContactlessProtocolProfiles:
                        DoExportContactlessProtocolProfiles(textWriter, item);
                        break;
                    case ContactlessItemType.ProtocolParametersForTypeA:
                        DoExportProtocolParametersForTypeA(textWriter, item);
                        break;
                    case ContactlessItemType.ProtocolParametersForTypeB:
                        DoExportProtocolParametersForTypeB(textWriter, item);
                        break;
                    case ContactlessItemType.GroupAuthorizationList:
                        DoExportGroupAuthorizationList(textWriter, item);
                        break;
                    case ContactlessItemType.CRELList:
                        DoExportCRELList(textWriter, item);
                        break;
                    case ContactlessItemType.PolicyRestrictedApplications:
                        DoExportPolicyRestrictedApplications(textWriter, item);
                        break;
                    case ContactlessItemType.None: break;
                }
            }
        }

        /// <summary>
        /// Opens CP_CONFIG. The two composites are rebuilt from the current pieces at export time,
        /// by the same concatenation as ExecuteOkCommand; the reader-mode composite and the pieces
        /// are written as stored. Traverse_CP_CONFIG reads the same attribute names back.
        /// </summary>
        private void DoExportRoot(XmlTextWriter textWriter, object item)
        {
            textWriter.WriteStartElement("CP_CONFIG");
            textWriter.WriteAttributeString("CONTACTLESS_PROTOCOL_PARAMETERS", loaderAppletViewModel.ContactlessProtocolParametersData +
                                                                               loaderAppletViewModel.ContactlessProtocolParametersProfileStructure + loaderAppletViewModel.ProtocolParameterTypeA +
                                                                               loaderAppletViewModel.ProtocolParameterTypeB);
            textWriter.WriteAttributeString("USER_INTERACTION_PARAMETERS", loaderAppletViewModel.UserInteractionParametersData + loaderAppletViewModel.Group_Authorization_List +
                                                                               loaderAppletViewModel.CREL_List + loaderAppletViewModel.Policy_Restricted_Application);
            textWriter.WriteAttributeString("READER_MODE_PARAMETERS", loaderAppletViewModel.ReaderModeParameters);
            textWriter.WriteAttributeString("CONTACTLESS_PROTOCOL_PARAMETERS_DATA", loaderAppletViewModel.ContactlessProtocolParametersData);
            textWriter.WriteAttributeString("CONTACTLESS_PROTOCOL_PARAMETERS_PROFILE_STRUCTURE", loaderAppletViewModel.ContactlessProtocolParametersProfileStructure);
            textWriter.WriteAttributeString("PROTOCOL_PARAMETER_TYPE_A", loaderAppletViewModel.ProtocolParameterTypeA);
            textWriter.WriteAttributeString("PROTOCOL_PARAMETER_TYPE_B", loaderAppletViewModel.ProtocolParameterTypeB);
            textWriter.WriteAttributeString("USER_INTERACTION_PARAMETERS_DATA", loaderAppletViewModel.UserInteractionParametersData);
            textWriter.WriteAttributeString("GROUP_AUTHORIZATION_LIST", loaderAppletViewModel.Group_Authorization_List);
            textWriter.WriteAttributeString("CREL_LIST", loaderAppletViewModel.CREL_List);
            textWriter.WriteAttributeString("POLICY_RESTRICTED_APPLICATION", loaderAppletViewModel.Policy_Restricted_Application);
        }

        /// <summary>
        /// Opens the protocol group element. CPP_COMPOSED_DATA is the recomposed composite, but
        /// import has no case for it. Enum fields are written by member name and booleans as
        /// True/False, matching what the reader parses. TAG_A2 comes from the applet's profile
        /// structure rather than from the node.
        /// </summary>
        private void DoExportContactlessProtocolParameters(XmlTextWriter textWriter, object item)
        {
            ContactlessItemProtocolParameters contactlessItemProtocolParameters = item as ContactlessItemProtocolParameters;

            textWriter.WriteStartElement("TAG_CONTACTLESS_PROTOCOL_PARAMETERS");
            textWriter.WriteAttributeString("CPP_COMPOSED_DATA", loaderAppletViewModel.ContactlessProtocolParametersData + loaderAppletViewModel.ContactlessProtocolParametersProfileStructure + loaderAppletViewModel.ProtocolParameterTypeA + loaderAppletViewModel.ProtocolParameterTypeB);
            textWriter.WriteAttributeString("TAG_80", contactlessItemProtocolParameters.ImplicitProtocolsSelection);
            textWriter.WriteAttributeString("TAG_80_81", contactlessItemProtocolParameters.IsTypeA.ToString());
            textWriter.WriteAttributeString("TAG_80_82", contactlessItemProtocolParameters.IsTypeB.ToString());
            textWriter.WriteAttributeString("TAG_80_84", contactlessItemProtocolParameters.IsTypeF.ToString());
            textWriter.WriteAttributeString("TAG_ACTIVATION_STATE", contactlessItemProtocolParameters.ContactlessActivationState.ToString());
            textWriter.WriteAttributeString("TAG_83", contactlessItemProtocolParameters.RecognitionAlgorithm);
            textWriter.WriteAttributeString("TAG_ALGORITHM_IDENTIFIER", contactlessItemProtocolParameters.AlgorithmIdentifier.ToString());
            textWriter.WriteAttributeString("TAG_ALGORITHM_PARAMETER", contactlessItemProtocolParameters.AlgorithmParameter);
            textWriter.WriteAttributeString("TAG_84", contactlessItemProtocolParameters.ContinuousProcessingSelected);
            textWriter.WriteAttributeString("TAG_CONTINUOUS_PROCESSING", contactlessItemProtocolParameters.ContinuousProcessing.ToString());
            textWriter.WriteAttributeString("TAG_A5", contactlessItemProtocolParameters.CommunicationInterfaceAccessParameters);
            textWriter.WriteAttributeString("TAG_COMMUNICATION_INTERFACE_ACCESS", contactlessItemProtocolParameters.CommunicationInterfaceAccess);
            textWriter.WriteAttributeString("TAG_A2", loaderAppletViewModel.ContactlessProtocolParametersProfileStructure);
        }

        /// <summary>
        /// Opens the user-interaction element. Its UIP_COMPOSED_DATA is the applet's stored
        /// composite, not rebuilt from pieces as it is on CP_CONFIG.
        /// </summary>
        private void DoExportUserInteractionParameters(XmlTextWriter textWriter, object item)
        {
            ContactlessItemUserInteractionParameters contactlessItemUserInteractionParameters = item as ContactlessItemUserInteractionParameters;

            textWriter.WriteStartElement("TAG_USER_INTERACTION_PARAMETERS");
            textWriter.WriteAttributeString("UIP_COMPOSED_DATA", loaderAppletViewModel.UserInteractionParameters);
            textWriter.WriteAttributeString("TAG_A1_7F20_DISPLAY_CONTROL_TEMPLATE", contactlessItemUserInteractionParameters.DisplayControlTemplate);
            textWriter.WriteAttributeString("TAG_A1_7F20_5F50_UNIFORM_RESOURCE_LOCATOR", contactlessItemUserInteractionParameters.UniformResourceLocator);
            textWriter.WriteAttributeString("TAG_A1_7F20_6D_APPLICATION_IMAGE_TEMPLATE", contactlessItemUserInteractionParameters.ApplicationImageTemplate);
            textWriter.WriteAttributeString("TAG_A1_7F20_6D_5F44_APPLICATION_IMAGE", contactlessItemUserInteractionParameters.ApplicationImage);
            textWriter.WriteAttributeString("TAG_A1_7F20_6D_67_AUTHENTICATION_DATA", contactlessItemUserInteractionParameters.ImageEncodingFormat);
            textWriter.WriteAttributeString("TAG_A1_7F20_5F45_DISPLAY_MESSAGE", contactlessItemUserInteractionParameters.DisplayMessage.ToString());
            textWriter.WriteAttributeString("TAG_A1_7F20_5F45_DISPLAY_MESSAGE_CONTENT", contactlessItemUserInteractionParameters.DisplayMessageContent);
            textWriter.WriteAttributeString("TAG_A1_A0_HEAD_APPLICATION", contactlessItemUserInteractionParameters.HeadApplication);
            textWriter.WriteAttributeString("TAG_A1_A6_APPLICATION_DISCRETIONARY_DATA", contactlessItemUserInteractionParameters.ApplicationDiscretionaryData);
            textWriter.WriteAttributeString("TAG_A1_87_APPLICATION_FAMILY", contactlessItemUserInteractionParameters.ApplicationFamily);
            textWriter.WriteAttributeString("TAG_A1_88_DISPLAY_REQUIRED_INDICATOR", contactlessItemUserInteractionParameters.DisplayRequiredIndicator);
        }

        /// <summary>
        /// Writes the reader-mode leaf and closes it itself; TAG_B0 is the applet's composite
        /// rather than the node's value.
        /// </summary>
        private void DoExportReaderModeParameters(XmlTextWriter textWriter, object item)
        {
            ContactlessItemReaderModeParameters contactlessItemReaderModeParameters = item as ContactlessItemReaderModeParameters;

            textWriter.WriteStartElement("TAG_READER_MODE_PARAMETERS");
            textWriter.WriteAttributeString("TAG_B0", loaderAppletViewModel.ReaderModeParameters);
            textWriter.WriteAttributeString("TAG_B0_86", contactlessItemReaderModeParameters.ReaderModeProtocolDataTypeA);
            textWriter.WriteAttributeString("TAG_B0_87", contactlessItemReaderModeParameters.ReaderModeProtocolDataTypeB);
            textWriter.WriteAttributeString("TAG_B0_87_AFI", contactlessItemReaderModeParameters.ApplicationFamilyID);
            textWriter.WriteAttributeString("TAG_B0_87_HIGHER_LAYER_DATA", contactlessItemReaderModeParameters.HigherLayerData);
            textWriter.WriteEndElement();
        }

        /// <summary>
        /// Profile leaf: enums are written by member name and the name string as it is, matching
        /// Traverse_Protocol_Parameters_Profile.
        /// </summary>
        private void DoExportContactlessProtocolProfiles(XmlTextWriter textWriter, object item)
        {
            ContactlessItemProtocolProfiles contactlessItemProtocolProfiles = item as ContactlessItemProtocolProfiles;

            textWriter.WriteStartElement("CONTACTLESS_PROTOCOL_PROFILES");
            textWriter.WriteAttributeString("TAG_PROTOCOL_TYPE_TAG", contactlessItemProtocolProfiles.ContactlessProtocolParametersProfileType.ToString());
            textWriter.WriteAttributeString("TAG_PROTOCOL_PROFILE_IDENTIFIER", contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifier.ToString());
            textWriter.WriteAttributeString("TAG_PROTOCOL_NAME", contactlessItemProtocolProfiles.ContactlessProtocolProfileIdentifierName);
            textWriter.WriteEndElement();
        }

        /// <summary>
        /// Type A leaf, using the attribute names that Traverse_Protocol_Parameter_Type_A reads;
        /// enums by member name, flags as True/False.
        /// </summary>
        private void DoExportProtocolParametersForTypeA(XmlTextWriter textWriter, object item)
        {
            ContactlessItemProtocolParametersTypeA contactlessItemProtocolParametersTypeA = item as ContactlessItemProtocolParametersTypeA;

            textWriter.WriteStartElement("PROTOCOL_PARAMETER_TYPE_A");
            textWriter.WriteAttributeString("TAG_86", contactlessItemProtocolParametersTypeA.ProtocolParameterTypeA);
            textWriter.WriteAttributeString("TAG_86_A0_PROTOCOL_PARAMETER_DATA", contactlessItemProtocolParametersTypeA.ProtocolParameterDataTypeA);
            textWriter.WriteAttributeString("TAG_86_A0_80_ENABLE", contactlessItemProtocolParametersTypeA.IsUniqueIdentifier_LV_Enabled.ToString());
            textWriter.WriteAttributeString("TAG_86_A0_80", contactlessItemProtocolParametersTypeA.UniqueIdentifier_LV);
            textWriter.WriteAttributeString("TAG_86_A0_81", contactlessItemProtocolParametersTypeA.PreformattedSelectAcknowledge);
            textWriter.WriteAttributeString("TAG_86_A0_82", contactlessItemProtocolParametersTypeA.ATQA_Coding);
            textWriter.WriteAttributeString("TAG_86_A0_83_ENABLE", contactlessItemProtocolParametersTypeA.IsHistoricalBytes_Enabled.ToString());
            textWriter.WriteAttributeString("TAG_86_A0_83", contactlessItemProtocolParametersTypeA.ATS_Historical_Byte_LV_Structure);
            textWriter.WriteAttributeString("TAG_86_A0_84", contactlessItemProtocolParametersTypeA.FWI_SFGI);
            textWriter.WriteAttributeString("TAG_86_A0_85", contactlessItemProtocolParametersTypeA.CardIdentifierFieldSupport.ToString());
            textWriter.WriteAttributeString("TAG_86_A0_86", contactlessItemProtocolParametersTypeA.MaximumDataRate_Type_A);
            textWriter.WriteAttributeString("TAG_86_A1_PROTOCOL_PARAMETER_MANDATORY_MASK", contactlessItemProtocolParametersTypeA.ProtocolParameterMandatoryMask_Type_A);
            textWriter.WriteAttributeString("TAG_86_A1_MANDATORY_MASK_LV_UID", contactlessItemProtocolParametersTypeA.MandatoryMask_LV_UID);
            textWriter.WriteAttributeString("TAG_86_A1_80_LENGTH", contactlessItemProtocolParametersTypeA.MandatoryMask_LV_UID_Length_Mask.ToString());
            textWriter.WriteAttributeString("TAG_86_A1_80_VALUE", contactlessItemProtocolParametersTypeA.MandatoryMask_LV_UID_Value_Mask);
            textWriter.WriteAttributeString("TAG_86_A1_81", contactlessItemProtocolParametersTypeA.Mandatory_Bits_Mask_SAK);
            textWriter.WriteAttributeString("TAG_86_A1_82", contactlessItemProtocolParametersTypeA.Mandatory_Bits_Mask_ATQA);
            textWriter.WriteAttributeString("TAG_86_A1_83", contactlessItemProtocolParametersTypeA.Mandatory_Mask_LV_ATS_Historical_Bytes);
            textWriter.WriteAttributeString("TAG_86_A1_83_LENGTH", contactlessItemProtocolParametersTypeA.Mandatory_Mask_LV_ATS_Historical_Bytes_Length_Mask.ToString());
            textWriter.WriteAttributeString("TAG_86_A1_83_VALUE", contactlessItemProtocolParametersTypeA.Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask);
            textWriter.WriteAttributeString("TAG_86_A1_84", contactlessItemProtocolParametersTypeA.Mask_FWI_SFGI.ToString());
            textWriter.WriteAttributeString("TAG_86_A1_85", contactlessItemProtocolParametersTypeA.Mandatory_Bits_Mask_CID_Support);
            textWriter.WriteAttributeString("TAG_86_A1_86", contactlessItemProtocolParametersTypeA.Mandatory_Bits_Mask_Data_Rate_Max);
            textWriter.WriteAttributeString("TAG_86_A1_86_BYTE1", contactlessItemProtocolParametersTypeA.Byte1_Type_A.ToString());
            textWriter.WriteAttributeString("TAG_86_A1_86_BYTE2", contactlessItemProtocolParametersTypeA.Byte2_Type_A.ToString());
            textWriter.WriteAttributeString("TAG_86_A1_86_BYTE3", contactlessItemProtocolParametersTypeA.Byte3_Type_A.ToString());
            textWriter.WriteEndElement();
        }

        /// <summary>
        /// Type B leaf, mirroring the attribute names read by Traverse_Protocol_Parameter_Type_B.
        /// </summary>
        private void DoExportProtocolParametersForTypeB(XmlTextWriter textWriter, object item)
        {
            ContactlessItemProtocolParametersTypeB contactlessItemProtocolParametersTypeB = item as ContactlessItemProtocolParametersTypeB;

            textWriter.WriteStartElement("PROTOCOL_PARAMETER_TYPE_B");
            textWriter.WriteAttributeString("TAG_87", contactlessItemProtocolParametersTypeB.ProtocolParameterTypeB);
            textWriter.WriteAttributeString("TAG_87_A0_PROTOCOL_PARAMETER_DATA", contactlessItemProtocolParametersTypeB.ProtocolParameterDataTypeB);
            textWriter.WriteAttributeString("TAG_87_B0_80_ENABLE", contactlessItemProtocolParametersTypeB.Is_Pseudo_Unique_PICC_Identifier_Enabled.ToString());
            textWriter.WriteAttributeString("TAG_87_A0_80", contactlessItemProtocolParametersTypeB.Pseudo_Unique_PICC_Identifier);
            textWriter.WriteAttributeString("TAG_87_A0_81", contactlessItemProtocolParametersTypeB.ApplicationFamilyIdentifier);
            textWriter.WriteAttributeString("TAG_87_A0_82", contactlessItemProtocolParametersTypeB.ATQB_Coding);
            textWriter.WriteAttributeString("TAG_87_A0_83", contactlessItemProtocolParametersTypeB.HigherLayerResponse);
            textWriter.WriteAttributeString("TAG_87_A0_84", contactlessItemProtocolParametersTypeB.MaximumDataRate_Type_B);
            textWriter.WriteAttributeString("TAG_87_A1_PROTOCOL_PARAMETER_MANDATORY_MASK", contactlessItemProtocolParametersTypeB.ProtocolParameterMandatoryMask_Type_B);
            textWriter.WriteAttributeString("TAG_87_A1_MANDATORY_MASK_LV_PUPI", contactlessItemProtocolParametersTypeB.MandatoryMask_LV_PUPI);
            textWriter.WriteAttributeString("TAG_87_A1_80_LENGTH", contactlessItemProtocolParametersTypeB.MandatoryMask_LV_PUPI_Length_Mask.ToString());
            textWriter.WriteAttributeString("TAG_87_A1_80_VALUE", contactlessItemProtocolParametersTypeB.MandatoryMask_LV_PUPI_Value_Mask);
            textWriter.WriteAttributeString("TAG_87_A1_81", contactlessItemProtocolParametersTypeB.Mandatory_Bits_Mask_AFI);
            textWriter.WriteAttributeString("TAG_87_A1_82", contactlessItemProtocolParametersTypeB.Mandatory_Bits_Mask_ATQB);
            textWriter.WriteAttributeString("TAG_87_A1_83", contactlessItemProtocolParametersTypeB.Mandatory_Mask_LV_Higher_Layer_Response);
            textWriter.WriteAttributeString("TAG_87_A1_83_LENGTH", contactlessItemProtocolParametersTypeB.Mandatory_Mask_LV_Higher_Layer_Response_Length_Mask.ToString());
            textWriter.WriteAttributeString("TAG_87_A1_83_VALUE", contactlessItemProtocolParametersTypeB.Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask);
            textWriter.WriteAttributeString("TAG_87_A1_84", contactlessItemProtocolParametersTypeB.Mandatory_Bits_Mask_Data_Rate_Max);
            textWriter.WriteAttributeString("TAG_87_A1_84_BYTE1", contactlessItemProtocolParametersTypeB.Byte1_Type_B.ToString());
            textWriter.WriteAttributeString("TAG_87_A1_84_BYTE2", contactlessItemProtocolParametersTypeB.Byte2_Type_B.ToString());
            textWriter.WriteAttributeString("TAG_87_A1_84_BYTE3", contactlessItemProtocolParametersTypeB.Byte3_Type_B.ToString());
            textWriter.WriteEndElement();
        }

        /// <summary>
        /// Each AID-list leaf writes a single AID attribute and closes its own element.
        /// </summary>
        private void DoExportGroupAuthorizationList(XmlTextWriter textWriter, object item)
        {
            ContactlessItemGroupAuthorizationList contactlessItemGroupAuthorizationList = item as ContactlessItemGroupAuthorizationList;

            textWriter.WriteStartElement("GROUP_AUTHORIZATION_LIST");
            textWriter.WriteAttributeString("TAG_A1_A1_4F", contactlessItemGroupAuthorizationList.Group_Authorization_AID);
            textWriter.WriteEndElement();
        }

        /// <summary>
        /// CREL entries are exported under CREL_LIST; import accepts that name as well as
        /// ADD_TO_CREL_LIST.
        /// </summary>
        private void DoExportCRELList(XmlTextWriter textWriter, object item)
        {
            ContactlessItemCRELList contactlessItemCRELList = item as ContactlessItemCRELList;

            textWriter.WriteStartElement("CREL_LIST");
            textWriter.WriteAttributeString("TAG_A1_A3_4F", contactlessItemCRELList.CREL_AID);
            textWriter.WriteEndElement();
        }

        /// <summary>
        /// Policy-restricted entry, read back by Traverse_Policy_Restricted_Application.
        /// </summary>
        private void DoExportPolicyRestrictedApplications(XmlTextWriter textWriter, object item)
        {
            ContactlessItemPolicyRestrictedApplications contactlessItemPolicyRestrictedApplications = item as ContactlessItemPolicyRestrictedApplications;

            textWriter.WriteStartElement("POLICY_RESTRICTED_APPLICATIONS");
            textWriter.WriteAttributeString("TAG_A1_A5_4F", contactlessItemPolicyRestrictedApplications.Policy_Restricted_Application_AID);
            textWriter.WriteEndElement();
        }

        /// <summary>
        /// Runs the validator over the whole tree and shows either the collected messages or a
        /// success note; the dialog stays open in both cases.
        /// </summary>
        private void DoCheckConsistency()
        {
            if (ContactlessItems != null)
            {
                errorMessages.Clear();
                ContactlessValidationChecker(ContactlessItems);
                if (errorMessages.Length > 0)
                {
                    ServiceLocator.ShowError(errorMessages.ToString());
                    return;
                }
                ServiceLocator.ShowMessage("Consistency Check - All Ok.");
            }
        }

        /// <summary>
        /// Finds the parent of item by depth-first search. It returns the containing node, returns
        /// item itself when item sits in the top-level list (parentObject is null there), and
        /// returns null when item is not found. Example: for a profile under the protocol group the
        /// result is that group; for the root it is the root.
        /// </summary>
        private object GetParentContactlessItem(ObservableCollection<object> sourceItems, object parentObject, object item)
        {
            object returnItem = null;
            if (sourceItems != null)
            {
                foreach (object sourceItem in sourceItems)
                {
                    if (sourceItem.Equals(item))
                    {
                        if (parentObject == null)
                        {
                            returnItem = item;
                            break;
                        }
                        returnItem = parentObject;
                        break;
                    }
                    else if (sourceItem is ContactlessItemRoot)
                    {
                        ContactlessItemRoot contactlessItemRoot = sourceItem as ContactlessItemRoot;
                        returnItem = GetParentContactlessItem(contactlessItemRoot.Items, sourceItem, item);
                        if (returnItem == null)
                        {
                            continue;
                        }
                        return returnItem;
                    }
                    else if (sourceItem is ContactlessItemProtocolParameters)
                    {
                        ContactlessItemProtocolParameters contactlessItemProtocolParameters = sourceItem as ContactlessItemProtocolParameters;
                        returnItem = GetParentContactlessItem(contactlessItemProtocolParameters.Items, sourceItem, item);
                        if (returnItem == null)
                        {
                            continue;
                        }
                        return returnItem;
                    }
                    else if (sourceItem is ContactlessItemUserInteractionParameters)
                    {
                        ContactlessItemUserInteractionParameters contactlessItemUserInteractionParameters = sourceItem as ContactlessItemUserInteractionParameters;
                        returnItem = GetParentContactlessItem(contactlessItemUserInteractionParameters.Items, sourceItem, item);
                        if (returnItem != null)
                        {
                            return returnItem;
                        }
                    }
                }
            }
            return returnItem;
        }

        /// <summary>
        /// Child list of a container node, or null for leaves and unknown kinds.
        /// </summary>
        private ObservableCollection<object> GetItems(object item)
        {
            ObservableCollection<object> items = null;
            switch (ContactlessHelper.GetContactlessItemType(item))
            {
                case ContactlessItemType.Root:
                    items = (item as ContactlessItemRoot).Items;
                    break;
                case ContactlessItemType.ContactlessProtocolParameters:
                    items = (item as ContactlessItemProtocolParameters).Items;
                    break;
                case ContactlessItemType.UserInteractionParameters:
                    items = (item as ContactlessItemUserInteractionParameters).Items;
                    break;
            }
            return items;
        }

        /// <summary>
        /// The move helpers locate SelectedContactlessItem rather than item; callers pass the
        /// selection as item, so both refer to the same node. Example: [A, B, C] with C selected
        /// gives [C, A, B]; at index 0 the list is unchanged.
        /// </summary>
        private void MoveFirst(ObservableCollection<object> sourceItems, object item)
        {
            if (sourceItems != null && item != null)
            {
                int index = sourceItems.IndexOf(SelectedContactlessItem);
                if (index > 0)
                {
                    sourceItems.Move(index, 0);
                }
            }
        }

        /// <summary>
        /// Swaps with the previous entry; at index 0 nothing changes.
        /// </summary>
        private void MoveUp(ObservableCollection<object> sourceItems, object item)
        {
            if (sourceItems != null && item != null)
            {
                int index = sourceItems.IndexOf(SelectedContactlessItem);
                if (index > 0)
                {
                    sourceItems.Move(index, index - 1);
                }
            }
        }

        /// <summary>
        /// Swaps with the next entry; on the last index nothing changes. Example: [A, B, C] with A
        /// selected gives [B, A, C].
        /// </summary>
        private void MoveDown(ObservableCollection<object> sourceItems, object item)
        {
            if (sourceItems != null && item != null)
            {
                int index = sourceItems.IndexOf(SelectedContactlessItem);
                if (index < sourceItems.Count - 1)
                {
                    sourceItems.Move(index, index + 1);
                }
            }
        }

        /// <summary>
        /// Moves to the end, keeping the others in order: [A, B, C] with A selected gives [B, C,
        /// A].
        /// </summary>
        private void MoveLast(ObservableCollection<object> sourceItems, object item)
        {
            if (sourceItems != null && item != null)
            {
                int index = sourceItems.IndexOf(SelectedContactlessItem);
                if (index < sourceItems.Count - 1)
                {
                    sourceItems.Move(index, sourceItems.Count - 1);
                }
            }
        }

        /// <summary>
        /// Removes the node from its parent list, then refreshes the applet piece it contributed
        /// to: profiles and the three AID lists are recalculated from the whole tree, while
        /// removing a Type A or Type B entry clears that piece. Removal comes first, so the
        /// recalculation no longer sees the node.
        /// </summary>
        private void DeleteContactlessItem(ObservableCollection<object> sourceItems, object item)
        {
            if (sourceItems != null && item != null)
            {
                sourceItems.Remove(item);
                switch (ContactlessHelper.GetContactlessItemType(item))
                {
                    case ContactlessItemType.ContactlessProtocolProfiles:
                        loaderAppletViewModel.ContactlessProtocolParametersProfileStructure = ContactlessHelper.CalculateProtocolParametersProfileStructure(ContactlessItems);
                        break;
                    case ContactlessItemType.GroupAuthorizationList:
                        loaderAppletViewModel.Group_Authorization_List = ContactlessHelper.Calculate_Group_Authorization_List(ContactlessItems);
                        break;
                    case ContactlessItemType.CRELList:
                        loaderAppletViewModel.CREL_List = ContactlessHelper.Calculate_CREL_List_Data(ContactlessItems);
                        break;
                    case ContactlessItemType.PolicyRestrictedApplications:
                        loaderAppletViewModel.Policy_Restricted_Application = ContactlessHelper.Calculate_Policy_Restricted_Applications(ContactlessItems);
                        break;
                    case ContactlessItemType.ProtocolParametersForTypeA:
                        loaderAppletViewModel.ProtocolParameterTypeA = string.Empty;
                        break;
                    case ContactlessItemType.ProtocolParametersForTypeB:
                        loaderAppletViewModel.ProtocolParameterTypeB = string.Empty;
                        break;
                }
            }
        }

        /// <summary>
        /// Deletes first, so the applet pieces are recalculated, then keeps the removed node on the
        /// clipboard. Paste clones it, so the removed instance itself is not put back.
        /// </summary>
        private void CutContactlessItem(ObservableCollection<object> sourceItems, object item)
        {
            if (sourceItems != null && item != null)
            {
                DeleteContactlessItem(sourceItems, item);
                m_CopiedContactlessItem = item;
            }
        }

        /// <summary>
        /// Stores a reference only; the clone is made at paste time.
        /// </summary>
        private void CopyContactlessItem(object item)
        {
            if (item != null)
            {
                m_CopiedContactlessItem = item;
            }
        }

        /// <summary>
        /// Pastes a deep clone of the clipboard node as the last child of targetItem, when the type
        /// map lists the clipboard's kind for the target's kind. Here the map is keyed by the
        /// target, the reverse of the parameter naming in GetIsValidPaste, and the profile/Type mix
        /// rules are not rechecked. The two selection calls build the clone's editor, then leave
        /// the target selected with its own editor and flags.
        /// </summary>
        private void PasteContactlessItem(object targetItem)
        {
            if (targetItem != null && m_CopiedContactlessItem != null)
            {
                Object sourceItem = ResourceManager.DeepClone<object>(m_CopiedContactlessItem);

                ContactlessItemType sourceItemType = ContactlessHelper.GetContactlessItemType(m_CopiedContactlessItem);
                ContactlessItemType targetItemType = ContactlessHelper.GetContactlessItemType(targetItem);
                if (ContactlessItemTypesMappedDictionary.Keys.Contains(targetItemType) && ContactlessItemTypesMappedDictionary[targetItemType].Contains(sourceItemType))
                {
                    AddContactlessItem(sourceItem, targetItem);
                    DoSelectedItemChanged(sourceItem);
                    DoSelectedItemChanged(targetItem);
                }
            }
        }

        /// <summary>
        /// Defines the three parent kinds in the map and their allowed children: the root holds the
        /// three groups, the protocol group holds profiles and the Type A/B entries, and the
        /// user-interaction group holds the three AID lists. Because it uses Dictionary.Add, it can
        /// run only once per instance.
        /// </summary>
        private void DoContactlessItemTypesMapped()
        {
            ContactlessItemTypesMappedDictionary.Add(ContactlessItemType.Root, new List<ContactlessItemType>() { ContactlessItemType.ContactlessProtocolParameters, ContactlessItemType.UserInteractionParameters, ContactlessItemType.ReaderModeParameters });
            ContactlessItemTypesMappedDictionary.Add(ContactlessItemType.ContactlessProtocolParameters, new List<ContactlessItemType>() { ContactlessItemType.ContactlessProtocolProfiles, ContactlessItemType.ProtocolParametersForTypeA, ContactlessItemType.ProtocolParametersForTypeB });
            ContactlessItemTypesMappedDictionary.Add(ContactlessItemType.UserInteractionParameters, new List<ContactlessItemType>() { ContactlessItemType.GroupAuthorizationList, ContactlessItemType.CRELList, ContactlessItemType.PolicyRestrictedApplications });
        }

        /// <summary>
        /// Appends sourceItem at the end of the target container's children; a null argument, or a
        /// target that is not a container, adds nothing.
        /// </summary>
        private void AddContactlessItem(Object sourceItem, Object targetItem)
        {
            if (sourceItem == null || targetItem == null)
            {
                return;
            }
            switch (ContactlessHelper.GetContactlessItemType(targetItem))
            {
                case ContactlessItemType.Root:
                    (targetItem as ContactlessItemRoot).Items.Add(sourceItem);
                    break;
                case ContactlessItemType.ContactlessProtocolParameters:
                    (targetItem as ContactlessItemProtocolParameters).Items.Add(sourceItem);
                    break;
                case ContactlessItemType.UserInteractionParameters:
                    (targetItem as ContactlessItemUserInteractionParameters).Items.Add(sourceItem);
                    break;
            }
        }
        #endregion
    }
}
