using System;
using System.Collections.Generic;
using GALVENIX.IO.SmartCard.DataTypes;
using VelveNix.Common;
using VelveNix.Enums;
using VelveNix.Exceptions;

namespace VelveNix.CommandsManager
{
    /// <summary>
    /// This class holds the methods to create a specific command to be used on the modems.
    /// The methods in this class would be used auto generate a command from the prompt screen.
    /// </summary>
    internal static class CommandBuilder
    {
        /// <summary>
        /// This method would return the Get Response Apdu Command.
        /// </summary>
        /// <param name="p3">The length of the response expected</param>
        /// <returns>Returns the Apdu Command</returns>
        internal static ApduCommand GetResponseCommand(byte p3)
        {
            // CLA is 00 under the SCP condition. Otherwise A0 is kept only when the configured
            // class byte is A0; any other class byte becomes 00.
            return new ApduCommand(new byte[] { (byte)(ResourceManager.IsSCPCondition ? 0x00 :
                ResourceManager.ClassByte == 0xA0 ? 0xA0 : 0x00), 0xC0, 0x00, 0x00, p3 });
        }

        /// <summary>
        /// This method would reuturn the Fetch Apdu Command.
        /// </summary>
        /// <param name="dataSize">The size of the proactive response expected</param>
        /// <returns>Returns the Apdu Command</returns>
        internal static ApduCommand GetFetchCommand(byte dataSize)
        {
            // P3 is the length of the proactive command to fetch.
            return new ApduCommand(new byte[] { ResourceManager.ClassByte, 0x12, 0x00, 0x00, dataSize });
        }

        /// <summary>
        /// This method would return the Terminal Response Apdu Command
        /// </summary>
        /// <param name="fetchResponse">The Fetch response on which this TP is done</param>
        /// <returns>Returns the Apdu Command</returns>
        internal static ApduCommand GetTerminalResponse(byte[] fetchResponse)
        {
            // Byte 1 is the proactive command length. When it is 81 the length takes two bytes and
            // every later offset shifts by one. The command details tag at byte 2 (or 3) may be 81
            // or 01.
            if ((fetchResponse[1] != 0x81 && fetchResponse[2] != 0x81 && fetchResponse[2] != 0x01) ||
                (fetchResponse[1] == 0x81 && fetchResponse[3] != 0x81 && fetchResponse[3] != 0x01))
                throw new VelveNixException("Unable to find tag 81 in Fetch response");

            // Command details are tag, length, number, type and qualifier, so type sits at offset
            // 5 (6 with a two-byte length). E.g. D0 0D 81 03 01 03 00 gives type 03, qualifier 00.
            string commandType = HexStringConverter.FromByte(fetchResponse[fetchResponse[1] != 0x81 ? 5 : 6]);
            string commandQualifier = HexStringConverter.FromByte(fetchResponse[fetchResponse[1] != 0x81 ? 6 : 7]);
            string additionalTlv = string.Empty;
            switch (commandType)
            {
                    // Type 03 needs a tag 84 duration in the response. The interval byte is copied
                    // from the fetch's own tag 84 when present, else 78 (120) is used; the unit
                    // byte is always 01.
                    case "03":
                        {
                            List<string> tlvList = CommonUtility.ProactiveCommand_Parser(HexStringConverter.FromByteArray(fetchResponse, HexStringConverter.HexSeparator.None));
                            string tag_84_Length = "";
                            if (VerifyTag84(tlvList, out tag_84_Length))
                            {
                                additionalTlv = "840201" + tag_84_Length;
                            }
                            else
                            {
                                additionalTlv = "84020178";
                            }
                        }
                    break;
            }
            // Five zero bytes hold the command details and are overwritten below. They are
            // followed by device identities 02 02 82 81 and result 03 01 00.
            string responseString = "000000000002028281030100" + additionalTlv;
            byte[] res = new byte[responseString.Length / 2];
            res = HexStringConverter.ToByteArray(responseString, HexStringConverter.HexSeparator.None);
            if (fetchResponse[1] == 0x81)
            {
                // Copies the tag, the length and the three command details bytes from the fetch
                // over the placeholder.
                Array.Copy(fetchResponse, 3, res, 0, 5);
            }
            else
            {
                Array.Copy(fetchResponse, 2, res, 0, 5);
            }
            // Lc is the body length: 12 bytes plain, 16 with the tag 84 TLV.
            string length = HexStringConverter.DecimalToHexString(res.Length);
            return new ApduCommand(ResourceManager.ClassByte, (byte)0x14, (byte)00, (byte)00, HexStringConverter.ToByte(length), res);
        }

        private static bool VerifyTag84(List<string> tlvList, out string tag_84_Length)
        {
            bool tag84Found = false;
            tag_84_Length = string.Empty;
            foreach (string s in tlvList)
            {
                // Each entry is read as unseparated hex "84 LL UU II", so characters 6 to 7 are
                // the interval byte. Only the first tag 84 is used.
                if (s.Substring(0, 2) == "84")
                {
                    tag84Found = true;
                    tag_84_Length = s.Substring(6, 2);
                }
                if (tag84Found)
                    break;
            }
            return tag84Found;
        }

        /// <summary>
        /// This method would return the Terminal Response Apdu Command
        /// </summary>
        /// <param name="fetchResponse">The Fetch response on which this TP is done</param>
        /// <param name="dataToAppend">The data to be appended to the general and process TLVs in the fetch response</param>
        /// <returns>Returns the Apdu Command</returns>
        internal static ApduCommand GetTerminalResponse(byte[] fetchResponse, string dataToAppend)
        {
            ApduCommand command = GetTerminalResponse(fetchResponse);
            if (!string.IsNullOrEmpty(dataToAppend))
            {
                // Skips the first ten characters to keep only the body. These are the five header
                // bytes when the command text is unseparated hex.
                string cmdInStringToTemper = command.ToString().Substring(10);
                cmdInStringToTemper += dataToAppend;
                // Lc is recomputed over the body plus the appended data.
                byte length = HexStringConverter.ToByte(HexStringConverter.GetLengthAsRequired(cmdInStringToTemper, 1, "WithCoiceOfLength"));
                command = new ApduCommand(ResourceManager.ClassByte, 0x14, 00, 00, length, HexStringConverter.ToByteArray(cmdInStringToTemper, HexStringConverter.HexSeparator.None));
            }
            return command;
        }

        /// <summary>
        /// This method would return the Envelope Apdu Command
        /// </summary>
        /// <param name="channelID">The channel ID to be used in the this command</param>
        /// <param name="dataToAppend">The data to be appended to the general and process TLVs in the fetch response</param>
        /// <returns>Returns the Apdu Command</returns>
        internal static ApduCommand GetDataAvailableEnvelopeCommand(ChannelID channelID, string dataToAppend)
        {
            // Data-available event download with device identities. The length 0E is fixed and
            // counts 7 bytes for the channel status TLV and dataToAppend together.
            dataToAppend = "D60E19010902028281" + CommonUtility.GetChannelStatusTlv(channelID) + dataToAppend;
            byte length = HexStringConverter.ToByte(HexStringConverter.GetLengthAsRequired(dataToAppend, 1, "WithCoiceOfLength"));
            return new ApduCommand(ResourceManager.ClassByte, 0xC2, 00, 00, length, HexStringConverter.ToByteArray(dataToAppend, HexStringConverter.HexSeparator.None));
        }

        /// <summary>
        /// This method would return the Envelope Apdu Command
        /// </summary>
        /// <param name="channelID">The channel ID to be used in the this command</param>
        /// <param name="dataToAppend">The data to be appended to the general and process TLVs in the fetch response</param>
        /// <returns>Returns the Apdu Command</returns>
        internal static ApduCommand CattpGetDataAvailableEnvelopeCommand(ChannelID channelID, string dataToAppend)
        {
            // Fixed event list, device identities and channel status come first. They are followed
            // by channel data length B7 01 holding the byte count of dataToAppend: 20 hex
            // characters give 0A.
            dataToAppend = "D6" + HexStringConverter.DecimalToHexString(14 + dataToAppend.Length / 2) + "99010982028281B8028100B701" + HexStringConverter.DecimalToHexString(dataToAppend.Length /2) + dataToAppend;
            byte length = HexStringConverter.ToByte(HexStringConverter.GetLengthAsRequired(dataToAppend, 1, "WithCoiceOfLength"));
            return new ApduCommand(ResourceManager.ClassByte, 0xC2, 00, 00, length, HexStringConverter.ToByteArray(dataToAppend, HexStringConverter.HexSeparator.None));
        }
    }
}
