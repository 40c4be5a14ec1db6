/*
 * Parses and builds the TLS-PSK handshake that is carried inside SEND DATA proactive commands,
 * plus the HTTP framing around application data. ValidateClientToServerCommands extracts the
 * channel data from a card response and checks client hello, client key exchange, change cipher
 * spec and finished records in turn. While doing so it stores each message and writes the
 * negotiated TLS version and cipher suite into Constants. PrepareCommands builds the server
 * records from those stored fields, so client hello must be validated before server hello is
 * built. Its "Handsahke" case concatenates the stored messages for the finished computation.
 * Client and server random values are static so ApplicationData can read them when deriving keys;
 * other helpers classify input APDUs as RFM or RAM, drive FETCH and TERMINAL RESPONSE loops, and
 * build the hex HTTP header.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Security.Cryptography;
using VelveNix.Common;
using VelveNix.AlgoManager;
using VelveNix.Exceptions;
using GALVENIX.IO.SmartCard.DataTypes;
using GALVENIX.IO.SmartCard.Facades;
using VelveNix.CommandsManager;
using VelveNix.Service;

namespace VelveNix.SecurityProtocolManager.SCP81SupportedClasses
{
    internal class Utility
    {
        private static Random random = new Random();
        /// <summary>
        /// Pre-shared key handed to every ApplicationData created here; only the two-argument
        /// constructor sets it.
        /// </summary>
        private string pskTlsKey;
        /// <summary>
        /// Configured suites in preference order; compareCyperSuite takes the first checked one
        /// that the client also offers.
        /// </summary>
        private ObservableCollection<CipherSuite> selectedCipherSuites;

        /// <summary>
        /// Static so ApplicationData's constructor can read them: the client value comes from
        /// client hello, the server value is generated by PrepareCommands "Server Hello".
        /// </summary>
        public static string clientRandomNo = String.Empty;
        public static string serverRandomNo = String.Empty;
        /// <summary>
        /// Set by GetHttpHeader; the value "RFM" selects the command-data content type, anything
        /// else the card-content one.
        /// </summary>
        public static string cmdTypeInInputData = String.Empty;
        /// <summary>
        /// Byte count taken from a channel data length TLV by VeifyOtherCommands when a type-42
        /// command was seen.
        /// </summary>
        public int lengthInRecieveCommand;
        /// <summary>
        /// Reset at the start of each validation; when true, PrepareCommands echoes the client's
        /// change cipher spec record instead of building one.
        /// </summary>
        public bool isChangeChiperSpecPresent;
        public bool isClientFinishedPresent = false;

        #region Parameters for Serialization/ deserialization of TLS client hello
        /// <summary>
        /// Fields of the last parsed client hello, as hex strings; server hello echoes
        /// compressionMethod and the extension fields back.
        /// </summary>
        public string tlsMsgLength = string.Empty;
        public string handshakeType = string.Empty;
        public string handshakeMsgLength = string.Empty;
        private string tlsVersion2 = string.Empty;
        public string sessionIdLength = string.Empty;
        public string sessionId = string.Empty;
        public string compressionMethod = string.Empty;
        public string extensionMsgLength = string.Empty;
        public string extentionType = string.Empty;
        public string extensionDataLength = string.Empty;
        public string extensionData = string.Empty;
        public string compressionLength = string.Empty;
        #endregion

        #region Handshake Message parameters
        /// <summary>
        /// Handshake messages from the type byte onward, without record headers, concatenated in
        /// this order by PrepareCommands "Handsahke"; clientFinishedData holds 16 bytes (32 hex
        /// chars).
        /// </summary>
        public string clientHelloData = string.Empty;
        public string serverHelloData = string.Empty;
        public string serverHelloDoneData = string.Empty;
        public string clientKeyExchangeData = string.Empty;
        public string clientFinishedData = string.Empty;
        public string changeChiperSpec = string.Empty;
        #endregion

        private string communicationWay = string.Empty;
        /// <summary>
        /// Suite IDs (4 hex chars) offered in the last client hello, mapped to names.
        /// </summary>
        private Hashtable chiperSuiteList = new Hashtable();
        /// <summary>
        /// Set when a SEND DATA command (type 43) appears in the fetch loop of VeifyOtherCommands;
        /// never reset here.
        /// </summary>
        public bool isRalsalioCard = false;
        #region constructors
        /// <summary>
        /// Leaves pskTlsKey and selectedCipherSuites null, so such an instance suits the framing
        /// helpers but not client hello or finished validation.
        /// </summary>
        public Utility()
        { }

        public Utility(string pskTlsKey, ObservableCollection<CipherSuite> selectedCipherSuites)
        {
            this.pskTlsKey = pskTlsKey;
            this.selectedCipherSuites = selectedCipherSuites;
        }
        #endregion

        /// <summary>
        /// This Utility method will Identify the type of card (RAM/RFM).
        /// </summary>
        /// <param name="inputData"></param>
        /// <returns></returns>
        public string IdentificationOfRamOrRfmType(string inputData)
        {
            // The first APDU fixes the mode: INS F2 or A4 with P1 00 means RFM and any other P1
            // means RAM, while any other INS means RAM only if it is listed in ramCommands. Each
            // later APDU is classified the same way and recorded when it differs.
            string rfmOrRam = string.Empty;
            string cardType = string.Empty;
            List<string> mixedCommandList = new List<string>();
            int cmdCount = 0;

            // INS bytes treated as RAM commands; the INS sits at hex offset 2 and P1 at offset 4
            // of each APDU.
            string[] ramCommands = new string[] { "E4", "CA", "CB", "E6", "E8", "70", "D8", "F0", "E2", 
                "50", "82", "7A", "78", "84", "88", "22", "2A", "C2" };

            foreach (string command in CommonUtility.APDU_Parser(inputData))
            {
                cmdCount++;
                if (string.IsNullOrEmpty(rfmOrRam))  //verify the first command.
                {
                    if ((command.Substring(2, 2).Equals("F2")) || (command.Substring(2, 2).Equals("A4")))
                    {
                        if (command.Substring(4, 2).Equals("00"))
                        { rfmOrRam = "RFM"; }
                        else
                        { rfmOrRam = "RAM"; }
                    }
                    else //Identify RAM Commands from its INS.
                    {
                        // rfmOrRam is set to RFM on every pass and kept as RAM only on a match, so
                        // an unlisted INS leaves RFM.
                        for (int i = 0; i < ramCommands.Length; i++)
                        {
                            rfmOrRam = "RFM";
                            if (command.Substring(2, 2).Equals(ramCommands[i]))
                            {
                                rfmOrRam = "RAM";
                                break;
                            }
                        }
                    }
                }
                else  //verify rest of commands like 1st command
                {
                    // A later APDU whose INS is neither F2 nor A4 nor listed is never reported,
                    // whatever the mode.
                    cardType = "RFM";
                    if ((command.Substring(2, 2).Equals("F2")) || (command.Substring(2, 2).Equals("A4")))
                    {
                        if (command.Substring(4, 2).Equals("00"))
                        { cardType = "RFM"; }
                        else { cardType = "RAM"; }
                        if (!rfmOrRam.Equals(cardType))
                        { mixedCommandList.Add("Command number: " + cmdCount + " & Command is: " + command); }
                    }
                    else
                    {
                        for (int i = 0; i < ramCommands.Length; i++)
                        {
                            if (command.Substring(2, 2).Equals(ramCommands[i]))
                            {
                                cardType = "RAM";
                                if (!rfmOrRam.Equals(cardType))
                                { mixedCommandList.Add("Command number: " + cmdCount + " & Command is: " + command); }
                            }
                        }
                    }
                }
            }
            // Any mismatch produces one error listing each offending APDU by its 1-based position,
            // and the method returns null instead of a mode.
            if (mixedCommandList.Count > 0)
            {
                string msg = string.Empty;
                foreach (string item in mixedCommandList)
                {
                    msg += item + "\n";
                }
                ServiceLocator.ShowError("Input data is mixup of RFM and RAM commands. Kindly provide valid data.\n"
                                             + "Mismatched command(s) are:\n" + msg, null);
                rfmOrRam = null;
            }
            // Input with no APDUs returns an empty string, not null.
            return rfmOrRam;
        }

        /// <summary>
        /// This method will verify the Proactive commands which may be appear in the card should execute.
        /// </summary>
        /// <param name="response"></param>
        /// <param name="cardIo"></param>
        /// <param name="isCheckRecieveCommand"></param>
        public ApduResponse VeifyOtherCommands(ApduResponse response, ISmartCardIO cardIo, bool isCheckRecieveCommand)
        {
            bool isReceiveCommand = false;
            string cmd = string.Empty;
            bool isProCommandPresent = false;
           
            // SW1 91 means a proactive command is pending, with SW2 giving its length for the
            // FETCH.
            while (response.Sw1_Equals(0x91))
            {
                ApduCommand fetchCommand = CommandBuilder.GetFetchCommand(response.Sw2);
                response = cardIo.SendApdu(fetchCommand);
                // Within a command details TLV (tag, length, number, type), the type byte is at
                // hex offset 6; tag 01 and 81 are both accepted.
                foreach (string attribute in CommonUtility.ProactiveCommand_Parser(response.ResponseData))
                {
                    cmd = attribute.Trim().Substring(0, 2);
                    switch (cmd)
                    {
                        case "01":
                        case "81":
                            if (attribute.Substring(6, 2).Equals("27")) //Timer management.
                            {
                                // Timer management, poll interval and polling off are answered
                                // with a terminal response, whose status then drives the next loop
                                // test.
                                response = SendTerminalResponse(response, cardIo);
                                isProCommandPresent = true;
                            }
                            else if (attribute.Substring(6, 2).Equals("03")) //Poll interval.
                            {
                                response = SendTerminalResponse(response, cardIo);
                                isProCommandPresent = true;
                            }
                            else if (attribute.Substring(6, 2).Equals("04")) //Polling off.
                            {
                                response = SendTerminalResponse(response, cardIo, "");
                                isProCommandPresent = true;
                            }
                            else if (attribute.Substring(6, 2).Equals("43")) //Send data for Ralsalio card.
                            {
                                // SEND DATA gets no terminal response here, so the fetched command
                                // stays as the returned response for the caller.
                                isRalsalioCard = true;
                            }
                            else { isProCommandPresent = true; }
                            break;
                    }
                    // After a command is answered or an unlisted type is seen, the rest of that
                    // fetched data is skipped; the flag is never cleared, so later fetches also
                    // stop at their first TLV.
                    if (isProCommandPresent) { break; }
                }
            }

            // Only a 37/B7 TLV that comes after a type-42 command details TLV sets the length; its
            // length value sits at hex offset 4, e.g. B70180 gives 128.
            if (isCheckRecieveCommand)
            {
                foreach (string attribute in CommonUtility.ProactiveCommand_Parser(response.ResponseData))
                {
                    cmd = attribute.Trim().Substring(0, 2);
                    switch (cmd)
                    {
                        case "01":
                        case "81":
                            if (attribute.Substring(6, 2).Equals("42"))
                            {
                                isReceiveCommand = true;
                            }
                            break;
                        case "37":
                        case "B7":
                            if (isReceiveCommand)
                            {
                                lengthInRecieveCommand = HexStringConverter.HexStringToDecimal(attribute.Substring(4, 2));
                            }
                            break;
                    }
                }
            }            
            return response;
        }

        /// <summary>
        /// This method will validate the Client to server commands. If the commands are invalid then an exception
        /// is thrown.
        /// </summary>
        /// <param name="response"></param>
        /// <param name="commandType"></param>
        public void ValidateClientToServerCommands(ApduResponse response, string commandType)
        {
            // Direction passed to any ApplicationData created during the finished check.
            communicationWay = "ClientToServer";
            bool isChannelDataPresent = false;
            string proactiveCommandType = string.Empty;
            string allDataCombined = string.Empty;
            int count = 0;
            isChangeChiperSpecPresent = false;
            isClientFinishedPresent = false;

            // Each parsed TLV overwrites allDataCombined, so the channel data must be the last TLV
            // for the record parsing below to receive it.
            foreach (string attribute in CommonUtility.ProactiveCommand_Parser(response.ResponseData))
            {
                allDataCombined = attribute;
                proactiveCommandType = attribute.Trim().Substring(0, 2);
                switch (proactiveCommandType)
                {
                    case "01":
                    case "81":
                        // A command details TLV whose type is not 43 rejects the whole response.
                        if (!attribute.Substring(6, 2).Equals("43"))
                        { throw new VelveNixException("Invalid command present. Expected command is 'SEND DATA'!"); }
                        break;
                    case "36":
                    case "B6":
                        // A length byte 81 (long form for lengths above 127) makes the TLV header
                        // 6 hex chars instead of 4.
                        isChannelDataPresent = true;
                        ///Remove initial part of command i.e. 'Command number along with command type'.
                        ///So that starting point of character string will have channel Data.
                        allDataCombined = allDataCombined.Substring(2, 2).Equals("81") ?
                                           allDataCombined.Substring(6) :
                                           allDataCombined.Substring(4);
                        break;
                }
            }
            if (isChannelDataPresent)
            {
                // Processes records until the data is used up; commandType is reassigned inside
                // the switch, so key exchange, change cipher spec and finished can all arrive in
                // one SEND DATA.
                while (!allDataCombined.Equals(""))
                {
                    switch (commandType)
                    {
                        #region 1.Client Hello Verify
                        case "Client Hello":
                            // Record type 16 is a TLS handshake record.
                            if (!(allDataCombined.Substring(0, 2).Equals("16")))
                            { throw new VelveNixException("Handshake Protocol is not present in this command!"); }
                            allDataCombined = allDataCombined.Substring(2);
                            // The record-layer version is checked first. The handshake body's
                            // version is then checked and becomes the negotiated version.
                            Constants.TlsVersionHex = allDataCombined.Substring(0, 4);
                            VerifyTlsVersion();
                            //Early start =5 (2 for rec.type/tag + 4 for tlsVersion)
                            //Late start = rec.type/tag + TLS Version(5) + CipherSuite Length(4) + CipherSuite letter 
                            //(length*2)+ CompressionMethod(2) + extentionMsgLength(4) + extentionType(4) +
                            //extentionDataLength(4) + extentiondata(19) + Change Cypher spec(4).
                            allDataCombined = allDataCombined.Substring(4);
                            // Two-byte record length, stored but not used to bound the parse.
                            tlsMsgLength = allDataCombined.Substring(0, 4);
                            allDataCombined = allDataCombined.Substring(4);
                            handshakeType = allDataCombined.Substring(0, 2);
                            if (!handshakeType.Equals(GetHandshakeType("Client Hello")))
                            { throw new VelveNixException("Client Hello is not present in this command!"); }
                            // Kept from the handshake type byte onward as the first part of the
                            // finished computation.
                            clientHelloData = allDataCombined;
                            allDataCombined = allDataCombined.Substring(2);
                            // The handshake length takes three bytes, so 6 hex chars.
                            handshakeMsgLength = allDataCombined.Substring(0, 6);
                            allDataCombined = allDataCombined.Substring(6);
                            tlsVersion2 = allDataCombined.Substring(0, 4);
                            // The version inside the hello body replaces the record-layer version
                            // and is the one used for the session.
                            Constants.TlsVersionHex = tlsVersion2;
                            VerifyTlsVersion();
                            allDataCombined = allDataCombined.Substring(4);
                            // The 32-byte client random (64 hex chars) is stored statically for
                            // key derivation.
                            clientRandomNo = allDataCombined.Substring(0, 64);
                            allDataCombined = allDataCombined.Substring(64);
                            sessionIdLength = allDataCombined.Substring(0, 2);
                            allDataCombined = allDataCombined.Substring(2);
                            // The session ID length is in bytes, so it is doubled for hex chars,
                            // e.g. 20 gives 32 bytes and 64 chars, and 00 gives an empty ID.
                            sessionId = allDataCombined.Substring(0, Convert.ToInt32(sessionIdLength, 16) * 2);
                            allDataCombined = allDataCombined.Substring(Convert.ToInt32(sessionIdLength, 16) * 2);
                            // Cipher suite list length in bytes, e.g. 0004 means 8 hex chars, i.e.
                            // two suites.
                            int temp = HexStringConverter.HexStringToDecimal(allDataCombined.Substring(0, 4));
                            allDataCombined = allDataCombined.Substring(4);

                            GetChiperSuiteList(allDataCombined.Substring(0, temp * 2));
                            allDataCombined = allDataCombined.Substring(temp * 2);
                            // Exactly one compression method is consumed: one length byte and one
                            // method byte.
                            compressionLength = allDataCombined.Substring(0, 2);
                            allDataCombined = allDataCombined.Substring(2);
                            compressionMethod = allDataCombined.Substring(0, 2);
                            allDataCombined = allDataCombined.Substring(2);
                            // Extensions are optional; only the first extension's type and length
                            // are split out, and extensionData keeps everything after them.
                            if (allDataCombined.Length > 0)
                            {
                                extensionMsgLength = allDataCombined.Substring(0, 4);
                                allDataCombined = allDataCombined.Substring(4);
                                extentionType = allDataCombined.Substring(0, 4);
                                allDataCombined = allDataCombined.Substring(4);
                                extensionDataLength = allDataCombined.Substring(0, 4);
                                allDataCombined = allDataCombined.Substring(4);
                                extensionData = allDataCombined;
                            }
                            else
                            { extensionMsgLength = extentionType = extensionDataLength = extensionData = string.Empty; }
                            allDataCombined = "";
                            // Picks the suite and sets algorithm and block size; the two SHA-256
                            // suites are then refused unless the negotiated version is TLS 1.2.
                            Constants.CipherSuiteHex = compareCyperSuite(selectedCipherSuites, chiperSuiteList);
                            SetVariablesAccordingToAppliedAlgo();
                            if (((Constants.CipherSuiteString == "TLS_PSK_WITH_NULL_SHA256") ||
                                (Constants.CipherSuiteString == "TLS_PSK_WITH_AES_128_CBC_SHA256")) && Constants.TlsVersionString != "TLS_1_2") 
                            { throw new VelveNixException("Invalid cipher suite selected in the configuration."); }
                            break;
                        #endregion
                        #region 2.Client Key Exchange, 3.Client Change Chiper Spec, 4.Client Finished        
                        case "Client Key Exchange":
                            // Offset 10 skips the 5-byte record header (type, version, length).
                            // The record length at hex 6 to 9 sets how much is stored, e.g. 0012
                            // means 18 bytes, so 36 hex chars are stored and the next record
                            // starts at offset 46.
                            count = 10;
                            if (!allDataCombined.Substring(count, 2).Equals(GetHandshakeType("Client Key Exchange")))
                            { throw new VelveNixException("Client Key Exchange is not present in this command!"); }
                            int length = HexStringConverter.HexStringToDecimal(allDataCombined.Substring(count - 4, 4));
                            clientKeyExchangeData = allDataCombined.Substring(count, length * 2);
                            allDataCombined = allDataCombined.Substring(count + length * 2);
                            if (allDataCombined.Length > 0)
                            {
                                // Record type 14 is change cipher spec; any other following record
                                // is taken as finished.
                                if (allDataCombined.Substring(0, 2).Equals("14"))
                                { commandType = "Client Change Chiper Spec"; }
                                else
                                { commandType = "Client Finished"; }
                            }
                            else
                            { allDataCombined = ""; }
                            break;
                        case "Client Change Chiper Spec":
                            count = 0;
                            // A change cipher spec record is 6 bytes (type, version, length 0001,
                            // value 01), hence 12 hex chars and the value check at hex offset 10.
                            changeChiperSpec = allDataCombined.Substring(count, 12);
                            allDataCombined = allDataCombined.Substring(12);
                            if (!changeChiperSpec.Substring(count, 2).Equals("14"))
                            { throw new VelveNixException("Change Chiper Spec Protocol is not present in this command!"); }
                            if (!changeChiperSpec.Substring(10, 2).Equals("01"))
                            { throw new VelveNixException("Change Chiper Spec tag is not present in this command!"); }
                            if (allDataCombined.Length <= 0)
                            { allDataCombined = ""; }
                            else
                            { commandType = "Client Finished"; }
                            isChangeChiperSpecPresent = true;
                            break;
                        case "Client Finished":
                            #region Verify Client Finished 
                            if (!string.IsNullOrEmpty(Constants.algoToBeApply))
                            {
                                // Constructing ApplicationData derives the keys and sets the
                                // static clientWriteKey and clientIv that the decryption below
                                // reads.
                                ApplicationData appData = new ApplicationData(communicationWay, pskTlsKey);
                                // Skips the 5-byte record header to reach the ciphertext.
                                string inputMsg = allDataCombined.Substring(10);
                                string decyptMsg = "";
                                if ((Constants.CipherSuiteHex == "008C") || (Constants.CipherSuiteHex == "00AE"))
                                {
                                    decyptMsg = HexStringConverter.FromByteArray(AES.Decrypt(HexStringConverter.ToByteArray(ApplicationData.clientWriteKey, HexStringConverter.HexSeparator.None),
                                                                                 HexStringConverter.ToByteArray(ApplicationData.clientIv, HexStringConverter.HexSeparator.None),
                                                                                 HexStringConverter.ToByteArray(inputMsg, HexStringConverter.HexSeparator.None),
                                                                                 System.Security.Cryptography.CipherMode.CBC,
                                                                                 System.Security.Cryptography.PaddingMode.None), HexStringConverter.HexSeparator.None);
                                    // The last ciphertext block becomes the client IV for the next
                                    // record.
                                    ApplicationData.current_ClientIv = inputMsg.Substring(inputMsg.Length - 32);
                                }
                                else // 3DES
                                {
                                    decyptMsg = HexStringConverter.FromByteArray(TrippleDES.Decrypt(HexStringConverter.ToByteArray(ApplicationData.clientWriteKey, HexStringConverter.HexSeparator.None),
                                                                                                        HexStringConverter.ToByteArray(ApplicationData.clientIv, HexStringConverter.HexSeparator.None),
                                                                                                        HexStringConverter.ToByteArray(inputMsg, HexStringConverter.HexSeparator.None),
                                                                                                        System.Security.Cryptography.CipherMode.CBC,
                                                                                                        System.Security.Cryptography.PaddingMode.None), HexStringConverter.HexSeparator.None);
                                    ApplicationData.current_ClientIv = inputMsg.Substring(inputMsg.Length - 16);
                                }
                                // Expected plaintext start: a handshake record header of length
                                // 0010 (16 bytes), then finished type 14 and body length 00000C
                                // (12 bytes of verify data), since 4 + 12 = 16.
                                string tlsVersion = "16" + Constants.TlsVersionHex + "00" + "10" + "14" + "00" + "00" + "0C";
                                // The case label is spelled "Handsahke" and must match
                                // PrepareCommands exactly; the result concatenates the stored
                                // handshake messages.
                                string shandShakeMsg = PrepareCommands(string.Empty, "Handsahke");
                                string wantClientsFinishedPart = appData.GetFinshedMsg(shandShakeMsg, tlsVersion);
                                // The decrypted text still carries MAC and padding after the
                                // finished message, so a containment test is used instead of
                                // equality.
                                if (!decyptMsg.Contains(wantClientsFinishedPart))
                                { throw new VelveNixException("Client Finished Msg verification failed!"); }
                                clientFinishedData = wantClientsFinishedPart.Substring(0,32);
                                allDataCombined = "";
                            }
                            else
                            {
                                // Without encryption one ApplicationData is created and reused
                                // through Constants.AppsDataForClient.
                                if (Constants.AppsDataForClient == null)
                                { Constants.AppsDataForClient = new ApplicationData(communicationWay, pskTlsKey); }
                                string inputMsg = allDataCombined.Substring(10);
                                string tlsVersion = "16" + Constants.TlsVersionHex + "00" + "10" + "14" + "00" + "00" + "0C";
                                string handshakeMsg = PrepareCommands(string.Empty, "Handsahke");
                                Constants.AppsDataForClient.GetPrf(handshakeMsg);
                                string wantClientsFinishedPart = Constants.AppsDataForClient.GetFinshedMsg(handshakeMsg, tlsVersion);
                                // With a NULL suite the record body after the header must equal
                                // the expected finished string exactly.
                                if (!inputMsg.Equals(wantClientsFinishedPart))
                                { throw new VelveNixException("Client Finished Msg verification failed!"); }
                                clientFinishedData = allDataCombined.Substring(10, 32);
                                allDataCombined = "";
                            }
                            isClientFinishedPresent = true;
                            break;
                            #endregion
                        #endregion
                    }
                }
            }
            else
            { throw new VelveNixException("Channel Data TLV is missing in SEND DATA command!"); }
        }

         /// <summary>
        /// Verifies cipher suite selected from the settings window and Cipher suite sent by the client during 
        /// subsequent secure commands from card.
        /// </summary>
        /// <param name="lstAvailableCypherSuite"></param>
        /// <param name="hsTblCardGivenCypherSuite"></param>
        /// <returns></returns>
        private string compareCyperSuite(ObservableCollection<CipherSuite> lstAvailableCypherSuite, Hashtable hsTblCardGivenCypherSuite)
        {
            // Walks the configured list in order, so the first checked suite that the client
            // offered wins regardless of the client's order; throws when none match.
            string destCyperSuite = string.Empty;
            for (int i = 0; i < lstAvailableCypherSuite.Count; i++)
            {
                if (lstAvailableCypherSuite[i].Check_Status)
                {
                    if (hsTblCardGivenCypherSuite.Contains(lstAvailableCypherSuite[i].CipherSuite_ID))
                    {
                        destCyperSuite = lstAvailableCypherSuite[i].CipherSuite_ID.ToString();
                        break;
                    }
                }
            }
            if (destCyperSuite.Equals(string.Empty))
            { throw new VelveNixException("Selected Chiper Suite from setting window does not matched with the Chiper suite present in Client Hello!"); }
            return destCyperSuite;
        }

        /// <summary>
        /// Fetches Chiper Suite IDs from Client Hello and stores them with their names in the hashtable.
        /// </summary>
        /// <param name="chiperSuiteData"></param>
        private void GetChiperSuiteList(string chiperSuiteData)
        {
            string chiperSuiteName = string.Empty;
            string chiperSuiteNumber = string.Empty;
            // Cleared so each client hello starts fresh. An ID missing from the switch keeps the
            // previous name (empty for the first) but is still added, and a repeated ID makes
            // Hashtable.Add throw.
            chiperSuiteList.Clear();                     //clear Chiper Suite list.
            while (chiperSuiteData.Length > 0)
            {
                chiperSuiteNumber = chiperSuiteData.Substring(0, 4);
                switch (chiperSuiteNumber)
                {
                    case "002C":
                        chiperSuiteName = "TLS_PSK_WITH_NULL_SHA";
                        break;
                    case "008B":
                        chiperSuiteName = "TLS_PSK_WITH_3DES_EDE_CBC_SHA";
                        break;
                    case "008C":
                        chiperSuiteName = "TLS_PSK_WITH_AES_128_CBC_SHA";
                        break;
                    case "00AE":
                        chiperSuiteName = "TLS_PSK_WITH_AES_128_CBC_SHA256";
                        break;
                    case "00B0":
                        chiperSuiteName = "TLS_PSK_WITH_NULL_SHA256";
                        break;
                }
                chiperSuiteList.Add(chiperSuiteData.Substring(0, 4), chiperSuiteName);
                chiperSuiteData = chiperSuiteData.Substring(4);
            }
        }

        /// <summary>
        /// Sets the algorithm, block length and cipher suite name according to the negotiated cipher suite.
        /// </summary>
        public void SetVariablesAccordingToAppliedAlgo()
        {
            // Reset to null first so the NULL suites leave algoToBeApply empty, which the record
            // code reads as no encryption; an unlisted ID leaves blockLength and CipherSuiteString
            // unchanged.
            Constants.algoToBeApply = null;
            switch (Constants.CipherSuiteHex)
            {
                case "002C":
                    Constants.blockLength = 0;
                    Constants.CipherSuiteString = "TLS_PSK_WITH_NULL_SHA";
                    break;
                case "00B0":
                    Constants.blockLength = 0;
                    Constants.CipherSuiteString = "TLS_PSK_WITH_NULL_SHA256";
                    break;
                case "008B":
                    Constants.algoToBeApply = "3DES";
                    Constants.blockLength = 8;
                    Constants.CipherSuiteString = "TLS_PSK_WITH_3DES_EDE_CBC_SHA";
                    break;
                case "008C":
                    Constants.algoToBeApply = "AES";
                    Constants.blockLength = 16;
                    Constants.CipherSuiteString = "TLS_PSK_WITH_AES_128_CBC_SHA";
                    break;
                case "00AE":
                    Constants.algoToBeApply = "AES";
                    Constants.blockLength = 16;
                    Constants.CipherSuiteString = "TLS_PSK_WITH_AES_128_CBC_SHA256";
                    break;
            }
        }

        /// <summary>
        /// <remarks> Adding packet and block length together.It depend upon chiperset. </remarks>
        /// </summary>
        /// <returns></returns>
        public int GetCipherSuiteMACLength()
        {            
            // Lengths are in hex chars: 40 for a 20-byte SHA-1 MAC, 64 for a 32-byte SHA-256 MAC;
            // any other suite gives 0.
            int macLength = 0;
            switch (Constants.CipherSuiteHex)
                {
                    case "002C": //TLS_PSK_WITH_NULL_SHA
                        macLength = 40;
                        break;
                    case "00B0": //TLS_PSK_WITH_NULL_SHA256
                        macLength = 64;
                        break;
                    case "008C": //TLS_PSK_WITH_AES_128_CBC_SHA
                        macLength = 40;
                        break;
                    case "00AE": //TLS_PSK_WITH_AES_128_CBC_SHA256
                        macLength = 64;
                        break;
                    case "008B": //TLS_PSK_WITH_3DES_EDE_CBC_SHA
                        macLength = 40;
                        break;
                }
                return macLength;
        }

        /// <summary>
        /// This Methos will prepare commands to be sent in Server's response message.
        /// </summary>
        /// <param name="dataToBeEncrpt"></param>
        /// <param name="commnadType"></param>
        /// <returns></returns>
        public string PrepareCommands(string dataToBeEncrpt, string commnadType)
        {
            string command = string.Empty;
            switch (commnadType)
            {
                #region TLS HandShake
                case "Server Hello":
                    // A fixed 4-byte prefix plus 56 random hex chars gives the 32-byte server
                    // random; it is stored statically for key derivation.
                    serverRandomNo = "5BCDB4B8" + CommonUtility.GetRandomNumber(56); //28
                    // 20 hex is 32 bytes, matching the 64-hex-char session ID generated next.
                    sessionIdLength = "20";
                    sessionId = CommonUtility.GetRandomNumber(64); //32
                    string extentions = string.Empty;
                    extentions = extensionMsgLength + extentionType + extensionDataLength + extensionData;
                    // Body order is version, random, session ID, chosen suite, compression method,
                    // then the extensions echoed from client hello.
                    string dataToBeHashed = Constants.TlsVersionHex + serverRandomNo + sessionIdLength + sessionId
                                            + Constants.CipherSuiteHex + compressionMethod + extentions;
                    // Handshake type 02 plus a 3-byte length plus body; stored for the finished
                    // computation, then wrapped in a record header with a 2-byte length.
                    string serverHelloHash = GetHandshakeType("Server Hello") +
                                             HexStringConverter.GetLengthAsRequired(dataToBeHashed, 3, "WithCoiceOfLength") +
                                             dataToBeHashed;
                    serverHelloData = serverHelloHash;
                    command = "16" + Constants.TlsVersionHex +
                        HexStringConverter.GetLengthAsRequired(serverHelloHash, 2, "WithCoiceOfLength") +
                        serverHelloHash;
                    break;
                case "Server Hello Done":
                    serverHelloDoneData = GetHandshakeType("Server Hello Done") + "000000";
                    // Record length 0004 covers the 1-byte type and the 3-byte zero length.
                    command = "16" + Constants.TlsVersionHex + "0004" + GetHandshakeType("Server Hello Done") + "000000";
                    break;
                case "Handsahke":
                    // Concatenation order follows the handshake order and must not change, since
                    // the finished values are computed over it.
                    command = clientHelloData + serverHelloData + serverHelloDoneData + clientKeyExchangeData + clientFinishedData;
                    break;
                case "Server Change Chiper Spec":
                    // Echoes the client's own change cipher spec record if one was seen, otherwise
                    // builds type 14, version, length 0001 and value 01.
                    if (isChangeChiperSpecPresent)
                    { command = changeChiperSpec; }
                    else
                    { command = "14" + Constants.TlsVersionHex + "000101"; }
                    break;
                case "Server Finished":
                    // dataToBeEncrpt must already hold the finished body; only the record header
                    // is added.
                    command = "16" + Constants.TlsVersionHex +
                        HexStringConverter.GetLengthAsRequired(dataToBeEncrpt, 2, "WithCoiceOfLength") +
                        dataToBeEncrpt;
                    break;
                #endregion
                #region Application Data
                case "Application Data":
                    // Record type 17 is application data; ApplicationData calls this both before
                    // and after MAC and encryption.
                    command = "17" + Constants.TlsVersionHex +
                        HexStringConverter.GetLengthAsRequired(dataToBeEncrpt, 2, "WithCoiceOfLength") +
                        dataToBeEncrpt;
                    break;
                #endregion
                #region Close Alert
                case "Close Notify":
                    // Record type 15 is an alert record.
                    command = "15" + Constants.TlsVersionHex +
                        HexStringConverter.GetLengthAsRequired(dataToBeEncrpt, 2, "WithCoiceOfLength") +
                        dataToBeEncrpt;
                    break;
                #endregion
            }
            // An unknown command type returns an empty string.
            return command;
        }

        #region HTTP Header Conversion
        /// <summary>
        /// This Utility mothod will return HTTP Header in hex string and convert it into string in C# method.
        /// </summary>
        /// <param name="statusCode"></param>
        /// <param name="dataToBeTransfer"></param>
        /// <param name="commandType"></param>
        /// <param name="targetApplicationAID"></param>
        /// <returns></returns>
        public string GetHttpHeader(string statusCode, string dataToBeTransfer, string commandType, string targetApplicationAID = "")
        {
            string command = string.Empty;
            string lengthInStringFormat = string.Empty;
            string length = string.Empty;
            // The static field records the type so later code can read which content type was
            // used.
            cmdTypeInInputData = commandType;
            string aid = targetApplicationAID.Replace(" ", "");
            // Status line and protocol header are hex-encoded ASCII, with 0D0A as CRLF between
            // header lines.
            string expectedResponse = HexStringConverter.GetHexString("HTTP/1.1 " + statusCode) + "0D0A"
                                      + HexStringConverter.GetHexString("X-Admin-Protocol: globalplatform-remote-admin/1.0");
            //If condition has created because server needed HTTP Response comprises "Content-Length" not present.
            if (statusCode.Equals("204 No Content"))
            {
                // 204 responses end the header with a blank line and carry no body or length.
                expectedResponse = expectedResponse + "0D0A0D0A";
            }
            else
            {
                expectedResponse = expectedResponse + "0D0A"
                + HexStringConverter.GetHexString("X-Admin-Next-URI: /server/adminagent?cmd=1");
                if (cmdTypeInInputData.Equals("RFM"))
                {
                    expectedResponse = expectedResponse + "0D0A"
                    + HexStringConverter.GetHexString("Content-Type: application/vnd.etsi.scp.command-data;version=1.0")
                    + "0D0A";
                }
                else
                {
                    expectedResponse = expectedResponse + "0D0A"
                        + HexStringConverter.GetHexString("Content-Type: application/vnd.globalplatform.card-content-mgt;version=1.0")
                        + "0D0A";
                }
                // expected response will depend upon the content length. 
                lengthInStringFormat = (HexStringConverter.GetLengthAsInt(dataToBeTransfer) + 0).ToString();
                // Each decimal digit d becomes hex "3d", its ASCII code, e.g. a length of 300
                // becomes "333030".
                while (lengthInStringFormat.Length != 0)
                {
                    length = length + "3" + lengthInStringFormat.Substring(0, 1);
                    lengthInStringFormat = lengthInStringFormat.Substring(1);
                }
                if (!string.IsNullOrEmpty(aid))
                {
                    // The AID is split after its first 10 hex chars (5 bytes); an AID shorter than
                    // that makes Substring throw.
                    command = "X-Admin-Targeted-Application: //aid/" + aid.Substring(0, 10) + "/" + aid.Substring(10);
                    command = HexStringConverter.GetHexString(command) + "0D0A";
                }
                // Header order ends with the targeted application line, then the content length, a
                // blank line and the already-hex payload.
                expectedResponse = expectedResponse + command +
                "436F6E74656E742D4C656E6774683A20" + length + "0D0A0D0A" + dataToBeTransfer;
            }  
            return expectedResponse;
        }

        public string GetHandshakeType(string handshakeType)
        {
            // Unknown names are returned unchanged.
            switch (handshakeType)
            {
                case "Client Hello":
                    handshakeType = "01";
                    break;
                case "Server Hello":
                    handshakeType = "02";
                    break;
                case "Client Key Exchange":
                    handshakeType = "10";
                    break;
                case "Server Hello Done":
                    handshakeType = "0E";
                    break;
                case "Server Finished":
                    handshakeType = "14";
                    break;
                case "Application Data":
                    handshakeType = "17";
                    break;
            }
            return handshakeType;
        }
        #endregion

        #region Common Utility Functions
         /// <summary>
        /// This method is sending Additional Terminal response to the card along with normal response.
        /// Sent when proactive commands are recieved.
        /// </summary>
        /// <param name="response"></param>
        /// <param name="cardIo"></param>
        /// <param name="trData"></param>
        /// <returns></returns>
        public ApduResponse SendTerminalResponse(ApduResponse response, ISmartCardIO cardIo, string trData = "")
        {
            string checkpayload = response.ResponseData;
            // Reads the command type byte of the command details: at hex offset 12 when the outer
            // length byte is 81, otherwise at offset 10.
            checkpayload = checkpayload.Substring(2, 2).Equals("81") ? checkpayload.Substring(12, 2) : checkpayload.Substring(10, 2);
            if (checkpayload.Equals("43"))
            {
                // For SEND DATA, any caller-supplied trData is replaced by the fixed 3701FF.
                trData = "3701FF";
            }
            ApduCommand tr = CommandBuilder.GetTerminalResponse(HexStringConverter.ToByteArray
                (response.ResponseData, HexStringConverter.HexSeparator.None),trData);
            return cardIo.SendApdu(tr);
        }

        /// <summary>
        /// This method is created to handle multiple Fetch commands. And this method will invoke sendTrminalResponse also.
        /// Read all temporary files till 9000. PRD-7 Core communication between Host and Card is not managed during the 
        /// target of load/delete command. So, we are reading all reponse which are coming with Fetch and Terminal response 
        /// till 91xx is not coming.
        /// </summary>
        /// <param name="response"></param>
        /// <param name="cardIo"></param>
        /// <param name="trData"></param>
        /// <returns></returns>
        public ApduResponse FetchTill9000(ApduResponse response, ISmartCardIO cardIo, string trData)
        {
            // The first FETCH uses SW2 of the incoming response as its length; each fetched
            // command is answered with the same trData until SW1 is no longer 91.
            bool isFetchCommanded = true;
            string ss = "";

            while (isFetchCommanded)
            {
                ApduCommand fetchCommand = CommandBuilder.GetFetchCommand(response.Sw2);
                response = cardIo.SendApdu(fetchCommand);
                ss += response.ResponseData;
                response = SendTerminalResponse(response, cardIo, trData);
                if (!response.Sw1_Equals(0x91))
                { isFetchCommanded = false; }
            }
            return response;
        }

        /// <summary>
        /// This method is mainly responsible for verifying version of TLS in first command during card authentication.
        /// </summary>
        public void VerifyTlsVersion()
        {
            // Client hello calls this for both the record version and the body version, so both
            // must be 0301, 0302 or 0303, or an exception is thrown.
            switch (Constants.TlsVersionHex)
            {
                case "0301":
                    Constants.TlsVersionString = "TLS_1_0";
                    break;
                case "0302":
                    Constants.TlsVersionString = "TLS_1_1";
                    break;
                case "0303":
                    Constants.TlsVersionString = "TLS_1_2";
                    break;
                default:
                    throw new VelveNixException("Invalid TLS version is present in this command.");
            }
        }
        #endregion
    }
}
