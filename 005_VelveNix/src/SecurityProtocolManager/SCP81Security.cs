/*
 * Runs an SCP81 session with a smart card. A trigger built from the SCP81 configuration goes out
 * as an SCP80 secured packet, and the card's proactive commands are then fetched and answered
 * until an Open Channel arrives. A HandshakeProcess is then started over that channel. Once
 * EstablishSession has set handShakeObj, TransmitCommand with wrapping sends commands as
 * application data through it, and UnWrappResponseData strips the HTTP framing from replies.
 * CloseSession sends an encrypted 204 response plus a close notify, then clears the shared
 * Constants application data.
 */
using GALVENIX.IO.SmartCard.DataTypes;
using GALVENIX.IO.SmartCard.Facades;
using VelveNix.AlgoManager;
using VelveNix.CommandsManager;
using VelveNix.Common;
using VelveNix.Enums;
using VelveNix.Exceptions;
using VelveNix.Models;
using VelveNix.Models.Configurations;
using VelveNix.SecurityProtocolManager.SCP81SupportedClasses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace VelveNix.SecurityProtocolManager
{
    /// <summary>
    /// This class implements SCP81 Security Protocol verification process.
    /// </summary>
    class SCP81Security : ISecurityProtocolManager
    {
        #region Private Members

        /// <summary>
        /// Card link; unwrapped commands go straight to it, and it is handed to the handshake for
        /// every envelope.
        /// </summary>
        private ISmartCardIO cardIo;
        /// <summary>
        /// SCP81 settings that drive the trigger TLVs, the SCP80 wrapper, the command data format
        /// and the handshake keys.
        /// </summary>
        private SCP81 configuration;
        /// <summary>
        /// Scratch string shared by the TLV builders; each builder writes it before reading it, so
        /// its value between calls carries no meaning.
        /// </summary>
        string temp;
        /// <summary>
        /// Buffer size read from the card's buffer size TLV in VerifyOpenChannelCommand and passed
        /// to HandshakeProcess; being static, the last value stored by any instance is the one
        /// used.
        /// </summary>
        public static int bufferSize;
        /// <summary>
        /// Counts bearer description and buffer size TLVs seen; EstablishSession resets it, and the
        /// Open Channel reply is only built when it equals 2.
        /// </summary>
        private int mandatoryTlvsCount;
        /// <summary>
        /// Created in EstablishSession; WrapAPDUCommand with wrapping and CloseSession both send
        /// through it, so they need a session established first.
        /// </summary>
        private HandshakeProcess handShakeObj;
        /// <summary>
        /// Card response to the last terminal response sent by CloseSession; stays null until a
        /// close completes.
        /// </summary>
        public ApduResponse closeResponse = null;
        #endregion
        /// <summary>
        /// Raised with the clear command text each time a command is wrapped, before it is packaged
        /// and sent.
        /// </summary>
        public event EventHandler<GenericEventArgs<string>> CustomMessageSent;

        private void RaiseCustomMessageSent(GenericEventArgs<string> e)
        {
            CustomMessageSent?.Invoke(this, e);
        }
        //Variables to store the Open Channel Command TLVs
        string bearerDesTlv = string.Empty;
        /// <summary>
        /// Both hold TLVs copied as-is from the card's Open Channel command so they can be echoed
        /// back in the terminal response.
        /// </summary>
        string bufferSizeTlv = string.Empty;

        /// <summary>
        /// SCP81Security Constructor
        /// </summary>
        /// <param name="cardIo">Instance of CardIO class</param>
        /// <param name="aid">TAR</param>
        /// <param name="configuration">SCP81 Configuration</param>
        public SCP81Security(ISmartCardIO cardIo, string aid, SCP81 configuration)
        {
            // No card traffic happens here; the session starts only when EstablishSession is
            // called.
            this.cardIo = cardIo;
            this.configuration = configuration;
        }

        /// <summary>
        /// Open secure channel using secure packet
        /// </summary>
        /// <returns>boolean value</returns>
        public bool EstablishSession()
        {
            // Reset so TLVs counted in an earlier attempt cannot satisfy the count check in this
            // one.
            mandatoryTlvsCount = 0;
            ApduResponse response = null;
            // Runs the trigger and Open Channel exchange; it returns the last command it sent, and
            // response is updated by reference to the card's answer to that command.
            ApduCommand command = sendAdministrativeSessionCommand(ref response);

            // A 91xx status means the card has a proactive command pending; Sw2 gives its length
            // for the FETCH. Without it the handshake is never started and the method returns
            // false.
            if (response.Sw1_Equals(0x91))
            {
                // Sw2 sets the FETCH length, e.g. 9112 fetches 0x12 bytes.
                command = CommandBuilder.GetFetchCommand(response.Sw2);
                response = TransmitCommand(command);

                // The handshake uses the PSK key, the buffer size stored while checking Open
                // Channel, the channel ID and the allowed cipher suites, and starts from the
                // fetched proactive command.
                handShakeObj = new HandshakeProcess(configuration.PSKTLSKey, bufferSize, configuration.ChannelID, configuration.CipherSuites);
                handShakeObj.StartHandshakeProcess(response, cardIo);

            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// SCP81 Security Protocol Command transmit implementation
        /// </summary>
        /// <param name="command">ApduCommand object</param>
        /// <param name="isWrappingRequired">False for Basic channel and true for logical channels</param>
        /// <returns>ApduResponse</returns>
        public ApduResponse TransmitCommand(ApduCommand command, bool isWrappingRequired = false)
        {
            // Wrapping defaults to off, so internal FETCH and terminal response commands go
            // straight to the card.
            return WrapAPDUCommand(command, isWrappingRequired);
        }

        /// <summary>
        /// To Wrap APDU Command using BIP
        /// </summary>
        /// <param name="command">APDU command</param>
        /// <returns>Card response</returns>
        private ApduResponse WrapAPDUCommand(ApduCommand command, bool isWrappingRequired = false)
        {
            string clearCommand;
            // Unwrapped commands return here, so the packaging below and handShakeObj are only
            // needed when wrapping.
            if (!isWrappingRequired)
            {
                return cardIo.SendApdu(command);
            }
            else
            {
                if (configuration.CommandDataFormat == CommandDataFormat.Expanded || configuration.CommandDataFormat == CommandDataFormat.Expanded_Indefinite)
                {
                    // In the expanded formats the APDU text is used as is; a command whose INS is
                    // F2 also gets a trailing 00 byte.
                    clearCommand = command.ToString() + (command.Ins.Equals(0xF2) ? "00" : string.Empty);
                }
                else
                {
                    // The compact format uses the text produced by GetResponseToBeAdded instead.
                    clearCommand = CommonUtility.GetResponseToBeAdded(command.ToString());
                }

                // The format maps to a mode string: Expanded to DEFINITE, Expanded_Indefinite to
                // INDEFINITE, anything else to COMPACT.
                clearCommand = CommonUtility.ConvertInExpandedFormat(clearCommand, configuration.CommandDataFormat == CommandDataFormat.Expanded ? "DEFINITE" : configuration.CommandDataFormat == CommandDataFormat.Expanded_Indefinite ? "INDEFINITE" : "COMPACT");
            }

            ApduResponse response;
            try
            {
                Utility ObjUtility = new Utility();
                // The classification of the raw command text travels with the target application
                // AID into the application data packet.
                string identifyingCommandRfm = ObjUtility.IdentificationOfRamOrRfmType(command.ToString());

                var dataPacket = Constants.AppsDataForServer.SendApplicationData(clearCommand, identifyingCommandRfm, configuration.TargetApplicationAID);
                if (isWrappingRequired)
                    RaiseCustomMessageSent(new GenericEventArgs<string>(";Clear Command : " + clearCommand));

                // Any failure while packaging or sending is replaced by a generic
                // VelveNixException, so the inner exception detail is lost.
                response = handShakeObj.SendDataAvailableEnvelope(dataPacket, cardIo);
            }
            catch (Exception)
            {
                throw new VelveNixException("Data sending failed");
            }

            return response;
        }

        /// <summary>
        /// This method is used to unwrap the HTTP Response data
        /// using https algorithm applying logic
        /// </summary>
        /// <param name="dataToBeUnWrapped">Data to be un wrapped</param>
        /// <returns>Un wrapped data</returns>
        public string UnWrappResponseData(string dataToBeUnWrapped)
        {
            string substringToBeSearched = string.Empty;
            string clearData = string.Empty;
            int startNext = 0;

            // Chunked transfer is detected by converting the whole hex string to ASCII and looking
            // for CHUNKED anywhere, in any case.
            bool isChunked = HexStringConverter.ConvertHexStringToASCII(dataToBeUnWrapped).ToUpper().Contains("CHUNKED");

            // 0D0A0D0A is the hex form of the blank line that ends HTTP headers; without it the
            // method returns an empty string.
            if (dataToBeUnWrapped.Contains("0D0A0D0A"))
            {
                substringToBeSearched = dataToBeUnWrapped;

                //Removing HTTP Header
                if (substringToBeSearched.Contains("0D0A0D0A"))
                {
                    if (isChunked)
                    {
                        // For chunked bodies the chunk size line is skipped too: the search
                        // resumes 8 characters past the header end and the start lands 4
                        // characters past the next 0D0A, just before the chunk data.
                        startNext = substringToBeSearched.IndexOf("0D0A", substringToBeSearched.IndexOf("0D0A0D0A") + 8) + 4;
                    }
                    else
                    {
                        startNext = substringToBeSearched.IndexOf("0D0A0D0A") + 8;
                    }
                }
                substringToBeSearched = substringToBeSearched.Substring(startNext);

                // A body ending in the final zero-length chunk (hex of CRLF, 0, CRLF, CRLF) has
                // that trailer removed.
                if(substringToBeSearched.EndsWith("0D0A300D0A0D0A"))
                {
                    substringToBeSearched = substringToBeSearched.Replace("0D0A300D0A0D0A", string.Empty);
                }

                // The body is parsed in the same data format that is used to wrap commands.
                if (configuration.CommandDataFormat == CommandDataFormat.Expanded || configuration.CommandDataFormat == CommandDataFormat.Expanded_Indefinite)
                {
                    clearData = ExtractExpandedData(substringToBeSearched);
                }
                else
                {
                    clearData = ExtractCompactData(substringToBeSearched);
                }
            }
            return clearData;
        }
        /// <summary>
        /// This method extracts data from combined data
        /// </summary>
        /// <param name="combinedData"></param>
        /// <returns></returns>
        string ExtractExpandedData(string combinedData)
        {
            string clearData = string.Empty;
            // Returns the value of the first TLV tagged 23, skipping its length field by form:
            // after 81 the value starts at character 6, after 82 at 8, otherwise at 4. For
            // example, 2303AABBCC gives AABBCC. Returns an empty string when no such TLV exists.
            foreach (var response in CommonUtility.ProactiveCommand_Parser(combinedData))
            {
                if (response.Substring(0, 2).Equals("23"))
                {
                    switch (response.Substring(2, 2))
                    {
                        case "81":
                            clearData = response.Substring(6, response.Length - 6);
                            break;
                        case "82":
                            clearData = response.Substring(8, response.Length - 8);
                            break;
                        default:
                            clearData = response.Substring(4, response.Length - 4);
                            break;
                    }
                    // Only the first tag 23 TLV is used; later ones are ignored.
                    break;
                }
            }

            return clearData;
        }
        /// <summary>
        /// This method extracts data from combined data
        /// </summary>
        /// <param name="combinedData"></param>
        /// <returns></returns>
        string ExtractCompactData(string combinedData)
        {
            string responseData = string.Empty;
            string temp;
            // The two bytes after the first byte move to the end: 0A9000112233 gives temp 9000 and
            // the result 1122339000. Exactly six characters yield just those two bytes, and
            // shorter input yields an empty string.
            if (combinedData.Length > 6)
            {
                temp = combinedData.Substring(2, 4);
                responseData = combinedData.Substring(6) + temp;
            }
            else if (combinedData.Length == 6)
            {
                responseData = combinedData.Substring(2, 4);
            }

            return responseData;
        }

        /// <summary>
        /// Close Secure channel using secure packet
        /// </summary>
        /// <returns>boolean value</returns>
        public bool CloseSession()
        {
            try
            {
                //When application Data is null
                if (Constants.AppsDataForServer == null)
                {
                    // The finally block still runs here, so the client-side data is cleared as
                    // well.
                    return false;
                }

                Utility ObjUtility = new Utility();
                // The HTTP 204 header is framed as an Application Data record and signed; the 0100
                // close notify body is framed and signed the same way.
                var httpHeader = ObjUtility.GetHttpHeader("204 No Content", "", "", "");
                httpHeader = ObjUtility.PrepareCommands(httpHeader, "Application Data");
                httpHeader = Constants.AppsDataForServer.ApplyDigitalSignature(httpHeader);

                var closeNotifyMessage = ObjUtility.PrepareCommands("0100", "Close Notify");
                closeNotifyMessage = Constants.AppsDataForServer.ApplyDigitalSignature(closeNotifyMessage);

                if (Constants.AppsDataForServer != null)
                {
                    ApduResponse resp;
                    ApduCommand command;

                    // Encryption only happens when an algorithm is set; otherwise the signed
                    // records are sent as they are.
                    if (!string.IsNullOrEmpty(Constants.algoToBeApply))
                    {
                        // Cipher suite IDs 008C and 00AE use AES with 16-byte blocks; any other
                        // suite uses triple DES with 8-byte blocks.
                        if (Constants.CipherSuiteHex == "008C" || Constants.CipherSuiteHex == "00AE")
                        {
                            string padding = AES.GetPadding(httpHeader);
                            // Padding is added by hand because encryption runs with
                            // PaddingMode.None. TLS 1.1 and 1.2 also put the current IV in front
                            // as an explicit first block, TLS 1.0 does not, and any other version
                            // string leaves the data unchanged before encryption.
                            if (Constants.TlsVersionString == "TLS_1_0")
                            {
                                httpHeader = httpHeader + padding;
                            }
                            else if (Constants.TlsVersionString == "TLS_1_1" || Constants.TlsVersionString == "TLS_1_2")
                            {
                                httpHeader = ApplicationData.current_ServerIv + httpHeader + padding;
                            }

                            string encryptedHttpHeader = HexStringConverter.FromByteArray(AES.Encrypt(HexStringConverter.ToByteArray(ApplicationData.serverWriteKey), HexStringConverter.ToByteArray(ApplicationData.current_ServerIv), HexStringConverter.ToByteArray(httpHeader), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None));

                            httpHeader = encryptedHttpHeader;
                            // The last 32 hex characters (one AES block) of the ciphertext become
                            // the IV for the close notify, carrying the CBC chain across both
                            // records.
                            ApplicationData.current_ServerIv = encryptedHttpHeader.Substring(encryptedHttpHeader.Length - 32);

                            padding = AES.GetPadding(closeNotifyMessage);
                            if (Constants.TlsVersionString == "TLS_1_0")
                            {
                                closeNotifyMessage = closeNotifyMessage + padding;
                            }
                            else if (Constants.TlsVersionString == "TLS_1_1" || Constants.TlsVersionString == "TLS_1_2")
                            {
                                closeNotifyMessage = ApplicationData.current_ServerIv + closeNotifyMessage + padding;
                            }
                            closeNotifyMessage = HexStringConverter.FromByteArray(AES.Encrypt(HexStringConverter.ToByteArray(ApplicationData.serverWriteKey), HexStringConverter.ToByteArray(ApplicationData.current_ServerIv), HexStringConverter.ToByteArray(closeNotifyMessage), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None));

                        }
                        else
                        {
                            // Mirrors the AES branch with triple DES padding and encryption.
                            string padding = TrippleDES.GetPadding(httpHeader);
                            if (Constants.TlsVersionString == "TLS_1_0")
                            {
                                httpHeader = httpHeader + padding;
                            }
                            else if (Constants.TlsVersionString == "TLS_1_1" || Constants.TlsVersionString == "TLS_1_2")
                            {
                                httpHeader = ApplicationData.current_ServerIv + httpHeader + padding;
                            }

                            string encryptedHttpHeader = HexStringConverter.FromByteArray(TrippleDES.Encrypt(HexStringConverter.ToByteArray(ApplicationData.serverWriteKey), HexStringConverter.ToByteArray(ApplicationData.current_ServerIv), HexStringConverter.ToByteArray(httpHeader), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None));

                            httpHeader = encryptedHttpHeader;
                            // Here the chained IV is the last 16 hex characters, one 8-byte block.
                            ApplicationData.current_ServerIv = encryptedHttpHeader.Substring(encryptedHttpHeader.Length - 16);

                            padding = TrippleDES.GetPadding(closeNotifyMessage);
                            if (Constants.TlsVersionString == "TLS_1_0")
                            {
                                closeNotifyMessage = closeNotifyMessage + padding;
                            }
                            else if (Constants.TlsVersionString == "TLS_1_1" || Constants.TlsVersionString == "TLS_1_2")
                            {
                                closeNotifyMessage = ApplicationData.current_ServerIv + closeNotifyMessage + padding;
                            }

                            closeNotifyMessage = HexStringConverter.FromByteArray(TrippleDES.Encrypt(HexStringConverter.ToByteArray(ApplicationData.serverWriteKey), HexStringConverter.ToByteArray(ApplicationData.current_ServerIv), HexStringConverter.ToByteArray(closeNotifyMessage), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None));

                        }
                    }
                    // The ciphertext, or the plain signed record, is framed again as a record for
                    // sending, and both records go out together in one envelope.
                    httpHeader = ObjUtility.PrepareCommands(httpHeader, "Application Data");

                    closeNotifyMessage = ObjUtility.PrepareCommands(closeNotifyMessage, "Close Notify");

                    resp = handShakeObj.SendDataAvailableEnvelope(httpHeader + closeNotifyMessage, cardIo);

                    // The card's answer to the envelope announces a proactive command. It is
                    // fetched and answered with a terminal response carrying the extra 3701FF
                    // data, then the next one is fetched and answered with a plain terminal
                    // response.
                    command = CommandBuilder.GetFetchCommand(resp.Sw2);
                    resp = TransmitCommand(command);

                    command = CommandBuilder.GetTerminalResponse(HexStringConverter.ToByteArray(resp.ResponseData), "3701FF");
                    resp = TransmitCommand(command);

                    command = CommandBuilder.GetFetchCommand(resp.Sw2);
                    resp = TransmitCommand(command);

                    command = CommandBuilder.GetTerminalResponse(HexStringConverter.ToByteArray(resp.ResponseData));
                    resp = TransmitCommand(command);

                    // Only the card's answer to that last terminal response is kept.
                    closeResponse = resp;
                    return true;
                }
                else
                {
                    //When application Data is null
                    return false;
                }


            }
            catch (Exception)
            {
                // Any failure in encryption or card traffic surfaces as this exception, without
                // the cause.
                throw new VelveNixException("Session close failed.");
            }
            finally
            {
                // Both shared application data objects are cleared on every exit. Wrapped sends
                // read Constants.AppsDataForServer, so they cannot proceed until something sets it
                // again.
                Constants.AppsDataForClient = null;
                Constants.AppsDataForServer = null;

            }
        }

        /// <summary>
        /// Terminates the established session
        /// </summary>
        public void TerminateSession()
        {
            // Only CloseSession ends a session; callers of this method get NotSupportedException.
            throw new NotSupportedException();
        }

        #region Private Methods

        /// <summary>
        /// Send Administrative Session Management Command
        /// </summary>
        /// <returns>Session Response</returns>
        private ApduCommand sendAdministrativeSessionCommand(ref ApduResponse response)
        {
            List<string> proactiveTLVList = new List<string>();
            bool commandToPerform = true;
            bool status = false;
            ApduCommand command = null;
            // The trigger TLVs built from the configuration are sent with wrapping on, through an
            // SCP80 channel that is built from the same configuration.
            string adminSessionTriggeredParams = PrepareAdministrationSessionTriggeringParameters();

            SCP80 scp80ConfigObj = InitializeSCP80();

            SCP80Security objScp80Security = new SCP80Security(cardIo, string.Empty, scp80ConfigObj);

            response = objScp80Security.TransmitCommand(adminSessionTriggeredParams, true);

            if (response == null)
            {
                throw new VelveNixException("Unable to trigger session, No response return from card.");
            }

            //handling of '6200'
            if (response.Sw1Sw2_Equals("6200"))
            {
                // On 6200 a GET RESPONSE with length 0 is sent; a 6Cxx reply makes it repeat with
                // the length given in Sw2.
                response = objScp80Security.TransmitCommand(CommandBuilder.GetResponseCommand(0));
                if (response.Sw1 == 0x6c)
                {
                    response = objScp80Security.TransmitCommand(CommandBuilder.GetResponseCommand(response.Sw2));
                }
                // If more than one byte came back, the last byte is looked up as a PoR status, and
                // any description found aborts the session.
                if (response != null && response.ResponseData.Length > 2)
                {
                   var statusMessage= CardManager.CardManager.GetPorResponseStatusDescription(response.ResponseData.Substring(response.ResponseData.Length - 2).ToUpper());
                    if (!string.IsNullOrEmpty(statusMessage))
                    {
                        throw new VelveNixException("Invalid response data.\nResponse Status Code is: " + statusMessage);
                    }
                }
            }
            // A plain 9000 means the card queued no proactive command, so the session cannot
            // start.
            if (response.Sw1Sw2_Equals("9000"))
            {
                throw new VelveNixException("Unable to trigger session, Card return 9000.");
            }
            else if (response.Sw1_Equals(0x61) || response.Sw1_Equals(0x9f))
            {
                // 61xx and 9Fxx mean Sw2 bytes are waiting for GET RESPONSE; the reply to it must
                // then be 91xx.
                command = CommandBuilder.GetResponseCommand(response.Sw2);
                response = TransmitCommand(command);

                if (!response.Sw1_Equals(0x91))
                {
                    throw new VelveNixException("Unable to trigger session, till card return 9000");
                }
            }

            if (response.Sw1_Equals(0x91))
            {
                // The pending proactive command is fetched so the loop can inspect it.
                command = CommandBuilder.GetFetchCommand(response.Sw2);
                response = TransmitCommand(command);
            }

            // Each pass handles one proactive command. An Open Channel is answered with channel
            // status plus the echoed TLVs, and the loop ends. Any other command gets a plain
            // terminal response, and the loop goes on only while the card keeps answering 91xx.
            while (commandToPerform)
            {
                proactiveTLVList = CommonUtility.ProactiveCommand_Parser(response.ResponseData);

                status = VerifyOpenChannelCommand(proactiveTLVList);

                if (status)
                {
                    // Exactly two mandatory TLVs, bearer description and buffer size, must have
                    // been counted since the session was asked for.
                    if (mandatoryTlvsCount == 2)
                    {
                        mandatoryTlvsCount = 2;
                        Utility obj = new Utility();
                        // The terminal response data is the channel status TLV for the configured
                        // channel ID, followed by the bearer and buffer size TLVs copied from the
                        // card's command.
                        string data = CommonUtility.GetChannelStatusTlv(configuration.ChannelID) + bearerDesTlv + bufferSizeTlv;
                        command = CommandBuilder.GetTerminalResponse(HexStringConverter.ToByteArray(response.ResponseData), data);
                        response = TransmitCommand(command);
                        commandToPerform = false;

                    }
                    else
                    {
                        commandToPerform = false;
                        throw new VelveNixException("Mandatory Tags are missing in open channel");
                    }
                }
                else
                {
                    command = CommandBuilder.GetTerminalResponse(HexStringConverter.ToByteArray(response.ResponseData));
                    response = TransmitCommand(command);

                    if (response.Sw1_Equals(0x91))
                    {
                        command = CommandBuilder.GetFetchCommand(response.Sw2);
                        response = TransmitCommand(command);
                    }
                    else if (!response.Sw1_Equals(0x91))
                    {
                        commandToPerform = false;
                    }

                }
            }
            // The loop ended on 9000 without meeting an Open Channel.
            if (response.Sw1Sw2_Equals("9000") && !status)
            {
                throw new VelveNixException("Invalid command.Expected command is Open Channel!");
            }

            // The caller reads the card's answer through the ref response; this is the last
            // command sent.
            return command;
        }

        /// <summary>
        /// Status becomes true only when a command details TLV (tag 01 or 81) has 40 at characters
        /// 6 and 7, e.g. 810301400300. The loop breaks on the first TLV that leaves status false,
        /// so command details must come first. After it, each bearer description (35/B5) and buffer
        /// size (39/B9) TLV is stored and counted, duplicates included, and the last of each kind
        /// wins.
        /// </summary>
        private bool VerifyOpenChannelCommand(List<string> tlvList)
        {
            string tlvData = string.Empty;
            bool status = false;

            foreach (string tlv in tlvList)
            {
                tlvData = tlv.Substring(0, 2);

                switch (tlvData)
                {
                    case "01":
                    case "81":
                        {
                            if (tlv.Substring(6, 2).Equals("40"))
                            {
                                status = true;

                            }
                        }
                        break;
                    //Open Channel- BearerDesTLV
                    case "35":
                    case "B5":
                        {
                            bearerDesTlv = tlv;
                            mandatoryTlvsCount++;
                            break;
                        }
                    //Open Channel- BufferSizeTLV
                    case "39":
                    case "B9":
                        {
                            bufferSizeTlv = tlv;
                            // The value after the four tag and length characters is read by
                            // HexStringToDecimal; for 39020578 that is 0578.
                            bufferSize = HexStringConverter.HexStringToDecimal(tlv.Substring(4));
                            mandatoryTlvsCount++;
                            break;
                        }
                }

                if (status == false)
                {
                    break;
                }
            }
            return status;
        }

        /// <summary>
        /// Prepares Administration Session Management Triggering Parameters
        /// </summary>
        /// <returns>Prepared Administration Session Management Triggering Parameters</returns>
        private string PrepareAdministrationSessionTriggeringParameters()
        {
            // The four parameter groups are concatenated and wrapped in tag 83 when any exist,
            // then in an outer tag 81. With no parameters the result is an 81 TLV with an empty
            // value.
            string data = string.Empty, commandDetails = string.Empty;
            string connectionParameters = GetConnectionParameters();
            string securityParameters = GetSecurityParameters();
            string retryPolicyParameters = GetRetryPolicyParameters();
            string httpPostParameters = GetHttpPostParameters();
            data = connectionParameters + securityParameters + retryPolicyParameters + httpPostParameters;

            if (data.Length > 0)
            {
                commandDetails = "83" + HexStringConverter.GetLengthAsRequired(data, 1, "WithExpandedLength") + data;
            }
            return "81" + HexStringConverter.GetLengthAsRequired(commandDetails, 1, "WithExpandedLength") + commandDetails;
        }

        /// <summary>
        /// Retrieves Connection Parameters
        /// </summary>
        /// <returns>Connection Parameters</returns>
        private string GetConnectionParameters()
        {
            string connectionParameter = string.Empty;
            string bearerDescriptionTlv = string.Empty;
            string bufferSize = string.Empty;
            string netWorkAccessName = string.Empty;
            string password = string.Empty;
            string userlogin = string.Empty;
            string transportLayerTlv = string.Empty;
            string otherAddress = string.Empty;
            #region Bearer Description

            // A Blank bearer type leaves this TLV out. An enum value not listed in the switch
            // gives no type byte, and the configured parameters follow with spaces removed.
            if (!configuration.BearerDescriptionType.Equals(BearerDescriptionType.Blank))
            {
                string type = "";
                switch (configuration.BearerDescriptionType)
                {
                    case BearerDescriptionType.CSD: type = "01"; break;
                    case BearerDescriptionType.GPRS_UTRAN_EUTRAN: type = "02"; break;
                    case BearerDescriptionType.DefaultBearer: type = "03"; break;
                    case BearerDescriptionType.Local_Link_Technology_Independent: type = "04"; break;
                    case BearerDescriptionType.GPRS_UTRAN_EUTRAN_With_Extended_Parametes: type = "09"; break;
                    case BearerDescriptionType.EUTRAN_Mapped_UTRAN_packet_service: type = "0B"; break;
                }
                string adminSession = type + configuration.BearerDescriptionParameter.Replace(" ", string.Empty);

                bearerDescriptionTlv = "B5" + HexStringConverter.GetLengthAsRequired(adminSession, 1, "WithExpandedLength") + adminSession;
            }
            #endregion

            #region Buffer Size
            if (!string.IsNullOrEmpty(configuration.BufferSize))
            {
                // The length is fixed at 02, so the configured buffer size is expected as exactly
                // two bytes of hex.
                bufferSize = "B902" + configuration.BufferSize.Replace(" ", string.Empty);
            }
            #endregion 

            #region NetWorkAccessName
            if (!string.IsNullOrEmpty(configuration.NetworkAccessName))
            {
                // The name is split on dots and each label is written as its hex length followed
                // by its ASCII in hex; empty labels from doubled, leading or trailing dots are
                // skipped.
                string[] accessNameLabels = configuration.NetworkAccessName.Split('.');

                netWorkAccessName = string.Empty;

                foreach (string label in accessNameLabels)
                {
                    if (!string.IsNullOrEmpty(label))
                    {
                        string labelLength = HexStringConverter.DecimalToHexString(label.Length);

                        string networkAccessNameInHex = HexStringConverter.ASCIIToHexString(label);

                        netWorkAccessName += labelLength + networkAccessNameInHex;
                    }
                }

               netWorkAccessName = netWorkAccessName.Replace(" ", "");
                netWorkAccessName = "C7" + HexStringConverter.GetLengthAsRequired(netWorkAccessName, 1, "WithExpandedLength") + netWorkAccessName;
            }
            #endregion

            #region User login
            if (!string.IsNullOrEmpty(configuration.UserLogin))
            {
                // The login text is hex encoded behind a 04 prefix and wrapped in tag 8D.
                temp = "04" + HexStringConverter.GetHexString(configuration.UserLogin);

                userlogin = "8D" + HexStringConverter.GetLengthAsRequired(temp, 1, "WithExpandedLength") + temp;
            }
            #endregion

            #region User password
            if (!string.IsNullOrEmpty(configuration.Password))
            {
                temp = "04" + HexStringConverter.GetHexString(configuration.Password);

                // Login and password both use tag 8D. Login is placed before password in the
                // concatenation below.
                password = "8D" + HexStringConverter.GetLengthAsRequired(temp, 1, "WithExpandedLength") + temp;
            }
            #endregion

            #region Transport Protocol
            if (!configuration.TransportProtocolType.Equals(TransportProtocolType.Blank))
            {
                // The port text follows the one-byte protocol type under the fixed length 03, so
                // it is expected as two bytes of hex. A protocol value not listed leaves only
                // BC03.
                temp = configuration.PortNumber.Replace(" ", string.Empty);
                switch (configuration.TransportProtocolType)
                {
                    case TransportProtocolType.UDP_UICC_Client_Mode_Remote_Connection: transportLayerTlv = "01" + temp; break;
                    case TransportProtocolType.TCP_UICC_Client_Mode_Remote_Connection: transportLayerTlv = "02" + temp; break;
                    case TransportProtocolType.TCP_UICC_Server_Mode: transportLayerTlv = "03" + temp; break;
                    case TransportProtocolType.UDP_UICC_Client_Mode_Local_Connection: transportLayerTlv = "04" + temp; break;
                    case TransportProtocolType.TCP_UICC_Client_Mode_Local_Connection: transportLayerTlv = "05" + temp; break;
                    case TransportProtocolType.Direct_Communication_Channel: transportLayerTlv = "06" + temp; break;
                }
                transportLayerTlv = "BC03" + transportLayerTlv;
            }
            #endregion

            #region Other IP Addresses
            if (!configuration.IPType.Equals(IPType.Blank))
            {
                switch (configuration.IPType)
                {
                    // The address text is used as given, after a 21 or 57 prefix, inside tag BE.
                    case IPType.Ipv4: otherAddress = "21" + configuration.IpAddress; break;
                    case IPType.Ipv6: otherAddress = "57" + configuration.IpAddress; break;
                }
                otherAddress = "BE" + HexStringConverter.GetLengthAsRequired(otherAddress, 1, "WithExpandedLength") + otherAddress;
            }
            #endregion


            // Sub-TLVs are placed in this fixed order and wrapped in tag 84 only when at least one
            // exists.
            temp = bearerDescriptionTlv + bufferSize + netWorkAccessName + userlogin + password + transportLayerTlv + otherAddress;

            if (temp.Length > 0)
            {
                connectionParameter = "84" + HexStringConverter.GetLengthAsRequired(temp, 1, "WithExpandedLength") + temp;
            }

            return connectionParameter;
        }

        /// <summary>
        /// Retrieves Security Parameters
        /// </summary>
        /// <returns>Security Parameters</returns>
        private string GetSecurityParameters()
        {
            #region Declaration
            string securityParameter = string.Empty;
            string psKIdentity = string.Empty;
            string connectionPointerKeyIdentifer = string.Empty;
            #endregion

            #region PSK Identity

            if (!string.IsNullOrEmpty(configuration.PSKIdentity))
            {
                // The PSK identity is hex text with spaces removed, given only a length prefix and
                // no tag of its own.
                psKIdentity = HexStringConverter.GetLengthAsRequired(configuration.PSKIdentity.Replace(" ", ""), 1, "WithCoiceOfLength") + configuration.PSKIdentity.Replace(" ", "");
            }
            #endregion

            #region Connection Pointer Key Identifer
            if (!string.IsNullOrEmpty(configuration.KeyVersion))
            {
                // The key version follows the identity behind a 02 prefix.
                connectionPointerKeyIdentifer = "02" + configuration.KeyVersion;
            }
            #endregion

            temp = psKIdentity + connectionPointerKeyIdentifer.Replace(" ", "");

            if (temp.Length > 0)
            {
                // Tag 85 wraps them only when either is set; an empty result leaves the group out
                // of the trigger.
                securityParameter = "85" + HexStringConverter.GetLengthAsRequired(temp, 1, "WithCoiceOfLength") + temp;
            }

            return securityParameter;
        }

        /// <summary>
        /// Retrieves retry policy parameters
        /// </summary>
        /// <returns>Retry Policy Parameters</returns>
        private string GetRetryPolicyParameters()
        {
            string retryPolocyTagType = string.Empty;
            //Note: Retry Policy Parameters are conditional parameters and are not applicable in V2.1
            return retryPolocyTagType;
        }

        /// <summary>
        /// Retrieves Http Post Parameters
        /// </summary>
        /// <returns>Http Post Parameters</returns>
        private string GetHttpPostParameters()
        {
            #region Declaration
            string httpPostParameters = string.Empty;
            string hostName = string.Empty;
            string identification = string.Empty;
            string postUri = string.Empty;
            #endregion

            #region Host Name

            if (!String.IsNullOrEmpty(configuration.AdminHost))
            {
                // Host name and URI are converted from text to hex, while the agent ID is taken as
                // hex already, with spaces stripped.
                temp = HexStringConverter.GetHexString(configuration.AdminHost);
                hostName = "8A" + HexStringConverter.GetLengthAsRequired(temp, 1, "WithCoiceOfLength") + temp;
            }
            #endregion

            #region Identification
            if (!String.IsNullOrEmpty(configuration.AgentID))
            {
                identification = "8B" + HexStringConverter.GetLengthAsRequired(configuration.AgentID.Replace(" ", ""), 1, "WithCoiceOfLength") + configuration.AgentID.Replace(" ", "");
            }
            #endregion

            #region Post URI
            if (!string.IsNullOrEmpty(configuration.AdminURI))
            {
                temp = HexStringConverter.GetHexString(configuration.AdminURI);
                postUri = "8C" + HexStringConverter.GetLengthAsRequired(temp, 1, "WithCoiceOfLength") + temp;
            }
            #endregion

            temp = hostName + identification + postUri;
            if (temp.Length > 0)
            {
                // Tags 8A, 8B and 8C sit inside tag 89, which is left out when all three are
                // empty.
                httpPostParameters = "89" + HexStringConverter.GetLengthAsRequired(temp, 1, "WithCoiceOfLength") + temp;
            }
            return httpPostParameters;
        }

        /// <summary>
        /// Initializes SCP80 Object
        /// </summary>
        /// <returns></returns>
        private SCP80 InitializeSCP80()
        {
            // Each SCP80 setting is copied from the SCP81 configuration, so the trigger is secured
            // with the keys, counters and data format configured here.
            SCP80 scp80Obj = new SCP80()
            {
                CounterMode = configuration.CounterMode,
                PORStatus = configuration.PORStatus,
                PORSecurity = configuration.PORSecurity,
                PORResponseMessageTypeDeliver = configuration.PORResponseMessageTypeDeliver,
                PORResponseMessageType = configuration.PORResponseMessageType,
                CipherMode = configuration.CipherMode,
                KICAlgoMode = configuration.KICAlgoMode,
                KICAlgoKeyIndex = configuration.KICAlgoKeyIndex,
                IntegrityMode = configuration.IntegrityMode,
                KIDAlgoMode = configuration.KIDAlgoMode,
                KIDAlgokeyIndex = configuration.KIDAlgokeyIndex,
                MACLengthMode = configuration.MACLengthMode,
                CRCMode = configuration.CRCMode,
                KeyLengthKIC = configuration.KeyLengthKIC,
                KeyLengthKID = configuration.KeyLengthKID,
                KeyKIC = configuration.KeyKIC,
                KeyKID = configuration.KeyKID,
                TAR = configuration.TAR,
                TxtKICLength = configuration.TxtKICLength,
                TxtKIDLength = configuration.TxtKIDLength,

                SPI = configuration.SPI,
                KIC = configuration.KIC,
                KID = configuration.KID,
                CommandDataFormat =  configuration.CommandDataFormat
            };
            return scp80Obj;
        }

        #endregion
    }
}
