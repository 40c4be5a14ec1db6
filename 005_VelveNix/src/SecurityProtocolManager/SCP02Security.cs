using System;
using GALVENIX.IO.SmartCard.DataTypes;
using System.Security.Cryptography;
using CipherMode = System.Security.Cryptography.CipherMode;
using VelveNix.AlgoManager;
using VelveNix.Common;
using VelveNix.CommandsManager;
using VelveNix.Enums;
using VelveNix.Exceptions;
using VelveNix.Models.Configurations;
using GALVENIX.IO.SmartCard.Facades;

namespace VelveNix.SecurityProtocolManager
{
    /// <summary>
    /// Implementation will contain logic for SCP02 Protocol
    /// </summary>    
    internal class SCP02Security : ISecurityProtocolManager
    {
        // Class Level Variable
        ISmartCardIO cardIo;
        /// <summary>
        /// Kept with spaces as configured; the SELECT strips them, but the SCP02 mode 55 challenge
        /// parses it with a space separator.
        /// </summary>
        string aid;
        SCP02 configuration;

        /// <summary>
        /// Events raised by Security Protocol layer to capture and print the request/response in the Auditlogging
        /// </summary>
        public event EventHandler<GenericEventArgs<string>> CustomMessageSent;
        /// <summary>
        /// Nothing in this class reads or writes this value; it only backs StrFreeMemory.
        /// </summary>
        string _Freememory = "";

        public string StrFreeMemory
        {
            get { return _Freememory; }
            set { _Freememory = value; }
        }
        /// <summary>
        /// Method used to raise custom events
        /// </summary>
        /// <param name="e">Event arguments holding the message</param>
        void RaiseCustomMessageSent(GenericEventArgs<string> e)
        {
            // The null-conditional call makes raising with no subscribers a no-op.
            CustomMessageSent?.Invoke(this, e);
        }

        /// <summary>
        /// Byte array used for encryption of sensitive data
        /// </summary>
        byte[] enc;
        /// <summary>
        /// Byte array used for mac calculation
        /// </summary>
        byte[] mac;
        /// <summary>
        /// Byte array containing the initial or previous start vector
        /// </summary>
        byte[] icv;
        /// <summary>
        /// Byte array used for securing the sensitive data 
        /// </summary>
        byte[] dek;

        #region Constructor

        /// <summary>
        /// Constructor initializes the required parameters
        /// </summary>
        /// <param name="cardIo">SmartCard IO Instance</param>
        /// <param name="aid">Specified global platform aid</param>
        /// <param name="configuration">Specified configuration of GP protocol</param>
        public SCP02Security(ISmartCardIO cardIo, string aid, SCP02 configuration)
        {
            // Only stored here; no key material is derived until EstablishSession runs.
            this.cardIo = cardIo;
            this.aid = aid;
            this.configuration = configuration;
        }

        #endregion

        /// <summary>
        /// Method will be used to established GP session using SCP02 Protocol
        /// </summary>
        /// <returns>TRUE if session is established</returns>
        public bool EstablishSession()
        {
            // Stays false on every path that neither throws nor reaches a 9000 from EXTERNAL
            // AUTHENTICATE, such as a SELECT status other than 61xx or 6A82, or INITIALIZE UPDATE
            // not answering 61xx.
            bool isSessionEstablished = false;

            // The length byte is half the hex digit count, so an AID of "A0 00 00 01 51" becomes
            // Lc 05; an odd digit count truncates.
            string formattedAid = aid.Replace(" ", string.Empty);
            string selectCommand = "00A40400" + HexStringConverter.DecimalToHexString(formattedAid.Length / 2) + formattedAid;
            ApduResponse response = cardIo.SendApdu(new ApduCommand(selectCommand));

            // Only a 61xx status lets the handshake go on; the response bytes themselves are never
            // fetched.
            if (response.Sw1 == 0x61) /* Returned counter of the response*/
            {
                // Sixteen hex digits, that is eight bytes, which matches the Lc 08 in the
                // INITIALIZE UPDATE below.
                string hostRandomNumber = CommonUtility.GetRandomNumber(16);

                //Initialize Update Command
                response = cardIo.SendApdu(new ApduCommand("8050" + configuration.Key_Version + "0008" + hostRandomNumber));

                // A 9000 here, without a 61xx, falls through and returns false without raising.
                if (response.Sw1 == 0x61)  /* Returned counter of the response*/
                {
                    // Asks for 28 bytes; a 6Cxx answer is retried once with the length the card
                    // reports.
                    response = cardIo.SendApdu(CommandBuilder.GetResponseCommand(28));
                    if (response.Sw1 == 0x6C)
                    {
                        response = cardIo.SendApdu(CommandBuilder.GetResponseCommand(response.Sw2));
                    }
                    string initializeUpdateResponse = response.ResponseData;
                    // 56 hex digits is the 28-byte response; any other length aborts the
                    // handshake.
                    if (initializeUpdateResponse.Length == 56)
                    {
                        // Hex offsets: digits 24-27 hold the 2-byte sequence counter, 28-39 the
                        // 6-byte card challenge, and 40-55 the 8-byte card cryptogram.
                        string sequenceCounter = initializeUpdateResponse.Substring(24, 4);
                        string cardChallenge = initializeUpdateResponse.Substring(28, 12);
                        string cardCryptogram = initializeUpdateResponse.Substring(40, 16);

                        //Generate ENC using static keys
                        string enc1 = "0182" + sequenceCounter + "000000000000000000000000";
                        // Each session key is the static key 3DES-CBC encrypted with no IV over a
                        // 16-byte block of constant, counter and zero fill; only the first two
                        // bytes of the block differ between ENC, MAC and DEK.
                        enc = TrippleDES.Encrypt(HexStringConverter.ToByteArray(configuration.ENC, HexStringConverter.HexSeparator.Space), null, HexStringConverter.ToByteArray(enc1, HexStringConverter.HexSeparator.None), CipherMode.CBC, PaddingMode.Zeros);
                        string encKey1 = HexStringConverter.FromByteArray(enc, HexStringConverter.HexSeparator.None);

                        //Generate MAC using Static Key
                        string mac1 = "0101" + sequenceCounter + "000000000000000000000000";
                        mac = TrippleDES.Encrypt(HexStringConverter.ToByteArray(configuration.MAC, HexStringConverter.HexSeparator.Space), null, HexStringConverter.ToByteArray(mac1, HexStringConverter.HexSeparator.None), CipherMode.CBC, PaddingMode.Zeros);
                        string macKey1 = HexStringConverter.FromByteArray(mac, HexStringConverter.HexSeparator.None);

                        //Generate DEK using Static Key
                        string dek1 = "0181" + sequenceCounter + "000000000000000000000000";
                        dek = TrippleDES.Encrypt(HexStringConverter.ToByteArray(configuration.KEK, HexStringConverter.HexSeparator.Space), null, HexStringConverter.ToByteArray(dek1, HexStringConverter.HexSeparator.None), CipherMode.CBC, PaddingMode.Zeros);

                        //Card Cryptogram Derivation Data
                        string sessionKeyDerivationData = hostRandomNumber + sequenceCounter + cardChallenge + "8000000000000000";
                        byte[] sessionKeyDerivationDataBytes = HexStringConverter.ToByteArray(sessionKeyDerivationData, HexStringConverter.HexSeparator.None);

                        // Matched as exact hex text, so it relies on both sides producing the same
                        // letter case.
                        byte[] calculatedCardCryptogram = TrippleDES.GetMAC(enc, sessionKeyDerivationDataBytes, PaddingMode.Zeros, 8);
                        if (cardCryptogram != HexStringConverter.FromByteArray(calculatedCardCryptogram, HexStringConverter.HexSeparator.None))
                        {
                            throw new VelveNixException("Unable to validate the returned Card Cryptogram");
                        }

                        // In this mode the host cryptogram uses a value derived from the AID in
                        // place of the card challenge, cut to 12 hex digits (6 bytes) to keep the
                        // input length unchanged.
                        if (configuration.SCP_Mode == SCP02_SCPMode.SCP_Mode_55)
                        {
                            cardChallenge = SimpleDES.C_MAC(mac, HexStringConverter.ToByteArray(aid, HexStringConverter.HexSeparator.Space)).Substring(0, 12);
                        }

                        //Calculates the host cryptogram using ENC
                        string hostCryptogramInput = sequenceCounter + cardChallenge + hostRandomNumber + "8000000000000000";
                        // Encrypting the 24-byte input gives three blocks; Substring(32) keeps the
                        // last 8 bytes, which is the CBC MAC.
                        string hostCryptogram = HexStringConverter.FromByteArray(TrippleDES.Encrypt(HexStringConverter.ToByteArray(encKey1, HexStringConverter.HexSeparator.None), null, HexStringConverter.ToByteArray(hostCryptogramInput, HexStringConverter.HexSeparator.None), CipherMode.CBC, PaddingMode.Zeros), HexStringConverter.HexSeparator.None).Substring(32);

                        //External Authenticate command
                        string authenticateCommand = "8482" + HexStringConverter.FromByte((byte)GetEncryptionMode()) + "0010" + hostCryptogram;

                        //Calculate MAC of the commmand
                        byte[] macKeyBytes = HexStringConverter.ToByteArray(macKey1, HexStringConverter.HexSeparator.None);
                        byte[] authenticateCommandBytes = HexStringConverter.ToByteArray(authenticateCommand, HexStringConverter.HexSeparator.None);
                        string ddCommandMac = SimpleDES.C_MAC(macKeyBytes, authenticateCommandBytes);
                        // This C-MAC becomes the chaining value from which the first wrapped
                        // command's MAC starts.
                        icv = HexStringConverter.ToByteArray(ddCommandMac, HexStringConverter.HexSeparator.None);

                        response = cardIo.SendApdu(new ApduCommand(authenticateCommand + ddCommandMac));

                        if (response.Sw1Sw2 == SecurityProtocolConstants.RC_9000)
                        {
                            isSessionEstablished = true;
                        }
                        else
                            throw new VelveNixException("External Authenticate - Incorrect get response.");
                    }
                    else
                        throw new VelveNixException("Initialize Update - Incorrect get response.");
                }
            }
            else if (response.Sw1Sw2 == SecurityProtocolConstants._6A82_CODE)//ISD/SD ID incorrect.
            {

                throw new VelveNixException("ISD/SD ID is not correct.");

            }

            return isSessionEstablished;
        }

        /// <summary>
        /// Method Will be used to transmit the command
        /// </summary>
        /// <param name="command">Command to be wrapped and masked using SecurityProtocol module</param>
        /// <param name="isWrappingRequired">Indicates whether the command must be wrapped</param>
        /// <returns>Response of the card</returns>
        public ApduResponse TransmitCommand(ApduCommand command,bool isWrappingRequired=false)
        {
            //Wrap the Command
            ApduCommand wrappedCommand = WrapAPDUCommand(command,isWrappingRequired);
            // Logs the clear form only when the command was actually wrapped.
            if (isWrappingRequired && configuration.Security_Mode!=SCP02_SecurityMode.None)
            {
                RaiseCustomMessageSent(new GenericEventArgs<string>(";Clear Command : " + command));
            }

            ApduResponse response = cardIo.SendApdu(wrappedCommand);
            return response;

        }
        /// <summary>
        /// No action is performed. Default implementation.
        /// </summary>
        /// <param name="dataToBeUnWrapped">Response data</param>
        /// <returns>The response data unchanged</returns>
        public string UnWrappResponseData(string dataToBeUnWrapped)
        {
            return dataToBeUnWrapped;
        }

        /// <summary>
        /// Method will be used to closed GP session using SCP02 Protocol
        /// </summary>
        /// <returns>TRUE if session is closed</returns>
        public bool CloseSession()
        {
            // Has no effect on the card; TerminateSession is the call that disconnects.
            return true;
        }

        /// <summary>
        /// Terminates the session forcefully
        /// </summary>
        public void TerminateSession()
        {
            if (cardIo != null)
            {
                cardIo.DisconnectCard();
            }


        }
        /// <summary>
        /// Gets the encryption mode which application must use for the encryption of sensitive data.
        /// This method will map the configuration option to required Encryption mode based on the profiling security level defined in the configuration file
        /// </summary>
        /// <returns>Encryption mode to be used</returns>
        SCP02_SecurityMode GetEncryptionMode()
        {
            // CencMac is also the result for any configured value the branches below do not list.
            SCP02_SecurityMode encryptionMode = SCP02_SecurityMode.CencMac;
            if (configuration.Security_Mode.Equals(SCP02_SecurityMode.None))
            {
                encryptionMode = SCP02_SecurityMode.None;
            }
            else if (configuration.Security_Mode.Equals(SCP02_SecurityMode.MAC))
            {
                encryptionMode = SCP02_SecurityMode.MAC;
            }
            else if (configuration.Security_Mode.Equals(SCP02_SecurityMode.CencMac))
            {
                encryptionMode = SCP02_SecurityMode.CencMac;
            }
            return encryptionMode;
        }


        /// <summary>
        /// Wraps the command in required fashion using the keys and securitylevel defined in the configuration
        /// </summary>
        /// <param name="command">Command to be wrapped</param>
        /// <param name="isWrappingRequired">Indicates whether the command must be wrapped</param>
        /// <returns>Wrapped command</returns>
        private ApduCommand WrapAPDUCommand(ApduCommand command, bool isWrappingRequired = false)
        {
            //Get the APDU 
            byte[] unWrappedCommand = HexStringConverter.ToByteArray(command.ToString(), HexStringConverter.HexSeparator.None);
           

            // Returned untouched: unwrapped requests, no security, and GET RESPONSE (INS C0),
            // which must not advance the MAC chain.
            if (!isWrappingRequired || configuration.Security_Mode == SCP02_SecurityMode.None || unWrappedCommand[1] == 0xC0)
            {
                return command;
            }


            // Sets the class byte to 84 to mark secure messaging; this class byte is part of the
            // MAC input.
            unWrappedCommand[0] = 0x84;
            // A header followed only by Le has no data field: Le is dropped and Lc becomes 00.
            if (unWrappedCommand.Length == 5)
                unWrappedCommand[4] = 0;
            byte[] ddPadding;

            //---------------------------------------------------
            ddPadding = new byte[(unWrappedCommand[4]) + 1];
            // Assumes a short APDU with Lc at byte 4; an extended length will not fit this
            // layout.
            Array.Copy(unWrappedCommand, 5, ddPadding, 0, unWrappedCommand[4]);

            ddPadding[unWrappedCommand[4]] = 0x80;   //Padding Data
            // Lc grows by 8 to cover the MAC, and the MAC is computed over this already larger
            // length; Lc above 247 overflows the byte.
            unWrappedCommand[4] += 8;
            // The trailing 80 is only for the MAC input and is removed again once the MAC is done.
            Array.Resize(ref unWrappedCommand, unWrappedCommand.Length + 1);
            unWrappedCommand[unWrappedCommand.Length - 1] = 0x80;    //Padding for MAC calculation
            //---------------------------------------------------

            //Modified ICV for MAC ---- it will always be single DES
            byte[] messageAuthenticationCodeForICV = new byte[8];
            Array.Copy(mac, 0, messageAuthenticationCodeForICV, 0, 8);
            //ICV-BYTE
            icv = SimpleDES.Encrypt(messageAuthenticationCodeForICV, null, icv, CipherMode.ECB, PaddingMode.None);

            if (unWrappedCommand.Length > 8)
            {
                byte[] toBeFullyEncrypted;
                // Full 8-byte blocks run through single DES CBC while the last block goes through
                // 3DES. A 16-byte input splits 8 plus 8; a 21-byte input splits 16 plus 5, with
                // the tail zero-padded.
                if (unWrappedCommand.Length % 8 == 0)
                {
                    toBeFullyEncrypted = new byte[(unWrappedCommand.Length) - 8];
                }
                else
                {
                    toBeFullyEncrypted = new byte[(unWrappedCommand.Length) - (unWrappedCommand.Length % 8)];
                }



                Array.Copy(unWrappedCommand, 0, toBeFullyEncrypted, 0, toBeFullyEncrypted.Length);
                byte[] macForICVBlock = new byte[8];
                Array.Copy(mac, 0, macForICVBlock, 0, 8);
                //--ICV-Value
                byte[] output = SimpleDES.Encrypt(macForICVBlock, icv, toBeFullyEncrypted, CipherMode.CBC, PaddingMode.None);
                // The last cipher block is the running MAC that the final 3DES step continues
                // from.
                Array.Copy(output, (output.Length - 8), icv, 0, 8);

                byte[] remainingToBeEncryptedWithMac = new byte[unWrappedCommand.Length - toBeFullyEncrypted.Length];
                Array.Copy(unWrappedCommand, toBeFullyEncrypted.Length, remainingToBeEncryptedWithMac, 0, remainingToBeEncryptedWithMac.Length);
                // The result, which stays in icv, is both the C-MAC appended to this command and
                // the chaining value for the next one.
                icv = TrippleDES.Encrypt(mac, icv, remainingToBeEncryptedWithMac, CipherMode.CBC, PaddingMode.Zeros);

            }
            else
            {
                icv = TrippleDES.Encrypt(mac, icv, unWrappedCommand, CipherMode.CBC, PaddingMode.Zeros);
            }

            // Drops the MAC padding byte added earlier, leaving header, enlarged Lc and clear
            // data.
            Array.Resize(ref unWrappedCommand, unWrappedCommand.Length - 1);

            if (configuration.Security_Mode == SCP02_SecurityMode.MAC)
            {
                return new ApduCommand(HexStringConverter.FromByteArray(unWrappedCommand, HexStringConverter.HexSeparator.None) + HexStringConverter.FromByteArray(icv, HexStringConverter.HexSeparator.None));
            }
            else
            {
                // The data is encrypted from a zero IV with no chaining between commands, then the
                // C-MAC of the clear command is appended.
                byte[] encdata;
                encdata = HexStringConverter.ToByteArray(
                    HexStringConverter.FromByteArray(
                    TrippleDES.Encrypt(enc, null, ddPadding, CipherMode.CBC, PaddingMode.Zeros), HexStringConverter.HexSeparator.None)
                    + HexStringConverter.FromByteArray(icv, HexStringConverter.HexSeparator.None), HexStringConverter.HexSeparator.None);
                //Now find the length byte of the command after encryption.

                string hexLength = HexStringConverter.DecimalToHexString(encdata.Length);

                // Lc is rebuilt from the ciphertext plus 8-byte MAC length, replacing the +8 value
                // used for the MAC.
                return new ApduCommand(unWrappedCommand[0], unWrappedCommand[1], unWrappedCommand[2],
                                        unWrappedCommand[3], HexStringConverter.ToByte(hexLength), encdata);
            }
        }

    }
}
