/*
 * Runs an AES-based secure channel whose commands travel inside another channel. EstablishSession
 * derives session keys from the configured ENC, MAC and DEK keys, a sequence counter, the host
 * challenge and the AID. It then builds a pair of opening commands and the first MAC chaining
 * value. TransmitCommand wraps each command according to the security level and sends the saved
 * opening commands, followed by the wrapped command, through SCP80Security. EstablishSession must
 * run first, because wrapping reads s_enc, s_mac, s_macString and macDataChaining, which only it
 * sets. Each wrapped command replaces macDataChaining and bumps Counter, so commands must be
 * wrapped in the order they are sent.
 */
using GALVENIX.IO.SmartCard.Facades;
using VelveNix.Common;
using VelveNix.Enums;
using VelveNix.Exceptions;
using VelveNix.Models.Configurations;
using System;
using GALVENIX.IO.SmartCard.DataTypes;
using System.Security.Cryptography;
using CipherMode = System.Security.Cryptography.CipherMode;
using VelveNix.AlgoManager;
using VelveNix.Loader;

namespace VelveNix.SecurityProtocolManager
{
    /// <summary>
    /// Keeps all session state in its fields; the key arrays and the chaining value are replaced
    /// whenever EstablishSession runs.
    /// </summary>
    public class SCP03OverSCP80Security : ISecurityProtocolManager
    {
        #region Private Members

        private ISmartCardIO cardIo = null;

        private string aid = String.Empty;
        private SCP03 scp03Configuration = null;
        private SCP80 scp80Configuration = null;
        private byte[] s_enc;
        private byte[] s_mac;
        private byte[] s_rmac;
        /// <summary>
        /// Full MAC of the last wrapped command as hex. Its first 16 hex digits are appended to
        /// that command, and the whole value is put in front of the MAC input of the next command.
        /// </summary>
        private string macDataChaining;
        private LoaderItemSecurityProtocol loaderItemSecurityProtocol;
        /// <summary>
        /// Counts sends since construction, starting at zero, and is written back as four hex
        /// digits after each send; it is separate from Counter.
        /// </summary>
        private int seq_counter;
        private string s_macString = string.Empty;
        private string s_rmacString = string.Empty;
        /// <summary>
        /// Hex of the two session-opening commands, which TransmitCommand puts in front of every
        /// command it sends.
        /// </summary>
        private string SessionEstablish = string.Empty;
        #endregion


        #region Public Properties
        public event EventHandler<GenericEventArgs<String>> CustomMessageSent;
        private void RaiseCustomMessageSent(GenericEventArgs<String> e)
        {
            CustomMessageSent?.Invoke(this, e);
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Only stores references; no card traffic or key derivation happens until EstablishSession
        /// runs.
        /// </summary>
        public SCP03OverSCP80Security(ISmartCardIO cardIo, String aid, SCP03 scp03Configuration, SCP80 scp80Configuration)
        {
            this.cardIo = cardIo;
            this.aid = aid;
            this.scp03Configuration = scp03Configuration;
            this.scp80Configuration = scp80Configuration;
            loaderItemSecurityProtocol = new LoaderItemSecurityProtocol();
        }
        #endregion
        /// <summary>
        /// Incremented once per wrapped command before encryption, so the first wrapped command
        /// uses 1; GetICVUsedForCDataEncryption turns it into the encryption ICV.
        /// </summary>
        public int Counter { get; set; }


        public bool EstablishSession()
        {
          
            // Only this level builds a session; any other level throws.
            if (scp03Configuration.SecurityLevel == SCP03_SecurityLevel.CDecryption_REncryption_CMac_RMac)
            {
                String seq_counter = loaderItemSecurityProtocol.Seq_counter.Replace(" ", "");
                String MAC_DataChaining_ICV = "0000000000000000000000";
                String TDEA_Value = "";
                String DEK_Key_Value = scp03Configuration.ENC;
                String MAC_Key_Value = scp03Configuration.MAC;
                String AES_Message_Block = "00000000000000000000000000000000";
                String Init_HostChallenege = loaderItemSecurityProtocol.Init_HostChallenege.Replace(" ", "");
                String cryptoGramSize = ""; // cryptoGramSize

                // data = '80' + '50' + KeyVersionNo + '0008' + Init_HostChallenge
                String currentSKAPDU = "8050" + scp03Configuration.keyVersion + "0008" + Init_HostChallenege; // Command APDU which is going to be sent to the card

                 
                // Key strings are space-separated hex, so 16 bytes give 32 digits plus 15 spaces,
                // which is 47 characters, and 24 bytes give 71; any other length is treated as 32
                // bytes.
                if (DEK_Key_Value.Length == 47) // AES+128
                {
                    TDEA_Value = "0040";
                    cryptoGramSize = "01";
                }
                else if (DEK_Key_Value.Length == 71) // AES+192
                {
                    TDEA_Value = "00C0";
                    cryptoGramSize = "02";
                }             
                else // AES+256
                {
                    TDEA_Value = "0100";
                    cryptoGramSize = "02";
                }
                // Layout: eleven zero bytes, 02, 00, the sequence counter, then the AID.
                String derivationConstant = MAC_DataChaining_ICV + "0200" + seq_counter + aid;
                String Input_Data_AES= seq_counter + "000000000000000000000000";
                // Encrypts the sequence counter followed by twelve zero bytes under the ENC key.
                // That ciphertext then keys a C_MAC over derivationConstant, and the first 12 hex
                // digits (6 bytes) are kept. This value is joined to the host challenge to form
                // the derivation context.
                String MAC_DC_ICV_Generation = HexStringConverter.FromByteArray(AES.C_MAC(HexStringConverter.FromByteArray(AES.Encrypt(HexStringConverter.ToByteArray(scp03Configuration.ENC, HexStringConverter.HexSeparator.Space),null, HexStringConverter.ToByteArray(Input_Data_AES, HexStringConverter.HexSeparator.None), CipherMode.CBC, PaddingMode.Zeros), HexStringConverter.HexSeparator.None), derivationConstant), HexStringConverter.HexSeparator.None).Replace(" ", "").Substring(0, 12);


                String encLabel = "04";
                String macLabel = "06";
                String rMacLabel = "07";
                String skLabel = "00";
                // These are the values passed on. TDEA_Value fills the cryptogramSize slot and
                // ends up right after the label, while cryptoGramSize fills the bytecounter slot
                // and decides whether one or two C_MAC blocks are produced.
                if (DEK_Key_Value.Length == 47) // AES+128
                {
                    TDEA_Value = "0080";
                    cryptoGramSize = "01";
                }
                else if (DEK_Key_Value.Length == 71) // AES+192
                {
                    TDEA_Value = "00C0";
                    cryptoGramSize = "02";
                }
                else // AES+256
                {
                    TDEA_Value = "0100";
                    cryptoGramSize = "02";
                }
                // Each label becomes eleven zero bytes, the label byte and a zero byte. For
                // AES-128, encLabel reads eleven 00 bytes, 04, 00; CalculateSessionKeys then
                // follows it with 0080, block counter 01 and locHSTDKey.
                encLabel = MAC_DataChaining_ICV + encLabel + skLabel;
                macLabel = MAC_DataChaining_ICV + macLabel + skLabel;
                rMacLabel = MAC_DataChaining_ICV + rMacLabel + skLabel;
                String locHSTDKey = Init_HostChallenege + MAC_DC_ICV_Generation;
                CalculateSessionKeys(encLabel, macLabel, rMacLabel, TDEA_Value, cryptoGramSize, locHSTDKey);


                String contextSKA = "00000000000000000000000000004001" + Init_HostChallenege + MAC_DC_ICV_Generation;

                // MACs contextSKA under the new S-MAC and keeps the first 8 bytes as the
                // cryptogram that goes into GetData_CRD.
                String Cryptogram = HexStringConverter.FromByteArray(AES.C_MAC(HexStringConverter.FromByteArray(s_mac, HexStringConverter.HexSeparator.None), contextSKA), HexStringConverter.HexSeparator.None).Replace(" ", "").Substring(0, 16);


                String GetData_CRD = "00000000000000000000000100004001" + Init_HostChallenege + Cryptogram;

                // The 8-byte result becomes the data of the second opening command.
                String remainingKey_RMAC_generation_string = HexStringConverter.FromByteArray(AES.C_MAC(HexStringConverter.FromByteArray(s_mac, HexStringConverter.HexSeparator.None), GetData_CRD), HexStringConverter.HexSeparator.None).Replace(" ", "").Substring(0, 16);


                // The security level is written as a two-digit decimal number, not hex. The length
                // 0010 is 16 bytes: these 8 data bytes plus the 8 MAC bytes appended below.
                String secureApduCmd = "8482" + ((int)scp03Configuration.SecurityLevel).ToString().PadLeft(2, '0') + "0010" + remainingKey_RMAC_generation_string;

                byte[] encryptedAPDU = HexStringConverter.ToByteArray(secureApduCmd, HexStringConverter.HexSeparator.None);

                s_macString = HexStringConverter.FromByteArray(s_mac, HexStringConverter.HexSeparator.None);
                String dataToEncrypt = AES_Message_Block + secureApduCmd;
                // The first chaining MAC covers sixteen zero bytes followed by the command. The
                // whole result is kept for the next wrapped command, while only its first 8 bytes
                // are sent.
                macDataChaining = HexStringConverter.FromByteArray(AES.C_MAC(s_macString, dataToEncrypt), HexStringConverter.HexSeparator.None).Replace(" ", "");


                String nextMacDataChainHexString = macDataChaining.Substring(0, 16);
               

                string cardTag4501 = secureApduCmd + nextMacDataChainHexString;


                // Stored rather than sent; TransmitCommand sends it in front of each command.
                SessionEstablish = currentSKAPDU + cardTag4501;

               
                return true;
            }
            else
                throw new VelveNixException("SCP Mode is other than 70.");
        }
        /// <summary>
        /// Derives three keys by C_MAC under ENC, MAC and DEK respectively. Each block's input is
        /// the label, cryptogramSize, a one-byte block counter and the context. It writes s_enc,
        /// s_mac and s_rmac, so it must run before any MAC or encryption uses them.
        /// </summary>
        public void CalculateSessionKeys(String encLabel, String macLabel, String rMacLabel, String cryptogramSize, String bytecounter, String contextSession)
        {
            String EncryptionContext = "";
            String MacContext = "";
            String RMacContext = "";

          
            String labelCounter = "01"; // used as a bytes counter

            int length = 16;
            int repetitionNumber = 0; // This is value of how many time we need to do C_MAC to get S_ENC.

            // "01" yields one 16-byte block; any other value yields two.
            if (bytecounter == "01")
                repetitionNumber = 1; // c_mac done 1 time
            else
                repetitionNumber = 2; // c_mac done twice

            // Example: AES-192 (ENC of 71 characters) with bytecounter "02" gives keySize 24. The
            // first pass copies 16 bytes at offset 0, and the second copies 8 bytes at offset 16.
            int keySize = repetitionNumber == 1 ? 16 : (scp03Configuration.ENC.Length == 71 ? 24 : 32);
            s_enc = new byte[keySize];
            s_mac = new byte[keySize];
            s_rmac = new byte[keySize];

            for (int i = 0; i < repetitionNumber; i++) // iterate number of time depend on the encryption key; it may be 1 time or 2 time
            {
                EncryptionContext = encLabel + cryptogramSize + labelCounter + contextSession;
                MacContext = macLabel + cryptogramSize + labelCounter + contextSession;
                RMacContext = rMacLabel + cryptogramSize + labelCounter + contextSession;
                byte[] tempS_enc = AES.C_MAC(scp03Configuration.ENC, EncryptionContext);
                byte[] tempS_mac = AES.C_MAC(scp03Configuration.MAC, MacContext);
                byte[] tempS_rmac = AES.C_MAC(scp03Configuration.DEK, RMacContext);

                // Set after the first pass so that the second block is derived with counter 02.
                labelCounter = "02";
                System.Array.Copy(tempS_enc, 0, s_enc, i * 16, length);
                System.Array.Copy(tempS_mac, 0, s_mac, i * 16, length);
                System.Array.Copy(tempS_rmac, 0, s_rmac, i * 16, length);

                // Takes effect only in the second pass, since it runs after the first copy.
                if (scp03Configuration.ENC.Length == 71)
                    length = 8; // AES 192 case needs only 8 more bytes as the 2nd AES block is only half

            }
        }


        /// <summary>
        /// Callers get NotSupportedException.
        /// </summary>
        public void TerminateSession()
        {
            throw new NotSupportedException();
        }

        public bool CloseSession()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Wraps the command regardless of isWrappingRequired, which is only forwarded to
        /// SCP80Security.
        /// </summary>
        public ApduResponse TransmitCommand(ApduCommand command, bool isWrappingRequired)
        {
            String seq_counterString = "";
            ApduResponse response = null;
            // A new SCP80Security is built on each call, with this instance's card and SCP80
            // configuration.
            SCP80Security scp80Security = new SCP80Security(cardIo, null, scp80Configuration);
            SCP03Security scp03Security = new SCP03Security(cardIo, null, scp03Configuration);
            command = WrapAPDUCommand(command, true);
            try
            {

                // The saved opening commands go out with every call, in front of the wrapped
                // command.
                response = scp80Security.TransmitCommand(this.SessionEstablish + command.ToString(), isWrappingRequired);
                seq_counter++;
            }
            catch
            {
                // The counter advances even when sending fails, and the exception is then rethrown
                // unchanged.
                seq_counter++;
                throw;
            }
            finally
            {
                // Convert.ToString with base 16 gives lowercase digits, e.g. 10 becomes "000a". A
                // later EstablishSession reads this stored value as its sequence counter.
                seq_counterString = Convert.ToString(seq_counter, 16).PadLeft(4, '0');
                loaderItemSecurityProtocol.Seq_counter = seq_counterString;
            }
           
            return response;
        }

        /// <summary>
        /// Responses are not unwrapped here; calling this throws NotSupportedException.
        /// </summary>
        public string UnWrappResponseData(string dataToBeUnWrapped)
        {

            throw new NotSupportedException();

        }
        /// <summary>
        /// This method will decide whether the command needs to be wrapped or not. 
        /// If the command is marked for wrapping then wrap it according to the Security Level.
        /// </summary>
        /// <param name="command">Unwrapped Command</param>
        /// <param name="isWrappingRequired">Flag is true if command needs to be wrapped.</param>
        /// <returns>Wrapped Command</returns>
        private ApduCommand WrapAPDUCommand(ApduCommand command, bool isWrappingRequired = false)
        {
            if (!isWrappingRequired)
            {
                return command;
            }
            ApduCommand wrappedAPDU = null;
            Counter++;
            byte[] origAPDU = HexStringConverter.ToByteArray(command.ToString(), HexStringConverter.HexSeparator.None);
            switch (scp03Configuration.SecurityLevel)
            {
                case SCP03_SecurityLevel.CMac:
                case SCP03_SecurityLevel.CMac_RMac:

                  
                    // The new length adds 8 bytes for the MAC; e.g. 5 data bytes give Lc 0D.
                    String P3 = HexStringConverter.DecimalToHexString(command.P3+8);
                    var origialApduString = command.ToString();
                    // Replaces the class byte with 84 and keeps INS, P1 and P2 (hex digits 2 to
                    // 7). It skips the old Lc (digits 8 and 9) and keeps the data from digit 10
                    // on.
                    origialApduString = "84" + origialApduString.Substring(2, 6) + P3 + origialApduString.Substring(10);
                    String dataToEncrypt = macDataChaining + origialApduString;
                    macDataChaining = HexStringConverter.FromByteArray(AES.C_MAC(s_macString, dataToEncrypt), HexStringConverter.HexSeparator.None).Replace(" ", "");
                    String nextMacDataChainHexString = macDataChaining.Substring(0, 16);
                    wrappedAPDU = new ApduCommand(origialApduString + nextMacDataChainHexString);
                    
                    break;



                case SCP03_SecurityLevel.CDecryption_CMac:
                case SCP03_SecurityLevel.CDecryption_CMac_RMac:
                case SCP03_SecurityLevel.CDecryption_REncryption_CMac_RMac:
                    
                    // Encrypts the data first, and the MAC then covers the encrypted command. The
                    // chaining value is replaced before the result is built.
                    byte[] encddata = this.ModifyCEncryptionData(origAPDU);
                    byte[] macvalue = CalculateCmacOnModifiedApdu(origAPDU, HexStringConverter.FromByteArray(encddata, HexStringConverter.HexSeparator.None));
                    this.macDataChaining = HexStringConverter.FromByteArray(macvalue, HexStringConverter.HexSeparator.None);
                    String next_MacDataChain_HextString = this.macDataChaining.Substring(0, 16);

                    // Lc counts the encrypted data plus 8 MAC bytes; e.g. 16 encrypted bytes give
                    // 24, written "18".
                    wrappedAPDU = new ApduCommand("84" + HexStringConverter.FromByteArray(origAPDU, HexStringConverter.HexSeparator.None).Substring(2, 6) + (HexStringConverter.FromByteArray(encddata, HexStringConverter.HexSeparator.None).Length / 2 + 8).ToString("X2") + HexStringConverter.FromByteArray(encddata, HexStringConverter.HexSeparator.None) + (next_MacDataChain_HextString));

                   break;

                case SCP03_SecurityLevel.NoSecurity:
                    wrappedAPDU = command;                  
                    break;
            }


            
            return wrappedAPDU;
        }
        private byte[] CalculateCmacOnModifiedApdu(byte[] apduToWrap, string encddata)
        {
           
            
                // Builds the same 84 header and Lc as the wrapped command, so the MAC covers
                // exactly the bytes sent ahead of the MAC itself.
                string mofiedApdu = "84" + HexStringConverter.FromByteArray(apduToWrap, HexStringConverter.HexSeparator.None).Substring(2, 6) + ((encddata.Length / 2) + 8).ToString("X2") + encddata;
                string dataToEncryptWithMac = this.macDataChaining + mofiedApdu;
                // The previous chaining value comes first in the input, and S-MAC is the key.
                byte[] val = AES.C_MAC(HexStringConverter.FromByteArray(s_mac, HexStringConverter.HexSeparator.None), dataToEncryptWithMac);
                mofiedApdu = null;
                dataToEncryptWithMac  = null;



                return val;
            
        }
        /// <summary>
        /// Strips the 5-byte header (the first 10 hex digits), appends 80, then adds zero bytes up
        /// to a multiple of 16. The result is CBC-encrypted under S-ENC with the counter-derived
        /// ICV. E.g. 3 data bytes become 3+1+12 = 16 bytes, and 16 data bytes become 32, since the
        /// 80 byte is always added.
        /// </summary>
        public byte[] ModifyCEncryptionData(byte[] apduToWrap)
        {

            byte[] ICV = this.GetICVUsedForCDataEncryption();
            string apduWithoutHeader = HexStringConverter.FromByteArray(apduToWrap, HexStringConverter.HexSeparator.None).Substring(10, HexStringConverter.FromByteArray(apduToWrap, HexStringConverter.HexSeparator.None).Length - 10) + "80";
            while (apduWithoutHeader.Length % 32 != 0)
            {
                apduWithoutHeader = apduWithoutHeader + "00";
            }
            return AES.Encrypt(this.s_enc, ICV, HexStringConverter.ToByteArray(apduWithoutHeader, HexStringConverter.HexSeparator.None), CipherMode.CBC, PaddingMode.None);
        }
        public byte[] GetICVUsedForCDataEncryption()
        {
            // X32 already yields 32 digits for any int, e.g. Counter 1 gives 31 zeros then 1, so
            // the loop adds nothing. Encrypting this block under S-ENC with a zero IV gives the
            // 16-byte ICV.
            string str = this.Counter.ToString("X32");
            while (str.Length % 32 != 0)
            {
                str = "00" + str;
            }
            return AES.Encrypt(this.s_enc, new byte[16], HexStringConverter.ToByteArray(str, HexStringConverter.HexSeparator.None), CipherMode.CBC, PaddingMode.None);
        }

    }
}
