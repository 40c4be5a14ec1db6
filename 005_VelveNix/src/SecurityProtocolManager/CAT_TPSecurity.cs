/*
 * Runs an over-the-air admin session with a smart card over a CAT_TP link, carried inside
 * proactive Receive Data and Send Data exchanges, with this side acting as the terminal.
 * EstablishSession starts the session through an SCP80Security instance and accepts the card's
 * Open Channel. It then parses the card's first CAT_TP PDU into instance fields (flags, ports,
 * sequence and acknowledgement numbers, window) and answers it. TransmitCommand with wrapping
 * secures an APDU with the OTA_ settings and sends it as a checksummed CAT_TP data PDU in answer
 * to the card's Receive Data. It then reads the card's reply from its Send Data and unwraps it.
 * CloseSession sends a closing header and answers proactive commands until Close Channel; because
 * the header fields, fetchResponse and the SCP80 counter are shared mutable state, calls must
 * follow that order on one instance.
 */
namespace VelveNix.SecurityProtocolManager
{
    using System;
    using System.Collections.Generic;
    using System.Security.Cryptography;

    using GALVENIX.IO.SmartCard.DataTypes;
    using GALVENIX.IO.SmartCard.Facades;

    using VelveNix.AlgoManager;
    using VelveNix.Common;
    using VelveNix.CommandsManager;
    using VelveNix.Enums;
    using VelveNix.Exceptions;
    using VelveNix.Models.Configurations;
    using VelveNix.ViewModel;
    using System.Globalization;
    using VelveNix.SecurityProtocolManager.SCP81SupportedClasses;

    /// <summary>
    /// Implements ISecurityProtocolManager; one instance holds one session's state, and nothing in
    /// it locks, so concurrent calls would interleave the shared header fields and fetchResponse.
    /// </summary>
    internal class CAT_TPSecurity : ISecurityProtocolManager
    {
        #region Variables

        /// <summary>
        /// Card link for every raw APDU; a wrapped send still ends in a series of plain SendApdu
        /// calls through TransmitCommand.
        /// </summary>
        private ISmartCardIO cardIo;
        /// <summary>
        /// Holds both the outer SCP80 settings, which InitializeSCP80 copies, and the OTA_ settings
        /// used for the secured packet sent inside the CAT_TP link.
        /// </summary>
        private CATTP configuration;

        /// <summary>
        /// Byte count taken from the buffer size TLV of the card's Open Channel in
        /// VerifyOpenChannelCommand; SendDataAvailableEnvelope hands out at most this many bytes
        /// per envelope round.
        /// </summary>
        public int bufferSize;
        /// <summary>
        /// Counts bearer description and buffer size TLVs seen after Open Channel; reset only at
        /// the start of EstablishSession and must be exactly 2 for the session to go on.
        /// </summary>
        private int mandatoryTlvsCount = 0;
        private Utility util = new Utility();

        /// <summary>
        /// Bearer description and buffer size TLVs copied whole from the card's Open Channel and
        /// echoed unchanged in the terminal response that accepts the channel.
        /// </summary>
        private string bearerDesTlv = string.Empty;
        private string bufferSizeTlv = string.Empty;

        private string _FullOtaScript = string.Empty;

        /// <summary>
        /// Passed to the data-available envelope built in SendDataAvailableEnvelope.
        /// </summary>
        ChannelID channelID;

        /// <summary>
        /// SCP80 counter, loaded as hex from the view model in EstablishSession, raised by one per
        /// data-available envelope up to Constants.COUNTER_MAXIMUM_VALUE, written as ten hex digits
        /// into each secured header and stored back after every wrapped send.
        /// </summary>
        private long Counter;

        /// <summary>
        /// Set in GetSecureDataAfterWrapping when the finished secured packet is longer than 108
        /// bytes.
        /// </summary>
        private bool isDataConcatenated;
        private string totalPackets = string.Empty;
        private string currentPacketNo = string.Empty;

        /// <summary>
        /// Hex fields of the last secured packet; GetSecureDataAfterWrapping clears chlValue and
        /// cplValue at its start and overwrites rcccdsField only in the RC and CC integrity modes.
        /// </summary>
        string chlValue = string.Empty;
        string cplValue = string.Empty;
        string rcccdsField = string.Empty;

        /// <summary>
        /// Byte lengths chosen by SetAllSecuritiesMode: 4 or 8 for the MAC, 2 or 4 for the CRC.
        /// </summary>
        int macLenValue = 0;
        int crcByteValue = 0;
        
        /// <summary>
        /// Security choices refreshed from the OTA_ configuration by SetAllSecuritiesMode before
        /// each wrap and unwrap.
        /// </summary>
        IntegrityMode requiredIntegrityMode = IntegrityMode.NoSecurity;
        bool isDataCyphered = false;
        bool isPorDataCyphered = false;
        bool isPorRequired = false;

        /// <summary>
        /// Kept as fields rather than locals because helpers such as
        /// ExecuteTerminalResponse_FetchResponse and CheckCommandResponse read fetchResponse and
        /// replace it in place.
        /// </summary>
        ApduResponse sendDataResponse = null;
        ApduCommand envolopeDataAvailable = null;
        ApduResponse envolopeDataAvailableResponse = null;
        ApduResponse fetchResponse = null;

        List<string> concateMsgsList = new List<string>();

        //CAT_TP
        string synData = "";
        /// <summary>
        /// CAT_TP header fields held as hex strings without spaces, read from the card's PDUs and
        /// joined again to build replies: synData is 3 bytes, headerLen 1 byte and the rest 2 bytes
        /// each, while max_PDU_Size, max_SDU_Size and identifData go only into the session-opening
        /// reply and identifData takes whatever is left of a parsed PDU.
        /// </summary>
        string headerLen = "";
        string sourcePort = "";
        string destinationPort = "";
        string dataLength = "";
        string seqNumber = "";
        string ackNumber = "";
        string windowSize = "";
        string checksum = "";
        string max_PDU_Size = "";
        string max_SDU_Size = "";
        string identifData = "";

        #endregion

        #region Public Events

        /// <summary>
        /// Raised with short status text such as Session Closed, and with each message forwarded
        /// from the SCP80 instance that triggers the session.
        /// </summary>
        public event EventHandler<GenericEventArgs<string>> CustomMessageSent;

        #endregion

        #region Raise Events

        private void RaiseCustomMessageSent(GenericEventArgs<string> e)
        {
            if (CustomMessageSent != null)
                CustomMessageSent(this, e);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Class constructor. Sets the smart card object for internal usage.
        /// </summary>
        /// <param name="cardIo">ISmartcardIO object</param>
        public CAT_TPSecurity(ISmartCardIO cardIo, string aid, CATTP configuration)
        {
            // No card traffic happens here; EstablishSession must succeed before CloseSession or a
            // wrapped TransmitCommand, since both build on the header fields it fills.
            this.cardIo = cardIo;
            this.configuration = configuration;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sends the closing CAT_TP header and answers proactive commands until the card issues
        /// Close Channel. Returns false without card traffic when no session is open or no header
        /// was ever parsed, and true at once when synData already starts with 50.
        /// </summary>
        public bool CloseSession()
        {
            try
            {
                if (!isSessionOpened)
                {
                    return false;
                }

                if (synData == "")
                {
                    return false;
                }

                if (synData.StartsWith("50"))
                {
                    return true;
                }

                // Replaces 40, 48 and 10 in synData with 50, the value the check above treats as
                // already sent. headerLen 13 hex is 19 bytes: synData 3, headerLen 1, two ports 4,
                // data length 2, sequence 2, acknowledgement 2, window 2, checksum 2 and the
                // single flags byte flags1.
                synData = synData.Replace("40", "50").Replace("48", "50").Replace("10", "50");
                headerLen = "13";
                string dataLength1 = "0000";
                string flags1 = "00";

                // The checksum is computed over the header with 0000 in its checksum field, then
                // the same fields are joined again with the result in place. Port fields go
                // destination first, the reverse of the order in which they are read from the
                // card's PDU.
                string fullHeaderData1 = synData + headerLen + destinationPort + sourcePort + dataLength1 + seqNumber + ackNumber + windowSize + "0000" + flags1;

                if (!string.IsNullOrEmpty(fullHeaderData1))
                {
                    var data = Compute_CAT_TP_Checksum(fullHeaderData1);
                    checksum = data;
                }

                dataLength = dataLength1;
                string fullheaderData = "";
                fullheaderData = synData + headerLen + destinationPort + sourcePort + dataLength1 + seqNumber + ackNumber + windowSize + checksum + flags1;

                // Data-available envelope made of a fixed prefix and the PDU length in bytes; the
                // 38 hex characters of the closing header give 19 bytes, written as 13.
                envolopeDataAvailable = new ApduCommand(HexStringConverter.FromByte(ResourceManager.ClassByte) + "C2000010D60E99010982028281B8028100B701" + HexStringConverter.DecimalToHexString(fullheaderData.Length / 2));
                envolopeDataAvailableResponse = TransmitCommand(envolopeDataAvailable);

                if (Counter < Constants.COUNTER_MAXIMUM_VALUE)
                {
                    Counter += 1;
                }

                ApduCommand cmd = null;
                // Only a 91xx status leads to a fetch; otherwise fetchResponse still holds the
                // proactive command from an earlier exchange and is parsed again below.
                if (envolopeDataAvailableResponse.Sw1 == 0x91)
                {
                    cmd = CommandBuilder.GetFetchCommand(envolopeDataAvailableResponse.Sw2);
                    fetchResponse = TransmitCommand(cmd);
                }

                var tlvList = CommonUtility.ProactiveCommand_Parser(fetchResponse.ResponseData);
                CommandType commandType = GetCommandType(tlvList);

                // Answers unrelated proactive commands until Receive Data arrives. More Time also
                // gets a fresh data-available envelope whose length byte reuses headerLen. Close
                // Channel ends the session by throwing, which the outer catch turns into Session
                // close failed.
                while (commandType != CommandType.ReceiveData)
                {
                    cmd = GetTerminalResponseCommand(fetchResponse);
                    cmd = CommandBuilder.GetFetchCommand(TransmitCommand(cmd).Sw2);
                    fetchResponse = TransmitCommand(cmd);

                    tlvList = CommonUtility.ProactiveCommand_Parser(fetchResponse.ResponseData);
                    commandType = GetCommandType(tlvList);

                    if (commandType == CommandType.MoreTime)
                    {
                        envolopeDataAvailable = new ApduCommand(HexStringConverter.FromByte(ResourceManager.ClassByte) + "C2000010D60E99010982028281B8028100B701" + headerLen);
                        envolopeDataAvailableResponse = TransmitCommand(envolopeDataAvailable);

                        if (Counter < Constants.COUNTER_MAXIMUM_VALUE)
                        {
                            Counter += 1;
                        }
                    }
                    else if (commandType == CommandType.CloseChannel)
                    {
                        isSessionOpened = false;
                        RaiseCustomMessageSent(new GenericEventArgs<string>("Session Closed"));
                        throw new VelveNixException("Session Closed.");
                    }
                }

                // Answers Receive Data with the closing PDU: GetTerminalResponseCommand recomputes
                // the checksum from fullHeaderData1, rebuilds the header from the fields and
                // appends flags1 as its data.
                cmd = GetTerminalResponseCommand(fetchResponse, false, fullHeaderData1, flags1);
                cmd = CommandBuilder.GetFetchCommand(TransmitCommand(cmd).Sw2);
                fetchResponse = TransmitCommand(cmd);

                tlvList = CommonUtility.ProactiveCommand_Parser(fetchResponse.ResponseData);
                commandType = GetCommandType(tlvList);

                // Waits for the card's Close Channel; any further Receive Data is answered again
                // with the same closing PDU.
                while (commandType != CommandType.CloseChannel)
                {
                    cmd = GetTerminalResponseCommand(fetchResponse);
                    cmd = CommandBuilder.GetFetchCommand(TransmitCommand(cmd).Sw2);
                    fetchResponse = TransmitCommand(cmd);

                    tlvList = CommonUtility.ProactiveCommand_Parser(fetchResponse.ResponseData);
                    commandType = GetCommandType(tlvList);

                    if (commandType == CommandType.MoreTime)
                    {
                        envolopeDataAvailable = new ApduCommand(HexStringConverter.FromByte(ResourceManager.ClassByte) + "C2000010D60E99010982028281B8028100B701" + headerLen);
                        envolopeDataAvailableResponse = TransmitCommand(envolopeDataAvailable);

                        if (Counter < Constants.COUNTER_MAXIMUM_VALUE)
                        {
                            Counter += 1;
                        }
                    }
                    else if (commandType == CommandType.ReceiveData)
                    {
                        cmd = GetTerminalResponseCommand(fetchResponse, false, fullHeaderData1, flags1);
                        cmd = CommandBuilder.GetFetchCommand(TransmitCommand(cmd).Sw2);
                        fetchResponse = TransmitCommand(cmd);

                        tlvList = CommonUtility.ProactiveCommand_Parser(fetchResponse.ResponseData);
                        commandType = GetCommandType(tlvList);
                    }
                }
                // Close Channel is acknowledged before the session is marked closed and the event
                // raised.
                cmd = GetTerminalResponseCommand(fetchResponse);

                TransmitCommand(cmd);

                isSessionOpened = false;
                RaiseCustomMessageSent(new GenericEventArgs<string>("Session Closed"));
                return true;
            }
            catch (Exception)
            {
                // Every failure in the exchange, including the Session Closed throws above,
                // reaches the caller as this one exception, without the original as inner
                // exception.
                throw new VelveNixException("Session close failed.");
            }
        }

        /// <summary>
        /// Reads the type byte at hex offset 6 of each command details TLV (tag 01 or 81), after
        /// tag, length and command number. The last such TLV wins, and unknown codes or a list
        /// without one give None; for example 8103014300 gives 43, SendData.
        /// </summary>
        private CommandType GetCommandType(List<string> tlvList)
        {
            string tagValue = string.Empty;
            CommandType commandType = CommandType.None;
            foreach (string tlv in tlvList)
            {
                tagValue = tlv.Substring(0, 2);

                if (tagValue == "01" || tagValue == "81")
                {
                    switch (tlv.Substring(6, 2))
                    {
                        case "02":
                            commandType = CommandType.MoreTime;
                            break;
                        case "13":
                            commandType = CommandType.SendSMS;
                            break;
                        case "20":
                            commandType = CommandType.PlayTone;
                            break;
                        case "27":
                            commandType = CommandType.Timer;
                            break;
                        case "40":
                            commandType = CommandType.OpenChannel;
                            break;
                        case "41":
                            commandType = CommandType.CloseChannel;
                            break;
                        case "42":
                            commandType = CommandType.ReceiveData;
                            break;
                        case "43":
                            commandType = CommandType.SendData;
                            break;
                        default:
                            commandType = CommandType.None;
                            break;
                    }
                }
            }
            return commandType;
        }

        /// <summary>
        /// Builds the terminal response for the proactive command in response, with extra data
        /// chosen by its type. Open Channel appends data as given, Send Data appends B701FE,
        /// Receive Data carries a CAT_TP PDU, and all other types get a bare terminal response;
        /// header matters only for Receive Data.
        /// </summary>
        private ApduCommand GetTerminalResponseCommand(ApduResponse response, bool isFromEstablishSession = false, string header = "", string data = "")
        {
            ApduCommand cmd = null;

            var tlvList = CommonUtility.ProactiveCommand_Parser(response.ResponseData);
            var commandType = GetCommandType(tlvList);

            switch (commandType)
            {
                case CommandType.None:
                case CommandType.MoreTime:
                case CommandType.SendSMS:
                case CommandType.PlayTone:
                case CommandType.Timer:
                case CommandType.CloseChannel:
                    cmd = CommandBuilder.GetTerminalResponse(HexStringConverter.ToByteArray(response.ResponseData, HexStringConverter.HexSeparator.None));
                    break;
                case CommandType.OpenChannel:
                    cmd = CommandBuilder.GetTerminalResponse(HexStringConverter.ToByteArray(response.ResponseData, HexStringConverter.HexSeparator.None), data);
                    break;
                case CommandType.ReceiveData:
                    // When header is given, its checksum is computed as passed (most callers pass
                    // 0000 in the checksum field). The PDU actually sent is rebuilt from the
                    // fields with that checksum, and the session-opening form adds max PDU size,
                    // max SDU size and identification data.
                    if (!string.IsNullOrEmpty(header))
                    {

                        var data1 = Compute_CAT_TP_Checksum(header);
                        checksum = data1;

                        if(isFromEstablishSession)
                        {
                            header = synData + headerLen + destinationPort + sourcePort + dataLength + seqNumber + ackNumber + windowSize + checksum + max_PDU_Size + max_SDU_Size + identifData;
                        }
                        else
                        {
                            header = synData + headerLen + destinationPort + sourcePort + dataLength + seqNumber + ackNumber + windowSize + checksum;
                        }
                    }

                    // header plus data goes out in a B6 TLV with an expanded-format length,
                    // followed by B70100; when both are empty nothing is added to the bare
                    // terminal response.
                    string prepareDataForSend = header + data;
                    if (prepareDataForSend.Length > 0)
                    {
                        prepareDataForSend = "B6" + HexStringConverter.GetLengthAsRequired(prepareDataForSend, 1, HexStringConverter.HexLengthFormat.WithExpandedLength) + prepareDataForSend;
                        prepareDataForSend = prepareDataForSend + "B70100";
                    }

                    cmd = CommandBuilder.GetTerminalResponse(HexStringConverter.ToByteArray(response.ResponseData, HexStringConverter.HexSeparator.None), prepareDataForSend);
                    break;
                case CommandType.SendData:
                    cmd = CommandBuilder.GetTerminalResponse(HexStringConverter.ToByteArray(response.ResponseData, HexStringConverter.HexSeparator.None), "B701FE");
                    break;
                default:
                    cmd = CommandBuilder.GetTerminalResponse(HexStringConverter.ToByteArray(response.ResponseData, HexStringConverter.HexSeparator.None));
                    break;
            }

            return cmd;
        }

        /// <summary>
        /// Set true only at the end of a successful EstablishSession and cleared when Close Channel
        /// is seen or CloseSession finishes; CloseSession does nothing while it is false.
        /// </summary>
        bool isSessionOpened = false;
        /// <summary>
        /// Triggers the admin session, accepts the card's Open Channel and parses the card's
        /// opening PDU. It replies with the configured initial sequence number and the card's
        /// sequence as acknowledgement. Returns false when the trigger step does not end in 91xx,
        /// true when the final exchange reaches 91xx, and throws otherwise.
        /// </summary>
        public bool EstablishSession()
        {
            isSessionOpened = false;
            this.mandatoryTlvsCount = 0;

            ApduResponse response = null;
            ApduCommand envDataAvailable = sendAdministrativeSessionCommand(ref response);

            if (response.Sw1_Equals(0x91))
            {
                // The counter continues from the value the last wrapped send stored in the view
                // model, parsed as hex after spaces are removed; a missing or non-hex value throws
                // here.
                Counter = long.Parse(ViewModel.MainWindowViewModel.retainedValueOfScp80Counter.Replace(" ", string.Empty), NumberStyles.HexNumber);

                envDataAvailable = CommandBuilder.GetFetchCommand(response.Sw2);
                sendDataResponse = TransmitCommand(envDataAvailable);
                var tlvList = CommonUtility.ProactiveCommand_Parser(sendDataResponse.ResponseData);
                string channelData = "";

                // The card's first PDU arrives in the channel data TLV of this fetch. Fields are
                // taken in order only while enough hex remains, so a short PDU leaves later fields
                // at their earlier values.
                this.VerifyChannelData(tlvList, ref channelData);
                if (channelData.Length >= 6)
                {
                    // A first flags byte of 80 is answered with C0 followed by the same two bytes;
                    // any other flags are copied as read.
                    if (channelData.Substring(0, 2) == "80")
                    {
                        synData = "C0" + channelData.Substring(2, 4);
                    }
                    else
                    {
                        synData = channelData.Substring(0, 6);
                    }
                    channelData = channelData.Substring(6);
                }
                if (channelData.Length >= 2)
                {
                    headerLen = channelData.Substring(0, 2);
                    channelData = channelData.Substring(2);
                }
                if (channelData.Length >= 4)
                {
                    sourcePort = channelData.Substring(0, 4);
                    channelData = channelData.Substring(4);
                }
                if (channelData.Length >= 4)
                {
                    destinationPort = channelData.Substring(0, 4);
                    channelData = channelData.Substring(4);
                }
                if (channelData.Length >= 4)
                {
                    dataLength = channelData.Substring(0, 4);
                    channelData = channelData.Substring(4);
                }
                // The card's sequence field becomes this side's acknowledgement number and the
                // card's own acknowledgement field is skipped, while seqNumber comes from
                // InitialSequenceNumber. For example card sequence 0007 gives ackNumber 0007, set
                // only if the skipped field is present.
                var ackNumber1 = "";
                if (channelData.Length >= 4)
                {
                    ackNumber1 = channelData.Substring(0, 4);
                    seqNumber = configuration.InitialSequenceNumber.Replace(" ", "");
                    channelData = channelData.Substring(4);
                }
                if (channelData.Length >= 4)
                {
                    ackNumber = ackNumber1.ToString().PadLeft(4, '0');
                    channelData = channelData.Substring(4);
                }
                if (channelData.Length >= 4)
                {
                    windowSize = channelData.Substring(0, 4);
                    channelData = channelData.Substring(4);
                }
                if (channelData.Length >= 4)
                {
                    checksum = "0000";
                    channelData = channelData.Substring(4);
                }
                if (channelData.Length >= 4)
                {
                    max_PDU_Size = channelData.Substring(0, 4);
                    channelData = channelData.Substring(4);
                }
                if (channelData.Length >= 4)
                {
                    max_SDU_Size = channelData.Substring(0, 4);
                    channelData = channelData.Substring(4);
                }
                // A string length is never negative, so whatever is left of the PDU, possibly
                // empty, becomes identifData.
                if (channelData.Length >= 0)
                {
                    identifData = channelData;
                    channelData = "";
                }
                // The window sent back is fixed at 0001 whatever the card offered.
                windowSize = "0001";
                // First answers the fetched command without header or data, so a Receive Data at
                // this point gets no PDU attached.
                envDataAvailable = GetTerminalResponseCommand(sendDataResponse, true);
                response = TransmitCommand(envDataAvailable);

                // The opening PDU in header order, with ports swapped relative to the card's and
                // the checksum field as set during parsing.
                var fullChannelData = synData + headerLen + destinationPort + sourcePort + dataLength + seqNumber + ackNumber + windowSize + checksum + max_PDU_Size + max_SDU_Size + identifData;
                if (response.Sw1 == 0x91)
                {
                    envDataAvailable = CommandBuilder.GetFetchCommand(response.Sw2);
                    fetchResponse = TransmitCommand(envDataAvailable);
                    // ExtractTag checks tlvList from the first fetch of this method; when it holds
                    // Receive or Send Data, the envelope carries B701 before headerLen, otherwise
                    // headerLen follows the prefix directly.
                    if (ExtractTag(tlvList))
                    {
                        envolopeDataAvailable = new ApduCommand(HexStringConverter.FromByte(ResourceManager.ClassByte) + "C2000010D60E99010982028281B8028100B701" + headerLen);
                    }
                    else
                        envolopeDataAvailable = new ApduCommand(HexStringConverter.FromByte(ResourceManager.ClassByte) + "C2000010D60E99010982028281B8028100" + headerLen);


                    envolopeDataAvailableResponse = TransmitCommand(envolopeDataAvailable);
                    if (Counter < Constants.COUNTER_MAXIMUM_VALUE)
                    {
                        Counter += 1;
                    }

                    envDataAvailable = GetTerminalResponseCommand(fetchResponse, true);
                    response = TransmitCommand(envDataAvailable);
                }
                else
                {
                    // The length byte is the byte count of the channel data, as in the other envelopes.
                    envolopeDataAvailable = new ApduCommand(HexStringConverter.FromByte(ResourceManager.ClassByte) + "C2000010D60E99010982028281B8028100B701" + HexStringConverter.DecimalToHexString(fullChannelData.Length / 2));
                    envolopeDataAvailableResponse = TransmitCommand(envolopeDataAvailable);
                    if (Counter < Constants.COUNTER_MAXIMUM_VALUE)
                    {
                        Counter += 1;
                    }

                }
                // Final handshake: fetch, answer with the full opening PDU, fetch again and answer
                // that command, collecting data with GET RESPONSE after 61xx.
                if (response.Sw1 == 0x91)
                {
                    envDataAvailable = CommandBuilder.GetFetchCommand(response.Sw2);
                    fetchResponse = TransmitCommand(envDataAvailable);

                    envDataAvailable = GetTerminalResponseCommand(fetchResponse, true, fullChannelData);
                    response = TransmitCommand(envDataAvailable);

                    envDataAvailable = CommandBuilder.GetFetchCommand(response.Sw2);
                    fetchResponse = TransmitCommand(envDataAvailable);

                    envDataAvailable = GetTerminalResponseCommand(fetchResponse, true);
                    response = TransmitCommand(envDataAvailable);

                    if (response.Sw1_Equals(0x61))
                    {
                        envDataAvailable = CommandBuilder.GetResponseCommand(response.Sw2);
                        response = TransmitCommand(envDataAvailable);
                    }
                    // Response data whose last four hex characters are not 9000 throws as an
                    // invalid POR; data shorter than four characters passes this check.
                    if (response.ResponseData.Length >= 4 && response.ResponseData.Substring(response.ResponseData.Length - 4) != "9000")
                    {
                        throw new VelveNixException($"Invalid POR response data: {response.ResponseData}");
                    }
                    if (response.Sw1 == 0x91)
                    {
                        envDataAvailable = CommandBuilder.GetFetchCommand(response.Sw2);
                        fetchResponse = TransmitCommand(envDataAvailable);
                    }
                    else if (response.Sw1 == 0x61 || response.Sw1 == 0x9F)
                    {
                        envDataAvailable = CommandBuilder.GetResponseCommand(response.Sw2);
                        response = TransmitCommand(envDataAvailable);
                        envDataAvailable = CommandBuilder.GetFetchCommand(response.Sw2);
                        fetchResponse = TransmitCommand(envDataAvailable);
                    }
                    // The sequence number advances by one once the opening PDU is answered, e.g.
                    // 0001 becomes 0002, written back as at least four uppercase hex digits.
                    if (!string.IsNullOrEmpty(seqNumber))
                    {
                        var seqNumberIncrement = HexStringConverter.HexStringToDecimal(seqNumber) + 1;
                        seqNumber = seqNumberIncrement.ToString("X").PadLeft(4, '0');
                    }
                    isSessionOpened = true;
                    return true;
                }
                else
                {
                    throw new VelveNixException("Invalid fetch response: " + response.Sw1Sw2);
                }
            }

            return false;
        }

        /// <summary>
        /// Not Applicable
        /// </summary>
        public void TerminateSession()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Sends the data to card using already established secure session.
        /// </summary>
        /// <param name="command">Apdu command object</param>
        /// <returns>Apdu response object as a response of command</returns>
        public ApduResponse TransmitCommand(ApduCommand command, bool isWrappingRequired = false)
        {
            // Without isWrappingRequired the command goes straight to the card. Every call inside
            // this class uses that raw path, so only outside callers passing true get CAT_TP and
            // OTA wrapping.
            return this.WrapAPDUCommand(command, isWrappingRequired);
        }

        /// <summary>
        /// Secures one APDU and runs one CAT_TP round trip: the data PDU answers the card's Receive
        /// Data, the card's Send Data is acknowledged, and CheckCommandResponse extracts the reply.
        /// Returns null when no reply could be extracted, and a 9000 response when a Receive or
        /// Send Data step ended without 91xx and the session was closed.
        /// </summary>
        private ApduResponse WrapAPDUCommand(ApduCommand command, bool isWrappingRequired = false)
        {
            ApduResponse msg_RespEnv = null;
            ApduResponse _commandResponse = null;

            if (!isWrappingRequired)
                return this.cardIo.SendApdu(command);

            try
            {
                this.SetAllSecuritiesMode();

                var dataToBeSend = this.GetSecureDataAfterWrapping(command.ToString());

                string dataLength = HexStringConverter.GetLengthAsRequired(dataToBeSend, 2, HexStringConverter.HexLengthFormat.WithCoiceOfLength);
                string headerValue = "";
                string headerData = "";
                // For a data PDU, flags C0 or 48 become 40 and headerLen is 12, which is 18 bytes,
                // the closing layout without its flags byte; dataLength is the 2-byte length of
                // the secured payload.
                synData = synData.Replace("C0", "40").Replace("48", "40");
                headerLen = "12";
                // The checksum covers header and payload together, with 0000 in the checksum field
                // while it is computed.
                headerData = synData + headerLen + destinationPort + sourcePort + dataLength + seqNumber + ackNumber + windowSize + "0000" + dataToBeSend;

                if (!string.IsNullOrEmpty(headerData))
                {
                    headerValue = Compute_CAT_TP_Checksum(headerData);
                    checksum = headerValue;
                }
                string fullheaderData = "";
                fullheaderData = synData + headerLen + destinationPort + sourcePort + dataLength + seqNumber + ackNumber + windowSize + checksum + dataToBeSend;

                envolopeDataAvailable = new ApduCommand(HexStringConverter.FromByte(ResourceManager.ClassByte) + "C2000010D60E99010982028281B8028100B701" + HexStringConverter.DecimalToHexString(fullheaderData.Length / 2));
                envolopeDataAvailableResponse = TransmitCommand(envolopeDataAvailable);
                if (Counter < Constants.COUNTER_MAXIMUM_VALUE)
                {
                    Counter += 1;
                }
                // The PDU can only be delivered as the answer to the card's Receive Data, so
                // unrelated proactive commands are answered first. It is passed as data with no
                // header, so the checksum computed above is kept.
                ExecuteTerminalResponse_FetchResponse(CommandType.ReceiveData);
                command = GetTerminalResponseCommand(fetchResponse,false,"", fullheaderData);
                msg_RespEnv = TransmitCommand(command);
                ValidateTerminalResponse(msg_RespEnv, CommandType.ReceiveData);

                command = CommandBuilder.GetFetchCommand(msg_RespEnv.Sw2);
                fetchResponse = TransmitCommand(command);
                // The card's reply PDU comes in Send Data; ExtractHeaderData updates the shared
                // fields from its header, swapping and advancing sequence and acknowledgement
                // numbers for the next PDU.
                ExecuteTerminalResponse_FetchResponse(CommandType.SendData);
                var tlvList = CommonUtility.ProactiveCommand_Parser(fetchResponse.ResponseData);
                string channelData = "";
                if (VerifyChannelData(tlvList, ref channelData))
                {
                    ExtractHeaderData(channelData);
                }

                command = GetTerminalResponseCommand(fetchResponse);
                msg_RespEnv = TransmitCommand(command);
                ValidateTerminalResponse(msg_RespEnv, CommandType.SendData);
                command = CommandBuilder.GetFetchCommand(msg_RespEnv.Sw2);
                fetchResponse = TransmitCommand(command);
                tlvList = CommonUtility.ProactiveCommand_Parser(fetchResponse.ResponseData);
                // The path taken depends on the flags of the card's PDU, now in synData. Without
                // 48 the next fetch already holds the reply data. With 48 this side first
                // acknowledges with an empty PDU and waits for another Send Data before reading
                // the reply.
                if (!synData.StartsWith("48"))
                {                   
                    this.CheckCommandResponse(ref _commandResponse);

                    var tlvList3 = CommonUtility.ProactiveCommand_Parser(fetchResponse.ResponseData);
                    if (VerifySendData(tlvList))
                    {
                        channelData = "";
                        if (VerifyChannelData(tlvList, ref channelData))
                        {
                            ExtractHeaderData(channelData);
                        }
                    }
                    ExecuteTerminalResponse_FetchResponse(CommandType.ReceiveData);
                    synData = synData.Replace("C0", "40").Replace("48", "40");
                    dataLength = "0000";
                    this.dataLength = dataLength;
                    fullheaderData = synData + headerLen + destinationPort + sourcePort + dataLength + seqNumber + ackNumber + windowSize + "0000";
                }
                else
                {
                    var tlvList3 = CommonUtility.ProactiveCommand_Parser(fetchResponse.ResponseData);
                    if (VerifySendData(tlvList))
                    {
                        channelData = "";
                        if (VerifyChannelData(tlvList, ref channelData))
                        {
                            ExtractHeaderData(channelData);
                        }
                    }
                    ExecuteTerminalResponse_FetchResponse(CommandType.ReceiveData);
                    synData = synData.Replace("C0", "40").Replace("48", "40");
                    dataLength = "0000";
                    this.dataLength = dataLength;
                    fullheaderData = synData + headerLen + destinationPort + sourcePort + dataLength + seqNumber + ackNumber + windowSize + "0000";
                    command = GetTerminalResponseCommand(fetchResponse, false, fullheaderData);
                    msg_RespEnv = TransmitCommand(command);
                    ValidateTerminalResponse(msg_RespEnv, CommandType.ReceiveData);
                    command = CommandBuilder.GetFetchCommand(msg_RespEnv.Sw2);
                    fetchResponse = TransmitCommand(command);
                    ExecuteTerminalResponse_FetchResponse(CommandType.SendData);

                     tlvList = CommonUtility.ProactiveCommand_Parser(fetchResponse.ResponseData);
                    this.CheckCommandResponse(ref _commandResponse);

                    tlvList3 = CommonUtility.ProactiveCommand_Parser(fetchResponse.ResponseData);
                    if (VerifySendData(tlvList))
                    {
                        channelData = "";
                        if (VerifyChannelData(tlvList, ref channelData))
                        {
                            ExtractHeaderData(channelData);
                        }
                    }
                    ExecuteTerminalResponse_FetchResponse(CommandType.ReceiveData);
                    synData = synData.Replace("C0", "40").Replace("48", "40");
                    dataLength = "0000";
                    this.dataLength = dataLength;
                    fullheaderData = synData + headerLen + destinationPort + sourcePort + dataLength + seqNumber + ackNumber + windowSize + "0000";
                }
            }
            catch (TerminalResponseDataNotAvailableException exp)
            {
                // ValidateTerminalResponse has already closed the session at this point; the
                // caller sees a plain 9000 response instead of an exception.
                _commandResponse = new ApduResponse("9000");
            }
            finally
            {
                // Runs on every path, so the next EstablishSession resumes from the latest
                // counter, stored as ten uppercase hex digits passed through VerifyHex with space
                // separators.
                ViewModel.MainWindowViewModel.retainedValueOfScp80Counter = HexStringConverter.VerifyHex(Counter.ToString("X10", CultureInfo.CurrentCulture), HexStringConverter.HexSeparator.Space);
            }
            return _commandResponse;
        }

        /// <summary>
        /// Turns the card's secured response into POR header plus plain data. It decrypts when POR
        /// ciphering is configured and drops the CRC after the 7-byte header in RC modes. It then
        /// cuts from the end the number of bytes given by the header byte at hex offset 10.
        /// </summary>
        public string UnWrappResponseData(string dataToBeUnWrapped)
        {
            this.SetAllSecuritiesMode();

            string _responseData = dataToBeUnWrapped;
            string _porHeader = string.Empty;

            if (this.isPorDataCyphered)
            {
                // Decryption uses CBC with zero padding and an IV of zero bytes, 8 for 3DES and 16
                // for AES, keyed with OTA_KeyKIC.
                byte[] icv = new byte[] { 00, 00, 00, 00, 00, 00, 00, 00 };
                byte[] _returnArray = null;
                switch (this.configuration.OTA_KICAlgoMode)
                {

                    case KICAlgoMode.TDESInOuterCBCMode2keys:
                    case KICAlgoMode.TDESInOuterCBCMode3Keys:
                        _returnArray = TrippleDES.Decrypt(
                            HexStringConverter.ToByteArray(this.configuration.OTA_KeyKIC, HexStringConverter.HexSeparator.None),
                            icv,
                            HexStringConverter.ToByteArray(_responseData, HexStringConverter.HexSeparator.Space), System.Security.Cryptography.CipherMode.CBC, PaddingMode.Zeros);
                        break;

                    case KICAlgoMode.AESInCBCMode128Bit:
                    case KICAlgoMode.AESInCBCMode192Bit:
                    case KICAlgoMode.AESInCBCMode256Bit:
                        icv = new byte[16];
                        _returnArray = AES.Decrypt(HexStringConverter.ToByteArray(this.configuration.OTA_KeyKIC, HexStringConverter.HexSeparator.None), icv, HexStringConverter.ToByteArray(_responseData, HexStringConverter.HexSeparator.None), System.Security.Cryptography.CipherMode.CBC, PaddingMode.Zeros);
                        break;
                }
                _responseData = HexStringConverter.FromByteArray(_returnArray, HexStringConverter.HexSeparator.None).Replace(" ", "");
            }
            _porHeader = _responseData.Substring(0, 14);
            _responseData = _responseData.Substring(14);

            switch (this.configuration.OTA_PORSecurity)
            {
                case PORSecurity.RedundancyCheck:
                case PORSecurity.RedundancyCheckWithCiphering:
                    // CRC16 removes 4 hex characters after the header and CRC32 removes 8; the CC
                    // modes leave the data as it is.
                    _responseData = _responseData.Substring(this.crcByteValue * 2);
                    break;
                case PORSecurity.CryptographicChecksum:
                case PORSecurity.CryptographicChecksumWithCiphering:
                    break;
            }

            _responseData = _porHeader + _responseData;
            // Example: byte 03 at hex offsets 10-11 removes the last 6 hex characters; when the
            // data is shorter than that, nothing is removed.
            int porHeaderAdditionalDataLength = HexStringConverter.HexStringToDecimal(_responseData.Substring(10, 2));
            if (_responseData.Length >= (porHeaderAdditionalDataLength * 2))
            {
                _responseData = _responseData.Substring(0, (_responseData.Length - (porHeaderAdditionalDataLength * 2)));
            }
            return _responseData;
        }

        /// <summary>
        /// Answers proactive commands until the expected one is fetched. More Time and Timer get a
        /// new data-available envelope. Receive Data arriving while Send Data is expected is
        /// acknowledged with ack + 1 and an empty data length. Close Channel ends the session and
        /// throws. The loop only moves on when the card returns 91xx; any other status throws.
        /// </summary>
        private bool ExecuteTerminalResponse_FetchResponse(CommandType expectedCommandType)
        {
            var tlvList = CommonUtility.ProactiveCommand_Parser(fetchResponse.ResponseData);
            var commandType = GetCommandType(tlvList);

            while (commandType != expectedCommandType)
            {
                var cmd = GetTerminalResponseCommand(fetchResponse);
                var res = TransmitCommand(cmd);
                // For a non-91 answer to Receive or Send Data, ValidateTerminalResponse closes the
                // session and throws before the status check below sees it.
                ValidateTerminalResponse(res, commandType);

                if (res.Sw1 == 0x91)
                {
                    cmd = CommandBuilder.GetFetchCommand(res.Sw2);
                    fetchResponse = TransmitCommand(cmd);
                    tlvList = CommonUtility.ProactiveCommand_Parser(fetchResponse.ResponseData);
                    commandType = GetCommandType(tlvList);
                }
                else
                {
                    throw new VelveNixException("Invalid terminal response status: " + res.Sw1Sw2);
                }
                if (commandType == CommandType.MoreTime)
                {
                    envolopeDataAvailable = new ApduCommand(HexStringConverter.FromByte(ResourceManager.ClassByte) + "C2000010D60E99010982028281B8028100B701" + headerLen);
                    envolopeDataAvailableResponse = TransmitCommand(envolopeDataAvailable);
                    if (Counter < Constants.COUNTER_MAXIMUM_VALUE)
                    {
                        Counter += 1;
                    }
                }
                else if (commandType == CommandType.Timer)
                {
                    envolopeDataAvailable = new ApduCommand(HexStringConverter.FromByte(ResourceManager.ClassByte) + "C2000010D60E99010982028281B8028100B701" + headerLen);
                    envolopeDataAvailableResponse = TransmitCommand(envolopeDataAvailable);
                    if (Counter < Constants.COUNTER_MAXIMUM_VALUE)
                    {
                        Counter += 1;
                    }
                }
                else if (expectedCommandType == CommandType.SendData && commandType == CommandType.ReceiveData)
                {
                    dataLength = "0000";
                    // Receive Data met while waiting for Send Data is answered with an empty PDU
                    // that acknowledges one more, e.g. ack 00FF becomes 0100.
                    var ackNumberIncrement = HexStringConverter.HexStringToDecimal(ackNumber) + 1;
                    ackNumber = ackNumberIncrement.ToString("X").PadLeft(4,'0');
                    var headerData = synData + headerLen + destinationPort + sourcePort + dataLength + seqNumber + ackNumber + windowSize + "0000";
                    cmd = GetTerminalResponseCommand(fetchResponse, false, headerData);
                    res = TransmitCommand(cmd);
                    ValidateTerminalResponse(res, commandType);
                    cmd = CommandBuilder.GetFetchCommand(res.Sw2);
                    fetchResponse = TransmitCommand(cmd);
                }
                else if (commandType == CommandType.CloseChannel)
                {
                    isSessionOpened = false;
                    RaiseCustomMessageSent(new GenericEventArgs<string>("Session Closed"));
                    throw new VelveNixException("Session Closed.");
                }
            }
            return true;
        }

        /// <summary>
        /// Only Receive and Send Data steps are checked; other command types pass whatever the
        /// status. If CloseSession itself fails, its Session close failed exception propagates
        /// instead of the one thrown here.
        /// </summary>
        private void ValidateTerminalResponse(ApduResponse response, CommandType commandType)
        {
            if (!response.Sw1_Equals(0x91))
            {
                if (commandType == CommandType.ReceiveData || commandType == CommandType.SendData)
                {
                    this.CloseSession();
                    throw new TerminalResponseDataNotAvailableException("Data not available for fetch.");
                }
            }
        }

        /// <summary>
        /// Fills _commandResponse from fetchResponse only while it is still null, so the first
        /// reply found in a round trip is kept. A Send Data with at least 68 hex characters of
        /// channel data is unwrapped; anything else yields just the fetch's status word. Statuses
        /// other than 9000, 61xx, 9Fxx and 91xx throw InvalidAPDUResponseException.
        /// </summary>
        private void CheckCommandResponse(ref ApduResponse _commandResponse)
        {
            var tlvList = CommonUtility.ProactiveCommand_Parser(fetchResponse.ResponseData);
            string _unWrappedData = string.Empty;
            int tlvPos = 0;

            if (_commandResponse == null && fetchResponse.ResponseData.Length >= 4)
            {

                if (VerifySendData(tlvList))
                {
                    string channelData = "";
                    if (VerifyChannelData(tlvList, ref channelData) && channelData.Length >= 68)
                    {
                        tlvPos += 2;//skipping bipsize generated by card
                        tlvPos += 4;//skipping spi
                        tlvPos += 2;//skipping chl
                        tlvPos += 4;//skipping kic
                        tlvPos += 4;//skipping kid
                        tlvPos += 4;//skipping tar
                        tlvPos += 4;//skipping cntr 
                        tlvPos += 4;//skipping pcntr
                        tlvPos += 4;//skipping rcc
                        tlvPos += 2;//skipping rcs
                        tlvPos += 6;// skipping porsecfmt
                        // The skips above add up to 40 hex characters; the byte there is read as
                        // creLen, and the secured response handed to UnWrappResponseData starts 8
                        // characters later, at 48.
                        int creLen = HexStringConverter.HexStringToDecimal(channelData.Substring(tlvPos, 2));
                        tlvPos += 8;//skipping crelencreq
                        _unWrappedData = UnWrappResponseData(channelData.Substring(tlvPos));
                        tlvPos += 6;//skipping porhdr
                        tlvPos += 2;//skipping otalen
                        var pdusrdata = HexStringConverter.ToByteArray(_unWrappedData, HexStringConverter.HexSeparator.None);
                        // In the unwrapped data, the two bytes just before hex offset creLen*2
                        // become SW1 and SW2 and everything after it becomes the data; e.g. creLen
                        // 16 takes SW1 from characters 28-29, SW2 from 30-31 and data from 32 on.
                        _commandResponse = new ApduResponse(
                            HexStringConverter.ToByte(_unWrappedData.Substring((creLen * 2) - 4, 2)),
                            HexStringConverter.ToByte(_unWrappedData.Substring((creLen * 2) - 2, 2)),
                            HexStringConverter.ToByteArray(_unWrappedData.Substring(creLen * 2), HexStringConverter.HexSeparator.None));
                    }
                    else//For Select response
                    {
                        _commandResponse = new ApduResponse(this.fetchResponse.Sw1Sw2);
                    }
                }
                else
                {
                    _commandResponse = new ApduResponse(this.fetchResponse.Sw1Sw2);
                }

                if (_commandResponse.Sw1Sw2 != "9000" && _commandResponse.Sw1 != 0x61 && _commandResponse.Sw1 != 0x9F && _commandResponse.Sw1 != 0x91)
                {
                    throw new InvalidAPDUResponseException("Command not successful, Response: " + _commandResponse.Sw1Sw2, new ApduResponse(_commandResponse.Sw1Sw2));
                }
            }
        }

        /// <summary>
        /// Verifies all the mandatory TLVs that are are found in the received tlvList.
        /// </summary>
        /// <param name="tlvList">List of TLVs in string format</param>
        /// <returns>True if found, otherwise false</returns>
        private bool ExtractCommandList(List<string> tlvList)
        {
            string tagValue = string.Empty;
            bool openChannelCommandFound = false;
            var bufferSizeTlv = string.Empty;

            // Looks only at the first TLV tagged 81 and returns true when its type byte is 02; tag
            // 01 is not checked.
            foreach (var tlv in tlvList)
            {
                if (tlv.Substring(0, 2) == "81")
                {
                    if (tlv.Substring(6, 2) == "02")
                    {
                        openChannelCommandFound = true;
                        break;
                    }
                    else
                    {
                        openChannelCommandFound = false;
                        break;
                    }
                }
            }
            return openChannelCommandFound;
        }
        /// <summary>
        /// Verifies all the mandatory TLVs that are are found in the received tlvList.
        /// </summary>
        /// <param name="tlvList">List of TLVs in string format</param>
        /// <returns>True if found, otherwise false</returns>
        private bool ExtractTag(List<string> tlvList)
        {
            string tagValue = string.Empty;
            bool openChannelCommandFound = false;
            var bufferSizeTlv = string.Empty;

            // Returns true when any TLV tagged 81 has type byte 42 or 43; tag 01 is not checked.
            foreach (var tlv in tlvList)
            {
                tagValue = tlv.Substring(0, 2);

                if (tagValue == "81")
                {
                    tagValue = tlv.Substring(6, 2);
                    if (tagValue == "42" || tagValue == "43")
                    {
                        openChannelCommandFound = true;
                    }
                }
                if (openChannelCommandFound)
                {
                    break;
                }
            }
            return openChannelCommandFound;
        }
        /// <summary>
        /// Parses a card PDU from channel data in the same field order as EstablishSession, then
        /// prepares this side's numbers. Window is forced to 0001, checksum reset to 0000 and the
        /// rest becomes identifData, while max PDU and SDU sizes are not read here.
        /// </summary>
        private void ExtractHeaderData(string channelData)
        {
           
            if (channelData.Length >= 6)
            {
                if (channelData.Substring(0, 2) == "80")
                {
                    synData = "C0" + channelData.Substring(2, 4);
                }
                else
                {
                    synData = channelData.Substring(0, 6);
                }
                channelData = channelData.Substring(6);
            }
            if (channelData.Length >= 2)
            {
                headerLen = channelData.Substring(0, 2);
                channelData = channelData.Substring(2);
            }
            if (channelData.Length >= 4)
            {
                sourcePort = channelData.Substring(0, 4);
                channelData = channelData.Substring(4);
            }
            if (channelData.Length >= 4)
            {
                destinationPort = channelData.Substring(0, 4);
                channelData = channelData.Substring(4);
            }
            if (channelData.Length >= 4)
            {
                dataLength = channelData.Substring(0, 4);
                channelData = channelData.Substring(4);
            }
            if (channelData.Length >= 4)
            {
                seqNumber = channelData.Substring(0, 4);
                channelData = channelData.Substring(4);
            }
            if (channelData.Length >= 4)
            {
                ackNumber = channelData.Substring(0, 4);
                channelData = channelData.Substring(4);
            }
            // seqNumber becomes the card's acknowledgement plus one and ackNumber the card's
            // sequence: card seq 0005 and ack 000A give seqNumber 000B and ackNumber 0005. If the
            // PDU ended before these fields, values left from an earlier PDU are used.
            var seqNumber1 = seqNumber;
            seqNumber = ackNumber;
            var seqNumberIncrement = HexStringConverter.HexStringToDecimal(seqNumber) + 1;
            seqNumber = seqNumberIncrement.ToString("X").PadLeft(4, '0');
            ackNumber = seqNumber1;
            if (channelData.Length >= 4)
            {
                windowSize = "0001";
                channelData = channelData.Substring(4);
            }
            if (channelData.Length >= 4)
            {
                checksum = "0000";
                channelData = channelData.Substring(4);
            }
            if (channelData.Length >= 0)
            {
                identifData = channelData;
                channelData = "";
            }
        }

        /// <summary>
        /// Sends the BIP and CAT_TP triggering parameters through a new SCP80Security instance and
        /// resolves its status into a fetch. It answers proactive commands until Open Channel is
        /// accepted or the card stops with a non-91 status. The last card response comes back
        /// through response for EstablishSession to test; the return value is the last command
        /// built.
        /// </summary>
        private ApduCommand sendAdministrativeSessionCommand(ref ApduResponse response)
        {
            var tlvList = new List<string>();
            bool repeatOpenChannelCommand = true;
            bool openChannelCommandFound = false;
            ApduCommand envelopeApdu = null;

            var dataToBeSend = this.PrepareAdministrationSessionTriggeringParameters();

            var scp80Configurations = this.InitializeSCP80();

            var scp80 = new SCP80Security(this.cardIo, string.Empty, scp80Configurations);

            scp80.CustomMessageSent += new EventHandler<GenericEventArgs<string>>(Scp80Security_CustomMessageSent);
            response = scp80.TransmitCommand(dataToBeSend, true);

            // On 6200 the data is collected with GET RESPONSE of length 00, repeated with the
            // length from a 6Cxx answer. A POR status in the last data byte that has a description
            // throws with that description.
            if (response.Sw1Sw2_Equals("6200"))
            {
                response = scp80.TransmitCommand(CommandBuilder.GetResponseCommand(0x00));
                if (response.Sw1 == 0x6C)
                {
                    response = scp80.TransmitCommand(CommandBuilder.GetResponseCommand(response.Sw2));
                }

                if (response != null && response.ResponseData.Length > 2)
                {
                    string por_StatusDescription = CardManager.CardManager.GetPorResponseStatusDescription(response.ResponseData.Substring(response.ResponseData.Length - 2).ToUpper());
                    if (!string.IsNullOrEmpty(por_StatusDescription))
                    {
                        throw new VelveNixException("Invalid response data.\nResponse Status Code is: " + por_StatusDescription);
                    }
                }
            }

            // 9000 here, directly or after the 6200 step, means the card did not start the
            // session.
            if (response.Sw1Sw2_Equals("9000"))
            {
                throw new VelveNixException("Unable to trigger session. Card return 9000");
            }

            // 61xx or 9Fxx is resolved with GET RESPONSE, which must then end in 91xx.
            if (response.Sw1_Equals(0x61) || response.Sw1_Equals(0x9F))
            {
                envelopeApdu = CommandBuilder.GetResponseCommand(response.Sw2);
                response = TransmitCommand(envelopeApdu);

                if (!response.Sw1_Equals(0x91))
                {
                    throw new VelveNixException("Unable to trigger session, till card return 9000");
                }
            }

            if (response.Sw1_Equals(0x91))
            {
                envelopeApdu = CommandBuilder.GetFetchCommand(response.Sw2);
                response = TransmitCommand(envelopeApdu);
            }

            while (repeatOpenChannelCommand)
            {
                tlvList = CommonUtility.ProactiveCommand_Parser(response.ResponseData);
                openChannelCommandFound = this.VerifyOpenChannelCommand(tlvList);
               
                if (openChannelCommandFound)
                {
                    // Exactly two mandatory TLVs must have been counted; a duplicate pushes the
                    // count past 2 and throws. The reply sends a channel status TLV for the
                    // configured channel followed by the echoed bearer and buffer TLVs.
                    if (this.mandatoryTlvsCount == 2)
                    {
                        this.mandatoryTlvsCount = 2;
                        var data = this.GetChannelStatusTlv(configuration.ChannelID) + this.bearerDesTlv + this.bufferSizeTlv;
                        envelopeApdu = GetTerminalResponseCommand(response, true, "", data);
                        response = TransmitCommand(envelopeApdu);
                        repeatOpenChannelCommand = false;
                    }
                    else
                    {
                        repeatOpenChannelCommand = false;
                        throw new VelveNixException("Mandatory Tags are missing in open channel");
                    }
                }
                else
                {
                    // Any other proactive command gets a bare terminal response, and the loop
                    // keeps going only while the card answers 91xx.
                    envelopeApdu = CommandBuilder.GetTerminalResponse(HexStringConverter.ToByteArray(response.ResponseData, HexStringConverter.HexSeparator.None));
                    response = TransmitCommand(envelopeApdu);
                    if (response.Sw1_Equals(0x91))
                    {
                        envelopeApdu = CommandBuilder.GetFetchCommand(response.Sw2);
                        response = TransmitCommand(envelopeApdu);
                    }
                    else if (!response.Sw1_Equals(0x91))
                    {
                        repeatOpenChannelCommand = false;
                    }
                }
            }

            // A loop ending in 9000 without Open Channel throws; other final statuses are left to
            // EstablishSession, which then returns false.
            if (response.Sw1Sw2_Equals("9000") && !openChannelCommandFound)
            {
                throw new VelveNixException("Invalid command.Expected command is Open Channel!");
            }
            return envelopeApdu;
        }

        /// <summary>
        /// Merges all the parameters required to send as Secure Data to Admin session
        /// </summary>
        /// <returns>HexString of all the parameters, need to send to card as Secure data</returns>
        private string PrepareAdministrationSessionTriggeringParameters()
        {
            var triggeringParameters = this.Get_BIP_Parameters();

            // The result is one string holding two APDUs, each with its own header and length
            // byte; an empty CAT_TP part leaves only the BIP APDU.
            triggeringParameters += this.Get_CAT_TP_Parameters();

            return triggeringParameters;
        }

        #region Get APDU string for Mandatory parameters
        /// <summary>
        /// Creates the BIP parameters object. And depending upon the values that user has set, it generates the APDU string
        /// of arameters required to establish session
        /// </summary>
        /// <returns>HexString value of mandatory parameters required to establish session</returns>
        private string Get_BIP_Parameters()
        {
            var triggeringParameters = string.Empty;
            string command_Detail_Tlv = string.Empty;
            string device_Identities_Tlv = string.Empty;
            string alpha_Identifier_Tlv = string.Empty;
            string bearer_Description_Tlv = string.Empty;
            string buffer_Size_Tlv = string.Empty;
            string network_Access_Name_Tlv = string.Empty;
            string login_Tlv = string.Empty;
            string password_Tlv = string.Empty;
            string transport_Level_Tlv = string.Empty;
            string data_Destination_Address_Tlv = string.Empty;
            string text_String_Tlv = string.Empty;
            string ptDurationTlv = string.Empty;
            string tone_Tlv = string.Empty;
            string remoteEntityAddressTlv = string.Empty;
            string other_Address_Tlv = string.Empty;

            // Each configured hex value becomes tag, one length byte and value, spaces removed;
            // e.g. CommandDetail 01 40 01 gives tag 81, length 3 and bytes 014001.
            if (!string.IsNullOrEmpty(this.configuration.CommandDetail))
            {
                command_Detail_Tlv = "81" + HexStringConverter.DecimalToHexString(this.configuration.CommandDetail.Replace(" ", "").Length / 2) + this.configuration.CommandDetail.Replace(" ", "");
            }
            if (!string.IsNullOrEmpty(this.configuration.DeviceIdentity))
            {
                device_Identities_Tlv = "02" + HexStringConverter.DecimalToHexString(this.configuration.DeviceIdentity.Replace(" ", "").Length / 2) + this.configuration.DeviceIdentity.Replace(" ", "");
            }
            if (!string.IsNullOrEmpty(this.configuration.AlphaIdentifier))
            {
                alpha_Identifier_Tlv = "85" + HexStringConverter.DecimalToHexString(this.configuration.AlphaIdentifier.Replace(" ", "").Length / 2) + this.configuration.AlphaIdentifier.Replace(" ", "");
            }
            if (!string.IsNullOrEmpty(this.configuration.BearerDescription))
            {
                bearer_Description_Tlv = "B5" + HexStringConverter.DecimalToHexString(this.configuration.BearerDescription.Replace(" ", "").Length / 2) + this.configuration.BearerDescription.Replace(" ", "");
            }
            if (!string.IsNullOrEmpty(this.configuration.BufferSize))
            {
                buffer_Size_Tlv = "B9" + HexStringConverter.DecimalToHexString(this.configuration.BufferSize.Replace(" ", "").Length / 2) + this.configuration.BufferSize.Replace(" ", "");
            }
            if (!string.IsNullOrEmpty(this.configuration.NetworkAccessName))
            {
                network_Access_Name_Tlv = "C7" + HexStringConverter.DecimalToHexString(this.configuration.NetworkAccessName.Replace(" ", "").Length / 2) + this.configuration.NetworkAccessName.Replace(" ", "");
            }
            if (!string.IsNullOrEmpty(this.configuration.OtherAddress))
            {
                other_Address_Tlv = "BE" + HexStringConverter.DecimalToHexString(this.configuration.OtherAddress.Replace(" ", "").Length / 2) + this.configuration.OtherAddress.Replace(" ", "");
            }
            if (!string.IsNullOrEmpty(this.configuration.UserLogin))
            {
                login_Tlv = "8D" + HexStringConverter.DecimalToHexString(this.configuration.UserLogin.Replace(" ", "").Length / 2) + this.configuration.UserLogin.Replace(" ", "");
            }
            // Login and password are both sent with tag 8D.
            if (!string.IsNullOrEmpty(this.configuration.Password))
            {
                password_Tlv = "8D" + HexStringConverter.DecimalToHexString(this.configuration.Password.Replace(" ", "").Length / 2) + this.configuration.Password.Replace(" ", "");
            }
            if (!string.IsNullOrEmpty(this.configuration.TransportLevel))
            {
                transport_Level_Tlv = "BC" + HexStringConverter.DecimalToHexString(this.configuration.TransportLevel.Replace(" ", "").Length / 2) + this.configuration.TransportLevel.Replace(" ", "");
            }
            if (!string.IsNullOrEmpty(this.configuration.DataDestinationAddress))
            {
                data_Destination_Address_Tlv = "3E" + HexStringConverter.DecimalToHexString(this.configuration.DataDestinationAddress.Replace(" ", "").Length / 2) + this.configuration.DataDestinationAddress.Replace(" ", "");
            }
           
            // Text string, duration and tone TLVs are never filled here, so they add nothing.
            triggeringParameters = command_Detail_Tlv + device_Identities_Tlv + alpha_Identifier_Tlv +
                              bearer_Description_Tlv + buffer_Size_Tlv + network_Access_Name_Tlv+ login_Tlv + password_Tlv + transport_Level_Tlv +
                              data_Destination_Address_Tlv + text_String_Tlv + ptDurationTlv + tone_Tlv + other_Address_Tlv;

            // Wrapped in an APDU with header 80EC0101 and a length byte; with no fields configured
            // the APDU is still sent, with length 00.
            if (triggeringParameters.Length > 0)
            {
                triggeringParameters = "80EC0101" + HexStringConverter.DecimalToHexString(triggeringParameters.Length / 2) + triggeringParameters;
            }
            else
            {
                triggeringParameters = "80EC010100";
            }

            return triggeringParameters;
        }
        /// <summary>
        /// Creates the CAT_TP parameters object. And depending upon the values that user has set, it generates the APDU string
        /// of arameters required to establish session
        /// </summary>
        /// <returns>HexString value of mandatory parameters required to establish session</returns>
        private string Get_CAT_TP_Parameters()
        {
            string destinationuicc_Tlv = string.Empty;
            string max_Sdu_Size_Tlv = string.Empty;
            string sduConfirmationTlv = string.Empty;
            string identifData_Tlv = string.Empty;

            string fullDestTlvData = "";
            // The destination TLV joins the first two characters of TransportLevel, taken before
            // spaces are removed, with the destination port, or uses 00 when no transport level is
            // set.
            if (!string.IsNullOrEmpty(this.configuration.DestinationPort))
            {
                if (!string.IsNullOrEmpty(this.configuration.TransportLevel))
                {
                    fullDestTlvData = this.configuration.TransportLevel.Substring(0, 2) + this.configuration.DestinationPort.Replace(" ", "");
                }
                else
                {
                    fullDestTlvData = "00" + this.configuration.DestinationPort.Replace(" ", "");
                }
                destinationuicc_Tlv = "BC" + HexStringConverter.DecimalToHexString(fullDestTlvData.Replace(" ", "").Length / 2) + fullDestTlvData.Replace(" ", "");
            }
            if (!string.IsNullOrEmpty(this.configuration.MaxSDUSize))
            {
                max_Sdu_Size_Tlv = "B9" + HexStringConverter.DecimalToHexString(this.configuration.MaxSDUSize.Replace(" ", "").Length / 2) + this.configuration.MaxSDUSize.Replace(" ", "");
            }
            if (!string.IsNullOrEmpty(this.configuration.IdentificationData))
            {
                identifData_Tlv = "B6" + HexStringConverter.DecimalToHexString(this.configuration.IdentificationData.Replace(" ", "").Length / 2) + this.configuration.IdentificationData.Replace(" ", "");
            }           

            string triggeringParameters = destinationuicc_Tlv + max_Sdu_Size_Tlv + sduConfirmationTlv + identifData_Tlv;

            // Unlike the BIP part, nothing at all is produced when no CAT_TP field is configured.
            if (triggeringParameters.Length > 0)
            {
                triggeringParameters = "80EC0102" + HexStringConverter.DecimalToHexString(triggeringParameters.Length / 2) + triggeringParameters;
            }
            else
            {
                triggeringParameters = string.Empty;
            }

            return triggeringParameters;
        }

        #endregion

        #region Verify Remote Command

        /// <summary>
        /// Returns true only when the first TLV is a command details TLV of type 40. While no Open
        /// Channel has been seen the loop stops after one TLV, so bearer and buffer size TLVs are
        /// counted only after it.
        /// </summary>
        private bool VerifyOpenChannelCommand(List<string> tlvList)
        {
            bool openChannelCommand = false;

            foreach (string tlv in tlvList)
            {
                var tag = tlv.Substring(0, 2);
                switch (tag)
                {
                    case "01":
                    case "81":
                        if (tlv.Substring(6,2).Equals("40"))
                        {
                            openChannelCommand = true;
                        }
                        break;
                    case "35":
                    case "B5":
                        this.bearerDesTlv = tlv;
                        this.mandatoryTlvsCount += 1;
                        break;
                    case "39":
                    case "B9":

                        this.bufferSizeTlv = tlv;
                        // Buffer size is the value after tag and one-byte length, e.g. B9020578
                        // gives 0x0578 = 1400.
                        this.bufferSize = HexStringConverter.HexStringToDecimal(tlv.Substring(4));
                        this.mandatoryTlvsCount += 1;
                        break;
                }

                if (!openChannelCommand)
                    break;
            }

            return openChannelCommand;
        }

        /// <summary>
        /// Returns the value of the first TLV tagged 36 or B6 as hex; channelData is left unchanged
        /// when no such TLV exists.
        /// </summary>
        private bool VerifyChannelData(List<string> tlvList, ref string channelData)
        {
            string tagValue = string.Empty;
            bool open_ChannelDataCommand = false;

            foreach (string tlv in tlvList)
            {
                tagValue = tlv.Substring(0, 2);

                if (tagValue == "36" || tagValue == "B6")
                {
                    open_ChannelDataCommand = true;
                    var tlvList1 = new TLVDataObject(HexStringConverter.ToByteArray(tlv, HexStringConverter.HexSeparator.None));
                    channelData = HexStringConverter.FromByteArray(tlvList1.Value, HexStringConverter.HexSeparator.None);
                }

                if (open_ChannelDataCommand)
                    break;
            }
            return open_ChannelDataCommand;

        }
        /// <summary>
        /// True when any command details TLV, tag 01 or 81, has type byte 43.
        /// </summary>
        private bool VerifySendData(List<string> tlvList)
        {
            string tagValue = string.Empty;
            bool send_data = false;

            foreach (string tlv in tlvList)
            {
                tagValue = tlv.Substring(0, 2);

                if (tagValue == "01" || tagValue == "81")
                {
                    if (tlv.Substring(6, 2).Equals("43"))
                    {
                        send_data = true;
                    }
                }
                if (send_data)
                {
                    break;
                }
            }
            
            return send_data;
        }
        /// <summary>
        /// True when a TLV tagged 36 or B6 has 480000 at hex offset 4, which is the start of its
        /// value only for a one-byte length.
        /// </summary>
        private bool VerifyNullResponse(List<string> tlvList)
        {
            string tagValue = string.Empty;
            bool send_data = false;

            foreach (string tlv in tlvList)
            {
                tagValue = tlv.Substring(0, 2);

                if (tagValue == "36" || tagValue == "B6")
                {
                    if (tlv.Substring(4,6).Equals("480000"))
                    {
                        send_data = true;
                    }                    
                }
                if (send_data)
                {
                    break;
                }
            }
            
            return send_data;
        }

        /// <summary>
        /// Depending upon the ChannelId set by user, it generates the TLV structure for ChannelId. Which is further send to
        /// card in Open Channel command
        /// </summary>
        /// <param name="channelId">ChannelID set by the user</param>
        /// <returns>HexaString for ChannelID TLV</returns>
        private string GetChannelStatusTlv(ChannelID channelId)
        {
            string returnData = string.Empty;
            string channelIdHex = string.Empty;
            string length = string.Empty;
            string value = string.Empty;

            switch (channelId)
            {
                case ChannelID.ChannelId_0:
                    channelIdHex = "0";
                    break;
                case ChannelID.ChannelId_1:
                    channelIdHex = "1";
                    break;
                case ChannelID.ChannelId_2:
                    channelIdHex = "2";
                    break;
                case ChannelID.ChannelId_3:
                    channelIdHex = "3";
                    break;
                case ChannelID.ChannelId_4:
                    channelIdHex = "4";
                    break;
                case ChannelID.ChannelId_5:
                    channelIdHex = "5";
                    break;
                case ChannelID.ChannelId_6:
                    channelIdHex = "6";
                    break;
                case ChannelID.ChannelId_7:
                    channelIdHex = "7";
                    break;
            }
            length = "8"; // always 8
            value = "00"; // Always 00 (channel currently no established)

            // Example: ChannelId_3 gives B8028300; an enum value outside 0 to 7 leaves the digit
            // out.
            return "B802" + length + channelIdHex + value;
        }

        #endregion

        /// <summary>
        /// Internet-style checksum: big-endian 16-bit words are summed, carries folded back in and
        /// the result inverted, then returned as four hex digits. Example: bytes 12 34 56 78 give
        /// 0x1234 + 0x5678 = 0x68AC, inverted to 9753.
        /// </summary>
        public static string Compute_CAT_TP_Checksum(string headerData)
        {
            // An odd byte count gets one zero byte so every word is complete; the padding stays
            // local and is not sent.
            if (HexStringConverter.ToByteArray(headerData, HexStringConverter.HexSeparator.None).Length % 2 != 0)
            {
                headerData = headerData + "00";
            }
            byte[] data = HexStringConverter.ToByteArray(headerData, HexStringConverter.HexSeparator.None);
            int position = 0;
            int dataFullLength = data.Length;
            int counter;
            ulong checksum;
            checksum = 0;

            for (counter = position; counter < dataFullLength + position; counter += 2)
            {
                ushort val = (ushort)(((data[counter] << 8) & 0xFF00) + (data[counter + 1] & 0x00FF));
                // Sum the unsigned shorts, not single bytes!
                checksum += val;
            }

            // For example a sum of 0x1FFFE folds to 0xFFFE + 0x1 = 0xFFFF.
            while (checksum >> 16 != 0)
            {
                // Fold high 16-bits into low 16-bits
                checksum = (checksum & 0xFFFF) + (checksum >> 16);
            }
            // ~ flips all 64 bits, but the cast to ushort below keeps only the low 16.
            checksum = ~checksum;
            var returnChecksum = HexStringConverter.DecimalToHexString((ushort)checksum);
            if (returnChecksum.Length < 4)
            {
                returnChecksum = returnChecksum.PadLeft(4, '0');
            }
            return returnChecksum;
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Forwards SCP80 status messages to this instance's subscribers.
        /// </summary>
        private void Scp80Security_CustomMessageSent(object sender, GenericEventArgs<string> e)
        {
            this.RaiseCustomMessageSent(e);
        }

        /// <summary>
        /// Copies the non-OTA_ security settings into the SCP80 configuration used for the trigger;
        /// the OTA_ settings serve only the packet sent inside the CAT_TP link.
        /// </summary>
        private SCP80 InitializeSCP80()
        {
            return new SCP80
            {
                CounterMode = this.configuration.CounterMode,
                PORStatus = this.configuration.PORStatus,
                PORSecurity = this.configuration.PORSecurity,
                PORResponseMessageTypeDeliver = this.configuration.PORResponseMessageTypeDeliver,
                PORResponseMessageType = this.configuration.PORResponseMessageType,
                CipherMode = this.configuration.CipherMode,
                KICAlgoMode = this.configuration.KICAlgoMode,
                KICAlgoKeyIndex = this.configuration.KICAlgoKeyIndex,
                IntegrityMode = this.configuration.IntegrityMode,
                KIDAlgoMode = this.configuration.KIDAlgoMode,
                KIDAlgokeyIndex = this.configuration.KIDAlgokeyIndex,
                MACLengthMode = this.configuration.MACLengthMode,
                CRCMode = this.configuration.CRCMode,
                KeyLengthKIC = this.configuration.KeyLengthKIC,
                KeyLengthKID = this.configuration.KeyLengthKID,
                KeyKIC = this.configuration.KeyKIC,
                KeyKID = this.configuration.KeyKID,
                TAR = this.configuration.TAR,
                TxtKICLength = this.configuration.TxtKICLength,
                TxtKIDLength = this.configuration.TxtKIDLength,
                SPI = this.configuration.SPI,
                KIC = this.configuration.KIC,
                KID = this.configuration.KID,
                CommandDataFormat = this.configuration.CommandDataFormat,
            };
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Builds the secured command packet from the OTA_ settings: a header of SPI, KIC, KID,
        /// TAR, five-byte counter and pad count, then length fields, then a CRC or MAC, with
        /// everything after TAR encrypted when ciphering is on. SetAllSecuritiesMode must run
        /// first, since it sets the integrity mode and the MAC and CRC lengths.
        /// </summary>
        private string GetSecureDataAfterWrapping(string dataToBeWrapped)
        {
            int padBytes = 0;
            this.chlValue = string.Empty;
            this.cplValue = string.Empty;
            string _wrapHeader = string.Empty;

            this.isDataCyphered = this.configuration.OTA_CipherMode == VelveNix.Enums.CipherMode.Ciphering ? true : false;

            if (this.isDataCyphered)
            {
                // Example: 5 data bytes under a MAC give (14+5)%8 = 3 and so 5 pad bytes; under RC
                // the 4 is added first, so 10 data bytes give (14+10)%8 = 0, then 4, then 4 pad
                // bytes.
                padBytes = (14 + HexStringConverter.Length(dataToBeWrapped, HexStringConverter.HexSeparator.Space)) % 8;
                if (this.requiredIntegrityMode == IntegrityMode.RedundancyCheck)
                {
                    padBytes = ((4 + padBytes) % 8);
                }
                padBytes = (8 - padBytes) % 8;
                for (int x = 0; x < padBytes; x++)
                {
                    dataToBeWrapped += "00";
                }
            }

            _wrapHeader = this.configuration.OTA_SPI + this.configuration.OTA_KIC + this.configuration.OTA_KID + this.configuration.OTA_TAR +
                this.Counter.ToString("X10", CultureInfo.CurrentCulture) + padBytes.ToString("X2", CultureInfo.CurrentCulture);

            _wrapHeader = _wrapHeader.Replace(" ", string.Empty);

            var dataToBeSend = _wrapHeader + dataToBeWrapped;

            switch (this.requiredIntegrityMode)
            {
                case IntegrityMode.CryptographicChecksum:
                    // CHL counts header bytes plus checksum length; the length in CPL is computed
                    // with a zero placeholder of the checksum's size in place of the value, which
                    // is not known yet.
                    this.chlValue = (HexStringConverter.Length(_wrapHeader, HexStringConverter.HexSeparator.Space) + this.macLenValue).ToString("X2", CultureInfo.CurrentCulture);

                    this.cplValue = "01" + HexStringConverter.GetLengthAsRequired((this.chlValue + dataToBeSend +
                            (this.configuration.OTA_MACLengthMode == MACLengthMode.FourBytes ? "00000000" : "0000000000000000")).Replace(" ", ""), 2, HexStringConverter.HexLengthFormat.WithExpandedLength);
                    break;

                case IntegrityMode.RedundancyCheck:
                    this.chlValue = (HexStringConverter.Length(_wrapHeader, HexStringConverter.HexSeparator.Space) + this.crcByteValue).ToString("X2", CultureInfo.CurrentCulture);

                    this.cplValue = "01" + HexStringConverter.GetLengthAsRequired((this.chlValue + dataToBeSend +
                        (this.configuration.OTA_CRCMode == CRCMode.CRC16 ? "0000" : "00000000")).Replace(" ", ""), 2, HexStringConverter.HexLengthFormat.WithExpandedLength);
                    break;

                default:
                    this.chlValue = HexStringConverter.Length(_wrapHeader, HexStringConverter.HexSeparator.Space).ToString("X2", CultureInfo.CurrentCulture);

                    this.cplValue = "01" + HexStringConverter.GetLengthAsRequired((this.chlValue + dataToBeSend).Replace(" ", ""), 2, HexStringConverter.HexLengthFormat.WithExpandedLength);
                    break;
            }

            // The CRC or MAC is taken over CPL, CHL, header and padded data, before any ciphering.
            var cnkmsgDataToBeChecked = this.cplValue + this.chlValue + dataToBeSend;

            switch (this.requiredIntegrityMode)
            {
                case IntegrityMode.RedundancyCheck:
                    CrcTool cmgr = new CrcTool();
                    if (this.configuration.OTA_CRCMode == CRCMode.CRC16)
                    {
                        cmgr.Init(16, 0x1021, 0xFFFF, 0xFFFF, 1, 1);
                    }
                    else if (this.configuration.OTA_CRCMode == CRCMode.CRC32)
                    {
                        cmgr.Init(CrcTool.CrcCode.Crc32);
                    }

                    var msgBytes = HexStringConverter.ToByteArray(cnkmsgDataToBeChecked, HexStringConverter.HexSeparator.Space);

                    uint Cnidt = (uint)cmgr.Crctablefast(msgBytes);
                    // The CRC is written as hex padded to 4 digits for CRC16 or 8 for CRC32.
                    this.rcccdsField = Cnidt.ToString("X", CultureInfo.CurrentCulture).PadLeft(this.crcByteValue * 2, '0');
                    break;

                case IntegrityMode.NoSecurity:
                    break;

                case IntegrityMode.CryptographicChecksum:
                    byte[] macArray = null;
                    try
                    {
                        switch (this.configuration.OTA_KIDAlgoMode)
                        {
                            case KIDAlgoMode.TDESInOuterCBCMode2keys:
                            case KIDAlgoMode.TDESInOuterCBCMode3keys:
                                macArray = TrippleDES.GetMAC(HexStringConverter.ToByteArray(this.configuration.OTA_KeyKID, HexStringConverter.HexSeparator.None),
                                    HexStringConverter.ToByteArray(cnkmsgDataToBeChecked, HexStringConverter.HexSeparator.Space),
                                    PaddingMode.Zeros, this.macLenValue);
                                break;

                            case KIDAlgoMode.AESInCMACMode128Bit:
                            case KIDAlgoMode.AESInCMACMode192Bit:
                            case KIDAlgoMode.AESInCMACMode256Bit:
                                macArray = AES.MacFrom_CMAC(this.configuration.OTA_KeyKID, cnkmsgDataToBeChecked, this.macLenValue);
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Not able to get the MAC for rcccds field\n" + ex.Message);
                    }

                    this.rcccdsField = HexStringConverter.FromByteArray(macArray, HexStringConverter.HexSeparator.Space);
                    break;

                default:
                    throw new NotSupportedException("This RC/CC/DS mode is not implemented");
            }
            var dataToBeCyphered = string.Empty;

            //Cipher Process/ Poulate CipheredString according to Cypher or Non-Cypher
            if (!this.isDataCyphered)
            {
                // Unciphered layout: CPL, CHL, header, checksum, data.
                dataToBeCyphered = (this.cplValue + this.chlValue + _wrapHeader + this.rcccdsField + dataToBeWrapped).Replace(" ", "");
            }
            else
            {
                // Only counter, pad count, checksum and data are ciphered; CHL, SPI, KIC, KID and
                // TAR are prepended in clear afterwards, and a new 01 plus length goes in front.
                dataToBeCyphered = (this.Counter.ToString("X10", CultureInfo.CurrentCulture) + padBytes.ToString("X2", CultureInfo.CurrentCulture) + this.rcccdsField + dataToBeWrapped).Replace(" ", "");
            }

            if (this.isDataCyphered)
            {
                byte[] icv = new byte[] { 00, 00, 00, 00, 00, 00, 00, 00 };
                byte[] _returnArray = null;
                switch (this.configuration.OTA_KICAlgoMode)
                {
                    case KICAlgoMode.TDESInOuterCBCMode2keys:
                    case KICAlgoMode.TDESInOuterCBCMode3Keys:
                        _returnArray = TrippleDES.Encrypt(HexStringConverter.ToByteArray(configuration.OTA_KeyKIC, HexStringConverter.HexSeparator.None),
                            icv, HexStringConverter.ToByteArray(dataToBeCyphered, HexStringConverter.HexSeparator.Space),
                            System.Security.Cryptography.CipherMode.CBC, PaddingMode.Zeros);
                        break;

                    case KICAlgoMode.AESInCBCMode128Bit:
                    case KICAlgoMode.AESInCBCMode192Bit:
                    case KICAlgoMode.AESInCBCMode256Bit:
                        icv = new byte[16];
                        _returnArray = AES.Encrypt(HexStringConverter.ToByteArray(configuration.OTA_KeyKIC, HexStringConverter.HexSeparator.None), icv, HexStringConverter.ToByteArray(dataToBeCyphered, HexStringConverter.HexSeparator.None), System.Security.Cryptography.CipherMode.CBC, PaddingMode.Zeros);
                        break;
                }
                dataToBeCyphered = HexStringConverter.FromByteArray(_returnArray, HexStringConverter.HexSeparator.None).Replace(" ", "");
                dataToBeCyphered = (this.chlValue + this.configuration.OTA_SPI + this.configuration.OTA_KIC + this.configuration.OTA_KID + this.configuration.OTA_TAR + dataToBeCyphered).Replace(" ", "");
                dataToBeCyphered = "01" + HexStringConverter.GetLengthAsRequired(dataToBeCyphered, 2, HexStringConverter.HexLengthFormat.WithExpandedLength) + dataToBeCyphered;
            }

            if (dataToBeCyphered.Length / 2 > 108)
            {
                this.isDataConcatenated = true;
            }

            return dataToBeCyphered;
        }

        /// <summary>
        /// Refreshes integrity mode, ciphering, MAC and CRC lengths and the POR choices from the
        /// OTA_ configuration; called at the start of each wrap and unwrap.
        /// </summary>
        private void SetAllSecuritiesMode()
        {
            this.requiredIntegrityMode = this.configuration.OTA_IntegrityMode;

            this.isDataCyphered = this.configuration.OTA_CipherMode == VelveNix.Enums.CipherMode.Ciphering ? true : false;

            this.macLenValue = this.configuration.OTA_MACLengthMode == MACLengthMode.FourBytes ? 4 : 8;

            this.crcByteValue = this.configuration.OTA_CRCMode == CRCMode.CRC16 ? 2 : 4;

            this.isPorRequired = this.configuration.OTA_PORStatus != PORStatus.NoPOR ? true : false;

            if (this.configuration.OTA_PORSecurity.Equals(PORSecurity.Ciphering) ||
                this.configuration.OTA_PORSecurity.Equals(PORSecurity.CryptographicChecksumWithCiphering) ||
                this.configuration.OTA_PORSecurity.Equals(PORSecurity.RedundancyCheckWithCiphering))
            {
                this.isPorDataCyphered = true;
            }
        }

        #endregion
        /// <summary>
        /// Sends a long payload through data-available envelopes, handing out pieces as the card's
        /// Receive Data commands ask for them. Data longer than bufferSize goes in rounds of at
        /// most bufferSize bytes, each opened by a new envelope; shorter data goes in one round
        /// wrapped in a B6 TLV. Each piece is a 36 TLV followed by 370100 on a round's last piece
        /// and 3701FF otherwise.
        /// </summary>
        public ApduResponse SendDataAvailableEnvelope(string totalDataToBeSend, ISmartCardIO cardIo)
        {
            string listData = string.Empty;
            ApduResponse cmdrssp = null;

            while (!totalDataToBeSend.Equals(""))
            {
                // The announced length is capped: more than 237 pending bytes is announced as FF.
                string channelDataLengthTlv = HexStringConverter.GetLengthAsInt(totalDataToBeSend) > 237 ? "3701FF" : "3701" + HexStringConverter.GetLengthAsRequired(totalDataToBeSend, 1, HexStringConverter.HexLengthFormat.WithCoiceOfLength);

                var cmd = CommandBuilder.CattpGetDataAvailableEnvelopeCommand(this.channelID, channelDataLengthTlv);
                cmdrssp = cardIo.SendApdu(cmd);

                int tempBufferLength = bufferSize;

                if (HexStringConverter.GetLengthAsInt(totalDataToBeSend) > tempBufferLength)
                {
                    while (tempBufferLength > 0)
                    {
                        if (cmdrssp.Sw1_Equals(0x91))
                        {
                            cmd = CommandBuilder.GetFetchCommand(cmdrssp.Sw2);
                            cmdrssp = cardIo.SendApdu(cmd);

                            this.util.VeifyOtherCommands(cmdrssp, cardIo, true);

                            try
                            {
                                // Example: bufferSize 500, 1200 bytes and requests of 200 take
                                // 200, 200 and 100, the last closing the round; the outer loop
                                // then opens a new round for the remaining 700.
                                int takeLength = Math.Min(this.util.lengthInRecieveCommand, tempBufferLength);
                                listData = totalDataToBeSend.Substring(0, takeLength * 2);
                                totalDataToBeSend = totalDataToBeSend.Substring(takeLength * 2);

                                listData = "36" + HexStringConverter.GetLengthAsRequired(listData, 0, HexStringConverter.HexLengthFormat.WithProactiveLength) + listData;
                                // Counts down the card's buffer size; the final take ends the pass.
                                tempBufferLength -= takeLength;
                                if (tempBufferLength == 0)
                                {
                                    listData = listData + "370100";
                                }
                                else
                                {
                                    listData = listData + "3701FF";
                                }
                            }
                            catch (Exception ex)
                            {
                                // When taking the requested length fails, the remaining buffer
                                // allowance is taken instead and the round ends.
                                listData = totalDataToBeSend.Substring(0, tempBufferLength * 2);
                                totalDataToBeSend = totalDataToBeSend.Substring(tempBufferLength * 2);

                                listData = "36" + HexStringConverter.GetLengthAsRequired(listData, 0, HexStringConverter.HexLengthFormat.WithProactiveLength) + listData + "370100";
                                tempBufferLength = 0;
                            }

                            cmdrssp = this.util.SendTerminalResponse(cmdrssp, cardIo, listData);
                        }
                        else if (!cmdrssp.Sw1_Equals(0x91))
                        {
                            throw new VelveNixException("No 'Receive Data' command available on 'Envelope Data Available!");
                        }
                    }
                }
                else
                {
                    // The short path first answers the stored fetchResponse and counts one more
                    // envelope.
                    if (Counter < Constants.COUNTER_MAXIMUM_VALUE)
                    {
                        Counter += 1;
                    }

                    var cmd1 = CommandBuilder.GetTerminalResponse(HexStringConverter.ToByteArray(fetchResponse.ResponseData, HexStringConverter.HexSeparator.None));
                    cmdrssp = this.TransmitCommand(cmd1);

                    totalDataToBeSend = "B6" + HexStringConverter.DecimalToHexString(totalDataToBeSend.Length / 2) + totalDataToBeSend + "B70100";

                    while (!totalDataToBeSend.Equals(""))
                    {
                        if (cmdrssp.Sw1_Equals(0x91))
                        {
                            Utility _tempObject = new Utility();

                            cmd1 = CommandBuilder.GetFetchCommand(cmdrssp.Sw2);
                            cmdrssp = cardIo.SendApdu(cmd1);

                            _tempObject.VeifyOtherCommands(cmdrssp, cardIo, true);

                            try
                            {
                                listData = totalDataToBeSend.Substring(0, _tempObject.lengthInRecieveCommand * 2);
                                totalDataToBeSend = totalDataToBeSend.Substring((_tempObject.lengthInRecieveCommand * 2));

                                listData = "36" + HexStringConverter.GetLengthAsRequired(listData, 0, HexStringConverter.HexLengthFormat.WithProactiveLength) + listData;
                                if (totalDataToBeSend.Equals(""))
                                {
                                    listData = listData + "370100";
                                }
                                else
                                {
                                    listData = listData + "3701FF";
                                }
                            }
                            catch (Exception ex)
                            {
                                // When the request exceeds what is left, the remainder goes as the
                                // final piece and the loop ends.
                                listData = totalDataToBeSend;

                                listData = "36" + HexStringConverter.GetLengthAsRequired(listData, 0, HexStringConverter.HexLengthFormat.WithProactiveLength) + listData + "370100";
                                totalDataToBeSend = "";
                            }

                            cmdrssp = _tempObject.SendTerminalResponse(cmdrssp, cardIo, listData);
                        }
                        else if (!cmdrssp.Sw1_Equals(0x91))
                        {
                            throw new VelveNixException("No 'Receive Data' command available on 'Envelope Data Available!");
                        }
                    }
                }
            }
            return cmdrssp;
        }
    }
}
