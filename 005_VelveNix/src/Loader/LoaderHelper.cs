/*
 * Holds the user-facing validation and status messages for each kind of loader item, grouped by
 * item type, plus one method that maps a loader item object to its LoaderItemType value. The class
 * keeps no state: everything in it is a constant or a static method, and the constants are
 * internal, so only code in the same assembly can read them. Several messages state the accepted
 * lengths, such as 5-16 bytes for each AID and 1-64 bytes for the PSK TLS key, so any check that
 * shows one of them should use the bounds its text states. GetLoaderItemType tests the object
 * against each item class in a fixed order and falls back to None.
 */
using VelveNix.Enums;
using System;

namespace VelveNix.Loader
{
    /// <summary>
    /// Has no access modifier, so it is internal to the assembly, and it is only used through its
    /// constants and its static method.
    /// </summary>
    class LoaderHelper
    {
        #region Constants

        #region LoaderItemApdu

        /// <summary>
        /// Same text as Script_Blank_Name, but the two are separate constants, so changing one
        /// leaves the other unchanged.
        /// </summary>
        internal const string APDU_Blank_Name = "Name is required";
        internal const string APDU_Blank_Command = "APDU Command is required";
        /// <summary>
        /// Five bytes covers the four ISO 7816 header bytes (CLA, INS, P1, P2) plus one length
        /// byte, so a header-only command is rejected.
        /// </summary>
        internal const string APDU_Command_Incorrect_Length = "APDU Command should be of at least 5 bytes";
        internal const string APDU_Blank_Status_Word = "Status Word is required";
        /// <summary>
        /// A status word is the two response bytes SW1 and SW2.
        /// </summary>
        internal const string APDU_Status_Word_Incorrect_Length = "Status Word must be of 2 bytes";
        internal const string APDU_Status_Word_Not_Byte = "APDU should be in byte format";
        /// <summary>
        /// Generic message with no detail, for an APDU that fails in a way the more specific
        /// messages above do not cover.
        /// </summary>
        internal const string APDU_Invalid = "Invalid APDU";

        #endregion

        #region LoaderItemScript

        internal const string Script_Blank_Name = "Name is required";
        internal const string Script_Blank_File_Path = "Script File Path is required";

        #endregion

        #region LoaderItemCommunicationProtocol

        /// <summary>
        /// The three keyset messages map one to one onto the CATTP, SCP80 and SCP81 keyset slots of
        /// LoaderItemCommunicationProtocol.
        /// </summary>
        internal const string Communication_Protocol_Blank_CAT_TP_Keyset = "CAT-TP Configuration is required";
        internal const string Communication_Protocol_Blank_SCP80_Keyset = "SCP80 Configuration is required";
        internal const string Communication_Protocol_Blank_SCP81_Keyset = "SCP81 Configuration is required";

        internal const string Communication_Protocol_Blank_PSK_TLS = "PSK TLS Key is required";
        /// <summary>
        /// The range is inclusive at both ends: a 1-byte key and a 64-byte key both fit the text,
        /// while an empty key falls under Communication_Protocol_Blank_PSK_TLS instead.
        /// </summary>
        internal const string Communication_Protocol_PSK_TLS_Incorrect_Length = "PSK TLS Key should be 1-64 bytes";
        internal const string Communication_Protocol_Blank_Current_Counter = "Current Counter is required";
        internal const string Communication_Protocol_Current_Counter_Incorrect_Length = "Current Counter must be of 5 bytes";
        /// <summary>
        /// Same text as Security_Protocol_No_Action, but kept as a separate constant.
        /// </summary>
        internal const string Communication_Protocol_No_Action = "Associated action required";

        #endregion

        #region LoaderItemSecurityProtocol

        internal const string Security_Protocol_Blank_SCP02_Keyset = "SCP02 Configuration is required";
        internal const string Security_Protocol_Blank_SCP03_Keyset = "SCP03 Configuration is required";

        internal const string Security_Protocol_Blank_ISD_SD_AID = "ISD/SD AID is required";
        /// <summary>
        /// 5-16 bytes is the ISO 7816-5 AID length range, a 5-byte registered identifier plus up to
        /// 11 bytes of extension; the same bounds recur for the package, security domain, applet,
        /// instance and ADF AIDs.
        /// </summary>
        internal const string Security_Protocol_ISD_SD_AID_Incorrect_Length = "ISD/SD AID should be 5-16 bytes";
        internal const string Security_Protocol_No_Action = "Associated action required";

        internal const string Security_Protocol_Blank_Sequence_counter = "Sequence counter is required";
        /// <summary>
        /// Exactly 2 bytes, not a range.
        /// </summary>
        internal const string Security_Protocol_Sequence_counter_Incorrect_Length = "Sequence Counter should be of 2 bytes";

        #endregion

        #region LoaderItemPackage

        internal const string Package_Blank_Name = "Package Name is required";
        internal const string Package_Blank_File_Name = "File Name is required";
        internal const string Package_Blank_Package_AID = "Package AID is required";
        /// <summary>
        /// Package AID and Security Domain AID each have a blank message and a length message, so a
        /// blank value and a wrong-length value can be told apart.
        /// </summary>
        internal const string Package_AID_Incorrect_Length = "Package AID should be 5-16 bytes";
        internal const string Package_Blank_Security_Domain_AID = "Security Domain AID is required";
        internal const string Package_Security_Domain_AID_Incorrect_Length = "Security Domain AID should be 5-16 bytes";
        internal const string Package_Blank_Source_Folder = "Source Folder is required";
        internal const string Package_Blank_Output_Folder = "Output Folder is required";
        internal const string Package_Blank_Major_Version = "Major Version is required";
        internal const string Package_Blank_Minor_Version = "Minor Version is required";
        internal const string Package_Blank_Jar_Files = "Jar files required";
        internal const string Package_Blank_Class_Info = "Class Info is required";
        internal const string Package_Blank_Export_Path = "Export path is required";

        #endregion

        #region LoaderItemApplet

        internal const string Applet_Blank_Name = "Applet Name is required";
        internal const string Applet_Blank_Applet_AID = "Applet AID is required";
        internal const string Applet_AID_Incorrect_Length = "Applet AID should be 5-16 bytes";
        internal const string Applet_Blank_Instance_AID = "Instance AID is required";
        internal const string Applet_Instance_AID_Incorrect_Length = "Instance AID should be 5-16 bytes";

        internal const string Applet_Application_Specific_Parameters_Incorrect_Format = "Application Specific Parameters should be in byte format";
        /// <summary>
        /// "1,3" means exactly 1 or exactly 3 bytes, not a range; the applet's default privileges
        /// "00 00 00" are 3 bytes.
        /// </summary>
        internal const string Applet_Application_Privileges_Incorrect_Length = "Application Privileges should be 1,3 bytes";
        /// <summary>
        /// "0,2,4" accepts an empty value or exactly 2 or 4 bytes; the applet's four memory fields
        /// start empty, which is the 0-byte case.
        /// </summary>
        internal const string Applet_Volatile_Memory_Incorrect_Length = "Volatile Memory should be 0,2,4 bytes";
        internal const string Applet_Non_Volatile_Memory_Incorrect_Length = "Non Volatile Memory should be 0,2,4 bytes";
        internal const string Applet_Volatile_Reserved_Memory_Incorrect_Length = "Volatile Reserved Memory should be 0,2,4 bytes";
        internal const string Applet_Non_Volatile_Reserved_Memory_Incorrect_Length = "Non Volatile Reserved Memory should be 0,2,4 bytes";

        /// <summary>
        /// The one-byte fields from here to Applet_Max_Number_Of_Services_Incorrect_Length each
        /// correspond to a same-named property on LoaderItemApplet.
        /// </summary>
        internal const string Applet_Priority_Level_Incorrect_Length = "Priority Level must be of 1 byte";
        internal const string Applet_Max_Number_Of_Timer_Incorrect_Length = "Max Number of Timer must be of 1 byte";
        internal const string Applet_Max_Number_Of_Menu_Entries_Incorrect_Length = "Max Number of Menu Entries must be of 1 byte";
        internal const string Applet_Max_Logical_Channel_Incorrect_Length = "Max Logical Channel must be of 1 byte";
        internal const string Applet_Max_Menu_Entry_Text_Length_Incorrect_Length = "Max Menu Entry Text Length must be of 1 byte";
        internal const string Applet_Menu_Entries_Parameters_Incorrect_Format = "Menu Entries Parameters should be in byte format";
        internal const string Applet_Max_Number_Of_Services_Incorrect_Length = "Max Number of Services must be of 1 byte";

        internal const string Applet_Access_Application_Incorrect_Format = "Access Application should be in byte format";
        internal const string Applet_Admin_Access_Application_Incorrect_Format = "Admin Access Application should be in byte format";
        internal const string Applet_Access_Domain_Coding_Incorrect_Format = "Access Domain Coding should be in byte format";
        internal const string Applet_Access_Domain_DAP_Incorrect_Format = "Access Domain DAP should be in byte format";

        internal const string Applet_ADF_AID_Incorrect_Length = "ADF AID should be 5-16 bytes";
        #endregion

        #region Configurations

        /// <summary>
        /// Ends with a space so a name can be appended, e.g. Configuration_Not_Found + "SCP80"
        /// gives "Configuration not found for SCP80".
        /// </summary>
        internal const string Configuration_Not_Found = "Configuration not found for ";

        #endregion

        #region Consistency checker
        internal const string Consistency_Check_All_Ok = "Consistency Check - All Ok.";
        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Gets the type of the loader item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        public static LoaderItemType GetLoaderItemType(object item)
        {
            // Starts as None, which is what comes back for null (every "is" test is false on null)
            // or for any object that is not one of the eight listed classes.
            var type = LoaderItemType.None;
            // The first matching test wins, and "is" also matches subclasses, so if one item class
            // ever derives from another, the one tested earlier decides the result.
            if (item is LoaderItemRoot)
            {
                type = LoaderItemType.Root;
            }
            else if (item is LoaderItemReset)
            {
                type = LoaderItemType.Reset;
            }
            else if (item is LoaderItemApdu)
            {
                type = LoaderItemType.APDU;
            }
            else if (item is LoaderItemScript)
            {
                type = LoaderItemType.Script;
            }
            else if (item is LoaderItemCommunicationProtocol)
            {
                type = LoaderItemType.CommunicationProtocol;
            }
            else if (item is LoaderItemSecurityProtocol)
            {
                type = LoaderItemType.SecurityProtocol;
            }
            else if (item is LoaderItemPackage)
            {
                type = LoaderItemType.Package;
            }
            else if (item is LoaderItemApplet)
            {
                type = LoaderItemType.Applet;
            }
            return type;
        }

        #endregion
    }
}
