/*
 * Drives a TLS-style handshake with a card over an open channel. Server messages go out as
 * envelope data, and client messages are read through fetch and terminal response exchanges.
 * StartHandshakeProcess fixes the order: client hello, server hello and hello done, client key
 * exchange, change cipher spec and client finished when still needed, then server change cipher
 * spec and a server finished that is encrypted when an algorithm is set. The Utility instance
 * built from the key and cipher suites holds the message strings, flags and receive length that
 * these steps share. SendDataAvailableEnvelope splits outbound data into slices sized by the
 * card's receive requests and by the configured buffer size.
 */
using System;
using System.Collections.ObjectModel;
using System.Security.Cryptography;
using VelveNix.AlgoManager;
using VelveNix.CommandsManager;
using VelveNix.Common;
using VelveNix.Enums;
using VelveNix.Exceptions;
using VelveNix.SecurityProtocolManager;
using GALVENIX.IO.SmartCard.DataTypes;
using GALVENIX.IO.SmartCard.Facades;

namespace VelveNix.SecurityProtocolManager.SCP81SupportedClasses
{
    public class HandshakeProcess
    {
        /// <summary>
        /// Reused by StartHandshakeProcess and the chunked send for every fetch; it only holds the
        /// last command built.
        /// </summary>
        private ApduCommand command;
        private Utility util;
        private string pskTlsKey;
        /// <summary>
        /// Most bytes that one envelope round in SendDataAvailableEnvelope delivers before a new
        /// envelope is opened for the rest.
        /// </summary>
        private int bufferSize;
        private ChannelID channelID;
        public HandshakeProcess(string pskTlsKey, int bufferSize, ChannelID channelID, ObservableCollection<CipherSuite> cipherSuites)
        {
            // Spaces are stripped so a key written as spaced hex groups reaches Utility and
            // ApplicationData as one continuous hex string.
            this.pskTlsKey = pskTlsKey.Replace(" ", string.Empty);
            this.bufferSize = bufferSize;
            this.channelID = channelID;
            this.util = new Utility(this.pskTlsKey, cipherSuites);
        }
        /// <summary>
        /// Each fetch passes the SW2 of the previous response as its length, so these steps must
        /// run in this order on one card session. The util message strings are cleared first so
        /// that each run on a reused instance starts from empty buffers.
        /// </summary>
        public void StartHandshakeProcess(ApduResponse response, ISmartCardIO cardIo)
        {
            //reseting the complete data
            util.clientHelloData = string.Empty;
            util.serverHelloData = string.Empty;
            util.serverHelloDoneData = string.Empty;
            util.clientKeyExchangeData = string.Empty;
            util.clientFinishedData = string.Empty;

            //validate client hello command(c1)->2G
            //Data to be send(dts)-1
            util.ValidateClientToServerCommands(response, "Client Hello");
            //fetch command to send terminal response(tr)-1
            response = util.SendTerminalResponse(response, cardIo);

            //verify if any other command is present
            util.VeifyOtherCommands(response, cardIo, false);

            //envelope datatobesend(e)(dts) 2

            //shs-3
            response = SendDataAvailableEnvelope(string.Empty, cardIo, "Server Hello");

            //shd 3
            response = SendDataAvailableEnvelope(string.Empty, cardIo, "Server Hello Done");

            //set up call(c2) 4

            command = CommandBuilder.GetFetchCommand(response.Sw2);
            // The SW2 left by the server hello done exchange is used as the fetch length, and the
            // fetched command is validated as the client key exchange.
            response = cardIo.SendApdu(command);

            //validate client key exchange(ckx) 4->2g
            util.ValidateClientToServerCommands(response, "Client Key Exchange");

            //tr-4
            response = util.SendTerminalResponse(response, cardIo);

            //5 of Ckx ->2
            response = util.VeifyOtherCommands(response, cardIo, false);

            // Flags held in util decide whether change cipher spec and client finished still need
            // their own exchange; when a flag is set, that step is skipped.
            if (!util.isChangeChiperSpecPresent)
            {
                // When isRalsalioCard is set, the response already in hand is validated as change
                // cipher spec without a new fetch.
                if (!util.isRalsalioCard)
                {
                    //fetch(f) 5->2g
                    command = CommandBuilder.GetFetchCommand(response.Sw2);
                    response = cardIo.SendApdu(command);
                }
                // The flag is cleared so a later handshake fetches again; it is cleared only when
                // this branch runs.
                util.isRalsalioCard = false;
                //validate client change specification command(cccspec) 5
                util.ValidateClientToServerCommands(response, "Client Change Chiper Spec");

                //terminal response of client change cipher spec 5
                response = util.SendTerminalResponse(response, cardIo);
            }
            
            if(!util.isClientFinishedPresent)
            {
                //fetch(f)to client finshed 6->2g
                command = CommandBuilder.GetFetchCommand(response.Sw2);
                response = cardIo.SendApdu(command);

                //ctf-6
                util.ValidateClientToServerCommands(response, "Client Finished");

                //terminal response 6
                response = util.SendTerminalResponse(response, cardIo);
            }
            //scc 5-> 2
            response = SendDataAvailableEnvelope(string.Empty, cardIo, "Server Change Chiper Spec");
            //sf(6)->2(stf 7->1,Data Available 2'terminal response of server finished
            if(Constants.AppsDataForServer == null)
            {
                // ApplicationData is created once and kept in Constants, so later handshakes reuse
                // this instance and the key it was built with.
                Constants.AppsDataForServer = new ApplicationData("ServerToClient",pskTlsKey);
            }
            // The string PrepareCommands returns for this type is passed, with the header, to
            // GetFinshedMsg, which yields the hex finished message.
            string msgToBeSend = util.PrepareCommands(string.Empty,"Handsahke");
            string messageHeader = "16" + Constants.TlsVersionHex + "00101400000C";
            var finishedMsg = Constants.AppsDataForServer.GetFinshedMsg(msgToBeSend, messageHeader);
            string encryptedMsg = string.Empty;
            // With no algorithm set in Constants, the finished message is sent unencrypted.
            if (!string.IsNullOrEmpty(Constants.algoToBeApply))
            {
                // These two cipher suite values select AES; any other suite uses Triple DES in the
                // else branch.
                if (Constants.CipherSuiteHex == "008C" || Constants.CipherSuiteHex == "00AE")
                {
                    // Encrypt is called with PaddingMode.None, so this padding has to bring the
                    // message to whole cipher blocks.
                    var paddig = AES.GetPadding(finishedMsg);
                    if(Constants.TlsVersionString == "TLS_1_0")
                    {
                        finishedMsg =  finishedMsg + paddig;
                    }
                    else if(Constants.TlsVersionString == "TLS_1_1" || Constants.TlsVersionString == "TLS_1_2")
                    {
                        // For these versions the server IV is placed in front of the plaintext, so
                        // it is encrypted as the first block.
                        finishedMsg = ApplicationData.serverIv + finishedMsg + paddig;
                    }
                    encryptedMsg = HexStringConverter.FromByteArray(AES.Encrypt(HexStringConverter.ToByteArray(ApplicationData.serverWriteKey, HexStringConverter.HexSeparator.None),
                        HexStringConverter.ToByteArray(ApplicationData.serverIv, HexStringConverter.HexSeparator.None),
                        HexStringConverter.ToByteArray(finishedMsg, HexStringConverter.HexSeparator.None), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None));

                    // The last 32 hex characters, one 16-byte AES ciphertext block, are kept as
                    // the IV for the next record, since CBC chains from the last block.
                    ApplicationData.current_ServerIv = encryptedMsg.Substring(encryptedMsg.Length - 32);
                }
                else
                {
                    
                    var paddig = TrippleDES.GetPadding(finishedMsg);
                    if (Constants.TlsVersionString == "TLS_1_0")
                    {
                        finishedMsg = finishedMsg + paddig;
                    }
                    else if (Constants.TlsVersionString == "TLS_1_1" || Constants.TlsVersionString == "TLS_1_2")
                    {
                        finishedMsg = ApplicationData.serverIv + finishedMsg + paddig;
                    }
                    encryptedMsg = HexStringConverter.FromByteArray(TrippleDES.Encrypt(HexStringConverter.ToByteArray(ApplicationData.serverWriteKey, HexStringConverter.HexSeparator.None),
                        HexStringConverter.ToByteArray(ApplicationData.serverIv, HexStringConverter.HexSeparator.None),
                        HexStringConverter.ToByteArray(finishedMsg, HexStringConverter.HexSeparator.None), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None));

                    // Triple DES blocks are 8 bytes, so the last 16 hex characters are kept as the
                    // next IV.
                    ApplicationData.current_ServerIv = encryptedMsg.Substring(encryptedMsg.Length - 16);
                }
                
                finishedMsg = encryptedMsg;
            }
            // The type is not Application Data, so the overload still passes this finished data
            // through PrepareCommands.
            response = SendDataAvailableEnvelope(finishedMsg, cardIo,"Server Finished");

            //result of server finished
            command = CommandBuilder.GetFetchCommand(response.Sw2);
            // The card's answer to server finished is fetched and acknowledged with a fixed
            // terminal response before remaining commands are checked.
            response = cardIo.SendApdu(command);

            //send terminal response for tsf
            response = util.SendTerminalResponse(response, cardIo,"3701FF");

            //validate sw1 and sw2
            util.VeifyOtherCommands(response, cardIo, false);            
            
        }

        /// <summary>
        /// Every type except Application Data is wrapped by util.PrepareCommands first. The
        /// handshake steps pass an empty string, so what is sent is whatever PrepareCommands
        /// returns for that type.
        /// </summary>
        public ApduResponse SendDataAvailableEnvelope(string dataToBeSend, ISmartCardIO cardIo, string msgType)
        {
            if (!msgType.Equals("Application Data"))
            {
                dataToBeSend = util.PrepareCommands(dataToBeSend, msgType);
            }
            
            return SendDataAvailableEnvelope(dataToBeSend, cardIo);
        }
        /// <summary>
        /// Sends a hex string in rounds. Each round opens with one Data Available envelope and then
        /// answers the card's fetched requests with slices of the data as terminal responses. A
        /// round delivers at most bufferSize bytes. Example: with bufferSize 500, 700 bytes and a
        /// receive length of 237, round one sends slices of 237, 237 and 26; a second envelope then
        /// sends the last 200 bytes through the catch path. With empty input nothing is sent and
        /// null is returned.
        /// </summary>
        public ApduResponse SendDataAvailableEnvelope(string totalDataToBeSend, ISmartCardIO cardIo)
        {
            string dataEcho = string.Empty;
            ApduResponse response=null;
            while (!totalDataToBeSend.Equals(""))
            {
                // Data over 237 bytes announces the fixed value 3701FF; shorter data announces
                // 3701 followed by the length from GetLengthAsRequired.
                string responseDataLength = HexStringConverter.GetLengthAsInt(totalDataToBeSend) > 237
                    ? "3701FF"
                    : "3701" + HexStringConverter.GetLengthAsRequired(totalDataToBeSend, 1, "WithCoiceOfLength"); //Length appended in Card Envelope Command
                // Each round starts with this envelope, and the status of its reply decides
                // whether there is a request to fetch.
                ApduCommand envelopeData = CommandBuilder.GetDataAvailableEnvelopeCommand(channelID, responseDataLength); //to get the command available for data to be send
                response = cardIo.SendApdu(envelopeData);//ResultOfEnvelopCommand

                // Counts how much of this round's bufferSize allowance is still unsent.
                int dataLength = bufferSize;
                if (HexStringConverter.GetLengthAsInt(totalDataToBeSend) > dataLength)
                {
                    while (dataLength > 0)
                    {
                        // SW1 0x91 means the card has a proactive command waiting, and SW2 gives
                        // its length for the fetch.
                        if (response.Sw1_Equals(0x91))
                        {
                            envelopeData = CommandBuilder.GetFetchCommand(response.Sw2);
                            response = cardIo.SendApdu(envelopeData);
                            // The slice below is sized from util.lengthInRecieveCommand as it
                            // stands after this call.
                            util.VeifyOtherCommands(response, cardIo, true);
                            try
                            {
                                // The slice is the smaller of the requested length and the
                                // remaining allowance, so a round never exceeds bufferSize.
                                int takeLength = Math.Min(util.lengthInRecieveCommand, dataLength);
                                dataEcho = totalDataToBeSend.Substring(0, takeLength * 2);
                                totalDataToBeSend = totalDataToBeSend.Substring(takeLength * 2);
                                // Lengths are byte counts and the data is hex, hence the factor of
                                // two; the slice is prefixed with 36 and its length.
                                dataEcho = "36" + HexStringConverter.GetLengthAsRequired(dataEcho, 0, "WithProactiveLength") + dataEcho;
                                dataLength -= takeLength;
                                if (dataLength == 0)
                                {
                                    dataEcho = dataEcho + "370100";
                                }
                                else
                                {
                                    dataEcho = dataEcho + "3701FF";
                                }

                            }
                            catch (Exception)
                            {               
                                // Reached when Substring runs past the end of the remaining data;
                                // the rest of the allowance is taken and the round is closed with
                                // 370100.
                                dataEcho = totalDataToBeSend.Substring(0, dataLength * 2);
                                totalDataToBeSend = totalDataToBeSend.Substring(dataLength * 2);
                                dataEcho = "36" + HexStringConverter.GetLengthAsRequired(dataEcho, 0, "WithProactiveLength") + dataEcho +"370100";
                                dataLength = 0;
                            }
                            // The card's reply to this terminal response is the status checked on
                            // the next pass.
                            response = util.SendTerminalResponse(response, cardIo, dataEcho);
                        }
                        else if (!response.Sw1_Equals(0x91))
                        {
                            // Any status other than SW1 0x91 means there is no request to answer,
                            // so sending stops with an exception.
                            throw new VelveNixException("No 'Receive Data' command available on 'Envelope Data Available!");
                        }
                    }
                    // Data left after a full round goes back to the outer loop, which opens a new
                    // envelope for it.
                    continue;
                }

                // Data that fits within bufferSize is sent in slices of exactly the requested
                // receive length, with no allowance tracking.
                while (!totalDataToBeSend.Equals(""))
                {
                    if (response.Sw1_Equals(0x91))
                    {
                        command = CommandBuilder.GetFetchCommand(response.Sw2);
                        response = cardIo.SendApdu(command);
                        util.VeifyOtherCommands(response, cardIo, true);
                        try
                        {
                            dataEcho = totalDataToBeSend.Substring(0, util.lengthInRecieveCommand * 2);
                            totalDataToBeSend = totalDataToBeSend.Substring(util.lengthInRecieveCommand * 2);
                            dataEcho = "36" + HexStringConverter.GetLengthAsRequired(dataEcho, 0, "WithProactiveLength") + dataEcho;
                            if (totalDataToBeSend.Equals(""))
                            {
                                dataEcho = dataEcho + "370100";
                            }
                            else
                            {
                                dataEcho = dataEcho + "3701FF";
                            }

                        }
                        catch (Exception)
                        {
                            // A receive length larger than the remaining data makes Substring
                            // throw; the remainder is then sent whole with 370100, which ends the
                            // loop.
                            dataEcho = totalDataToBeSend;
                            dataEcho = "36" + HexStringConverter.GetLengthAsRequired(dataEcho, 0, "WithProactiveLength") + dataEcho + "370100";
                            totalDataToBeSend = "";
                        }
                        response = util.SendTerminalResponse(response, cardIo, dataEcho);
                    }
                    else if (!response.Sw1_Equals(0x91))
                    {
                        throw new VelveNixException("No 'Receive Data' command available on 'Envelope Data Available!");
                    }
                }
            }
            // Returns the card's reply to the last terminal response, or null when the input was
            // empty.
            return response;
        }
        /// <summary>
        /// Sends one envelope with the given length value and answers a single fetched command with
        /// dataToBeSend as the terminal response, without slicing.
        /// </summary>
        private ApduResponse SendEnvelope(string dataToBeSend, ISmartCardIO cardIo, string responseDataLength)
        {
            ApduCommand envelopeData = CommandBuilder.GetDataAvailableEnvelopeCommand(channelID, responseDataLength); //to get the command available for data to be send
            ApduResponse response = cardIo.SendApdu(envelopeData);//ResultOfEnvelopCommand

            if (response.Sw1_Equals(0x91))
            {
                envelopeData = CommandBuilder.GetFetchCommand(response.Sw2);
                response = cardIo.SendApdu(envelopeData);

                response = util.SendTerminalResponse(response, cardIo, dataToBeSend);
            }
            else if (!response.Sw1_Equals(0x91))
            {
                throw new VelveNixException("No 'Receive Data' command available on 'Envelope Data Available!");
            }
            return response;
        }
        /// <summary>
        /// Parses the fetched proactive data into items and checks each item by its first two hex
        /// characters. Items starting with 01 or 81 must hold 42 at characters 6 and 7. Items
        /// starting with 37 or B7 must hold lengthToBeVerify at characters 4 and 5. Items with any
        /// other leading value pass unchecked.
        /// </summary>
        private void VerifyRecieveCommand(ApduResponse response, string lengthToBeVerify)
        {
            var proactiveCommand = CommonUtility.ProactiveCommand_Parser(response.ResponseData);
            foreach (var item in proactiveCommand)
            {
                switch (item.Trim().Substring(0, 2))
                {
                    case "01"://Proactive command in data part of the command
                    case "81":
                        if (!item.Substring(6, 2).Equals("42"))
                        {
                            throw new VelveNixException("Invalid command present. Expected command is RECIEVE DATA!");
                        }
                        break;
                    case "37"://Pending proactive command from SMSR in response of APDU command
                    case "B7":
                        if (!item.Substring(4, 2).Equals(lengthToBeVerify))
                        {
                            throw new VelveNixException("Invalid data length present in RECIEVE DATA COMMAND!");
                        }
                        break;

                }
            }
        }

    }
}
