/*
 * Builds hex-string TLV encodings from a tree of contactless configuration nodes, and defines
 * several of the node models. ContactlessHelper holds message strings and maps a node object to
 * its ContactlessItemType. Its Calculate methods each cast the first element of the passed
 * collection to ContactlessItemRoot and find that root's first child of one exact type. They then
 * join the valid grandchildren into a single constructed TLV string. The node classes derive from
 * LoaderBaseViewModel, and every property setter calls OnPropertyChanged with the property's own
 * name.
 */
using VelveNix.Common;
using VelveNix.Enums;
using VelveNix.Loader;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace VelveNix.Contactless.Models
{
    /// <summary>
    /// Stateless helper: constant message texts plus static methods that read the node tree. None
    /// of the methods keep data between calls.
    /// </summary>
    [Serializable]
    public static class ContactlessHelper
    {
        /// <summary>
        /// Section heading for protocol parameter messages. Like the other headings in this class,
        /// it ends in a colon and a space, so message text can follow it directly.
        /// </summary>
        internal const string CPP = "Contactless Protocal Parameters: ";
        #region "CPP Error Msg"
        /// <summary>
        /// Messages for protocol parameter input. These texts are only declared here; no method in
        /// this class reads them.
        /// </summary>
        internal const string CPP_None_Algorithm_Identifier = "Algorithm Identifier is required";
        internal const string CPP_Blank_Algorithm_Parameter = "Algorithm Parameter is required";
        internal const string CPP_Algorithm_Parameter_Incorrect_Length = "Algorithm Parameter should be in byte format";
        internal const string CPP_Communication_Interface_Access_Incorrect_Length = "Communication Interface Access should be in byte format";
        #endregion

        /// <summary>
        /// Section heading for the user interaction parameter messages that follow.
        /// </summary>
        internal const string UIP = "User Interaction Parameters: ";
        #region "UIP Error Msg"
        internal const string UIP_Uniform_Resource_Locator_Incorrect_Length = "Uniform Resource Locator should be in byte format";
        internal const string UIP_Application_Image_Incorrect_Length = "Application Image should be in byte format";
        internal const string UIP_Uniform_Image_Encoding_Format_Incorrect_Length = "Image Encoding Format should be in byte format";
        internal const string UIP_Blank_Display_Message_Content = "Display Message Content is required";
        internal const string UIP_Display_Message_Content_Incorrect_Length = "Display Message Contant should be in byte format";
        /// <summary>
        /// Differs from the other Head Application message, which is about byte format; this one
        /// states a 5-byte minimum.
        /// </summary>
        internal const string UIP_Head_Application_5Bytes_Incorrect_Length = "Head Application should not be less than 5 bytes";
        internal const string UIP_Head_Application_Incorrect_Length = "Head Application should be in byte format";
        internal const string UIP_Application_Discretionary_Data_Incorrect_Length = "Application Discretionary Data should be in byte format";
        internal const string UIP_Application_Family_Incorrect_Length = "Application Family should be in byte format";
        internal const string UIP_Display_Required_Indicator_Incorrect_Length = "Display Required Indicator should be in byte format";
        #endregion

        /// <summary>
        /// Section heading for the reader mode parameter messages that follow.
        /// </summary>
        internal const string RMP = "Reader Mode Parameters: ";
        #region "RMP Error Msg"
        internal const string RMP_Reader_Mode_Protocol_Data_Type_A_Incorrect_Length = "Reader Mode Protocol Data Type A should be in byte format";
        internal const string RMP_Blank_Application_Family_ID = "Application Family ID is required";
        internal const string RMP_Application_Family_ID_Incorrect_Length = "Application Family ID should be in byte format";
        internal const string RMP_Blank_Higher_Layer_Data = "Higher Layer Data is required";
        internal const string RMP_Higher_Layer_Data_Incorrect_Length = "Higher Layer Data should be in byte format";
        #endregion


        /// <summary>
        /// Section heading for the protocol profile messages that follow. The None and blank cases
        /// it covers match the entries CalculateProtocolParametersProfileStructure leaves out.
        /// </summary>
        internal const string CPPR = "Contactless Protocol Profiles: ";
        #region "CPPR Error Msg"
        internal const string CPPR_None_Protocol_Parameters_Profile_Type = "Contactless Protocol Parameters Profile Type is required";
        internal const string CPPR_None_Protocol_Profile_Identifier = "Contactless Protocol Profile Identifier is required";
        internal const string CPPR_Blank_Protocol_Profile_Identifier_Name = "Contactless Protocol Profile Identifier Name is required";
        internal const string CPPR_Protocol_Profile_Identifier_Incorrect_Length = "Contactless Protocol Profile Identifier Name must be of 2 bytes";
        #endregion


        /// <summary>
        /// Section heading for the Type A protocol parameter messages that follow.
        /// </summary>
        internal const string PPTA = "Protocol Parameters for Type A: ";
        #region "PPTA Error Msg"
        internal const string PPTA_Unique_Identifier_LV_Incorrect_Length = "Unique Identifier LV (UID LV) should be in byte format";
        internal const string PPTA_Blank_Unique_Identifier_LV = "Unique Identifier LV (UID LV) is required";
        internal const string PPTA_Blank_Preformatted_Select_Acknowledge = "Preformatted Select Acknowledge (SAK) is required";
        internal const string PPTA_Preformatted_Select_Acknowledge_Incorrect_Length = "Preformatted Select Acknowledge (SAK) should be in byte format";
        internal const string PPTA_Blank_ATQA_Coding = "Coding of the ATQA (ATQA) is required";
        internal const string PPTA_ATQA_Coding_Incorrect_Length = "Coding of the ATQA (ATQA) must be of 2 bytes";
        internal const string PPTA_Blank_ATS_Historical_Byte_LV_Structure = "ATS Historical Bytes LV Structure is required";
        internal const string PPTA_ATS_Historical_Byte_LV_Structure_Incorrect_Length = "ATS Historical Byte LV Structure should be in byte format";
        internal const string PPTA_Blank_FWI_SFGI = "Frame Waiting Time (FWI) and Start-up Frame Guard Time (SFGI) is required";
        internal const string PPTA_FWI_SFGI_Incorrect_Length = "Frame Waiting Time (FWI) and Start-up Frame Guard Time (SFGI) should be in byte format";
        internal const string PPTA_None_Card_Identifier_Field_Support = "Support of the Card Identifier Field (CID Support) is required";
        internal const string PPTA_Maximum_Data_Rate_Type_A_Incorrect_Length = "Maximum Data Rate for Type A must be of 3 bytes";
        internal const string PPTA_None_MandatoryMask_LV_UID_Length_Mask = "Mandatory Mask LV UID - Length Mask is required";
        internal const string PPTA_Blank_MandatoryMask_LV_UID_Value_Mask = "Mandatory Mask LV UID - Value Mask is required";
        internal const string PPTA_MandatoryMask_LV_UID_Value_Mask_Incorrect_Length = "Mandatory Mask LV UID - Value Mask should be in byte format";
        internal const string PPTA_Blank_Mandatory_Bits_Mask_SAK = "Mask for Mandatory bits within SAK is required";
        internal const string PPTA_Mandatory_Bits_Mask_SAK_Incorrect_Length = "Mask for Mandatory bits within SAK should be in byte format";
        internal const string PPTA_Blank_Mandatory_Bits_Mask_ATQA = "Mask for Mandatory bits within ATQA is required";
        internal const string PPTA_Mandatory_Bits_Mask_ATQA_Incorrect_Length = "Mask for Mandatory bits within ATQA must be of 2 bytes";
        internal const string PPTA_None_Mandatory_Mask_LV_ATS_Historical_Bytes_Length_Mask = "Mandatory Mask of LV ATS Historical Bytes - Length Mask is required";
        internal const string PPTA_Blank_Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask = "Mandatory Mask of LV ATS Historical Bytes - Value Mask is required";
        internal const string PPTA_Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask_Incorrect_Length = "Mandatory Mask of LV ATS Historical Bytes - Value Mask should be in byte format";
        internal const string PPTA_None_Mask_FWI_SFGI = "Mask for FWI, SFGI is required";
        internal const string PPTA_Blank_Mandatory_Bits_Mask_CID_Support = "Mask for Mandatory bits in CID Support is required";
        internal const string PPTA_Mandatory_Bits_Mask_CID_Support_Incorrect_Length = "Mask for Mandatory bits in CID Support should be in byte format";
        internal const string PPTA_None_Byte1_Type_A = "Byte 1 for Type A is required";
        internal const string PPTA_None_Byte2_Type_A = "Byte 2 for Type A is required";
        internal const string PPTA_None_Byte3_Type_A = "Byte 3 for Type A is required";
        #endregion


        /// <summary>
        /// Section heading for the Type B protocol parameter messages that follow.
        /// </summary>
        internal const string PPTB = "Protocol Parameters for Type B: ";
        #region "PPTB Error Msg"
        internal const string PPTB_Blank_Pseudo_Unique_PICC_Identifier = "Pseudo Unique PICC Identifier (PUPI) - 80 is required";
        internal const string PPTB_Pseudo_Unique_PICC_Identifier_Incorrect_Length = "Pseudo Unique PICC Identifier (PUPI) - 80 should be 0 or 4 bytes";
        internal const string PPTB_Application_Family_Identifier_Incorrect_Length = "Application Family Identifier (AFI) - 81 should be in byte format";
        internal const string PPTB_Blank_Application_Family_Identifier = "Application Family Identifier (AFI) - 81 is required";
        internal const string PPTB_Blank_ATQB_Coding = "Coding of the ATQB (ATQB) - 82 is required";
        internal const string PPTB_ATQB_Coding_Incorrect_Length = "Coding of the ATQB (ATQB) - 82 must be of 4 bytes";
        internal const string PPTB_Blank_Higher_Layer_Response = "Higher Layer Response - 83 is required";
        internal const string PPTB_Higher_Layer_Response_Incorrect_Length = "Higher Layer Response - 83 should be in byte format";
        internal const string PPTB_Blank_Maximum_Data_Rate_Type_B = "Maximum Data Rate for Type B is required";
        internal const string PPTB_Maximum_Data_Rate_Type_B_Incorrect_Length = "Maximum Data Rate for Type B must be of 3 bytes";
        internal const string PPTB_None_MandatoryMask_LV_PUPI_Length_Mask = "Mandatory Mask of LV PUPI - Length Mask is required";
        internal const string PPTB_Blank_MandatoryMask_LV_PUPI_Value_Mask = "Mandatory Mask of LV PUPI - Value Mask is required";
        internal const string PPTB_MandatoryMask_LV_PUPI_Value_Mask_Incorrect_Length = "Mandatory Mask of LV PUPI - Value Mask should be 0 or 4 bytes";
        internal const string PPTB_Blank_Mandatory_Bits_Mask_AFI = "Mask for Mandatory bits within AFI - 81 is required";
        internal const string PPTB_Mandatory_Bits_Mask_AFI_Incorrect_Length = "Mask for Mandatory bits within AFI - 81 should be in byte format";
        internal const string PPTB_Blank_Mandatory_Bits_Mask_ATQB = "Mask for Mandatory bits within ATQB - 82 is required";
        internal const string PPTB_Mandatory_Bits_Mask_ATQB_Incorrect_Length = "Mask for Mandatory bits within ATQB - 82 must be of 4 bytes";
        internal const string PPTB_None_Mandatory_Mask_LV_Higher_Layer_Response_Length_Mask = "Mandatory Mask of Higher Layer Response - Length Mask is required";
        internal const string PPTB_Blank_Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask = "Mandatory Mask of Higher Layer Response - Value Mask is required";
        internal const string PPTB_Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask_Incorrect_Length = "Mandatory Mask of Higher Layer Response - Value Mask should be in byte format";
        internal const string PPTB_None_Byte1_Type_B = "Byte 1 for Type B is required";
        internal const string PPTB_None_Byte2_Type_B = "Byte 2 for Type B is required";
        internal const string PPTB_None_Byte3_Type_B = "Byte 3 for Type B is required";
        #endregion

        /// <summary>
        /// Headings for the three AID lists that the Calculate_ methods below encode, each entry
        /// under a 4F tag.
        /// </summary>
        internal const string GAL_AID = "AID of an Application of the Group Authorization List: ";
        internal const string CREL_AID = "AID of an Application of the CREL List: ";
        internal const string PRA_AID = "AID of the Policy Restricted Application: ";
        /// <summary>
        /// Shared length message for all three AID lists. The list builders check only the lower
        /// bound: at least 10 hex characters, which is 5 bytes.
        /// </summary>
        internal const string AID_Incorrect_Length = "AID should be 5-16 bytes";
        internal const string Consistency_Check_All_Ok = "Consistency Check - All Ok.";

        /// <summary>
        /// Maps a node object to its enum value with a chain of `is` tests, so a null or
        /// unrecognized object gives None. `is` also matches derived types, and the first matching
        /// test wins. This differs from the Calculate methods, which compare GetType() exactly.
        /// </summary>
        public static ContactlessItemType GetContactlessItemType(object item)
        {
            // Stays None unless one of the tests below matches.
            var rootElementType = ContactlessItemType.None;

            if (item is ContactlessItemRoot)
            {
                rootElementType = ContactlessItemType.Root;
            }
            else if (item is ContactlessItemProtocolParameters)
            {
                rootElementType = ContactlessItemType.ContactlessProtocolParameters;
            }
            else if (item is ContactlessItemUserInteractionParameters)
            {
                rootElementType = ContactlessItemType.UserInteractionParameters;
            }
            else if (item is ContactlessItemReaderModeParameters)
            {
                rootElementType = ContactlessItemType.ReaderModeParameters;
            }
            else if (item is ContactlessItemProtocolProfiles)
            {
                rootElementType = ContactlessItemType.ContactlessProtocolProfiles;
            }
            else if (item is ContactlessItemProtocolParametersTypeA)
            {
                rootElementType = ContactlessItemType.ProtocolParametersForTypeA;
            }
            else if (item is ContactlessItemProtocolParametersTypeB)
            {
                rootElementType = ContactlessItemType.ProtocolParametersForTypeB;
            }
            else if (item is ContactlessItemGroupAuthorizationList)
            {
                rootElementType = ContactlessItemType.GroupAuthorizationList;
            }
            else if (item is ContactlessItemCRELList)
            {
                rootElementType = ContactlessItemType.CRELList;
            }
            else if (item is ContactlessItemPolicyRestrictedApplications)
            {
                rootElementType = ContactlessItemType.PolicyRestrictedApplications;
            }
            return rootElementType;
        }
        /// <summary>
        /// Encodes every valid protocol profile into one A2 TLV hex string. The profiles are
        /// ContactlessItemProtocolProfiles children of the root's first
        /// ContactlessItemProtocolParameters child. It returns an empty string when the collection
        /// is null, when that node is absent, or when no profile passes the checks. Element 0 must
        /// exist and be a ContactlessItemRoot, or the cast or the index throws.
        /// </summary>
        public static string CalculateProtocolParametersProfileStructure(ObservableCollection<object> contactlessItems)
        {
            var protocolprofilesbytes = string.Empty;
            // A null collection gives an empty result. An empty collection is not caught here, and
            // indexing element 0 below throws.
            if (contactlessItems == null)
                return string.Empty;

            // Exact type comparison: a subclass of ContactlessItemProtocolParameters is not found
            // here, and only the first matching child is used.
            var tempprotocolparameters = ((ContactlessItemRoot)contactlessItems[0]).Items.Where(x => x.GetType() == typeof(ContactlessItemProtocolParameters)).FirstOrDefault();
            if (tempprotocolparameters != null)
            {
                // Only children whose runtime type is exactly ContactlessItemProtocolProfiles are
                // encoded. They are taken in their order in Items, which becomes their order in
                // the output.
                var profilesscollection = ((ContactlessItemProtocolParameters)tempprotocolparameters).Items.Where(x => x.GetType() == typeof(ContactlessItemProtocolProfiles));
                foreach (var item in profilesscollection)
                {
                    var tempresult = string.Empty;
                    var tempitem = (ContactlessItemProtocolProfiles)item;
                    // A profile is skipped silently when its type or identifier is None, or when
                    // its name is null, empty or of odd length. The even-length test keeps the
                    // name hex string to whole bytes, so a 5-character name is dropped and a
                    // 4-character one kept.
                    if (tempitem.ContactlessProtocolParametersProfileType != ProtocolProfileType.None && tempitem.ContactlessProtocolProfileIdentifier != ProtocolProfileIdentifier.None && !string.IsNullOrEmpty(tempitem.ContactlessProtocolProfileIdentifierName) && tempitem.ContactlessProtocolProfileIdentifierName.Length % 2 == 0)
                    {
                        // The profile type's numeric enum value becomes the outer tag of this
                        // profile entry.
                        var temp9f69 = HexStringConverter.DecimalToHexString((int)tempitem.ContactlessProtocolParametersProfileType);

                        // Inner TLV: identifier value as tag, then the name's length in bytes,
                        // then the name itself. For example, a 6-character name gives a length
                        // value of 6 / 2 = 3.
                        tempresult = HexStringConverter.DecimalToHexString((int)tempitem.ContactlessProtocolProfileIdentifier) + HexStringConverter.DecimalToHexString(tempitem.ContactlessProtocolProfileIdentifierName.Length / 2) + tempitem.ContactlessProtocolProfileIdentifierName;

                        // Wraps the inner TLV in an outer one. The tag is the profile type, and
                        // the length is the inner string's length in characters halved to bytes.
                        tempresult = temp9f69 + HexStringConverter.DecimalToHexString(tempresult.Length / 2) + tempresult;

                        // Profile entries are appended back to back with no separator.
                        protocolprofilesbytes += tempresult;
                    }
                }

                // If no profile was valid, nothing is wrapped and the empty string is returned.
                if (!string.IsNullOrEmpty(protocolprofilesbytes))
                {
                    var tempforsize = "";
                    // Picks the BER-TLV length form from the content size in hex characters. Up to
                    // 254 characters (127 bytes) there is no prefix. Up to 510 characters (255
                    // bytes) the prefix is 81. Anything longer gets 82. For example, 300
                    // characters is 150 bytes, so the length part is 81 followed by the hex form
                    // of 150.
                    if (protocolprofilesbytes.Length > 254 && protocolprofilesbytes.Length <= 510)
                        tempforsize += "81";
                    else if (protocolprofilesbytes.Length > 510)
                        tempforsize += "82";

                    // Final template: tag A2, the optional length-form byte, the byte count, then
                    // all profile entries.
                    return "A2" + tempforsize + HexStringConverter.DecimalToHexString(protocolprofilesbytes.Length / 2) + protocolprofilesbytes;
                }

                return string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        /// Encodes the group authorization AIDs as an A1 TLV hex string. It reads
        /// ContactlessItemGroupAuthorizationList children of the root's first
        /// ContactlessItemUserInteractionParameters node. It returns an empty string for a null
        /// collection, a missing node or no valid AID. Like the other builders, it needs element 0
        /// to be a ContactlessItemRoot.
        /// </summary>
        public static string Calculate_Group_Authorization_List(ObservableCollection<object> contactlessitems)
        {
            var groupAuthorizationList = string.Empty;
            if (contactlessitems == null)
                return string.Empty;

            // Exact type match, so only the first user interaction parameters node under the root
            // is read, and subclasses of it are not.
            var temp = ((ContactlessItemRoot)contactlessitems[0]).Items.Where(x => x.GetType() == typeof(ContactlessItemUserInteractionParameters)).FirstOrDefault();
            if (temp != null)
            {
                // The `as` cast below cannot give null, because this filter already keeps only
                // items of exactly this type.
                var GroupAuthorizationListData = ((ContactlessItemUserInteractionParameters)temp).Items.Where(x => x.GetType() == typeof(ContactlessItemGroupAuthorizationList));
                var tempcheck = string.Empty;
                foreach (var item in GroupAuthorizationListData)
                {
                    tempcheck = (item as ContactlessItemGroupAuthorizationList).Group_Authorization_AID;
                    // An AID is kept only if it is non-empty, has at least 10 hex characters (5
                    // bytes) and has even length. An 8-character AID is dropped because 8 < 10,
                    // and an 11-character one because it is odd.
                    if (!string.IsNullOrEmpty(tempcheck) && tempcheck.Length >= 10 && tempcheck.Length % 2 == 0)
                    {
                        // Each kept AID becomes a 4F entry: tag, byte length, value. A
                        // 14-character AID gets a length of 14 / 2 = 7. Entries follow the order
                        // of the Items collection.
                        groupAuthorizationList = groupAuthorizationList + "4F" + HexStringConverter.DecimalToHexString(tempcheck.Length / 2) + tempcheck;
                    }
                }

                if (!string.IsNullOrEmpty(groupAuthorizationList))
                {
                    var tempforsize = "";
                    // Same length-form rule as the profile builder: no prefix up to 254 hex
                    // characters, 81 up to 510, and 82 above that.
                    if (groupAuthorizationList.Length > 254 && groupAuthorizationList.Length <= 510)
                        tempforsize += "81";
                    else if (groupAuthorizationList.Length > 510)
                        tempforsize += "82";

                    // The whole AID list goes inside constructed tag A1.
                    return "A1" + tempforsize + HexStringConverter.DecimalToHexString(groupAuthorizationList.Length / 2) + groupAuthorizationList;
                }

                return "";
            }

            return "";
        }

        /// <summary>
        /// Same steps as Calculate_Group_Authorization_List, but it reads the
        /// ContactlessItemCRELList children and their CREL_AID values and wraps them in tag A3. The
        /// local named groupAuthorizationList holds the CREL entries here.
        /// </summary>
        public static string Calculate_CREL_List_Data(ObservableCollection<object> contactlessItems)
        {
            var groupAuthorizationList = string.Empty;
            if (contactlessItems == null)
                return string.Empty;

            // Uses the same user interaction parameters node as the group authorization builder.
            // Both lists are children of that node, told apart only by their runtime type.
            var temp = ((ContactlessItemRoot)contactlessItems[0]).Items.Where(x => x.GetType() == typeof(ContactlessItemUserInteractionParameters)).FirstOrDefault();
            if (temp != null)
            {
                var CRELData = ((ContactlessItemUserInteractionParameters)temp).Items.Where(x => x.GetType() == typeof(ContactlessItemCRELList));
                var tempcheck = string.Empty;
                foreach (var item in CRELData)
                {
                    tempcheck = (item as ContactlessItemCRELList).CREL_AID;
                    // Same AID filter: non-empty, at least 10 hex characters, even length.
                    if (!string.IsNullOrEmpty(tempcheck) && tempcheck.Length >= 10 && tempcheck.Length % 2 == 0)
                    {
                        groupAuthorizationList = groupAuthorizationList + "4F" + HexStringConverter.DecimalToHexString(tempcheck.Length / 2) + tempcheck;
                    }
                }

                if (!string.IsNullOrEmpty(groupAuthorizationList))
                {
                    var tempforsize = "";
                    if (groupAuthorizationList.Length > 254 && groupAuthorizationList.Length <= 510)
                        tempforsize += "81";
                    else if (groupAuthorizationList.Length > 510)
                        tempforsize += "82";

                    // Outer tag for the CREL list is A3. The length form follows the same 254 and
                    // 510 character thresholds.
                    return "A3" + tempforsize + HexStringConverter.DecimalToHexString(groupAuthorizationList.Length / 2) + groupAuthorizationList;
                }

                return "";
            }

            return "";
        }

        /// <summary>
        /// Same steps again for ContactlessItemPolicyRestrictedApplications children and their
        /// Policy_Restricted_Application_AID values, wrapped in tag A5.
        /// </summary>
        public static string Calculate_Policy_Restricted_Applications(ObservableCollection<object> contactlessItems)
        {
            var groupAuthorizationList = string.Empty;
            if (contactlessItems == null)
                return string.Empty;

            var temp = ((ContactlessItemRoot)contactlessItems[0]).Items.Where(x => x.GetType() == typeof(ContactlessItemUserInteractionParameters)).FirstOrDefault();
            if (temp != null)
            {
                var policyRestrictedApplications = ((ContactlessItemUserInteractionParameters)temp).Items.Where(x => x.GetType() == typeof(ContactlessItemPolicyRestrictedApplications));
                var tempcheck = string.Empty;
                foreach (var item in policyRestrictedApplications)
                {
                    tempcheck = (item as ContactlessItemPolicyRestrictedApplications).Policy_Restricted_Application_AID;
                    // Same AID filter as the other two list builders, so an invalid AID is left
                    // out silently rather than reported.
                    if (!string.IsNullOrEmpty(tempcheck) && tempcheck.Length >= 10 && tempcheck.Length % 2 == 0)
                    {
                        groupAuthorizationList = groupAuthorizationList + "4F" + HexStringConverter.DecimalToHexString(tempcheck.Length / 2) + tempcheck;
                    }
                }

                if (!string.IsNullOrEmpty(groupAuthorizationList))
                {
                    var tempforsize = "";
                    if (groupAuthorizationList.Length > 254 && groupAuthorizationList.Length <= 510)
                        tempforsize += "81";
                    else if (groupAuthorizationList.Length > 510)
                        tempforsize += "82";

                    // Outer tag for the policy restricted application list is A5.
                    return "A5" + tempforsize + HexStringConverter.DecimalToHexString(groupAuthorizationList.Length / 2) + groupAuthorizationList;
                }

                return "";
            }

            return "";
        }
    }

    /// <summary>
    /// Leaf node holding one CREL AID. Calculate_CREL_List_Data reads it when it is a direct child
    /// of the user interaction parameters node.
    /// </summary>
    [Serializable]
    public class ContactlessItemCRELList : LoaderBaseViewModel
    {
        #region "Fields and General Items"            
        /// <summary>
        /// Backing fields for the node's selection state and AID value, and the display name the
        /// tree shows for this node.
        /// </summary>
        private bool m_IsNodeSelected;
        private string m_CREL_AID;
        /// <summary>
        /// Default display name, which reuses the wording of the CREL_AID heading in
        /// ContactlessHelper minus its trailing colon.
        /// </summary>
        private string m_Name = "AID of an Application of the CREL List";

        #region "Type"
        /// <summary>
        /// Read-only; the getter returns ContactlessItemType.GroupAuthorizationList.
        /// </summary>
        public ContactlessItemType Type { get { return ContactlessItemType.GroupAuthorizationList; } }
        #endregion
        #region "Node Visualization and Dislay Content"
        public string Name
        {
            // An empty name makes the getter return the text of
            // ContactlessItemType.ContactlessProtocolParameters. A null name is returned as null,
            // since only string.Empty is tested.
            get { return (m_Name == string.Empty) ? ContactlessItemType.ContactlessProtocolParameters.ToString() : m_Name; }
            set
            {
                m_Name = value;
                OnPropertyChanged("Name");
            }
        }
        /// <summary>
        /// Selection flag for the tree view. Setting it raises a change notification every time,
        /// even when the value is the same.
        /// </summary>
        public bool IsNodeSelected
        {
            get { return m_IsNodeSelected; }
            set
            {
                m_IsNodeSelected = value;
                OnPropertyChanged("IsNodeSelected");
            }
        }
        #endregion

        #endregion

        #region "CREL AID"
        /// <summary>
        /// Hex string that the CREL builder checks for length and wraps under tag 4F. The setter
        /// stores any value, including odd-length or short strings, without checking.
        /// </summary>
        public string CREL_AID
        {
            get { return m_CREL_AID; }
            set
            {
                m_CREL_AID = value;
                OnPropertyChanged("CREL_AID");
            }
        }
        #endregion

    }

    /// <summary>
    /// Leaf node holding one group authorization AID, read by Calculate_Group_Authorization_List
    /// from the user interaction parameters node.
    /// </summary>
    [Serializable]
    public class ContactlessItemGroupAuthorizationList : LoaderBaseViewModel
    {
        #region "Fields and General Items"
        private bool m_IsNodeSelected;
        private string m_Group_Authorization_AID;
        /// <summary>
        /// Default display name, matching the GAL_AID heading text without its colon.
        /// </summary>
        private string m_Name = "AID of an Application of the Group Authorization List";

        #region "Type"
        public ContactlessItemType Type { get { return ContactlessItemType.GroupAuthorizationList; } }
        #endregion
        #region "Node Visualization and Dislay Content"
        public string Name
        {
            // Same fallback as the other nodes: string.Empty gives the
            // ContactlessProtocolParameters enum name, and null is returned as is.
            get { return (m_Name == string.Empty) ? ContactlessItemType.ContactlessProtocolParameters.ToString() : m_Name; }
            set
            {
                m_Name = value;
                OnPropertyChanged("Name");
            }
        }
        public bool IsNodeSelected
        {
            get { return m_IsNodeSelected; }
            set
            {
                m_IsNodeSelected = value;
                OnPropertyChanged("IsNodeSelected");
            }
        }
        #endregion

        #endregion

        #region "Group_Authorization_AID"
        /// <summary>
        /// Hex AID that Calculate_Group_Authorization_List encodes once it passes the 10-character,
        /// even-length check. The notification name passed must stay equal to the property name for
        /// bindings to update.
        /// </summary>
        public string Group_Authorization_AID
        {
            get { return m_Group_Authorization_AID; }
            set
            {
                m_Group_Authorization_AID = value;
                OnPropertyChanged("Group_Authorization_AID");
            }
        }
        #endregion

    }

    /// <summary>
    /// Leaf node holding one policy restricted application AID, read by
    /// Calculate_Policy_Restricted_Applications.
    /// </summary>
    [Serializable]
    public class ContactlessItemPolicyRestrictedApplications : LoaderBaseViewModel
    {
        #region "Fields and General Items"            
        private bool m_IsNodeSelected;
        private string m_Policy_Restricted_Application_AID;
        /// <summary>
        /// Default display name, matching the PRA_AID heading text without its colon.
        /// </summary>
        private string m_Name = "AID of the Policy Restricted Application";

        #region "Type"
        public ContactlessItemType Type { get { return ContactlessItemType.GroupAuthorizationList; } }
        #endregion
        #region "Node Visualization and Dislay Content"
        public string Name
        {
            // Same fallback as the other nodes: string.Empty gives the
            // ContactlessProtocolParameters enum name, and null is returned as is.
            get { return (m_Name == string.Empty) ? ContactlessItemType.ContactlessProtocolParameters.ToString() : m_Name; }
            set
            {
                m_Name = value;
                OnPropertyChanged("Name");
            }
        }
        public bool IsNodeSelected
        {
            get { return m_IsNodeSelected; }
            set
            {
                m_IsNodeSelected = value;
                OnPropertyChanged("IsNodeSelected");
            }
        }
        #endregion

        #endregion

        #region "Policy_Restricted_Application_AID"
        /// <summary>
        /// Hex AID that the A5 list builder encodes after the same length and parity checks as the
        /// other AID lists. The setter does not check it.
        /// </summary>
        public string Policy_Restricted_Application_AID
        {
            get { return m_Policy_Restricted_Application_AID; }
            set
            {
                m_Policy_Restricted_Application_AID = value;
                OnPropertyChanged("Policy_Restricted_Application_AID");
            }
        }
        #endregion

    }

    /// <summary>
    /// Tree node for contactless protocol parameters. Its Items collection holds child nodes;
    /// CalculateProtocolParametersProfileStructure reads the protocol profile children from it. The
    /// other properties are plain values, each raising change notification under its own name.
    /// </summary>
    [Serializable]
    public class ContactlessItemProtocolParameters : LoaderBaseViewModel
    {
        #region "Fields and General Items"
        /// <summary>
        /// Created at construction, so Items is non-empty as a reference until a caller assigns
        /// another collection, which may be null.
        /// </summary>
        private ObservableCollection<object> m_items = new ObservableCollection<object>();
        private bool m_IsNodeSelected;
        private string m_Name = "Contactless Protocol Parameters";

        /// <summary>
        /// Backing fields: mostly hex or text strings, plus three protocol-type flags and enum
        /// selections for activation state, algorithm identifier and continuous processing.
        /// </summary>
        private string m_ContactlessProtocolParameters;
        private string m_ImplicitProtocolsSelection;
        private bool m_TypeA;
        private bool m_TypeB;
        private bool m_TypeF;
        private ActivationState m_ContactlessActivationState;
        private string m_RecognitionAlgorithm;
        private AlgoIdentifier m_AlgorithmIdentifier;
        private string m_AlgorithmParameter;
        private string m_ContinuousProcessingSelected;
        private Continuous_Processing m_ContinuousProcessing;
        private string m_CommunicationInterfaceAccessParameters;
        private string m_CommunicationInterfaceAccess;
        private string m_ContactlessProtocolParametersProfileStructure;
        private string m_ProtocolParametersTypeA;
        private string m_ProtocolParametersTypeB;

        #region "Type"
        /// <summary>
        /// Read-only; always ContactlessProtocolParameters for this node.
        /// </summary>
        public ContactlessItemType Type { get { return ContactlessItemType.ContactlessProtocolParameters; } }
        #endregion
        #region "Node Visualization and Dislay Content"
        /// <summary>
        /// Replacing the collection raises Items. Adding to or removing from the existing
        /// collection raises only the collection's own events.
        /// </summary>
        public ObservableCollection<object> Items
        {
            get { return this.m_items; }
            set
            {
                m_items = value;
                OnPropertyChanged("Items");
            }
        }
        public string Name
        {
            // An empty name falls back to the ContactlessProtocolParameters enum name, and null is
            // returned unchanged.
            get { return (m_Name == string.Empty) ? ContactlessItemType.ContactlessProtocolParameters.ToString() : m_Name; }
            set
            {
                m_Name = value;
                OnPropertyChanged("Name");
            }
        }
        public bool IsNodeSelected
        {
            get { return m_IsNodeSelected; }
            set
            {
                m_IsNodeSelected = value;
                OnPropertyChanged("IsNodeSelected");
            }
        }
        #endregion

        #endregion

        #region "Contactless Protocol Parameters"
        public string ContactlessProtocolParameters
        {
            get { return m_ContactlessProtocolParameters; }
            set
            {
                m_ContactlessProtocolParameters = value;
                OnPropertyChanged("ContactlessProtocolParameters");
            }
        }

        public string ImplicitProtocolsSelection
        {
            get { return m_ImplicitProtocolsSelection; }
            set
            {
                m_ImplicitProtocolsSelection = value;
                OnPropertyChanged("ImplicitProtocolsSelection");
            }
        }

        #region "TypeA, TypeB, TypeF"
        /// <summary>
        /// The property names carry an Is prefix but the fields do not. Each setter passes the
        /// property name, so bindings use IsTypeA, IsTypeB and IsTypeF.
        /// </summary>
        public bool IsTypeA
        {
            get { return m_TypeA; }
            set
            {
                m_TypeA = value;
                OnPropertyChanged("IsTypeA");
            }
        }
        public bool IsTypeB
        {
            get { return m_TypeB; }
            set
            {
                m_TypeB = value;
                OnPropertyChanged("IsTypeB");
            }
        }
        public bool IsTypeF
        {
            get { return m_TypeF; }
            set
            {
                m_TypeF = value;
                OnPropertyChanged("IsTypeF");
            }
        }
        #endregion

        /// <summary>
        /// Enum-backed value. Its default is the enum's zero value until it is set.
        /// </summary>
        public ActivationState ContactlessActivationState
        {
            get { return m_ContactlessActivationState; }
            set
            {
                m_ContactlessActivationState = value;
                OnPropertyChanged("ContactlessActivationState");
            }
        }
        public string RecognitionAlgorithm
        {
            get { return m_RecognitionAlgorithm; }
            set
            {
                m_RecognitionAlgorithm = value;
                OnPropertyChanged("RecognitionAlgorithm");
            }
        }

        /// <summary>
        /// Enum-backed algorithm identifier. Its default is the enum's zero value until it is set.
        /// </summary>
        public AlgoIdentifier AlgorithmIdentifier
        {
            get { return m_AlgorithmIdentifier; }
            set
            {
                m_AlgorithmIdentifier = value;
                OnPropertyChanged("AlgorithmIdentifier");
            }
        }
        public string AlgorithmParameter
        {
            get { return m_AlgorithmParameter; }
            set
            {
                m_AlgorithmParameter = value;
                OnPropertyChanged("AlgorithmParameter");
            }
        }
        public string ContinuousProcessingSelected
        {
            get { return m_ContinuousProcessingSelected; }
            set
            {
                m_ContinuousProcessingSelected = value;
                OnPropertyChanged("ContinuousProcessingSelected");
            }
        }
        /// <summary>
        /// Enum-backed value, notified under ContinuousProcessing. ContinuousProcessingSelected
        /// above is a separate string with its own notification.
        /// </summary>
        public Continuous_Processing ContinuousProcessing
        {
            get { return m_ContinuousProcessing; }
            set
            {
                m_ContinuousProcessing = value;
                OnPropertyChanged("ContinuousProcessing");
            }
        }
        public string CommunicationInterfaceAccessParameters
        {
            get { return m_CommunicationInterfaceAccessParameters; }
            set
            {
                m_CommunicationInterfaceAccessParameters = value;
                OnPropertyChanged("CommunicationInterfaceAccessParameters");
            }
        }
        public string CommunicationInterfaceAccess
        {
            get { return m_CommunicationInterfaceAccess; }
            set
            {
                m_CommunicationInterfaceAccess = value;
                OnPropertyChanged("CommunicationInterfaceAccess");
            }
        }

        /// <summary>
        /// Stores a profile structure string; the setter keeps any value given. The encoder in
        /// ContactlessHelper computes this kind of structure from the Items children and returns it
        /// instead of writing it here.
        /// </summary>
        public string ContactlessProtocolParametersProfileStructure
        {
            get { return m_ContactlessProtocolParametersProfileStructure; }
            set
            {
                m_ContactlessProtocolParametersProfileStructure = value;
                OnPropertyChanged("ContactlessProtocolParametersProfileStructure");
            }
        }

        /// <summary>
        /// Plain string value for Type A protocol parameters, stored without checks.
        /// </summary>
        public string ProtocolParametersTypeA
        {
            get { return m_ProtocolParametersTypeA; }
            set
            {
                m_ProtocolParametersTypeA = value;
                OnPropertyChanged("ProtocolParametersTypeA");
            }
        }

        /// <summary>
        /// Plain string value for Type B protocol parameters, stored without checks, in the same
        /// way as Type A.
        /// </summary>
        public string ProtocolParametersTypeB
        {
            get { return m_ProtocolParametersTypeB; }
            set
            {
                m_ProtocolParametersTypeB = value;
                OnPropertyChanged("ProtocolParametersTypeB");
            }
        }
        #endregion
    }
}
