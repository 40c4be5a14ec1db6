/*
 * Wraps card commands into secured SCP80 packets, sends them through an ISmartCardIO, and strips
 * security fields from response data. The constructor reads the originating address, PID, DCS and
 * timestamp once from the General configuration section. Each wrapped TransmitCommand then reloads
 * the security settings, pads and optionally ciphers the command, adds a CRC or MAC, and splits
 * the result into several packets when it exceeds 108 bytes. The counter is parsed from
 * MainWindowViewModel.retainedValueOfScp80Counter when an instance is built and written back after
 * every wrapped send, so its value carries over to later instances. CHL, CPL, the concatenation
 * flag and the packet list are instance fields: wrapping fills them, then packet building and
 * sending read them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using VelveNix.AlgoManager;
using VelveNix.Common;
using VelveNix.Enums;
using VelveNix.Models.Configurations;
using VelveNix.Service;
using VelveNix.ViewModel;
using GALVENIX.IO.SmartCard.DataTypes;
using GALVENIX.IO.SmartCard.Facades;

namespace VelveNix.SecurityProtocolManager
{
    /// <summary>
    /// All per-message state lives in instance fields, so two overlapping calls on one instance
    /// would overwrite each other's packet list, lengths and counter.
    /// </summary>
    class SCP80Security : ISecurityProtocolManager
    {
        #region Private Members
        private ISmartCardIO cardIo;
        private SCP80 configuration;
        private string originationAddress;
        /// <summary>
        /// First two hex characters of the configured originating address, which the constructor
        /// splits off before the remaining digits.
        /// </summary>
        private string tonNPI;
        /// <summary>
        /// Two-digit hex count of address digits, excluding a trailing F filler nibble.
        /// </summary>
        private string originationAddressLength;
        private string pid;
        private string dcs;
        private string serviceCentreTimeStamp;
        /// <summary>
        /// Set by GetSecureDataAfterWrapping when the secured data exceeds 108 bytes.
        /// PrepareOtaPackets and TransmitCommand read it, and TransmitCommand clears it after
        /// sending all packets.
        /// </summary>
        private bool isDataConcatenated;
        /// <summary>
        /// Total packet count as two hex digits. It is written into every packet header of a split
        /// message.
        /// </summary>
        private string totalPackets;
        private string currentPacketNo;
        /// <summary>
        /// MAC length in bytes, 4 or 8. SetAllSecuritiesMode sets it before each wrap or unwrap.
        /// </summary>
        private int macLenValue;
        /// <summary>
        /// CRC length in bytes, 2 for CRC16 and 4 otherwise.
        /// </summary>
        private int crcByteValue;
        private IntegrityMode requiredIntegrityMode;
        private bool isDataCyphered;
        /// <summary>
        /// Set when the POR security setting includes ciphering. It decides whether
        /// UnWrappResponseData deciphers before stripping fields.
        /// </summary>
        private bool isPorDataCyphered;
        private bool isPorRequired;

        /// <summary>
        /// Only a starting value; SetAllSecuritiesMode replaces it from the configuration on every
        /// wrap and unwrap.
        /// </summary>
        private CRCMode rCMode = CRCMode.CRC32;
        /// <summary>
        /// CHL and CPL are computed as hex strings in GetSecureDataAfterWrapping and copied into
        /// the first packet header by PrepareOtaPackets.
        /// </summary>
        private string chlValue = string.Empty;
        private string cplValue = string.Empty;
        /// <summary>
        /// Hex CRC or MAC that is placed between the padding count and the command data inside the
        /// ciphered block.
        /// </summary>
        private string rcccdsField = string.Empty;
        /// <summary>
        /// Parsed as hex from the view model's retained text after spaces are removed, so the
        /// counter continues from the value written back by earlier sends.
        /// </summary>
        private long Counter = long.Parse(MainWindowViewModel.retainedValueOfScp80Counter.Replace(" ", string.Empty), NumberStyles.HexNumber);
        /// <summary>
        /// Packets built by the last wrap, in send order. Each call to WrapAPDUCommand replaces the
        /// list.
        /// </summary>
        private List<string> concateMsgsList = new List<string>();
        private string _FullOtaScript = string.Empty;
        #endregion Private Members

        /// <summary>
        /// Raised with the clear command text before securing, so listeners see the data before
        /// padding and ciphering.
        /// </summary>
        public event EventHandler<GenericEventArgs<string>> CustomMessageSent;

        private void RaiseCustomMessageSent(GenericEventArgs<string> e)
        {
            CustomMessageSent?.Invoke(this, e);
        }

        #region Public Methods
        /// <summary>
        /// The originating address, PID, DCS and timestamp are read once here. Configuration
        /// changes made later do not reach this instance.
        /// </summary>
        public SCP80Security(ISmartCardIO cardIo, string aid, SCP80 configuration)
        {
            this.cardIo = cardIo;
            this.configuration = configuration;

            // The value must hold a two-character TON/NPI, one separator character, then the
            // digits. Shorter values make the Substring calls below throw.
            this.originationAddress = GetOriginatingAddress();
            this.tonNPI = originationAddress.Substring(0, 2);
            this.originationAddress = originationAddress.Substring(3);
            // Counts address digits from the hex text. Example: "81 21 F3" leaves "21 F3". Its
            // last two characters start with F, so the count is 4 minus 1, which gives "03". The
            // default "11 22" gives "04".
            this.originationAddressLength = (this.originationAddress.Substring(this.originationAddress.Length - 2).StartsWith("F") ? this.originationAddress.Replace(" ", "").Length - 1 : this.originationAddress.Replace(" ", "").Length).ToString("X2", CultureInfo.CurrentCulture);
            this.originationAddressLength = (this.originationAddressLength.Length % 2 != 0) ? this.originationAddressLength.ToString().PadLeft(2, '0') : this.originationAddressLength;
            this.pid = GetPID();
            // If the configured DCS text equals the enum name DCS_F6, "F6" is used. Any other
            // value becomes "16".
            this.dcs = GetDCS() == DataCodingScheme.DCS_F6.ToString() ? "F6" : "16";
            this.serviceCentreTimeStamp = GetServiceCentreTimeStamp();
        }

        /// <summary>
        /// Performs no handshake and always reports success, because securing is done per command
        /// inside TransmitCommand.
        /// </summary>
        public bool EstablishSession()
        {
            return true;
        }

        public ApduResponse TransmitCommand(ApduCommand command, bool isWrappingRequired = false)
        {
            return TransmitCommand(command.ToString(), isWrappingRequired);
        }

        /// <summary>
        /// When wrapping is off, the text is sent as one plain command. When it is on, the command
        /// is secured, packetised and sent, and the counter is advanced. The returned response is
        /// from the last APDU sent.
        /// </summary>
        public ApduResponse TransmitCommand(string dataToBeSend, bool isWrappingRequired)
        {
            // Must run before wrapping, because the padding, lengths and CRC/MAC choice all read
            // the fields it sets.
            SetAllSecuritiesMode();
            ApduCommand command = null;
            ApduResponse response = null;

            if (isWrappingRequired)
            {
                if (configuration.CommandDataFormat == CommandDataFormat.Expanded ||
                        configuration.CommandDataFormat == CommandDataFormat.Expanded_Indefinite)
                {
                    // For expanded formats, a command whose second byte is F2 gets "00" appended.
                    // Example: "80F24000" becomes "80F2400000".
                    if ((dataToBeSend.Length >= 4) && (dataToBeSend.Substring(2, 2) == "F2"))
                    {
                        dataToBeSend += "00";
                    }
                }
                else
                {
                    // For other formats, some commands get extra trailing bytes; see
                    // IsGetResponseToBeAdded.
                    dataToBeSend = IsGetResponseToBeAdded(dataToBeSend);
                }

                WrapAPDUCommand(dataToBeSend);

                try
                {
                    // A split message sends each packet in order and keeps only the final
                    // response; earlier responses are discarded.
                    if (isDataConcatenated)
                    {
                        for (int i = 0; i < concateMsgsList.Count; i++)
                        {
                            command = new ApduCommand(concateMsgsList[i]);
                            response = cardIo.SendApdu(command);
                        }
                        isDataConcatenated = false;
                    }
                    else
                    {
                        response = cardIo.SendApdu(new ApduCommand(concateMsgsList[0]));
                    }
                    // The counter only advances while it is below COUNTER_MAXIMUM_VALUE, so it
                    // stops at that value instead of growing past it.
                    if (Counter < Constants.COUNTER_MAXIMUM_VALUE)
                    {
                        ++Counter;
                    }
                }
                catch
                {
                    // The counter also advances when sending throws, so the next wrap does not
                    // reuse the counter value already placed in the failed packet.
                    if (Counter < Constants.COUNTER_MAXIMUM_VALUE)
                    {
                        ++Counter;
                    }
                    throw;
                }
                finally
                {
                    // Runs on success and failure alike. It stores the counter as ten hex digits,
                    // spaced by VerifyHex, so new instances start from it.
                    MainWindowViewModel.retainedValueOfScp80Counter = HexStringConverter.VerifyHex(Counter.ToString("X10", CultureInfo.CurrentCulture), HexStringConverter.HexSeparator.Space);
                }
            }
            else
            {
                // The unwrapped path bypasses all security fields and leaves the counter
                // unchanged.
                command = new ApduCommand(dataToBeSend);
                response = cardIo.SendApdu(command);
            }
            return response;
        }

        public bool CloseSession()
        {
            return true;
        }

        /// <summary>
        /// Disconnects the card when a reader interface exists. No other state is reset.
        /// </summary>
        public void TerminateSession()
        {
            if (this.cardIo != null)
            {
                this.cardIo.DisconnectCard();
            }
        }
        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// This method wraps the APDU command
        /// </summary>
        /// <param name="dataToBeWrapped"> This is the OTA script with internal VelveNix format </param>
        public void WrapAPDUCommand(string dataToBeWrapped)
        {
            string commandDataFormat = string.Empty;
            // Maps the two expanded formats to the "DEFINITE" and "INDEFINITE" words and passes
            // other formats by enum name.
            commandDataFormat = GetCommandDataFormat();

            // The expanded-format conversion is skipped while the SCP81 protocol is selected, and
            // the script is then used as given.
            if (!ServiceLocator.IsSCP81ProtocolSelected)
            {
                dataToBeWrapped = CommonUtility.ConvertInExpandedFormatForSCP80(dataToBeWrapped.ToString(), commandDataFormat);
            }

            RaiseCustomMessageSent(new GenericEventArgs<string>(";Clear Command : " + dataToBeWrapped));

            string secureData = GetSecureDataAfterWrapping(dataToBeWrapped);
            // PrepareOtaPackets reads isDataConcatenated, CPL and CHL, which
            // GetSecureDataAfterWrapping sets, so the two calls must stay in this order.
            concateMsgsList = PrepareOtaPackets(secureData);
        }

        private string GetCommandDataFormat()
        {
            string commandDataFormat;
            if (configuration.CommandDataFormat == CommandDataFormat.Expanded)
            {
                commandDataFormat = "DEFINITE";
            }
            else if (configuration.CommandDataFormat == CommandDataFormat.Expanded_Indefinite)
            {
                commandDataFormat = "INDEFINITE";
            }
            else
            {
                commandDataFormat = configuration.CommandDataFormat.ToString();
            }

            return commandDataFormat;
        }

        /// <summary>
        /// Copies the configuration into fields on every call, so changes to the SCP80
        /// configuration take effect on the next wrap or unwrap.
        /// </summary>
        private void SetAllSecuritiesMode()
        {
            this.requiredIntegrityMode = configuration.IntegrityMode;
            this.rCMode = configuration.CRCMode;
            this.isDataCyphered = configuration.CipherMode == VelveNix.Enums.CipherMode.Ciphering ? true : false;
            // Any MAC length setting other than FourBytes gives 8 bytes.
            this.macLenValue = configuration.MACLengthMode == MACLengthMode.FourBytes ? 4 : 8; // MAC Length
            this.crcByteValue = configuration.CRCMode == CRCMode.CRC16 ? 2 : 4;
            this.isPorRequired = configuration.PORStatus != PORStatus.NoPOR ? true : false;

            // isPorDataCyphered is only ever set to true here. For other POR settings it keeps its
            // earlier value.
            if (configuration.PORSecurity.Equals(PORSecurity.Ciphering) ||
                configuration.PORSecurity.Equals(PORSecurity.CryptographicChecksumWithCiphering) ||
                configuration.PORSecurity.Equals(PORSecurity.RedundancyCheckWithCiphering))
            {
                isPorDataCyphered = true;
            }
        }

        /// <summary>
        /// Pads the command to the cipher block size, then builds the header from SPI, KIC, KID,
        /// TAR, the counter and the padding count. It computes CHL and CPL, adds a CRC or MAC over
        /// CPL+CHL+header+data, and ciphers counter, padding count, check value and data when
        /// ciphering is on. It returns the secured hex without spaces and sets isDataConcatenated.
        /// </summary>
        private string GetSecureDataAfterWrapping(string dataToBeWrapped)
        {
            #region Ciphering Of Data

            // Padding is only added when ciphering is on; otherwise the padding count stays 0.
            int paddingCount = 0;
            this.chlValue = string.Empty;
            this.cplValue = string.Empty;

            string payload;
            int cipherBlockTotalBytes = 0;

            if (isDataCyphered)
            {
                if (requiredIntegrityMode == IntegrityMode.NoSecurity)
                {
                    if (configuration.KICAlgoMode.ToString().Contains("DES"))
                    {
                        // The 6 extra bytes are the 5-byte counter and the 1-byte padding count
                        // that are ciphered with the data. Example with DES: 11 data bytes give 17
                        // % 8 = 1, so 7 zero bytes are appended. 10 data bytes give 16 % 8 = 0, so
                        // nothing is added.
                        cipherBlockTotalBytes = (dataToBeWrapped.Replace(" ", "").Length / 2 + 6) % 8;
                        if (cipherBlockTotalBytes > 0)
                        {
                            paddingCount = 8 - cipherBlockTotalBytes;
                        }
                        else
                        {
                            paddingCount = 0;
                        }
                    }
                    else if (configuration.KICAlgoMode.ToString().Contains("AES"))
                    {
                        // Same rule on 16-byte blocks. Example: 20 data bytes give 26 % 16 = 10,
                        // so 6 zero bytes are appended.
                        cipherBlockTotalBytes = (dataToBeWrapped.Replace(" ", "").Length / 2 + 6) % 16;
                        if (cipherBlockTotalBytes > 0)
                        {
                            paddingCount = 16 - cipherBlockTotalBytes;
                        }
                        else
                        {
                            paddingCount = 0;
                        }
                    }

                    if (paddingCount > 0)
                    {
                        for (int i = 0; i < paddingCount; i++)
                        {
                            dataToBeWrapped = dataToBeWrapped + "00";
                        }
                    }
                }
                else if (requiredIntegrityMode == IntegrityMode.RedundancyCheck)
                    {
                        if (configuration.KICAlgoMode.ToString().Contains("DES"))
                        {
                            if (rCMode == CRCMode.CRC32)
                            {
                                cipherBlockTotalBytes = (dataToBeWrapped.Replace(" ", "").Length / 2 + 10) % 8;
                            }
                            else if (rCMode == CRCMode.CRC16)
                            {
                                cipherBlockTotalBytes = (dataToBeWrapped.Replace(" ", "").Length / 2 + 8) % 8;
                            }
                            if (cipherBlockTotalBytes > 0)
                            {
                                paddingCount = 8 - cipherBlockTotalBytes;
                            }
                            else
                            {
                                paddingCount = 0;
                            }
                        }
                        else if (configuration.KICAlgoMode.ToString().Contains("AES"))
                        {
                            if (rCMode == CRCMode.CRC32)
                            {
                                cipherBlockTotalBytes = (dataToBeWrapped.Replace(" ", "").Length / 2 + 10) % 16;
                            }
                            else if (rCMode == CRCMode.CRC16)
                            {
                                cipherBlockTotalBytes = (dataToBeWrapped.Replace(" ", "").Length / 2 + 8) % 16;
                            }
                            if (cipherBlockTotalBytes > 0)
                            {
                                paddingCount = 16 - cipherBlockTotalBytes;
                            }
                            else
                            {
                                paddingCount = 0;
                            }
                        }

                        if (paddingCount > 0)
                        {
                            for (int i = 0; i < paddingCount; i++)
                            {
                                dataToBeWrapped = dataToBeWrapped + "00";
                            }
                        }
                    }
                    else if (requiredIntegrityMode == IntegrityMode.CryptographicChecksum)
                    {
                        // Pads only when the KIC and KID algorithms are from the same family. A
                        // DES cipher with an AES MAC, or the reverse, leaves the padding count at
                        // 0.
                        if (configuration.KICAlgoMode.ToString().Contains("DES"))
                        {
                            if (configuration.KIDAlgoMode.ToString().Contains("DES"))
                            {
                                cipherBlockTotalBytes = 0;
                                // Adds the MAC length and 6 header bytes. Example with an 8-byte
                                // MAC on DES: 9 data bytes give 23 % 8 = 7, so 1 byte of padding.
                                cipherBlockTotalBytes = (dataToBeWrapped.Replace(" ", "").Length / 2 + macLenValue + 6) % 8;
                                if (cipherBlockTotalBytes > 0)
                                {
                                    paddingCount = 8 - cipherBlockTotalBytes;
                                }
                                else
                                {
                                    paddingCount = 0;
                                }

                                if (paddingCount > 0)
                                {
                                    for (int i = 0; i < paddingCount; i++)
                                    {
                                        dataToBeWrapped = dataToBeWrapped + "00";
                                    }
                                }
                            }
                        }
                        else if (configuration.KICAlgoMode.ToString().Contains("AES"))
                        {
                            if (configuration.KIDAlgoMode.ToString().Contains("AES"))
                            {
                                cipherBlockTotalBytes = 0;
                                cipherBlockTotalBytes = (dataToBeWrapped.Replace(" ", "").Length / 2 + macLenValue + 6) % 16;
                                if (cipherBlockTotalBytes > 0)
                                {
                                    paddingCount = 16 - cipherBlockTotalBytes;
                                }
                                else
                                {
                                    paddingCount = 0;
                                }
                                if (paddingCount > 0)
                                {
                                    for (int i = 0; i < paddingCount; i++)
                                    {
                                        dataToBeWrapped = dataToBeWrapped + "00";
                                    }
                                }
                            }

                        }
                    }
            }

            // The counter is written as ten hex digits (5 bytes) and the padding count as two.
            // Configured SPI, KIC, KID and TAR text is joined as given, with spaces removed on the
            // next line.
            payload = this.configuration.SPI + this.configuration.KIC + this.configuration.KID + this.configuration.TAR + Counter.ToString("X10", CultureInfo.CurrentCulture) + /*SCP 80 Counter */
                    paddingCount.ToString("X2", CultureInfo.CurrentCulture);  //Padding Count

            payload = payload.Replace(" ", string.Empty);
            string data = payload + dataToBeWrapped;
            #endregion

            #region RedundancyPacket computation
            int messageTotalLength;
            if (requiredIntegrityMode.Equals(IntegrityMode.CryptographicChecksum))
            {
                // CHL is the header byte length plus the MAC length. Example: a 13-byte header
                // with an 8-byte MAC gives CHL "15".
                this.chlValue = ((HexStringConverter.Length(payload, HexStringConverter.HexSeparator.Space)) + this.macLenValue).ToString("X2", CultureInfo.CurrentCulture);

                messageTotalLength = HexStringConverter.HexStringToDecimal(HexStringConverter.GetLengthAsRequired((this.chlValue + data).Replace(" ", ""), 2, "WithCoiceOfLength"));
                // CPL is the length derived from CHL plus the header and data, plus the MAC
                // length, as four hex digits. Example: 30 bytes with an 8-byte MAC gives 38, shown
                // as "0026".
                this.cplValue = (HexStringConverter.DecimalToHexString(messageTotalLength + this.macLenValue)).ToString().PadLeft(4, '0');
            }
            else if (requiredIntegrityMode.Equals(IntegrityMode.RedundancyCheck))
            {
                // Same as the checksum branch, but it adds the CRC length (2 or 4) instead of the
                // MAC length.
                this.chlValue = (HexStringConverter.Length(payload, HexStringConverter.HexSeparator.Space) + this.crcByteValue).ToString("X2", CultureInfo.CurrentCulture);

                messageTotalLength = HexStringConverter.HexStringToDecimal(HexStringConverter.GetLengthAsRequired((this.chlValue + data).Replace(" ", ""), 2, "WithCoiceOfLength"));
                this.cplValue = (HexStringConverter.DecimalToHexString(messageTotalLength + this.crcByteValue)).ToString().PadLeft(4, '0');
            }
            else
            {
                // With no integrity check, neither length includes any check bytes.
                this.chlValue = (HexStringConverter.Length(payload, HexStringConverter.HexSeparator.Space)).ToString("X2", CultureInfo.CurrentCulture);

                messageTotalLength = HexStringConverter.HexStringToDecimal(HexStringConverter.GetLengthAsRequired((this.chlValue + data).Replace(" ", ""), 2, "WithCoiceOfLength"));
                this.cplValue = (HexStringConverter.DecimalToHexString(messageTotalLength)).ToString().PadLeft(4, '0');
            }

            // The CRC or MAC covers CPL, CHL, the header and the padded clear data. It does not
            // cover the ciphered form.
            string dataToBeRedundant = this.cplValue + this.chlValue + data;

            #region RedundancyCheck

            switch (requiredIntegrityMode)
            {
                case IntegrityMode.RedundancyCheck:
                    CrcTool crc = new CrcTool();
                    if (configuration.CRCMode == CRCMode.CRC16)
                    {
                        // CRC16 uses these explicit parameters, and CRC32 uses the CrcTool preset,
                        // depending on the configured CRC mode.
                        crc.Init(16, 0x1021, 0xFFFF, 0xFFFF, 1, 1);
                    }
                    else if (configuration.CRCMode == CRCMode.CRC32)
                    {
                        crc.Init(CrcTool.CrcCode.Crc32);
                    }
                    byte[] byteArrRedundancy = HexStringConverter.ToByteArray(dataToBeRedundant, HexStringConverter.HexSeparator.Space);
                    uint crcVal = Convert.ToUInt32(crc.Crctablefast(byteArrRedundancy));

                    // The CRC is written as hex and left-padded to twice the CRC byte count.
                    // Example: CRC16 value 0x1A becomes "001A".
                    rcccdsField = crcVal.ToString("X", CultureInfo.CurrentCulture).PadLeft(crcByteValue * 2, '0');
                    break;
                #endregion RedundancyCheck

                #region CryptographicCheckoum
                // No check value is computed. rcccdsField is left unchanged from its previous
                // content.
                case IntegrityMode.NoSecurity:
                    break;
                case IntegrityMode.CryptographicChecksum:
                    byte[] byteArrCryptographicRedundancy = null;
                    try
                    {
                        switch (configuration.KIDAlgoMode)
                        {
                            case KIDAlgoMode.TDESInOuterCBCMode2keys:
                            case KIDAlgoMode.TDESInOuterCBCMode3keys:
                                // Both Triple DES key options take the MAC from TrippleDES.GetMAC
                                // over the same input, with zero padding and the configured MAC
                                // length.
                                byteArrCryptographicRedundancy = TrippleDES.GetMAC(HexStringConverter.ToByteArray(configuration.KeyKID, HexStringConverter.HexSeparator.None), HexStringConverter.ToByteArray(dataToBeRedundant, HexStringConverter.HexSeparator.Space),
                            PaddingMode.Zeros, this.macLenValue);
                                break;
                            case KIDAlgoMode.AESInCMACMode128Bit:
                            case KIDAlgoMode.AESInCMACMode192Bit:
                            case KIDAlgoMode.AESInCMACMode256Bit:
                                byteArrCryptographicRedundancy = AES.MacFrom_CMAC(configuration.KeyKID, dataToBeRedundant, this.macLenValue);
                                break;
                        }

                    }
                    catch (Exception ex)
                    {
                        // Any MAC failure is rethrown as a general exception that keeps the inner
                        // message, which aborts the wrap before anything is sent.
                        throw new Exception("Not able to get the MAC for rcccds field\n" + ex.Message);
                    }

                    rcccdsField = HexStringConverter.FromByteArray(byteArrCryptographicRedundancy, HexStringConverter.HexSeparator.Space);
                    break;
                default:
                    {
                        throw new NotImplementedException("This RC/CC/DS mode is not implemented");
                    }
                    #endregion CryptographicCheckoum
            }

            #endregion

            #region  Encrypt the data

            // Counter, padding count, check value and padded data, in this order, form the block
            // that is ciphered. The header SPI/KIC/KID/TAR goes outside it in the packet.
            string adjustedCipherData = this.Counter.ToString("X10", CultureInfo.CurrentCulture) + /*SCP 80 Counter */
                                            paddingCount.ToString("X2", CultureInfo.CurrentCulture) + /* Padding Count */
                                                this.rcccdsField +
                                                    dataToBeWrapped;

            if (isDataCyphered)
            {
                // CBC ciphering uses an all-zero IV of the cipher's block size and zero padding,
                // with KeyKIC parsed from unspaced hex.
                byte[] initializationVector = new byte[8];
                byte[] cipherBuffer = null;
                switch (configuration.KICAlgoMode)
                {
                    case KICAlgoMode.TDESInOuterCBCMode2keys:
                    case KICAlgoMode.TDESInOuterCBCMode3Keys:
                        initializationVector = new byte[8];
                        cipherBuffer = TrippleDES.Encrypt(HexStringConverter.ToByteArray(configuration.KeyKIC, HexStringConverter.HexSeparator.None), initializationVector,
                            HexStringConverter.ToByteArray(adjustedCipherData, HexStringConverter.HexSeparator.Space), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.Zeros);
                        break;
                    case KICAlgoMode.AESInCBCMode128Bit:
                    case KICAlgoMode.AESInCBCMode192Bit:
                    case KICAlgoMode.AESInCBCMode256Bit:
                        initializationVector = new byte[16];
                        cipherBuffer = AES.Encrypt(HexStringConverter.ToByteArray(configuration.KeyKIC, HexStringConverter.HexSeparator.None), initializationVector,
                            HexStringConverter.ToByteArray(adjustedCipherData, HexStringConverter.HexSeparator.None), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.Zeros);
                        break;
                }
                // The result replaces the clear block. When ciphering is off, the block is sent as
                // clear hex.
                adjustedCipherData = HexStringConverter.FromByteArray(cipherBuffer, HexStringConverter.HexSeparator.None).Replace(" ", "");
            }

            #endregion

            // if length is greater than 108 bytes it should concatenate
            adjustedCipherData = adjustedCipherData.Replace(" ", "");
            this.isDataConcatenated = false;
            // 108 bytes is the limit for one packet. Longer data is split by PrepareOtaPackets and
            // sent as several APDUs.
            if (((adjustedCipherData.Length / 2) > 108))
            {
                this.isDataConcatenated = true;
            }

            return adjustedCipherData;
        }

        /// <summary>
        /// Builds one APDU hex string per packet. Each one is made from the packet's user data, the
        /// originating address, PID, DCS and timestamp, a fixed byte prefix and the class byte from
        /// ResourceManager. A split message carries total and current packet numbers, and only the
        /// first packet carries CPL, CHL, SPI, KIC, KID and TAR.
        /// </summary>
        private List<string> PrepareOtaPackets(string secureData)
        {
            string tmpOTAPacket = string.Empty;
            List<string> otaPackets = new List<string>();
            string scp80Data = string.Empty;

            if (isDataConcatenated)
            {
                otaPackets.Clear();
                int MAX_LENGTH_FIRST_PAC_SCP80 = 108;
                int MAX_LENGTH_CONCATENATED_SCP80 = 135;

                int totalLength = secureData.Length / 2;

                if (totalLength > MAX_LENGTH_FIRST_PAC_SCP80)
                {
                    // The first chunk holds up to 108 bytes and later chunks hold up to 135.
                    // Example: 300 bytes gives (300-109)/135 + 2 = 3, which produces chunks of
                    // 108, 135 and 57 bytes. 243 bytes gives 2 chunks, of 108 and 135.
                    int getPacnum = ((totalLength - MAX_LENGTH_FIRST_PAC_SCP80 - 1) / MAX_LENGTH_CONCATENATED_SCP80) + 2;
                    int packetLen;
                    for (int len = 1; len < getPacnum; len++)
                    {
                        if (len == 1)
                        {
                            packetLen = MAX_LENGTH_FIRST_PAC_SCP80;
                        }
                        else
                        {
                            packetLen = MAX_LENGTH_CONCATENATED_SCP80;
                        }
                        // Cuts the chunk from the front and keeps the rest. Whatever remains after
                        // the loop becomes the last packet.
                        otaPackets.Add(secureData.Substring(0, packetLen * 2));
                        secureData = secureData.Substring(packetLen * 2);
                    }
                    otaPackets.Add(secureData);

                    // Packet numbers are two hex digits, so more than 255 packets would not fit in
                    // one byte.
                    totalPackets = otaPackets.Count.ToString("X2", CultureInfo.CurrentCulture);

                    for (int i = 0; i < otaPackets.Count; i++)
                    {
                        currentPacketNo = (i + 1).ToString("X2", CultureInfo.CurrentCulture);
                        if (currentPacketNo.Equals("01"))
                        {
                            // Only packet 01 has the CPL, CHL, SPI, KIC, KID and TAR header in
                            // front of its secured chunk. Later packets carry just the shorter
                            // numbering prefix and the chunk.
                            scp80Data = "07 00 03 00 " + totalPackets + " " + currentPacketNo + " 70 00 " + cplValue + chlValue + this.configuration.SPI + this.configuration.KIC + this.configuration.KID + this.configuration.TAR + otaPackets[i];
                        }
                        else
                        {
                            scp80Data = "05 00 03 00 " + totalPackets + " " + currentPacketNo + " " + otaPackets[i];
                        }

                        // scc is the user-data byte count. DataLength adds the bytes of the
                        // address, PID, DCS and timestamp block plus 1 for the scc byte itself.
                        int scc = HexStringConverter.Length(scp80Data, HexStringConverter.HexSeparator.Space);
                        int DataLength = scc + (" 40 " + originationAddressLength + " " + tonNPI + " " + originationAddress + " " + pid + " " + dcs + " " + serviceCentreTimeStamp).Replace(" ", "").Length / 2 + 1;
                        scp80Data = "8B" + checkLengthByte(DataLength) + " 40 " + originationAddressLength + " " + tonNPI + " " + originationAddress + " " + pid + " " + dcs + " " + serviceCentreTimeStamp + " " + scc.ToString("X2", CultureInfo.CurrentCulture) + " " + scp80Data;
                        // The 10 extra bytes are the 8 fixed bytes, the 8B tag and one length
                        // byte. When DataLength is over 127, its length gets an 81 prefix, which
                        // makes 11.
                        int cmdPktLen = DataLength > 127 ? (11 + DataLength) : (10 + DataLength);
                        tmpOTAPacket = ("D1" + checkLengthByte(cmdPktLen) + " 82 02 83 81 06 02 91 97 " + scp80Data).Replace(" ", string.Empty);
                        // Puts the class byte and "C20000" in front, then the length from
                        // GetLengthAsRequired, then the packet.
                        tmpOTAPacket = HexStringConverter.FromByte(ResourceManager.ClassByte) + "C20000" + HexStringConverter.GetLengthAsRequired(tmpOTAPacket, 1, "WithCoiceOfLength") + tmpOTAPacket;
                        otaPackets[i] = tmpOTAPacket;
                    }
                }
            }
            else
            {
                // A single-packet message uses a shorter prefix than a split one. CPL, CHL and the
                // SPI, KIC, KID and TAR header come before the secured data.
                scp80Data = "02 70 00 " + cplValue + chlValue + this.configuration.SPI + this.configuration.KIC + this.configuration.KID + this.configuration.TAR + " " + secureData;

                int scc = HexStringConverter.Length(scp80Data, HexStringConverter.HexSeparator.Space);
                int DataLength = scc + (" 40 " + originationAddressLength + " " + tonNPI + " " + originationAddress + " " + pid + " " + dcs + " " + serviceCentreTimeStamp).Replace(" ", "").Length / 2 + 1;
                scp80Data = "8B" + checkLengthByte(DataLength) + " 40 " + originationAddressLength + " " + tonNPI + " " + originationAddress + " " + pid + " " + dcs + " " + serviceCentreTimeStamp + " " + scc.ToString("X2", CultureInfo.CurrentCulture) + " " + scp80Data;
                tmpOTAPacket = ("82 02 83 81 06 02 91 97" + scp80Data).Replace(" ", string.Empty);
                // In this path the outer length is measured from the built string rather than
                // computed from DataLength.
                int cmdPktLen = tmpOTAPacket.Length / 2;

                tmpOTAPacket = "D1" + checkLengthByte(cmdPktLen) + tmpOTAPacket;
                tmpOTAPacket = HexStringConverter.FromByte(ResourceManager.ClassByte) + "C20000" + HexStringConverter.GetLengthAsRequired(tmpOTAPacket, 1, "WithCoiceOfLength") + tmpOTAPacket;
                otaPackets.Add(tmpOTAPacket);
            }
            return otaPackets;
        }

        /// <summary>
        /// Deciphers when the POR security includes ciphering. It then removes the CRC or MAC that
        /// follows the first 7 bytes and cuts trailing bytes, as many as the sixth byte gives, from
        /// the end. Settings are reloaded first, so the current configuration decides the lengths.
        /// </summary>
        public string UnWrappResponseData(string dataToBeUnWrapped)
        {
            SetAllSecuritiesMode();

            string strTemp = dataToBeUnWrapped;
            //Deciphering Of Data
            if (isPorDataCyphered)
            {
                // Deciphering uses the same zero IV, CBC mode and KeyKIC as ciphering in
                // GetSecureDataAfterWrapping.
                byte[] initializationVector = new byte[8];
                byte[] cipherBufferDec = null;

                switch (configuration.KICAlgoMode)
                {
                    case KICAlgoMode.TDESInOuterCBCMode2keys:
                    case KICAlgoMode.TDESInOuterCBCMode3Keys:
                        initializationVector = new byte[8];
                        cipherBufferDec = TrippleDES.Decrypt(HexStringConverter.ToByteArray(configuration.KeyKIC, HexStringConverter.HexSeparator.None), initializationVector,
                            HexStringConverter.ToByteArray(strTemp, HexStringConverter.HexSeparator.Space), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.Zeros);
                        break;
                    case KICAlgoMode.AESInCBCMode128Bit:
                    case KICAlgoMode.AESInCBCMode192Bit:
                    case KICAlgoMode.AESInCBCMode256Bit:
                        initializationVector = new byte[16];
                        cipherBufferDec = AES.Decrypt(HexStringConverter.ToByteArray(configuration.KeyKIC, HexStringConverter.HexSeparator.None), initializationVector,
                            HexStringConverter.ToByteArray(strTemp, HexStringConverter.HexSeparator.None),
                            System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.Zeros);
                        break;
                }
                strTemp = HexStringConverter.FromByteArray(cipherBufferDec, HexStringConverter.HexSeparator.None).Replace(" ", "");
            }

            #region RedundancyCheck

            // The first 7 bytes (14 hex characters) are kept aside, so the check value right after
            // them can be cut out. Input shorter than 14 characters makes Substring throw.
            string tmpData = strTemp.Substring(0, 14);
            strTemp = strTemp.Substring(14);

            switch (configuration.PORSecurity)
            {
                case PORSecurity.RedundancyCheck:
                case PORSecurity.RedundancyCheckWithCiphering:
                    // The CRC bytes are cut without a length check, so a shorter remainder throws.
                    strTemp = strTemp.Substring(this.crcByteValue * 2);
                    break;

                case PORSecurity.CryptographicChecksum:
                case PORSecurity.CryptographicChecksumWithCiphering:
                    // The MAC is cut only when the remainder is at least as long as the MAC.
                    // Otherwise the data stays unchanged.
                    if (strTemp.Length >= (this.macLenValue * 2))
                    {
                        strTemp = strTemp.Substring(this.macLenValue * 2);
                    }
                    break;
            }

            strTemp = tmpData + strTemp;

            #endregion RedundancyCheck

            // Reads the byte at hex offset 10 (the sixth byte) as a count and removes that many
            // bytes from the end. Example: if that byte is 02, the last 4 hex characters are
            // dropped.
            int tpUDL = HexStringConverter.HexStringToDecimal(strTemp.Substring(10, 2));
            if (strTemp.Length >= (tpUDL * 2))
            {
                strTemp = strTemp.Substring(0, strTemp.Length - (tpUDL * 2));
            }
            return strTemp;
        }

        /// <summary>
        /// Appends "00C0000000" when the command is longer than 10 characters and its second byte
        /// is CA, or when it is F2 with the next two bytes not 0000. Example: "80F24000..." gets
        /// the suffix, and "80F20000..." does not.
        /// </summary>
        private string IsGetResponseToBeAdded(string dataToBeSend)
        {
            if (dataToBeSend.Length > 10 && (dataToBeSend.Substring(2, 2).Equals("CA") || (dataToBeSend.Substring(2, 2).Equals("F2") && !dataToBeSend.Substring(4, 4).Equals("0000"))))
            {
                dataToBeSend += "00" + ("C0") + ("0000") + ("00");
            }
            return dataToBeSend;
        }

        /// <summary>
        /// This function will check the length of a byte if it is less than 2 bytes it will prepend 0
        /// and if that length is more than 7F then prepend 81
        /// </summary>
        /// <param name="totalLength"></param>
        /// <returns></returns>
        private string checkLengthByte(int totalLength)
        {
            // Two hex digits up to 255. Values above 127 get an 81 prefix. Example: 200 becomes
            // "81C8" and 100 becomes "64".
            string dataLength = totalLength.ToString("X2", CultureInfo.CurrentCulture);

            if (totalLength > 127)
            {
                dataLength = "81" + dataLength;
            }
            return dataLength;
        }

        /// <summary>
        /// Each of these readers returns the General section value, or a built-in default when the
        /// entry is missing or empty.
        /// </summary>
        private string GetOriginatingAddress()
        {
            Configuration configuration = ConfigurationManager.GetConfiguration("General", "OriginatingAddress");
            if (configuration == null || string.IsNullOrEmpty(configuration.Value))
            {
                return "81 11 22";
            }
            return configuration.Value;
        }
        private string GetPID()
        {
            Configuration configuration = ConfigurationManager.GetConfiguration("General", "PID");
            if (configuration == null || string.IsNullOrEmpty(configuration.Value))
            {
                return "7F";
            }
            return configuration.Value;
        }
        private string GetDCS()
        {
            Configuration configuration = ConfigurationManager.GetConfiguration("General", "DCS");
            if (configuration == null || string.IsNullOrEmpty(configuration.Value))
            {
                return DataCodingScheme.DCS_F6.ToString();
            }
            return configuration.Value;
        }
        private string GetServiceCentreTimeStamp()
        {
            Configuration configuration = ConfigurationManager.GetConfiguration("General", "ServiceCentreTimeStamp");
            if (configuration == null || string.IsNullOrEmpty(configuration.Value))
            {
                return "40 70 70 61 15 35 00";
            }
            return configuration.Value;
        }
        #endregion Private Methods
    }
}
