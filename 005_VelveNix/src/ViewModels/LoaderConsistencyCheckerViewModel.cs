using System.Collections.ObjectModel;
using System.Windows.Controls;
using Prism.Commands;
using VelveNix.Common;
using VelveNix.Enums;
using VelveNix.Loader;
using VelveNix.ViewModel;
using VelveNix.ViewModel.Base;
using VelveNix.Views;

namespace VelveNix.ViewModels
{
    /// <summary>
    /// Checks loader items and their subtrees before a run, with the rules of the item editors
    /// and the messages of LoaderHelper. Each fault becomes one line of ErrorMessageControls,
    /// "node number. name : message"; an empty list means the items are consistent.
    /// </summary>
    public class LoaderConsistencyCheckerViewModel : BaseViewModel
    {
        #region Fields

        private LoaderConsistencyCheckerView view;

        #endregion

        #region Constructor

        public LoaderConsistencyCheckerViewModel(LoaderConsistencyCheckerView view, ObservableCollection<object> items)
        {
            // Kept only so OK can close the window that shows these messages.
            this.view = view;
            // This must exist before CheckItems below, which adds to it from the constructor.
            ErrorMessageControls = new ObservableCollection<TextBlock>();
            OKCommand = new DelegateCommand(DoOK);
            // Checking happens once, here. Later edits to the items do not change the list.
            CheckItems(items);
        }

        #endregion

        #region Properties

        public ObservableCollection<TextBlock> ErrorMessageControls { get; set; }

        public DelegateCommand OKCommand { get; set; }

        #endregion

        #region Methods

        private void DoOK()
        {
            view.Close();
        }

        private void AddMessage(int nodeID, string name, string message)
        {
            // TextBlocks are WPF dispatcher objects, so checking must run on the UI thread. A line
            // reads, for example, "3. MyPackage : " followed by the message.
            ErrorMessageControls.Add(new TextBlock { Text = nodeID + ". " + name + " : " + message });
        }

        /// <summary>
        /// Checks each item, then its children; null entries are skipped.
        /// </summary>
        private void CheckItems(ObservableCollection<object> items)
        {
            if (items == null)
            {
                return;
            }
            // Depth-first in collection order, so a parent's messages come before its children's.
            foreach (object item in items)
            {
                // Each cast relies on GetLoaderItemType matching the item's runtime type. Reset
                // and any type not listed get no check.
                switch (LoaderHelper.GetLoaderItemType(item))
                {
                    // The root itself has no rules; only its children are checked.
                    case LoaderItemType.Root:
                        CheckItems((item as LoaderItemRoot).Items);
                        break;
                    case LoaderItemType.APDU:
                        CheckApdu(item as LoaderItemApdu);
                        break;
                    case LoaderItemType.Script:
                        CheckScript(item as LoaderItemScript);
                        break;
                    case LoaderItemType.CommunicationProtocol:
                        CheckCommunicationProtocol(item as LoaderItemCommunicationProtocol);
                        CheckItems((item as LoaderItemCommunicationProtocol).Items);
                        break;
                    case LoaderItemType.SecurityProtocol:
                        CheckSecurityProtocol(item as LoaderItemSecurityProtocol);
                        CheckItems((item as LoaderItemSecurityProtocol).Items);
                        break;
                    case LoaderItemType.Package:
                        CheckPackage(item as LoaderItemPackage);
                        CheckItems((item as LoaderItemPackage).Items);
                        break;
                    // Applets are checked as leaves; nothing below them is walked.
                    case LoaderItemType.Applet:
                        CheckApplet(item as LoaderItemApplet);
                        break;
                }
            }
        }

        private static string Hex(string value)
        {
            // Null counts as empty. Inner spaces go, so "A0 00 00 00 03" has length 10; other
            // inner whitespace stays and counts.
            return (value ?? string.Empty).Replace(" ", string.Empty).Trim();
        }

        /// <summary>
        /// True for a whole number of bytes within the given range.
        /// </summary>
        private static bool IsByteLength(string value, int minimumBytes, int maximumBytes)
        {
            string hex = Hex(value);
            // Lengths are in hex characters: 5 to 16 bytes means 10 to 32 characters, and an odd
            // count never passes.
            return hex.Length % 2 == 0 && hex.Length >= 2 * minimumBytes && hex.Length <= 2 * maximumBytes;
        }

        private void CheckApdu(LoaderItemApdu item)
        {
            // Null and whitespace-only names count as blank.
            if (string.IsNullOrEmpty((item.Name ?? string.Empty).Trim()))
                AddMessage(item.NodeID, item.Name, LoaderHelper.APDU_Blank_Name);
            // At most one message per command: blank first, then odd length, then under ten hex
            // characters (five bytes, e.g. "00A4040000").
            if (string.IsNullOrEmpty(Hex(item.ApduCommand)))
                AddMessage(item.NodeID, item.Name, LoaderHelper.APDU_Blank_Command);
            else if (Hex(item.ApduCommand).Length % 2 == 1)
                AddMessage(item.NodeID, item.Name, LoaderHelper.APDU_Status_Word_Not_Byte);
            else if (Hex(item.ApduCommand).Length < 10)
                AddMessage(item.NodeID, item.Name, LoaderHelper.APDU_Command_Incorrect_Length);
            // Expected data may be empty; only an odd length is reported.
            if (Hex(item.ExpectedData).Length % 2 == 1)
                AddMessage(item.NodeID, item.Name, LoaderHelper.APDU_Status_Word_Not_Byte);
            // The status word must be exactly two bytes, e.g. "9000".
            if (string.IsNullOrEmpty(Hex(item.StatusWord)))
                AddMessage(item.NodeID, item.Name, LoaderHelper.APDU_Blank_Status_Word);
            else if (Hex(item.StatusWord).Length != 4)
                AddMessage(item.NodeID, item.Name, LoaderHelper.APDU_Status_Word_Incorrect_Length);
        }

        private void CheckScript(LoaderItemScript item)
        {
            // Name shows "Script" when empty, so this fires only for null or whitespace-only
            // names.
            if (string.IsNullOrEmpty((item.Name ?? string.Empty).Trim()))
                AddMessage(item.NodeID, item.Name, LoaderHelper.Script_Blank_Name);
            // Only presence is checked here.
            if (string.IsNullOrEmpty((item.ScriptFileName ?? string.Empty).Trim()))
                AddMessage(item.NodeID, item.Name, LoaderHelper.Script_Blank_File_Path);
        }

        /// <summary>
        /// The keyset of the selected protocol must be chosen; SCP81 needs its PSK TLS key. The
        /// counter checked is the shared one that execution and saving use.
        /// </summary>
        private void CheckCommunicationProtocol(LoaderItemCommunicationProtocol item)
        {
            // Only the selected protocol's keyset is required; the others may stay null.
            switch (item.SelectedProtocol)
            {
                case CommunicationProtocol.CAT_TP:
                    if (item.SelectedCATTPKeyset == null)
                        AddMessage(item.NodeID, item.Name, LoaderHelper.Communication_Protocol_Blank_CAT_TP_Keyset);
                    break;
                case CommunicationProtocol.SCP80:
                    if (item.SelectedSCP80Keyset == null)
                        AddMessage(item.NodeID, item.Name, LoaderHelper.Communication_Protocol_Blank_SCP80_Keyset);
                    break;
                case CommunicationProtocol.SCP81:
                    // Stops at the first SCP81 fault, so a missing keyset hides the PSK checks.
                    // The key must be 1 to 64 bytes (2 to 128 hex characters).
                    if (item.SelectedSCP81Keyset == null)
                        AddMessage(item.NodeID, item.Name, LoaderHelper.Communication_Protocol_Blank_SCP81_Keyset);
                    else if (string.IsNullOrEmpty(Hex(item.SelectedSCP81Keyset.PSKTLSKey)))
                        AddMessage(item.NodeID, item.Name, LoaderHelper.Communication_Protocol_Blank_PSK_TLS);
                    else if (!IsByteLength(item.SelectedSCP81Keyset.PSKTLSKey, 1, 64))
                        AddMessage(item.NodeID, item.Name, LoaderHelper.Communication_Protocol_PSK_TLS_Incorrect_Length);
                    break;
            }
            // Checked for every protocol against the shared static value, not this item. It must
            // be five bytes, e.g. "0000000001" (10 characters), and each communication protocol
            // item repeats the message when it is wrong.
            if (string.IsNullOrEmpty(Hex(MainWindowViewModel.retainedValueOfScp80Counter)))
                AddMessage(item.NodeID, item.Name, LoaderHelper.Communication_Protocol_Blank_Current_Counter);
            else if (Hex(MainWindowViewModel.retainedValueOfScp80Counter).Length != 10)
                AddMessage(item.NodeID, item.Name, LoaderHelper.Communication_Protocol_Current_Counter_Incorrect_Length);
            // A protocol step with no child steps is reported.
            if (item.Items.Count == 0)
                AddMessage(item.NodeID, item.Name, LoaderHelper.Communication_Protocol_No_Action);
        }

        /// <summary>
        /// Directly under the root the ISD/SD AID is required; under a communication protocol the
        /// two-byte sequence counter is.
        /// </summary>
        private void CheckSecurityProtocol(LoaderItemSecurityProtocol item)
        {
            // A keyset is required only for the protocol selected.
            if (item.SelectedProtocol == SecurityProtocol.SCP02 && item.SelectedSCP02Keyset == null)
                AddMessage(item.NodeID, item.Name, LoaderHelper.Security_Protocol_Blank_SCP02_Keyset);
            if (item.SelectedProtocol == SecurityProtocol.SCP03 && item.SelectedSCP03Keyset == null)
                AddMessage(item.NodeID, item.Name, LoaderHelper.Security_Protocol_Blank_SCP03_Keyset);
            // An empty SD AID is reported only directly under the root. Elsewhere it may stay
            // empty, but a given one must still be 5 to 16 bytes.
            if (string.IsNullOrEmpty(Hex(item.SD_AID)))
            {
                if (item.ItemParent is LoaderItemRoot)
                    AddMessage(item.NodeID, item.Name, LoaderHelper.Security_Protocol_Blank_ISD_SD_AID);
            }
            else if (!IsByteLength(item.SD_AID, 5, 16))
                AddMessage(item.NodeID, item.Name, LoaderHelper.Security_Protocol_ISD_SD_AID_Incorrect_Length);
            // The two-byte counter, e.g. "0001", is checked only under a communication protocol.
            if (item.ItemParent is LoaderItemCommunicationProtocol)
            {
                if (string.IsNullOrEmpty(Hex(item.Seq_counter)))
                    AddMessage(item.NodeID, item.Name, LoaderHelper.Security_Protocol_Blank_Sequence_counter);
                else if (Hex(item.Seq_counter).Length != 4)
                    AddMessage(item.NodeID, item.Name, LoaderHelper.Security_Protocol_Sequence_counter_Incorrect_Length);
            }
            // A security protocol with no child steps is reported.
            if (item.Items.Count == 0)
                AddMessage(item.NodeID, item.Name, LoaderHelper.Security_Protocol_No_Action);
        }

        /// <summary>
        /// An IJC/CAP package needs its file; Java and class packages need what compilation and
        /// conversion take: folders, version, jars (Java only), class info and export path.
        /// </summary>
        private void CheckPackage(LoaderItemPackage item)
        {
            // Name shows "Package" when empty, so only null or whitespace-only names are caught.
            if (string.IsNullOrEmpty((item.Name ?? string.Empty).Trim()))
                AddMessage(item.NodeID, item.Name, LoaderHelper.Package_Blank_Name);
            if (string.IsNullOrEmpty(Hex(item.PackageAID)))
                AddMessage(item.NodeID, item.Name, LoaderHelper.Package_Blank_Package_AID);
            else if (!IsByteLength(item.PackageAID, 5, 16))
                AddMessage(item.NodeID, item.Name, LoaderHelper.Package_AID_Incorrect_Length);
            // The security domain AID is optional; only a given one is length-checked.
            if (!string.IsNullOrEmpty(Hex(item.SecurityDomainAID)) && !IsByteLength(item.SecurityDomainAID, 5, 16))
                AddMessage(item.NodeID, item.Name, LoaderHelper.Package_Security_Domain_AID_Incorrect_Length);

            switch (item.LoaderFileType)
            {
                case LoaderFileType.IJC_CAP:
                    if (string.IsNullOrEmpty(item.IJCFileName))
                        AddMessage(item.NodeID, item.Name, LoaderHelper.Package_Blank_File_Name);
                    // IJC/CAP packages are already built, so the class info and export checks
                    // below apply only to Java and class packages.
                    return;
                case LoaderFileType.JAVAFiles:
                    // Each file type reads only its own folder and version fields.
                    CheckConversion(item, item.JavaFileSourceFolder, item.JavaFileOutputFolder, item.JavaFileMajorVersion, item.JavaFileMinorVersion);
                    // Jar files are required only for Java sources; a null list counts as empty.
                    if (item.AddJarFile == null || item.AddJarFile.Count == 0)
                        AddMessage(item.NodeID, item.Name, LoaderHelper.Package_Blank_Jar_Files);
                    break;
                case LoaderFileType.ClassFiles:
                    CheckConversion(item, item.ClassFileSourceFolder, item.ClassFileOutputFolder, item.ClassFileMajorVersion, item.ClassFileMinorVersion);
                    break;
            }
            // Reached only for Java and class packages; null and empty lists are treated alike.
            if (item.AddClassFileInformaion == null || item.AddClassFileInformaion.Count == 0)
                AddMessage(item.NodeID, item.Name, LoaderHelper.Package_Blank_Class_Info);
            if (item.AddExportFile == null || item.AddExportFile.Count == 0)
                AddMessage(item.NodeID, item.Name, LoaderHelper.Package_Blank_Export_Path);
        }

        private void CheckConversion(LoaderItemPackage item, string sourceFolder, string outputFolder, string majorVersion, string minorVersion)
        {
            // Presence only; the versions are not parsed as numbers.
            if (string.IsNullOrEmpty(sourceFolder))
                AddMessage(item.NodeID, item.Name, LoaderHelper.Package_Blank_Source_Folder);
            if (string.IsNullOrEmpty(outputFolder))
                AddMessage(item.NodeID, item.Name, LoaderHelper.Package_Blank_Output_Folder);
            if (string.IsNullOrEmpty(majorVersion))
                AddMessage(item.NodeID, item.Name, LoaderHelper.Package_Blank_Major_Version);
            if (string.IsNullOrEmpty(minorVersion))
                AddMessage(item.NodeID, item.Name, LoaderHelper.Package_Blank_Minor_Version);
        }

        /// <summary>
        /// The applet editor's rules: AIDs of 5-16 bytes, privileges of 1 or 3 bytes, memory
        /// quotas of 0, 2 or 4 bytes, one-byte toolkit parameters for a SIM applet, and ADF AIDs
        /// of 5-16 bytes in a UICC applet's access application parameters.
        /// </summary>
        private void CheckApplet(LoaderItemApplet item)
        {
            if (string.IsNullOrEmpty((item.Name ?? string.Empty).Trim()))
                AddMessage(item.NodeID, item.Name, LoaderHelper.Applet_Blank_Name);
            if (string.IsNullOrEmpty(Hex(item.AppletAID)))
                AddMessage(item.NodeID, item.Name, LoaderHelper.Applet_Blank_Applet_AID);
            else if (!IsByteLength(item.AppletAID, 5, 16))
                AddMessage(item.NodeID, item.Name, LoaderHelper.Applet_AID_Incorrect_Length);
            if (string.IsNullOrEmpty(Hex(item.InstanceAID)))
                AddMessage(item.NodeID, item.Name, LoaderHelper.Applet_Blank_Instance_AID);
            else if (!IsByteLength(item.InstanceAID, 5, 16))
                AddMessage(item.NodeID, item.Name, LoaderHelper.Applet_Instance_AID_Incorrect_Length);
            // Optional: any even number of hex characters, including none, passes.
            if (Hex(item.ApplicationSpecificParameters).Length % 2 == 1)
                AddMessage(item.NodeID, item.Name, LoaderHelper.Applet_Application_Specific_Parameters_Incorrect_Format);
            // One or three bytes means 2 or 6 hex characters, e.g. "00" or "000000"; empty fails.
            if (Hex(item.ApplicationPrivileges).Length != 2 && Hex(item.ApplicationPrivileges).Length != 6)
                AddMessage(item.NodeID, item.Name, LoaderHelper.Applet_Application_Privileges_Incorrect_Length);
            // Each quota is checked on its own, so one applet can yield several messages.
            CheckMemory(item, item.VolatileMemory, LoaderHelper.Applet_Volatile_Memory_Incorrect_Length);
            CheckMemory(item, item.NonVolatileMemory, LoaderHelper.Applet_Non_Volatile_Memory_Incorrect_Length);
            CheckMemory(item, item.VolatileReservedMemory, LoaderHelper.Applet_Volatile_Reserved_Memory_Incorrect_Length);
            CheckMemory(item, item.NonVolatileReservedMemory, LoaderHelper.Applet_Non_Volatile_Reserved_Memory_Incorrect_Length);
            // Checked for every applet, whether or not UICC is selected. Each value must be
            // exactly one byte, so empty fails.
            if (Hex(item.PriorityLevel).Length != 2)
                AddMessage(item.NodeID, item.Name, LoaderHelper.Applet_Priority_Level_Incorrect_Length);
            if (Hex(item.MaxNumberOfTimer).Length != 2)
                AddMessage(item.NodeID, item.Name, LoaderHelper.Applet_Max_Number_Of_Timer_Incorrect_Length);
            if (Hex(item.MaxNumberOfMenuEntries).Length != 2)
                AddMessage(item.NodeID, item.Name, LoaderHelper.Applet_Max_Number_Of_Menu_Entries_Incorrect_Length);
            if (Hex(item.MaxLogicalChannel).Length != 2)
                AddMessage(item.NodeID, item.Name, LoaderHelper.Applet_Max_Logical_Channel_Incorrect_Length);
            if (Hex(item.MaxMenuEntryTextLength).Length != 2)
                AddMessage(item.NodeID, item.Name, LoaderHelper.Applet_Max_Menu_Entry_Text_Length_Incorrect_Length);
            // Optional; only an odd length is reported.
            if (Hex(item.MenuEntriesParameters).Length % 2 == 1)
                AddMessage(item.NodeID, item.Name, LoaderHelper.Applet_Menu_Entries_Parameters_Incorrect_Format);
            // The services and access application checks apply only when UICC is selected.
            if (item.IsUICC_Selected)
            {
                if (Hex(item.MaxNumberOfServices).Length != 2)
                    AddMessage(item.NodeID, item.Name, LoaderHelper.Applet_Max_Number_Of_Services_Incorrect_Length);
                CheckAccessApplication(item, item.AccessApplication, LoaderHelper.Applet_Access_Application_Incorrect_Format);
                CheckAccessApplication(item, item.AdminAccessApplication, LoaderHelper.Applet_Admin_Access_Application_Incorrect_Format);
            }
        }

        private void CheckMemory(LoaderItemApplet item, string memory, string message)
        {
            int length = Hex(memory).Length;
            // Zero, two or four bytes: empty, "7FFF" or "00007FFF" pass; "7F" fails.
            if (length != 0 && length != 4 && length != 8)
                AddMessage(item.NodeID, item.Name, message);
        }

        /// <summary>
        /// Access application parameters are triples of length-prefixed fields: ADF AID, access
        /// domain coding, access domain DAP. An empty AID stands for the UICC file system.
        /// </summary>
        private void CheckAccessApplication(LoaderItemApplet item, string accessApplication, string formatMessage)
        {
            string data = Hex(accessApplication);
            // An odd count cannot be split into length bytes, so parsing is skipped.
            if (data.Length % 2 == 1)
            {
                AddMessage(item.NodeID, item.Name, formatMessage);
                return;
            }
            int index = 0;
            int field = 0;
            // Each pass reads one length byte, then that many bytes of value. For "05A000000087"
            // "0100" "00" (a 5-byte AID, a 1-byte coding, an empty DAP), index runs 0, 12, 16, 18.
            while (index + 2 <= data.Length)
            {
                // Doubled to count hex characters: "05" means 10.
                int length = 2 * HexStringConverter.HexStringToDecimal(data.Substring(index, 2));
                // A field running past the end stops parsing with a single format message.
                if (index + 2 + length > data.Length)
                {
                    AddMessage(item.NodeID, item.Name, formatMessage);
                    return;
                }
                // Every third field, starting with the first, is an ADF AID. It may be empty;
                // otherwise it must be 10 to 32 characters. Each bad AID gives its own message.
                if (field % 3 == 0 && length != 0 && (length < 10 || length > 32))
                    AddMessage(item.NodeID, item.Name, LoaderHelper.Applet_ADF_AID_Incorrect_Length);
                // Skips the length byte and its value.
                index += 2 + length;
                field++;
            }
        }

        #endregion
    }
}
