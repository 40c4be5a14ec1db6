/*
 * Copies settings from up to three optional XML nodes onto a keyset object that is typed as
 * dynamic, so each property assignment is bound at run time and not at compile time. The channel
 * node supplies one number that is read as hex and mapped to a ChannelID enum member. The other
 * two nodes supply attribute strings that are copied onto the keyset without conversion. A null
 * node skips its whole group, so the keyset keeps whatever values it already had for those
 * properties.
 */
namespace VelveNix.ViewModels
{
    using VelveNix.ViewModel.Base;
    using VelveNix.Enums;
    using VelveNix.Common;

    public partial class LoaderViewModel : BaseViewModel
    {
        /// <summary>
        /// Append the Advanced parameters from the KeySet.xml nodes to the model.
        /// Below mentioned changes is part of Backward compatibility . 
        /// </summary> 
        private void Set_CAT_TP_Properties_BackwardCompatibility(
            dynamic currentKeyset,
            System.Xml.XmlNode bipNode,
            System.Xml.XmlNode ocdNode,
            System.Xml.XmlNode catTPNode)
        {
            //ChannelId
            if (bipNode != null)
            {
                // The attribute text is read as hexadecimal, so "05" gives 5 and "0A" gives 10.
                int channelID = HexStringConverter.HexStringToDecimal(GetAttributeValue(bipNode, "CHANNEL_NUMBER"));
                // Only channels 0 through 7 are mapped. A value such as 10 from "0A" fails this
                // test, and ChannelID keeps its earlier value.
                if ((channelID >= 0) && (channelID <= 7))
                {
                    // Each integer picks the enum member with the same number, so 3 sets
                    // ChannelId_3.
                    switch (channelID)
                    {
                        case 0:
                            {
                                currentKeyset.ChannelID = ChannelID.ChannelId_0;
                            }
                            break;
                        case 1:
                            {
                                currentKeyset.ChannelID = ChannelID.ChannelId_1;
                            }
                            break;
                        case 2:
                            {
                                currentKeyset.ChannelID = ChannelID.ChannelId_2;
                            }
                            break;
                        case 3:
                            {
                                currentKeyset.ChannelID = ChannelID.ChannelId_3;
                            }
                            break;
                        case 4:
                            {
                                currentKeyset.ChannelID = ChannelID.ChannelId_4;
                            }
                            break;
                        case 5:
                            {
                                currentKeyset.ChannelID = ChannelID.ChannelId_5;
                            }
                            break;
                        case 6:
                            {
                                currentKeyset.ChannelID = ChannelID.ChannelId_6;
                            }
                            break;
                        case 7:
                            {
                                currentKeyset.ChannelID = ChannelID.ChannelId_7;
                            }
                            break;
                        // Nothing is assigned here, so ChannelID keeps its earlier value.
                        default:
                            break;
                    }

                }
            }

            //OTA Command Details -------
            if (ocdNode != null)
            {
                // Each attribute string is assigned as returned, with no parsing or checks.
                // Because currentKeyset is dynamic, a property that its run-time type lacks makes
                // the assignment throw when this line runs, not when the code compiles.
                currentKeyset.CommandDetail = GetAttributeValue(ocdNode, "COMMAND_DETAIL");
                currentKeyset.DeviceIdentity = GetAttributeValue(ocdNode, "DEVICE_IDENTITY");
                currentKeyset.AlphaIdentifier = GetAttributeValue(ocdNode, "ALPHA_IDENTIFIER");
                currentKeyset.BearerDescription = GetAttributeValue(ocdNode, "BEARER_DESCRIPTION");
                currentKeyset.BufferSize = GetAttributeValue(ocdNode, "BUFFER_SIZE");
                currentKeyset.NetworkAccessName = GetAttributeValue(ocdNode, "NETWORK_ACCESS_NAME");
                // The LOCAL_ADDRESS attribute is stored in OtherAddress.
                currentKeyset.OtherAddress = GetAttributeValue(ocdNode, "LOCAL_ADDRESS");
                currentKeyset.UserLogin = GetAttributeValue(ocdNode, "USER_LOGIN");
                currentKeyset.Password = GetAttributeValue(ocdNode, "USER_PASSWORD");
                // The UICC_TITL attribute is stored in TransportLevel.
                currentKeyset.TransportLevel = GetAttributeValue(ocdNode, "UICC_TITL");
                currentKeyset.DataDestinationAddress = GetAttributeValue(ocdNode, "DATA_DESTINATION_ADDRESS");
                currentKeyset.TextAttribute = GetAttributeValue(ocdNode, "TEXT_ATTRIBUTE");
                currentKeyset.FrameIdentifier = GetAttributeValue(ocdNode, "FRAME_IDENTIFIER");
            }

            //CAT-TP ----------------
            if (catTPNode != null)
            {
                // Ports, sizes and sequence numbers stay strings here. Nothing in this method
                // converts them to numbers or checks their ranges.
                currentKeyset.DestinationPort = GetAttributeValue(catTPNode, "CATTP_DESTINATION_PORT");
                currentKeyset.MaxSDUSize = GetAttributeValue(catTPNode, "MAX_SDU_SIZE");
                currentKeyset.InitialSequenceNumber = GetAttributeValue(catTPNode, "INI_SEQ_NUM");
                currentKeyset.IdentificationData = GetAttributeValue(catTPNode, "IDENTIFICATION_DATA");
            }
        }

    }
}
