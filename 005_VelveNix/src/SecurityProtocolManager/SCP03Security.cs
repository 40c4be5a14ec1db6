using System;
using GALVENIX.IO.SmartCard.DataTypes;
using System.Security.Cryptography;
using CipherMode = System.Security.Cryptography.CipherMode;
using VelveNix.AlgoManager;
using VelveNix.CommandsManager;
using VelveNix.Enums;
using VelveNix.Exceptions;
using VelveNix.Common;
using VelveNix.Models.Configurations;
using GALVENIX.IO.SmartCard.Facades;

namespace VelveNix.SecurityProtocolManager
{
    /// <summary>
    /// Implementation will contain logic for SCP03 Protocol
    /// </summary>
    internal class SCP03Security : ISecurityProtocolManager
    {


        // Class Level Variable
        ISmartCardIO cardIo;
        string aid;
        SCP03 configuration;

        /// <summary>
        /// Commands wrapped since authentication; it feeds both the command and response encryption
        /// IVs.
        /// </summary>
        public int Counter { get; set; }

        /// <summary>
        /// Byte Array used for ENC Calculation
        /// </summary>
        byte[] s_enc;

        /// <summary>
        /// Byte Array used for MAC Calculation
        /// </summary>
        byte[] s_mac;

        /// <summary>
        /// Byte Array used for RMAC Calculation
        /// </summary>
        byte[] s_rmac;

        /// <summary>
        /// Length of the session keys
        /// </summary>
        int sessionKeyLen;

        /// <summary>
        /// Holds the MAC chaining value of the last command
        /// </summary>
        string macDataChaining;

        /// <summary>
        /// Session MAC key as hex string
        /// </summary>
        string s_macString = string.Empty;

        /// <summary>
        /// Session RMAC key as hex string
        /// </summary>
        string s_rmacString = string.Empty;

        /// <summary>
        /// Events raised by Security Protocol layer to capture and print the request/response in the Auditlogging
        /// </summary>
        public event EventHandler<GenericEventArgs<string>> CustomMessageSent;

        /// <summary>
        /// Method used to raise custom events
        /// </summary>
        /// <param name="e">Event arguments holding the message</param>
        void RaiseCustomMessageSent(GenericEventArgs<string> e)
        {
            CustomMessageSent?.Invoke(this, e);
        }


        /// <summary>
        /// Constructor initializes the required parameters
        /// </summary>
        /// <param name="cardIo">SmartCard IO Instance</param>
        /// <param name="aid">Specified global platform aid</param>
        /// <param name="configuration">Specified configuration of SCP03 protocol</param>
        public SCP03Security(ISmartCardIO cardIo, string aid, SCP03 configuration)
        {
            this.cardIo = cardIo;
            this.aid = aid;
            this.configuration = configuration;
            // Hex-with-spaces key text: 47 characters is 16 bytes, 71 is 24 bytes, and any other
            // length is treated as 32 bytes.
            if (configuration.ENC.Length == 47)/* 16-Byte */
            {
                sessionKeyLen = 16;
            }
            else if (configuration.ENC.Length == 71)/* 24-Byte */
            {
                sessionKeyLen = 24;
            }
            else /* 32-Byte */
            {
                sessionKeyLen = 32;
            }

            s_enc = new byte[sessionKeyLen];
            s_mac = new byte[sessionKeyLen];
            s_rmac = new byte[sessionKeyLen];
        }
        /// <summary>
        /// Establishes the session using SCP03 Implementation.
        /// </summary>
        /// <returns>TRUE if session is established</returns>
        public bool EstablishSession()
        {
            bool isSessionEstablished = false;
            string CryptogramSize = "";
            string macAlgo = configuration.ENC;
            // The zero chaining value means the EXTERNAL AUTHENTICATE MAC starts from 16 zero
            // bytes.
            string ivKey = "00000000000000000000000000000000";
            string h = CommonUtility.GetRandomNumber(16);
            //Select File command
            string formattedAid = aid.Replace(" ", string.Empty);
            string selectCommand = "00A40400" + HexStringConverter.DecimalToHexString(formattedAid.Length / 2) + formattedAid;
            ApduResponse response = cardIo.SendApdu(new ApduCommand(selectCommand));

            // Only 61xx, 9Fxx and 9Exx statuses go on to the handshake, all used as cues that
            // response data waits.
            if (response.Sw1_Equals(0x61) || response.Sw1_Equals(0x9F) || response.Sw1_Equals(0x9E))/* Returned counter of the response*/
            {
                //Initialize Update Command
                response = cardIo.SendApdu(new ApduCommand("8050" + configuration.keyVersion + "0008" + h));

                //GetResponse
                response = cardIo.SendApdu(new ApduCommand("00C0000020"));

                if (response.Sw1 == 0x6C)
                {
                    response = cardIo.SendApdu(CommandBuilder.GetResponseCommand(response.Sw2));
                }

                string init_update_resp = response.ResponseData;
                // 64 hex digits is 32 bytes; the challenge sits at byte offset 13 and the
                // cryptogram at 21, each 8 bytes.
                if (init_update_resp.Length == 64)//INIT_UPDATE_RESP_32
                {
                    string cardChallenge = init_update_resp.Substring(26, 16);
                    string cardGenCryptogram = init_update_resp.Substring(42, 16);

                    string labelPrefix = "0000000000000000000000";

                    string senc = "04";

                    string smac = "06";

                    string srmac = "07";
                    string sessionType = "00";

                    //---------------------

                    //For example when it is AES 128, byte counter is 01,SESSION LEN = 16 ,Crypto APDU = 0x0080
                    //For example when it is AES 256, byte counter is 02,SESSION LEN = 32 ,Crypto APDU = 0x0100

                    //The outout of this is the Seesion keys appended eg: S-ENC ,S-MAC,S-RMAC--for futher calculation

                    //---------------

                    string io_counter;

                    if (macAlgo.Length == 47)/* 16-Byte*/
                    {
                        // Here "0080" is the derived key length in bits (128) and io_counter the
                        // number of 16-byte CMAC blocks needed; 24- and 32-byte keys need two.
                        CryptogramSize = "0080";
                        io_counter = "01";
                    }
                    else if (macAlgo.Length == 71)/* 24-Byte*/
                    {
                        CryptogramSize = "00C0";
                        io_counter = "02";
                    }
                    else /* 32-Byte*/
                    {
                        CryptogramSize = "0100";
                        io_counter = "02";
                    }

                    string encDerivationData = labelPrefix + senc + sessionType;
                    string macDerivationData = labelPrefix + smac + sessionType;
                    string rmacDerivationData = labelPrefix + srmac + sessionType;

                    // The context is the 8-byte host challenge followed by the 8-byte card
                    // challenge.
                    string crypto_counter = h + cardChallenge;

                    //Invoke function finally to generate session keys
                    CalculateSessionKeys(encDerivationData, macDerivationData, rmacDerivationData, CryptogramSize, io_counter, crypto_counter);

                    //Calculate Card Cryptogam

                    //Append Hex Data to normal string
                    string CardCryptogram = "00000000000000000000000000004001" + h + cardChallenge;
                    string hostCardCryptogramMac = HexStringConverter.FromByteArray(AES.C_MAC(HexStringConverter.FromByteArray(s_mac, HexStringConverter.HexSeparator.None), CardCryptogram), HexStringConverter.HexSeparator.None).Replace(" ", "").Substring(0, 16);

                    if (!cardGenCryptogram.Equals(hostCardCryptogramMac))
                    {
                        throw new VelveNixException(string.Format("Card Cryptogram validation falied.\nValue of card Cryptogram(returned by Card) is: {0}\n Value of Card Cryptogram(Calculated by Tool) is: {1}", cardGenCryptogram, hostCardCryptogramMac));
                    }
                    //---------------------

                    string CcrtyptogramData = "00000000000000000000000100004001" + h + cardChallenge;

                    string SMACData = HexStringConverter.FromByteArray(AES.C_MAC(HexStringConverter.FromByteArray(s_mac, HexStringConverter.HexSeparator.None), CcrtyptogramData), HexStringConverter.HexSeparator.None).Replace(" ", "").Substring(0, 16);

                    // Prints the level number in decimal, so it is valid hex only for values below
                    // 10.
                    string externalAuthenticateCmd = "8482" + ((int)configuration.SecurityLevel).ToString().PadLeft(2, '0')
                        + "0010"
                        + SMACData;

                    s_macString = HexStringConverter.FromByteArray(s_mac, HexStringConverter.HexSeparator.None);
                    string chainingData = ivKey + externalAuthenticateCmd;

                    // The full 16-byte MAC is kept as the chaining value; only the first 8 bytes
                    // go on the wire.
                    macDataChaining = HexStringConverter.FromByteArray(AES.C_MAC(s_macString, chainingData), HexStringConverter.HexSeparator.None).Replace(" ", "");
                    string mac = macDataChaining.Substring(0, 16);

                
                    response = cardIo.SendApdu(new ApduCommand(externalAuthenticateCmd + mac));
               
                    if (response.Sw1Sw2 == SecurityProtocolConstants.RC_9000)
                    {
                        isSessionEstablished = true;
                        // Resets the counter so the first wrapped command gets IV counter 1.
                        Counter = 0;
                    }
                    else
                        throw new VelveNixException("External Authenticate - Incorrect get response.");
                }
                else
                    throw new VelveNixException("Initialize Update - Incorrect get response.");
            }
            else if (response.Sw1Sw2 == SecurityProtocolConstants._6A82_CODE)//ISD/SD ID incorrect.
            {

                throw new VelveNixException("ISD/SD ID is not correct.");

            }

            return isSessionEstablished;
        }
        /// <summary>
        /// Generate session keys required for ISD and SD session
        /// </summary>
        /// <param name="encLabel">ENC label</param>
        /// <param name="macLabel">MAC label</param>
        /// <param name="rMacLabel">RMAC label</param>
        /// <param name="cryptogramSize">Crypto specific size</param>
        /// <param name="bytecounter">Specific byte counter label</param>
        /// <param name="contextSession">Context session label</param>
        public void CalculateSessionKeys(string encLabel, string macLabel, string rMacLabel, string cryptogramSize, string bytecounter, string contextSession)
        {
            string senc = "";
            string smac = "";
            string srmac = "";
            string io_counter = "01";
            byte[] encyp;
            byte[] macip;
            byte[] resmac;
            int sessionEncLength = 16;
            int opCounter = 0;

            // Any value other than "01" gets two rounds; the second round uses counter 02.
            if (bytecounter == "01")
            {
                opCounter = 1;
            }
            else
            {
                opCounter = 2;
            }
            for (int count = 0; count < opCounter; count++)
            {
                senc = encLabel + cryptogramSize + io_counter + contextSession;
                smac = macLabel + cryptogramSize + io_counter + contextSession;
                srmac = rMacLabel + cryptogramSize + io_counter + contextSession;

                //Generate S-ENC, S-MAC, S-RMAC for ENC

                encyp = AES.C_MAC(configuration.ENC, senc);
                macip = AES.C_MAC(configuration.MAC, smac);
                resmac = AES.C_MAC(configuration.DEK, srmac);
                io_counter = "02";
                // Copies 16 bytes per round, 8 in the second round for 24-byte keys, so the keys
                // are filled as 16+16 or 16+8.
                Array.Copy(encyp, 0, s_enc, count * 16, sessionEncLength);
                Array.Copy(macip, 0, s_mac, count * 16, sessionEncLength);
                Array.Copy(resmac, 0, s_rmac, count * 16, sessionEncLength);
                if (configuration.ENC.Length == 71)
                {
                    sessionEncLength = 8;
                }
            }
        }


        public string UnWrappResponseData(string cipheredresponsedata)
        {
            string returnValue = cipheredresponsedata;
            if (!string.IsNullOrEmpty(cipheredresponsedata))
            {
                switch (configuration.SecurityLevel)
                {
                    case SCP03_SecurityLevel.CMac_RMac:
                    case SCP03_SecurityLevel.CDecryption_CMac_RMac:

                        // The trailing 16 hex digits are the 8-byte R-MAC, which is stripped and
                        // not checked; data of 17 digits or fewer is returned as is.
                        if (cipheredresponsedata.Length > 17)
                            returnValue = cipheredresponsedata.Substring(0, cipheredresponsedata.Length - 16);

                        break;
                    case SCP03_SecurityLevel.CDecryption_REncryption_CMac_RMac:
                        if (cipheredresponsedata.Length > 17)
                        {
                            string cryptedResponseData = cipheredresponsedata.Substring(0, cipheredresponsedata.Length - 16);
                            // Deciphers with the IV for the current Counter, so it must run before
                            // the next wrap increments it.
                            returnValue = HexStringConverter.FromByteArray(AES.Decrypt(s_enc, GetICVUsedForRDataEncryption(), HexStringConverter.ToByteArray(cryptedResponseData, HexStringConverter.HexSeparator.None), CipherMode.CBC, PaddingMode.None), HexStringConverter.HexSeparator.None);
                            returnValue = RemovePadding(returnValue);
                        }

                        break;
                }

            }

            return returnValue;
        }
        /// <summary>
        /// Method will be used to closed GP session using SCP03 Protocol
        /// </summary>
        /// <returns>TRUE if session is closed</returns>
        public bool CloseSession()
        {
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
        /// Method Will be used to transmit the command
        /// </summary>
        /// <param name="command">Command to be wrapped and masked using SecurityProtocol module</param>
        /// <param name="isWrappingRequired">Indicates whether the command must be wrapped</param>
        /// <returns>Response of the card</returns>
        public ApduResponse TransmitCommand(ApduCommand command, bool isWrappingRequired = false)
        {
            ApduCommand wrappedCommand = WrapAPDUCommand(command, isWrappingRequired);
            if (isWrappingRequired)
            {
                RaiseCustomMessageSent(new GenericEventArgs<string>(";Clear Command : " + command));
            }

            ApduResponse response = cardIo.SendApdu(wrappedCommand);
            return response;
        }


        /// <summary>
        /// Wrappes the commands as per the security level defined in the configuration
        /// </summary>
        /// <param name="command">APDU command to be written to the card</param>
        /// <param name="isWrappingRequired">Indicates whether the command must be wrapped</param>
        /// <returns>Wrapped command</returns>
        ApduCommand WrapAPDUCommand(ApduCommand command, bool isWrappingRequired = false)
        {
            if (!isWrappingRequired)
            {
                return command;
            }

            //Get the APDU 
            byte[] unWrappedCommand = HexStringConverter.ToByteArray(command.ToString(), HexStringConverter.HexSeparator.None);

            // GET RESPONSE skips wrapping and leaves Counter and the MAC chain unchanged.
            if (unWrappedCommand[1] == 0xC0)
            {
                return command;
            }

            //Wrap the APDU COmmand eg: 84 E2 10 00 24
            byte[] encryptedData;
            byte[] macData;
            string strLength;
            ApduCommand modifiedCommand = null;
            Counter++;
            switch (configuration.SecurityLevel)
            {
                case SCP03_SecurityLevel.CDecryption_CMac:
                case SCP03_SecurityLevel.CDecryption_CMac_RMac:
                case SCP03_SecurityLevel.CDecryption_REncryption_CMac_RMac:

                    encryptedData = ModifyCEncryptionData(unWrappedCommand);
                    macData = CalculateCmacOnModifiedApdu(unWrappedCommand, HexStringConverter.FromByteArray(encryptedData, HexStringConverter.HexSeparator.None));
                    macDataChaining = HexStringConverter.FromByteArray(macData, HexStringConverter.HexSeparator.None);
                    string MacData = macDataChaining.Substring(0, 16);

                    // Lc is the ciphertext length plus 8 bytes of MAC.
                    string cmdWithModifiedLength = "84" + HexStringConverter.FromByteArray(unWrappedCommand, HexStringConverter.HexSeparator.None).Substring(2, 6) + (HexStringConverter.FromByteArray(encryptedData, HexStringConverter.HexSeparator.None).Length / 2 + 8).ToString("X2")/*make size of byte*/ +
                        HexStringConverter.FromByteArray(encryptedData, HexStringConverter.HexSeparator.None);

                    modifiedCommand = new ApduCommand(cmdWithModifiedLength + MacData);
                    break;
                case SCP03_SecurityLevel.CMac:
                case SCP03_SecurityLevel.CMac_RMac:
                    // Lc in the wrapped form is the clear data length plus the 8-byte MAC.
                    strLength = HexStringConverter.DecimalToHexString(command.P3 + 8); /* make size of byte*/

                    string wrappedApdu = command.ToString();
                    wrappedApdu = "84" + wrappedApdu.Substring(2, 6) + strLength + wrappedApdu.Substring(10);

                    // The previous full 16-byte MAC comes first, chaining each command to the one
                    // before it.
                    string chainingData = macDataChaining +  wrappedApdu;
               
                    macDataChaining = HexStringConverter.FromByteArray(AES.C_MAC(s_macString, chainingData), HexStringConverter.HexSeparator.None).Replace(" ", "");
                    string MacData1 = macDataChaining.Substring(0, 16);

                    modifiedCommand = new ApduCommand(wrappedApdu + MacData1);

                    break;

                case SCP03_SecurityLevel.NoSecurity:

                    modifiedCommand = command;

                    break;
            }
            // Null when the security level matches no case here.
            return modifiedCommand;
        }

        /// <summary>
        /// Calculate Cmac (Mac to be appended at the end of command, This mac is generated on top of encrypted data)
        /// </summary>
        /// <param name="apduToWrap">Plain APDU</param>
        /// <param name="encddata">Encrypted command data</param>
        /// <returns>Calculated MAC</returns>
        byte[] CalculateCmacOnModifiedApdu(byte[] apduToWrap, string encddata)
        {
            string appendCEncryptedData = "84" + HexStringConverter.FromByteArray(apduToWrap, HexStringConverter.HexSeparator.None).Substring(2, 6) + ((encddata.Length / 2) + 8).ToString("X2") /*make size of byte*/+
                                          encddata;
            string chainingData = macDataChaining + appendCEncryptedData;

            byte[] macData = AES.C_MAC(HexStringConverter.FromByteArray(s_mac, HexStringConverter.HexSeparator.None), chainingData);

            return macData;
        }
        /// <summary>
        /// Will be used to Encrypt the data for encrypting sensitive data
        /// </summary>
        /// <param name="apduToWrap">Plain APDU</param>
        /// <returns>Encrypted command data</returns>
        public byte[] ModifyCEncryptionData(byte[] apduToWrap)
        {
            byte[] Icv = GetICVUsedForCDataEncryption();
            // Takes everything after the 5-byte header and adds an 80 byte, then zero fills to a
            // 16-byte boundary. Five bytes of data give 6 with padding, then 16.
            string unwrappedPlainCommandData = HexStringConverter.FromByteArray(apduToWrap, HexStringConverter.HexSeparator.None).Substring(10, (HexStringConverter.FromByteArray(apduToWrap, HexStringConverter.HexSeparator.None).Length - 10)) + "80";

            //pad it with the required 
            while (unwrappedPlainCommandData.Length % 32 != 0)
            {
                unwrappedPlainCommandData = unwrappedPlainCommandData + "00";
            }

            byte[] encryptedData = AES.Encrypt(s_enc, Icv, HexStringConverter.ToByteArray(unwrappedPlainCommandData, HexStringConverter.HexSeparator.None), CipherMode.CBC, PaddingMode.None);

            return encryptedData;
        }
        /// <summary>
        /// Method will be used to get ICV for encrpted data usage
        /// </summary>
        /// <returns>ICV for command data encryption</returns>
        public byte[] GetICVUsedForCDataEncryption()
        {
            //Get the ICv key
            string add1Counter = Counter.ToString("X32");

            // Left-pads the counter to 16 bytes, so counter 3 becomes fifteen 00 bytes then 03.
            while (add1Counter.Length % 32 != 0)
            {
                add1Counter = "00" + add1Counter;
            }
            return AES.Encrypt(s_enc, new byte[16], HexStringConverter.ToByteArray(add1Counter, HexStringConverter.HexSeparator.None), CipherMode.CBC, PaddingMode.None);
        }
        /// <summary>
        /// Method will be used to get the unencrypted response
        /// </summary>
        /// <param name="actualResponseData">Response data returned by the card</param>
        /// <returns>Decrypted response data</returns>
        string GetPlainResponseData(string actualResponseData)
        {
            string unWrappedResponseData = null;
            byte[] responseProfileLoad = HexStringConverter.ToByteArray(actualResponseData, HexStringConverter.HexSeparator.None);

            if (!IsResponsePresent(HexStringConverter.ToByteArray(actualResponseData, HexStringConverter.HexSeparator.None)))
            {
                return actualResponseData;
            }
            // Byte 1 is taken as the length of a BER tag 86 object, whose content starts at hex
            // offset 4; lengths above 127 do not fit this layout.
            int strStartIndex = responseProfileLoad[1] * 2;
            actualResponseData = actualResponseData.Substring(4, strStartIndex);

            string cryptedResponseData = actualResponseData.Substring(0, actualResponseData.Length - 16);

            if (!string.IsNullOrEmpty(cryptedResponseData))
            {

                unWrappedResponseData = HexStringConverter.FromByteArray(AES.Decrypt(s_enc, GetICVUsedForRDataEncryption(), HexStringConverter.ToByteArray(cryptedResponseData, HexStringConverter.HexSeparator.None), CipherMode.CBC, PaddingMode.None), HexStringConverter.HexSeparator.None);
            }

            return unWrappedResponseData;
        }
        /// <summary>
        /// Reponse is present or not check
        /// </summary>
        /// <param name="responseProfileLoad">Response bytes</param>
        /// <returns>TRUE if a response is present</returns>
        private static bool IsResponsePresent(byte[] responseProfileLoad)
        {
            return (responseProfileLoad.Length != 0 && responseProfileLoad[0] == 0x86 && responseProfileLoad[1] > 0) ? true : false;
        }
        /// <summary>
        /// Method will be used to get ICV for R Data profile
        /// </summary>
        /// <returns>ICV for response data decryption</returns>
        byte[] GetICVUsedForRDataEncryption()
        {
            string add80 = "80"; //Plus 80 + Counter(16 byte long)
            while (add80.Length % 32 != 0)
            {
                add80 += "00";
            }
            // Builds 80 followed by zeros with the counter in the last four bytes.
            add80 = add80.Substring(0, (add80.Length - 8)) + Counter.ToString("X8"); //Substr to remove 00 and put the counter in its place.
            return AES.Encrypt(s_enc, new byte[16], HexStringConverter.ToByteArray(add80, HexStringConverter.HexSeparator.None), CipherMode.CBC, PaddingMode.None);
        }

        /// <summary>
        /// Strips trailing 00 bytes and then one 80; data with no 80 marker loses its trailing
        /// zeros, and an empty string throws.
        /// </summary>
        string RemovePadding(string dataWithPadding)
        {
            bool cond = true;
            while (cond)
            {
                string lastWord = dataWithPadding.Substring(dataWithPadding.Length - 2, 2);
                if (lastWord.Equals("00") || lastWord.Equals("80"))
                {
                    if (lastWord.Equals("00"))
                    {
                        dataWithPadding = dataWithPadding.Substring(0, dataWithPadding.Length - 2);
                    }
                    else if (lastWord.Equals("80"))
                    {
                        dataWithPadding = dataWithPadding.Substring(0, dataWithPadding.Length - 2);
                        cond = false;
                    }
                }
                else
                {
                    cond = false;
                }

            }
            return dataWithPadding;
        }
    }
}
