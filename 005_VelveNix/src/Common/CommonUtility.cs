/*
 * Helpers over hex-string data, two characters per byte. They split a run of concatenated APDU
 * commands, a proactive command, or a list of simple TLVs into single items, and wrap parsed
 * commands into tagged expanded formats. They also append a response command, extract the payload
 * of a tagged response, build a channel status TLV, and check TLV lists for given tags.
 * ConvertInExpandedFormat and its SCP80 twin rely on APDU_Parser for splitting, and
 * ParseExpandedResponse relies on FindExpandedResponseTag to choose the tag position. No state is
 * shared; each method works only on its arguments.
 */
using VelveNix.CommandsManager;
using VelveNix.Common;
using VelveNix.Enums;
using VelveNix.Exceptions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace VelveNix.Common
{
    public static class CommonUtility
    {
        #region Public Methods

        /// <summary>
        /// Parse the APDU and return list of APDU
        /// </summary>
        public static List<string> APDU_Parser(string dataToBeParse)
        {
            // Walks the string front to back, cutting off one command per pass. Chars 2-3 are read
            // as the instruction byte and chars 8-9 as a length byte, after a 10-char header.
            // Instructions listed in expandedApdu follow the special rules below. All others take
            // the header plus as many data bytes as the length byte gives: "00A40400023F00" has
            // length 02, so all 14 chars form one command.
            int outgoingDataLength = 0;
            bool continueToParse = false;
            List<string> parsedApdu = new List<string>();
            // Instruction codes handled by the special branch; any other value takes the plain
            // header-plus-data path.
            string[] expandedApdu = new string[] { "B0", "B2", "C0", "CA", "CB", "F2", "70" };
            string ins = string.Empty;

            while (dataToBeParse.Length > 0)
            {
                if (dataToBeParse.Length >= 4)
                {
                    ins = dataToBeParse.Substring(2, 2);
                    for (int i = 0; i < expandedApdu.Length; i++)
                    {
                        if (ins.Equals(expandedApdu[i]))
                        {
                            int le = HexStringConverter.HexStringToDecimal(dataToBeParse.Substring(8, 2));
                            // A zero length byte, or nothing after char 10, leaves a 5-byte header
                            // alone. Otherwise, except for C0, B0 and B2, Le bytes of data are taken
                            // as part of this command.
                            if (!dataToBeParse.Substring(8, 2).Equals("00") && dataToBeParse.Length > 10)
                            {
                                string characterAfterLe;
                                if (ins == "C0" || ins == "B0" || ins == "B2")
                                {
                                    // For these three, the check looks at everything after the
                                    // header, but only the 10-char header is cut below, so le
                                    // never affects their slicing.
                                    characterAfterLe = dataToBeParse.Substring(10);
                                }
                                else
                                {
                                    // Text past the data bytes. If exactly "00" remains, that
                                    // final byte is counted into this command. For
                                    // "00F2000002AABB00", the length is 02 and "00" is left after
                                    // AABB, so le becomes 3 and all 16 chars form one command.
                                    characterAfterLe = dataToBeParse.Substring(10 + le * 2);
                                }
                                if (characterAfterLe == "00")
                                {
                                    le++;
                                }
                                if (ins == "C0" || ins == "B0" || ins == "B2")
                                {
                                    parsedApdu.Add(dataToBeParse.Substring(0, 10));
                                    dataToBeParse = dataToBeParse.Substring(10);
                                }
                                else
                                {
                                    parsedApdu.Add(dataToBeParse.Substring(0, 10 + le * 2));
                                    dataToBeParse = dataToBeParse.Substring(10 + le * 2);
                                }
                            }
                            else
                            {
                                parsedApdu.Add(dataToBeParse.Substring(0, 10));
                                dataToBeParse = dataToBeParse.Substring(10);
                            }
                            // Tells the fallback below to skip this pass; the flag is reset at the
                            // end of every pass.
                            continueToParse = true;
                            break;
                        }
                    }
                }

                // Reached when fewer than 4 chars remain or the instruction is not listed.
                if (!continueToParse)
                {
                    if (dataToBeParse.Length >= 10)
                    {
                        outgoingDataLength = Convert.ToInt16(dataToBeParse.Substring(8, 2), 16);
                        // The data bytes must all be present. Otherwise the rest is discarded and
                        // VelveNixException is thrown, so no partial list is returned.
                        if (dataToBeParse.Substring(10).Length >= (outgoingDataLength * 2))
                        {
                            parsedApdu.Add(dataToBeParse.Substring(0, (outgoingDataLength * 2) + 10));
                            dataToBeParse = dataToBeParse.Substring((outgoingDataLength * 2) + 10);
                        }
                        else
                        {
                            dataToBeParse = string.Empty;
                            throw new VelveNixException("Invalid APDU.");
                        }
                    }
                    else
                    {
                        dataToBeParse = string.Empty;
                        throw new VelveNixException("Invalid APDU.");
                    }
                }
                continueToParse = false;
            }
            return parsedApdu;
        }

        /// <summary>
        /// Parse the Proactive Command
        /// </summary>
        public static List<string> ProactiveCommand_Parser(string dataToBeParse)
        {
            int lengthBitSet = 0;
            int subtractFactor = 0;
            int lengthBit = 0;
            List<string> parsedProactiveCommand = new List<string>();
            String remainingData = dataToBeParse.Trim();

            // Drops the outer tag and its length field: 6 chars when chars 2-3 are 81, 8 when they
            // are 82, otherwise 4.
            remainingData = remainingData.Substring(2, 2).Equals("81") ? remainingData.Substring(6) : remainingData.Substring(2, 2).Equals("82") ? remainingData.Substring(8) : remainingData.Substring(4);

            while (remainingData.Length > 0)
            {
                // Header size in chars of the current inner item, followed by the width of its
                // length field: 4 and 2 for a plain length byte, 6 and 2 after 81, 8 and 4 after
                // 82. The length is read from the chars just before the value.
                lengthBitSet = remainingData.Substring(2, 2).Equals("81") ? 6 : remainingData.Substring(2, 2).Equals("82") ? 8 : 4;
                subtractFactor = !remainingData.Substring(2, 2).Equals("82") ? 2 : 4;
                lengthBit = Convert.ToInt16(remainingData.Substring(lengthBitSet - subtractFactor, subtractFactor), 16);
                // "8103012700" has length 03 at chars 2-3, so 4 + 6 = 10 chars are cut. Tag 05,
                // then 81, then length 80 reads 128 bytes and cuts 6 + 256 chars.
                parsedProactiveCommand.Add(remainingData.Substring(0, (lengthBit * 2) + lengthBitSet));
                remainingData = remainingData.Substring((lengthBit * 2) + lengthBitSet);
            }
            return parsedProactiveCommand;
        }

        /// <summary>
        /// Parse the Simple TLVs
        /// </summary>
        public static List<string> SimpleTlv_Parser(string dataToBeParse)
        {
            int lengthBitSet = 2;
            int lengthBit = 0;
            List<string> parsedSimpleTlv = new List<string>();
            String remainingData = dataToBeParse.Trim();

            while (remainingData.Length > 0)
            {
                // Each item is read as a one-byte tag and a one-byte length, taking 4 + 2 * length
                // chars: "0203AABBCC" gives one 10-char item.
                lengthBit = Convert.ToInt16(remainingData.Substring(lengthBitSet, 2), 16);
                parsedSimpleTlv.Add(remainingData.Substring(0, (lengthBit * 2) + lengthBitSet + 2));
                remainingData = remainingData.Substring((lengthBit * 2) + lengthBitSet + 2);
            }
            return parsedSimpleTlv;
        }

        /// <summary>
        /// Returns digits hexadecimal characters (0-9, A-F), not decimal digits. digits / 2 random
        /// bytes give two chars each, and an odd count adds the low nibble of one more random byte.
        /// For example, 5 gives 2 bytes (4 chars) plus one nibble char, and 0 gives an empty
        /// string.
        /// </summary>
        public static string GetRandomNumber(int digits)
        {
            using (var random = new RNGCryptoServiceProvider())
            {
                var bytes = new byte[digits / 2];
                random.GetBytes(bytes);

                string odd = string.Concat(bytes.Select(x => x.ToString("X2")).ToArray());

                if (digits % 2 == 0)
                    return odd;

                var nibble = new byte[1];
                random.GetBytes(nibble);
                return odd + (nibble[0] & 0x0F).ToString("X");
            }
        }

        /// <summary>
        /// Splits with APDU_Parser, so an invalid command throws VelveNixException. DEFINITE wraps
        /// each command as "22" + its length + the command, and the whole run as "AA" + total
        /// length. INDEFINITE puts "AE80" before the wrapped commands and "0000" after them. Any
        /// other type, matched case-sensitively, rejoins the parsed commands unchanged. Lengths
        /// come from HexStringConverter.GetLengthAsRequired in its WithExpandedLength mode.
        /// </summary>
        public static string ConvertInExpandedFormat(string dataToBeConvert, string expandedType)
        {
            StringBuilder tempString = new StringBuilder();
            string apduCommandAfterConvertion = string.Empty;
            List<string> parsedApudCommand = CommonUtility.APDU_Parser(dataToBeConvert);

            if (expandedType.Equals("DEFINITE"))
            {
                foreach (string apduCommand in parsedApudCommand)
                {
                    tempString.Append("22" + HexStringConverter.GetLengthAsRequired(apduCommand, 2, "WithExpandedLength") + apduCommand);
                }

                // The outer length covers the whole run of wrapped commands, so it can only be
                // computed after the loop.
                apduCommandAfterConvertion = "AA" + HexStringConverter.GetLengthAsRequired(tempString.ToString(), 2, "WithExpandedLength") + tempString.ToString();
            }
            else if (expandedType.Equals("INDEFINITE"))
            {
                foreach (string apduCommand in parsedApudCommand)
                {
                    tempString.Append("22" + HexStringConverter.GetLengthAsRequired(apduCommand, 2, "WithExpandedLength") + apduCommand);
                }

                // No outer length in this form; the run is followed by 0000 instead.
                apduCommandAfterConvertion = "AE80" + tempString.ToString() + "0000";
            }
            else
            {
                foreach (string apduCommand in parsedApudCommand)
                {
                    tempString.Append(apduCommand);
                }
                apduCommandAfterConvertion = tempString.ToString();
            }
            return apduCommandAfterConvertion;
        }

        /// <summary>
        /// Same body as ConvertInExpandedFormat, so both return the same string for any input.
        /// </summary>
        public static string ConvertInExpandedFormatForSCP80(string dataToBeConvert, string expandedType)
        {
            StringBuilder tempString = new StringBuilder();
            string apduCommandAfterConvertion = string.Empty;
            List<string> parsedApudCommand = CommonUtility.APDU_Parser(dataToBeConvert);

            if (expandedType.Equals("DEFINITE"))
            {
                foreach (string apduCommand in parsedApudCommand)
                {
                    tempString.Append("22" + HexStringConverter.GetLengthAsRequired(apduCommand, 2, "WithExpandedLength") + apduCommand);
                }

                apduCommandAfterConvertion = "AA" + HexStringConverter.GetLengthAsRequired(tempString.ToString(), 2, "WithExpandedLength") + tempString.ToString();
            }
            else if (expandedType.Equals("INDEFINITE"))
            {
                foreach (string apduCommand in parsedApudCommand)
                {
                    tempString.Append("22" + HexStringConverter.GetLengthAsRequired(apduCommand, 2, "WithExpandedLength") + apduCommand);
                }

                apduCommandAfterConvertion = "AE80" + tempString.ToString() + "0000";
            }
            else
            {
                foreach (string apduCommand in parsedApudCommand)
                {
                    tempString.Append(apduCommand);
                }
                apduCommandAfterConvertion = tempString.ToString();
            }
            return apduCommandAfterConvertion;
        }

        /// <summary>
        /// Appends CommandBuilder.GetResponseCommand(0) when the command text is longer than 10
        /// chars and its instruction (chars 2-3) is CA, E4 or E6. It also appends for F2 when chars
        /// 4-7 are not "0000". Because &amp;&amp; binds tighter than ||, that check applies only to
        /// F2. So "80F2000002AABB" is returned unchanged, while "80F2400002AABB" gets the command
        /// appended. A bare 10-char header never gets it.
        /// </summary>
        public static string GetResponseToBeAdded(string dataToBeSend)
        {
            if (dataToBeSend.Length > 10)
            {
                string ins = dataToBeSend.Substring(2, 2);
                string p3 = dataToBeSend.Substring(4, 4);

                if ((ins.Equals("CA") || ins.Equals("E4") || ins.Equals("E6") || (ins.Equals("F2")) && (!p3.Equals("0000"))))
                {
                    dataToBeSend = dataToBeSend + CommandBuilder.GetResponseCommand(0);
                }
            }

            return dataToBeSend;
        }

        /// <summary>
        /// Takes the value after the first byte-aligned "23" whose length fits the rest and checks
        /// its 81, 82 or 83 long-form length against the rest. The last 4 chars are removed as the
        /// status word.
        /// </summary>
        public static string ParseExpandedResponse(string data)
        {
            // "2304AABB9000" takes the default case: length 04 means 8 chars, and tempStr
            // "04AABB9000" is 8 + 2 chars long. remData is then "AABB9000", and "AABB" is
            // returned. "238104AABB9000" gives the same result through the 81 case. Text without
            // "23" is returned unchanged, and any text before the tag is dropped.
            int responseLen = 0;
            // The tag is searched on byte boundaries, and its length must cover the rest exactly.
            if (data.Contains("23"))
            {
                string remData;
                int tagIndex = FindExpandedResponseTag(data);
                string tempStr = data.Substring(tagIndex + 2);
                // Switches on the byte after the tag: 81, 82 and 83 introduce a length of 1, 2 or
                // 3 bytes, and any other value is itself the length.
                switch (data.Substring(tagIndex + 2, 2))
                {
                    case "81":
                        responseLen = Convert.ToInt16(tempStr.Substring(2, 2), 16) * 2;
                        if (tempStr.Length == (responseLen + 4))
                        {
                            remData = tempStr.Substring(4);
                            data = string.Empty;
                            data = remData.Substring(0, remData.Length - 4);
                        }
                        else
                        {
                            // A length that does not cover the rest exactly throws, so extra bytes
                            // after the response are rejected.
                            throw new VelveNixException("Length of response data for packages is not correct, please verify the reponse.");
                        }
                        break;
                    case "82":
                        responseLen = Convert.ToInt16(tempStr.Substring(2, 4), 16) * 2;
                        if (tempStr.Length == (responseLen + 6))
                        {
                            remData = tempStr.Substring(6);
                            data = string.Empty;
                            data = remData.Substring(0, remData.Length - 4);
                        }
                        else
                        {
                            throw new VelveNixException("Length of response data for packages is not correct, please verify the reponse.");
                        }
                        break;
                    case "83":
                        responseLen = Convert.ToInt16(tempStr.Substring(2, 6), 16) * 2;
                        if (tempStr.Length == (responseLen + 8))
                        {
                            remData = tempStr.Substring(8);
                            data = string.Empty;
                            data = remData.Substring(0, remData.Length - 4);
                        }
                        else
                        {
                            throw new VelveNixException("Length of response data for packages is not correct, please verify the reponse.");
                        }
                        break;
                    default:
                        responseLen = Convert.ToInt16(tempStr.Substring(0, 2), 16) * 2;
                        if (tempStr.Length == (responseLen + 2))
                        {
                            remData = tempStr.Substring(2);
                            data = string.Empty;
                            // When only the 4-char status word remains, an empty string is
                            // returned.
                            if (remData.Length != 4)
                            {
                                data = remData.Substring(0, remData.Length - 4);
                            }
                        }
                        else
                        {
                            throw new VelveNixException("Length of response data for packages is not correct, please verify the reponse.");
                        }
                        break;
                }
            }
            return data;
        }

        public static string GetChannelStatusTlv(ChannelID channelId)
        {
            string result = string.Empty;
            string chId = string.Empty;
            string isLastService = string.Empty;
            string isActiveChannel = string.Empty;

            switch (channelId)
            {
                case ChannelID.ChannelId_0: chId = "0"; break;
                case ChannelID.ChannelId_1: chId = "1"; break;
                case ChannelID.ChannelId_2: chId = "2"; break;
                case ChannelID.ChannelId_3: chId = "3"; break;
                case ChannelID.ChannelId_4: chId = "4"; break;
                case ChannelID.ChannelId_5: chId = "5"; break;
                case ChannelID.ChannelId_6: chId = "6"; break;
                case ChannelID.ChannelId_7: chId = "7"; break;
            }

            isLastService = "8";
            isActiveChannel = "00";

            // ChannelId_3 gives "B8028300". A ChannelID outside the eight listed cases leaves chId
            // empty and yields "B802800".
            result = "B802" + isLastService + chId + isActiveChannel;
            return result;
        }

        /// <summary>
        /// True as soon as one TLV with tag 01 or 81 has "27" at chars 6-7, the second byte after
        /// its tag and length bytes, as in "8103012700". A matching TLV shorter than 8 chars makes
        /// Substring throw. An empty list gives false.
        /// </summary>
        public static bool VerifyTimer(List<string> tlvList)
        {
            string type;
            bool isTimerPresent = false;
            foreach (string tlv in tlvList)
            {
                type = tlv.Substring(0, 2);
                if (type == "01" || type == "81")
                {
                    if (tlv.Substring(6, 2).Equals("27"))
                    {
                        isTimerPresent = true;
                    }
                }
                if (isTimerPresent)
                {
                    break;
                }
            }
            return isTimerPresent;
        }

        /// <summary>
        /// True if any TLV starts with tag 24 or A4; only the first byte is examined. An empty list
        /// gives false.
        /// </summary>
        public static bool VerifyTimerIdentifier(List<string> tlvList)
        {
            string type;
            bool isTimerPresent = false;
            foreach (string tlv in tlvList)
            {
                type = tlv.Substring(0, 2);
                if (type == "24" || type == "A4")
                {
                    isTimerPresent = true;
                }
                if (isTimerPresent)
                {
                    break;
                }
            }
            return isTimerPresent;
        }

        /// <summary>
        /// Same scan as VerifyTimerIdentifier, with tags 25 and A5.
        /// </summary>
        public static bool VerifyTimerValue(List<string> tlvList)
        {
            string type;
            bool isTimerPresent = false;
            foreach (string tlv in tlvList)
            {
                type = tlv.Substring(0, 2);
                if (type == "25" || type == "A5")
                {
                    isTimerPresent = true;
                }
                if (isTimerPresent)
                {
                    break;
                }
            }
            return isTimerPresent;
        }

        #endregion

        /// <summary>
        /// Index of the first "23" on a byte boundary whose length covers the rest of the text
        /// exactly; the first plain match when none does.
        /// </summary>
        private static int FindExpandedResponseTag(string data)
        {
            // Steps by 2 so only byte-aligned positions count, and needs 4 chars from i for the
            // tag plus one length byte. In "12302304AABB9000", IndexOf finds "23" at char 1, but
            // the aligned scan returns 4, where the rest "04AABB9000" is 2 + 4 * 2 chars.
            for (int i = 0; i + 4 <= data.Length; i += 2)
            {
                if (!data.Substring(i, 2).Equals("23"))
                {
                    continue;
                }
                string rest = data.Substring(i + 2);
                string first = rest.Substring(0, 2);
                // lenStart skips an 81, 82 or 83 marker, and lenChars is the width of the length
                // itself, matching the cases in ParseExpandedResponse.
                int lenStart = (first == "81" || first == "82" || first == "83") ? 2 : 0;
                int lenChars = first == "82" ? 4 : first == "83" ? 6 : 2;
                int len;
                if (rest.Length >= lenStart + lenChars
                    && int.TryParse(rest.Substring(lenStart, lenChars), NumberStyles.HexNumber, null, out len)
                    && rest.Length == len * 2 + lenStart + lenChars)
                {
                    return i;
                }
            }
            // Reached only when no aligned match fits. The position returned then has not passed
            // the length test, so ParseExpandedResponse's own length checks decide the outcome.
            return data.IndexOf("23");
        }
    }
}
