/*
 * Drives a smart card session: it resolves the selected reader, opens the card, and routes later
 * traffic through a secure channel chosen by the configuration object's runtime type, optionally
 * layered over an SCP80 configuration. EstablishSession must run first; TransmitCommand,
 * UnWrapResponseData and CloseSession then delegate to the channel it built. The card connection
 * and the channel are static, so every instance shares them, and one instance's disconnect or new
 * channel affects the others. Card events are re-raised as string events, and most failures
 * disconnect the card and return null or false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using GALVENIX.IO.SmartCard;
using GALVENIX.IO.SmartCard.DataTypes;
using GALVENIX.IO.SmartCard.EnumTypes;
using GALVENIX.IO.SmartCard.EventArgsType;
using GALVENIX.IO.SmartCard.ExceptionTypes;
using GALVENIX.IO.SmartCard.Facades;
using VelveNix.Common;
using VelveNix.Service;
using VelveNix.Exceptions;
using VelveNix.CommandsManager;
using VelveNix.Models.Configurations;
using VelveNix.SecurityProtocolManager;
using VelveNix.Enums;
using ConfigurationManager = VelveNix.Models.Configurations.ConfigurationManager;

namespace VelveNix.SessionManager
{
    class SessionManager: ISessionManager
    {
        public event EventHandler<VelveNix.Common.GenericEventArgs<string>> ApduCommandSent;
        public event EventHandler<VelveNix.Common.GenericEventArgs<string>> ApduResponseReceived;
        public event EventHandler<VelveNix.Common.GenericEventArgs<string>> CustomMessageSent;
        /// <summary>
        /// Static and shared by all instances; it is created once per reader name and reused, not
        /// cleared, after a disconnect.
        /// </summary>
        public  static ISmartCardIO cardIo;
        /// <summary>
        /// Static like cardIo, so the channel built by the latest EstablishSession call serves
        /// every instance.
        /// </summary>
        static ISecurityProtocolManager securityChannelProtocol;
        string aid;
        object configuration;
        /// <summary>
        /// Only set through the OverConfiguration property; set it before EstablishSession so that
        /// SCP02 or SCP03 is layered over SCP80.
        /// </summary>
        object overConfiguration;
        //Protocol options
        string pskTlsKey;

        public SessionManager(string aid, object configuration)
        {
            this.aid = aid;
            this.configuration = configuration;

        }

        /// <summary>
        /// Order matters: the class byte is settled before connecting, and the startup exchange
        /// inside ConnectCard runs before the channel opens. A null connection means the startup
        /// exchange reported an error, which was already raised as a custom message.
        /// </summary>
        public bool EstablishSession()
        {

            try
            {
                SetOperationMode();
                ISmartCardIO currentSmartCardIo = ConnectCard();
                if (currentSmartCardIo == null)
                {
                    return false;
                }

                if (configuration is SCP02)
                {
                    // A plain SCP02 channel is built only when no outer configuration is set; an
                    // SCP80 outer configuration wraps the SCP02 keys instead.
                    if (overConfiguration == null)
                    {
                        securityChannelProtocol = new SCP02Security(currentSmartCardIo, aid, configuration as SCP02);
                    }
                    else if (overConfiguration is SCP80)
                    {
                        securityChannelProtocol = new SCP02OverSCP80Security(currentSmartCardIo, aid, configuration as SCP02, overConfiguration as SCP80);
                    }
                }
                else if (configuration is SCP03)
                {
                    if (overConfiguration == null)
                    {
                        securityChannelProtocol = new SCP03Security(currentSmartCardIo, aid, configuration as SCP03);
                    }
                    else if (overConfiguration is SCP80)
                    {
                        securityChannelProtocol = new SCP03OverSCP80Security(currentSmartCardIo, aid, configuration as SCP03, overConfiguration as SCP80);
                    }
                }
                else if (configuration is SCP80)
                {
                    securityChannelProtocol = new SCP80Security(currentSmartCardIo, aid, configuration as SCP80);
                }
                else if (configuration is SCP81)
                {
                    securityChannelProtocol = new SCP81Security(currentSmartCardIo, aid, configuration as SCP81);
                }
                else if (configuration is CATTP)
                {
                    securityChannelProtocol = new CAT_TPSecurity(currentSmartCardIo, aid, configuration as CATTP);
                }
                else
                {
                    // Unknown configuration types end up in the catch below, so the caller sees
                    // false and an error dialog, not an exception.
                    throw new VelveNixException("Invalid SCP Configuration.");
                }
                // Custom messages from the channel are forwarded to this instance's own
                // CustomMessageSent subscribers.
                securityChannelProtocol.CustomMessageSent += SecurityChannelProtocol_CustomMessageSent;
                return securityChannelProtocol.EstablishSession();
            }
            catch (Exception exception)
            {
                DisconnectCard();
                // The error dialog is marshalled onto the UI thread at background priority,
                // because this method may be called from a worker thread.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                {
                    ServiceLocator.ShowError(exception.Message, Application.Current.MainWindow);
                }));
                return false;
            }
           
        }

        void SecurityChannelProtocol_CustomMessageSent(object sender, VelveNix.Common.GenericEventArgs<string> e)
        {
            RaiseCustomMessageSent(e);
        }

        /// <summary>
        /// Returns null when no channel exists yet. On an invalid-response error the session is
        /// closed and the card disconnected, but the response carried by the exception is still
        /// returned. A smart card error is also shown to the user, and any other error returns null
        /// without a message.
        /// </summary>
        public ApduResponse TransmitCommand(ApduCommand command, bool isWrappingRequired = false)
        {
            try
            {
                if (securityChannelProtocol != null)
                {
                    return securityChannelProtocol.TransmitCommand(command, isWrappingRequired);
                }
                return null;

            }
            catch (InvalidAPDUResponseException invalidAPDUResponse)
            {              
                CloseSession();
                DisconnectCard();
                return invalidAPDUResponse.Response;
            }
            catch (SmartcardException smartCardException)
            {
                ServiceLocator.ShowError(smartCardException.Message, null);
                CloseSession();
                DisconnectCard();
                return null;
            }
            catch (Exception)
            {
                CloseSession();
                DisconnectCard();
                return null;
            }

        }
        /// <summary>
        /// Sends the command straight to the card, bypassing the secure channel. A call with only a
        /// command binds here, not to the overload above, because C# prefers the candidate that
        /// needs no default argument.
        /// </summary>
        public ApduResponse TransmitCommand(ApduCommand command)
        {
            try
            {
                return cardIo.SendApdu(command);
            }
            catch (Exception)
            {
                CloseSession();
                DisconnectCard();
                return null;
            }

        }
        /// <summary>
        /// On failure the card is disconnected but the session is not closed, and null is returned,
        /// the same as when no channel exists.
        /// </summary>
        public string UnWrapResponseData(string dataToBeUnWrapped)
        {
            try
            {
                if (securityChannelProtocol != null)
                {
                    return securityChannelProtocol.UnWrappResponseData(dataToBeUnWrapped);
                }
                return null;
            }
            catch (Exception)
            {
                DisconnectCard();
                return null;
            }
        }

        /// <summary>
        /// Only SCP81 and CATTP sessions are closed here; every other configuration type, or no
        /// card object, returns false.
        /// </summary>
        public bool CloseSession()
        {
            try
            {
                if (cardIo != null)
                {
                    if (configuration is SCP81)
                    {
                        bool success = securityChannelProtocol.CloseSession();
                        ApduResponse scp81CloseResponse = ((SCP81Security)securityChannelProtocol).closeResponse;
                        if (scp81CloseResponse != null)
                        {
                            // SW1 0x91 means the card has a proactive command pending, so its data
                            // is fetched and handled before the session is treated as closed.
                            if (scp81CloseResponse.Sw1_Equals((byte)0x91))
                            {
                                ApduResponse retData = null;
                                PORHelper.FetchedDataFromHttpResponse(this, scp81CloseResponse, out retData);
                            }
                        }
                        ((SCP81Security)securityChannelProtocol).closeResponse = null;
                        // The stored close response is cleared first, so a later close does not
                        // process the same pending command again.
                        return success;
                    }
                    else if (configuration is CATTP)
                    {
                        return securityChannelProtocol.CloseSession();
                    }
                }
                return false;
            }
            catch (Exception)
            {
                DisconnectCard();
                return false;

            }

        }
        /// <summary>
        /// The card is released only when the resource setting asks for it after scanning;
        /// otherwise the connection stays open for reuse.
        /// </summary>
        public void TerminateSession()
        {
            if (ResourceManager.IsReleaseCardReaderAfterScanning)
            {
                DisconnectCard();
            }
        }

        private void SetOperationMode()
        {
            Configuration currentConfiguration = ConfigurationManager.GetConfiguration("General", "OperationMode");
            // SIM mode uses class byte 160 (0xA0); every other mode, including a null value, uses
            // 128 (0x80).
            if (currentConfiguration.Value != null && currentConfiguration.Value.Equals(OperationMode.SIM.ToString()))
            {
                if (ResourceManager.ClassByte != 160)
                {
                    ResourceManager.ClassByte = 160;
                    // Whenever the class byte changes, the existing connection is dropped, so the
                    // next ConnectCard opens a fresh one.
                    DisconnectCard();

                }
            }
            else
            {
                if (ResourceManager.ClassByte != 128)
                {
                    ResourceManager.ClassByte = 128;
                    DisconnectCard();

                }
            }
            
        }
        #region "cardIo events"

        private void SubscribeSmartcardIoEvents(bool subscribe)
        {
            if (subscribe)
            {
                // Handlers are removed before being added, so repeated subscribe calls never
                // attach them twice and each APDU is reported once.
                cardIo.ApduCommandSent -= CardIo_ApduCommandSent;
                cardIo.ApduResponseReceived -= CardIo_ApduResponseReceived;
                cardIo.ApduCommandSent += CardIo_ApduCommandSent;
                cardIo.ApduResponseReceived += CardIo_ApduResponseReceived;
            }
            else
            {
                cardIo.ApduCommandSent -= CardIo_ApduCommandSent;
                cardIo.ApduResponseReceived -= CardIo_ApduResponseReceived;
            }
        }
        #endregion

        #region Connect/Disconnect/Reset/IsConneced
        /// <summary>
        /// A null return means the startup exchange failed and its message was already raised; a
        /// missing reader, a missing card or a reader error throws. If the selected reader name
        /// differs from the current one, the old connection is closed and unsubscribed before a new
        /// object is created for the new reader.
        /// </summary>
        public ISmartCardIO ConnectCard()
        {
            string cardReader = ResourceManager.GetCardReaderName();
            if (string.IsNullOrEmpty(cardReader))
            {
                throw new VelveNixException("Please select card reader.");
            }
            if (cardIo == null)
            {
                cardIo = new SmartCardIO(cardReader, Protocols.Auto);
            }
            else if (cardIo.CardReaderName != cardReader)
            {
                cardIo.DisconnectCard();
                SubscribeSmartcardIoEvents(false);
                cardIo = new SmartCardIO(cardReader, Protocols.Auto);
            }
            try
            {
                bool isReaderAvailable = false, isCardPresent = false;

                cardIo.GetReaderStatus(out isReaderAvailable, out isCardPresent);

                if (isReaderAvailable)
                {
                    SubscribeSmartcardIoEvents(true);
                    // The connect call is made only when the status reports no card present.
                    if (!isCardPresent)
                    {
                        cardIo.ConnectCard();
                    }
                    // Only SCP80, SCP81 and CATTP sessions need the startup exchange, fed with the
                    // data from ResourceManager.GetTP().
                    if (configuration is SCP80 || configuration is SCP81 || configuration is CATTP)
                    {
                        string startUpFLowResponse = ExecuteStartUpFlow(ResourceManager.GetTP());
                        if (!string.IsNullOrEmpty(startUpFLowResponse))
                        {
                            RaiseCustomMessageSent(new VelveNix.Common.GenericEventArgs<string>(startUpFLowResponse));
                            return null;
                        }
                    }
                }
                else
                {
                    throw new VelveNixException("Please connect the smart card reader/re-insert the smart card in card reader.");
                }
                return cardIo;
            }
            catch (SmartcardException smartCArdException)
            {
                DisconnectCard();
                // Converts reader errors into a VelveNixException that carries the reinsert hint.
                throw new VelveNixException(smartCArdException.Message + "\nPlease connect the smart card reader/re-insert the smart card in card reader.");
            }
            catch (Exception)
            {
                DisconnectCard();
                // A bare throw rethrows the original exception with its stack trace intact, after
                // the card has been released.
                throw ;

            }
        }

        /// <summary>
        /// Resolves the reader the same way ConnectCard does but never connects or subscribes; it
        /// only reports whether a card is present.
        /// </summary>
        public bool IsCardConnected()
        {
            string cardReader = ResourceManager.GetCardReaderName();
            if (string.IsNullOrEmpty(cardReader))
            {
                throw new VelveNixException("Please select card reader.");
            }
            if (cardIo == null)
            {
                cardIo = new SmartCardIO(cardReader, Protocols.Auto);
            }
            else if (cardIo.CardReaderName != cardReader)
            {
                cardIo.DisconnectCard();
                SubscribeSmartcardIoEvents(false);
                cardIo = new SmartCardIO(cardReader, Protocols.Auto);
            }
            try
            {
                bool isReaderAvailable = false, isCardPresent = false;
                cardIo.GetReaderStatus(out isReaderAvailable, out isCardPresent);
                return isCardPresent;
            }
            catch (SmartcardException smartCArdException)
            {
                DisconnectCard();
                throw new VelveNixException(smartCArdException.Message + "\nPlease connect the smart card reader/re-insert the smart card in card reader.");
            }
            catch (Exception)
            {
                DisconnectCard();
                throw ;
            }
        }

        /// <summary>
        /// Events are unsubscribed first so the dropped connection raises nothing more; cardIo
        /// keeps its reference for later reuse.
        /// </summary>
        public void DisconnectCard()
        {
            if (cardIo != null)
            {
                SubscribeSmartcardIoEvents(false);
                cardIo.DisconnectCard();
            }
       
        }
        /// <summary>
        /// Returns the ATR from a cold reset as hex without separators, or an empty string when no
        /// card object exists yet.
        /// </summary>
        public string ResetCard()
        {
            string atr = string.Empty;
            if (cardIo != null)
            {
                atr = HexStringConverter.FromByteArray(cardIo.ColdReset(), HexStringConverter.HexSeparator.None);
            }
            return atr;
        }
        public string GetATR()
        {
            return HexStringConverter.FromByteArray(cardIo.GetAtr(), HexStringConverter.HexSeparator.None);
        }
        #endregion
        /// <summary>
        /// Returns an empty string on success or an error text for the caller to show. The default
        /// data is 32 bytes of FF, as 64 hex characters.
        /// </summary>
        public string ExecuteStartUpFlow(string data = "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF")
        {
            if (data.Length % 2 != 0)
            {
                throw new VelveNixException("Invalid INI Length");
            }
            // The length byte is the byte count of the hex data. For example, 64 characters give
            // 32, converted to the hex string "20" and then to the byte 0x20.
            byte ini_length = HexStringConverter.ToByte(HexStringConverter.DecimalToHexString(data.Length / 2));

            // Sends the data as a command with instruction byte 0x10 and P1/P2 zero, under the
            // class byte chosen by SetOperationMode.
            ApduCommand command = new ApduCommand(ResourceManager.ClassByte, 0x10, 00, 00, ini_length, HexStringConverter.ToByteArray(data, HexStringConverter.HexSeparator.None));
            ApduResponse response = cardIo.SendApdu(command);
            bool memoryProblem = false;
            // SW1 0x91 means a proactive command is waiting, with SW2 giving its length, so the
            // loop below keeps fetching and answering until the card stops signalling 0x91.
            if (response.Sw1.Equals((byte)0x91))
            {
                memoryProblem = true;
            }
            string bdpa = String.Empty;
            string spa = String.Empty;
            while (memoryProblem)
            {
                command = CommandBuilder.GetFetchCommand(response.Sw2);
                response = cardIo.SendApdu(command);
                if (!string.IsNullOrEmpty(response.ResponseData))
                {
                    List<string> Proactive_UICCpackage = CommonUtility.ProactiveCommand_Parser(response.ResponseData);
                    bool TimerManagementCmd = CommonUtility.VerifyTimer(Proactive_UICCpackage);
                    bool TimerId = CommonUtility.VerifyTimerIdentifier(Proactive_UICCpackage);
                    bool TimerValue = CommonUtility.VerifyTimerValue(Proactive_UICCpackage);
                    // Items are captured only when the fetched commands pass all three timer
                    // checks. A later matching item overwrites an earlier one.
                    if (TimerManagementCmd && TimerId && TimerValue)
                    {
                        foreach (var item in Proactive_UICCpackage)
                        {
                            // Tags 24 and 25 are also accepted in their high-bit-set forms A4 and
                            // A5.
                            if (item.Substring(0, 2).Equals("24") || item.Substring(0, 2).Equals("A4"))
                            {
                                bdpa = item;
                            }
                            else if (item.Substring(0, 2).Equals("25") || item.Substring(0, 2).Equals("A5"))
                            {
                                spa = item;
                            }
                        }
                    }
                }
                // Every fetched command is answered with a terminal response built from its own
                // data, whether or not it was parsed.
                command = CommandBuilder.GetTerminalResponse(HexStringConverter.ToByteArray(response.ResponseData, HexStringConverter.HexSeparator.None));
                response = cardIo.SendApdu(command);
       
                if (!response.Sw1.Equals((byte)0x91))
                {
                    memoryProblem = false;
                }
            }
            // SW 9000 or SW1 0x61 (more data available) counts as success; anything else becomes
            // the returned error text.
            if (response.Sw1Sw2 != "9000" && response.Sw1 != 0x61)
            {
                return "Error in Profile Download, Card Returned " + response.Sw1Sw2;
            }
            if (!string.IsNullOrEmpty(bdpa) && !string.IsNullOrEmpty(spa))
            {
                // The envelope data is a fixed prefix followed by the two captured items. For
                // example, two 3-byte items make 24 hex characters, so dataLength is the hex form
                // of 12.
                string dataToSet = "D70C82028281" + bdpa + spa;
                string dataLength = HexStringConverter.DecimalToHexString(dataToSet.Length / 2);

                // Sent with class 0x80 and instruction 0xC2, with the length and data appended as
                // hex text.
                command = new ApduCommand("80C20000" + dataLength + dataToSet);
                response = cardIo.SendApdu(command);
                // Any proactive commands that follow are fetched and answered without parsing
                // until SW1 is no longer 0x91.
                while (response.Sw1.Equals((byte)0x91))
                {
                    command = CommandBuilder.GetFetchCommand(response.Sw2);
                    response = cardIo.SendApdu(command);
                    command = CommandBuilder.GetTerminalResponse(HexStringConverter.ToByteArray(response.ResponseData, HexStringConverter.HexSeparator.None));
                    response = cardIo.SendApdu(command);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Re-raises the card object's APDU events as string events, so subscribers see the text
        /// form of each command and response.
        /// </summary>
        private void CardIo_ApduResponseReceived(object sender, GALVENIX.IO.SmartCard.EventArgsType.GenericEventArgs<ApduResponse> e)
        {
            RaiseApduResponseReceived(new VelveNix.Common.GenericEventArgs<string>(e.Argument.ToString()));
        }

        private void CardIo_ApduCommandSent(object sender, GALVENIX.IO.SmartCard.EventArgsType.GenericEventArgs<ApduCommand> e)
        {
            RaiseApduCommandSent(new VelveNix.Common.GenericEventArgs<string>(e.Argument.ToString()));
        }

        private void RaiseApduCommandSent(VelveNix.Common.GenericEventArgs<string> e)
        {
            if (ApduCommandSent != null)
                ApduCommandSent(this, e);
        }

        private void RaiseApduResponseReceived(VelveNix.Common.GenericEventArgs<string> e)
        {
            if (ApduResponseReceived != null)
                ApduResponseReceived(this, e);
        }

        private void RaiseCustomMessageSent(VelveNix.Common.GenericEventArgs<string> e)
        {
            if (CustomMessageSent != null)
                CustomMessageSent(this, e);
        }

        #region Properties

        public string AID
        {
            get { return aid; }
            set { aid = value; }
        }

        /// <summary>
        /// Its runtime type selects the channel in EstablishSession and decides which types
        /// CloseSession and the startup exchange handle.
        /// </summary>
        public object Configuration
        {
            get { return configuration; }
            set { configuration = value; }
        }

        public object OverConfiguration
        {
            get { return overConfiguration; }
            set { overConfiguration = value; }
        }

       # endregion
    }
}
