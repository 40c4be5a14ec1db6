/*
 * Builds a secure-channel prefix from SCP02 keys and sends commands through an SCP80 transport.
 * EstablishSession reads a hex counter and host challenge from a LoaderItemSecurityProtocol. It
 * derives enc, mac and dek by Triple DES encrypting fixed-prefix frames under the configured
 * static keys, then stores a prebuilt SessionEstablishCommand and a starting chaining value, icv.
 * TransmitCommand wraps each command with WrapAPDUCommand, which advances icv, puts the session
 * prefix in front, sends the result through SCP80Security and advances the counter.
 * EstablishSession must run first, because mac, enc and icv are only set there.
 */
using GALVENIX.IO.SmartCard.DataTypes;
using GALVENIX.IO.SmartCard.Facades;
using System;
using static System.BitConverter;
using VelveNix.Common;
using VelveNix.Enums;
using VelveNix.Loader;
using VelveNix.AlgoManager;
using VelveNix.Exceptions;
using System.Globalization;
using VelveNix.Models.Configurations;
using VelveNix.Common.Controls;
using VelveNix.Models;
using CipherMode = System.Security.Cryptography.CipherMode;
using PaddingMode = System.Security.Cryptography.PaddingMode;

namespace VelveNix.SecurityProtocolManager
{
    public partial class SCP02OverSCP80Security : ISecurityProtocolManager
    {
        private ISmartCardIO cardIo;
        private string aid = string.Empty;
        private SCP02 scp02Configuration;
        private SCP80 scp80Configuration;
        private byte[] enc;
        private byte[] mac;
        /// <summary>
        /// The chaining value is carried across calls: EstablishSession sets it, and every wrapped
        /// command replaces it, so commands must be wrapped in the order they are sent.
        /// </summary>
        private byte[] icv;
        private byte[] dek;
        private LoaderItemSecurityProtocol loaderItemSecurityProtocol;
        /// <summary>
        /// Integer form of the hex counter; it is incremented after every send attempt and written
        /// back as hex.
        /// </summary>
        private int seq_counter;      
        public event EventHandler<GenericEventArgs<string>> CustomMessageSent;

        private void RaiseCustomMessageSent(GenericEventArgs<string> e)
        {
            CustomMessageSent?.Invoke(this, e);
        }

        /// <summary>
        /// Filled by EstablishSession and put in front of every transmitted command; it is empty
        /// until then.
        /// </summary>
        string SessionEstablishCommand = string.Empty;
        public SCP02OverSCP80Security(ISmartCardIO cardIo, string aid, SCP02 scp02Configuration, SCP80 scp80Configuration)
        {
            this.cardIo = cardIo;
            this.aid = aid;
            this.scp02Configuration = scp02Configuration;
            this.scp80Configuration = scp80Configuration;
            // The Seq_counter and Init_HostChallenege strings used in EstablishSession come from
            // this new LoaderItemSecurityProtocol.
            loaderItemSecurityProtocol = new LoaderItemSecurityProtocol();
        }

        public bool EstablishSession()
        {
            SCP80Security scp80 = new SCP80Security(this.cardIo, null, this.scp80Configuration);
            string sequence = loaderItemSecurityProtocol.Seq_counter.Replace(" ", string.Empty);
            // The counter text is parsed as hex after spaces are removed; for example, "00 2A"
            // becomes "002A", which is 42.
            seq_counter = int.Parse(sequence.Replace(" ", string.Empty), System.Globalization.NumberStyles.HexNumber);

            string handle = "0182";
            // Only SCP_Mode_55 is handled; every other mode throws VelveNixException.
            if (scp02Configuration.SCP_Mode == SCP02_SCPMode.SCP_Mode_55)
            {
                string host_Challeng = loaderItemSecurityProtocol.Init_HostChallenege.Replace(" ", "");

                // The header is hex text: 8050, the key version, 0008 and the host challenge,
                // joined in that order.
                string presesion_desData = "8050" + scp02Configuration.Key_Version + "0008" + host_Challeng;

                // Each derivation frame is a two-byte constant, the counter and twelve zero bytes.
                // It is encrypted in CBC mode under the matching static key (ENC, MAC or KEK),
                // with a null IV passed to TrippleDES.Encrypt.
                string presession_frame1 = handle + sequence.Replace(" ", "") + "000000000000000000000000";
                enc = AlgoManager.TrippleDES.Encrypt(HexStringConverter.ToByteArray(scp02Configuration.ENC, HexStringConverter.HexSeparator.Space), null, HexStringConverter.ToByteArray(presession_frame1, HexStringConverter.HexSeparator.None), CipherMode.CBC, PaddingMode.Zeros);
                string ADM_ENC_encrypted = HexStringConverter.FromByteArray(enc, HexStringConverter.HexSeparator.None);

                string presession_frame2 = "0101" + sequence + "000000000000000000000000";
                mac = TrippleDES.Encrypt(HexStringConverter.ToByteArray(scp02Configuration.MAC, HexStringConverter.HexSeparator.Space), null, HexStringConverter.ToByteArray(presession_frame2, HexStringConverter.HexSeparator.None), CipherMode.CBC, PaddingMode.Zeros);
                string adm_mac_encrypted = HexStringConverter.FromByteArray(mac, HexStringConverter.HexSeparator.None);

                string presession_frame3 = "0181" + sequence + "000000000000000000000000";
                dek = TrippleDES.Encrypt(HexStringConverter.ToByteArray(scp02Configuration.KEK, HexStringConverter.HexSeparator.Space), null, HexStringConverter.ToByteArray(presession_frame3, HexStringConverter.HexSeparator.None), CipherMode.CBC, PaddingMode.Zeros);
                string adm_dek_encrypted = HexStringConverter.FromByteArray(dek, HexStringConverter.HexSeparator.None);

                // Keeps the first 12 hex digits (6 bytes) of the C-MAC over the aid, keyed by the
                // derived mac.
                string c_macdata = SimpleDES.C_MAC(mac, HexStringConverter.ToByteArray(aid, HexStringConverter.HexSeparator.Space)).Substring(0, 12);
                string marker = "8000000000000000";
                // The plaintext is the counter, then the 6-byte C-MAC, the host challenge and the
                // marker block.
                string de_data1 = sequence + c_macdata + host_Challeng + marker;

                byte[] enc1 = TrippleDES.Encrypt(HexStringConverter.ToByteArray(ADM_ENC_encrypted, HexStringConverter.HexSeparator.None), null, HexStringConverter.ToByteArray(de_data1, HexStringConverter.HexSeparator.None), CipherMode.CBC, PaddingMode.Zeros);
                // Substring(32) drops the first 16 bytes of ciphertext (32 hex digits) and keeps
                // the rest.
                string des_encrypted = HexStringConverter.FromByteArray(enc1, HexStringConverter.HexSeparator.None).Substring(32);
                // The data field is 8482, the level byte from GetEncryptionMode, 0010, and then
                // that ciphertext tail.
                string enc_mode_data = $"8482{HexStringConverter.FromByte((byte)GetEncryptionMode())}0010{des_encrypted}";

                byte[] mac_Key = HexStringConverter.ToByteArray(adm_dek_encrypted, HexStringConverter.HexSeparator.None);
                byte[] mac_data = HexStringConverter.ToByteArray(enc_mode_data, HexStringConverter.HexSeparator.None);
                HexStringConverter.ToByteArray(SimpleDES.C_MAC(mac_Key, mac_data), HexStringConverter.HexSeparator.None);

                byte[] iv = HexStringConverter.ToByteArray(adm_mac_encrypted, HexStringConverter.HexSeparator.None);
                byte[] mac_data1 = HexStringConverter.ToByteArray(enc_mode_data, HexStringConverter.HexSeparator.None);
                // The C-MAC of the data field, keyed by the derived mac bytes, serves both as the
                // trailing MAC of the session command and as the first icv.
                string c_macdata1 = SimpleDES.C_MAC(iv, mac_data1);
                icv = HexStringConverter.ToByteArray(c_macdata1, HexStringConverter.HexSeparator.None);
                string session_cmdData = enc_mode_data + c_macdata1;
                SessionEstablishCommand = presesion_desData + session_cmdData;
                return true;
            }

            else
                throw new VelveNixException("SCP-Mode is other than 55.");
        }

        /// <summary>
        /// Session teardown and response unwrapping are not supported; these three members always
        /// throw NotSupportedException.
        /// </summary>
        public void TerminateSession()
        {
            throw new NotSupportedException();
        }

        public bool CloseSession()
        {
            throw new NotSupportedException();
        }

        public string UnWrappResponseData(string dataToBeUnWrapped)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Wrapping is always requested here; isWrappingRequired is only passed on to
        /// SCP80Security.TransmitCommand along with the prefixed command.
        /// </summary>
        public ApduResponse TransmitCommand(ApduCommand command,
      bool isWrappingRequired)
        {
            ApduResponse response = null;
           
            string sequence = "";
            SCP80Security scp80 = new SCP80Security(this.cardIo, null, this.scp80Configuration);
            SCP02Security scp02 = new SCP02Security(cardIo, null, scp02Configuration);

            command = WrapAPDUCommand(command, true);
            try
            {
                response = scp80.TransmitCommand(SessionEstablishCommand + command.ToString(), isWrappingRequired);
                seq_counter++;
            }
            catch (Exception)
            {
                // The counter advances whether the send succeeds or throws. finally then stores it
                // back: 42 becomes 43 and is saved as "002b".
                seq_counter++;
                throw;
            }
            finally
            {
                sequence = Convert.ToString(seq_counter, 16).PadLeft(4, '0');
                loaderItemSecurityProtocol.Seq_counter = sequence;
            }

            return response;
        }

        /// <summary>
        /// Expects a command with Lc at byte 4 followed by that many data bytes. It sets CLA to 84,
        /// adds 8 to Lc to make room for the MAC, computes a new icv over the header and data, and
        /// returns either the plain data or the encrypted data, followed by that MAC.
        /// </summary>
        public ApduCommand WrapAPDUCommand(ApduCommand command, bool isWrappingRequired = false)
        {
            if (!isWrappingRequired || scp02Configuration.Security_Mode == SCP02_SecurityMode.None)
            {
                return command;
            }

            byte[] data = HexStringConverter.ToByteArray(command.ToString(), HexStringConverter.HexSeparator.None);
            data[0] = 0x84;
            // tmpData holds the Lc data bytes plus a 0x80 byte and is the plaintext for encrypted
            // mode; for example, Lc 3 gives 4 bytes.
            byte[] tmpData = new byte[data[4] + 1];
            Array.Copy(data, 5, tmpData, 0, data[4]);
            tmpData[data[4]] = 0x80;
            // Lc is raised before MACing so the MAC covers the final length; a byte value above
            // 247 wraps around.
            data[4] += 8;
            // A 0x80 byte is appended for MAC padding and is removed again once the MAC is
            // computed.
            Array.Resize<byte>(ref data, data.Length + 1);
            data[data.Length - 1] = 0x80;
            byte[] block = new byte[8];
            Array.Copy(mac, 0, block, 0, 8);
            // The previous icv is first encrypted with single DES in ECB mode under the first 8
            // bytes of mac.
            icv = SimpleDES.Encrypt(block, null, icv, CipherMode.ECB, PaddingMode.None);
            if (data.Length > 8)
            {
                byte[] block1;
                // The data is split into leading full blocks for single DES CBC and a last part
                // for Triple DES. For example, 13 bytes give 8 and 5, and 16 bytes give 8 and 8.
                if (data.Length % 8 == 0)
                {
                    block1 = new byte[data.Length - 8];
                }
                else
                {
                    block1 = new byte[data.Length - (data.Length % 8)];
                }

                Array.Copy(data, 0, block1, 0, block1.Length);
                byte[] block2 = new byte[8];
                Array.Copy(mac, 0, block2, 0, 8);
                byte[] icv1 = SimpleDES.Encrypt(block2, icv, block1, CipherMode.CBC, PaddingMode.None);
                // The last 8 bytes of the CBC output become the chaining value for the final
                // Triple DES step.
                Array.Copy(icv1, icv1.Length - 8, icv, 0, 8);
                //Padding
                byte[] block3 = new byte[data.Length - block1.Length];
                Array.Copy(data, block1.Length, block3, 0, block3.Length);
                // The last part, zero-padded to a block, is encrypted under the full mac key; the
                // resulting block is the new icv and MAC.
                icv = TrippleDES.Encrypt(mac, icv, block3, CipherMode.CBC, PaddingMode.Zeros);
            }
            else
            {
                icv = TrippleDES.Encrypt(mac, icv, data, CipherMode.CBC, PaddingMode.Zeros);
            }
            // Drops the temporary 0x80 byte so the command carries only the original data.
            Array.Resize<byte>(ref data, data.Length - 1);

            if (scp02Configuration.Security_Mode == SCP02_SecurityMode.MAC)
            {
                // In MAC-only mode, the header and plain data are followed by the 8-byte icv.
                return new ApduCommand(HexStringConverter.FromByteArray(data, HexStringConverter.HexSeparator.None) + HexStringConverter.FromByteArray(icv, HexStringConverter.HexSeparator.None));
            }
            else
            {
                // Otherwise the 0x80-padded data is encrypted under enc and the icv is appended,
                // and Lc is recomputed. For example, 3 data bytes give 8 encrypted bytes plus 8
                // MAC bytes, so Lc is 16.
                byte[] encrypted_Data = HexStringConverter.ToByteArray(HexStringConverter.FromByteArray(TrippleDES.Encrypt(enc, null, tmpData, CipherMode.CBC, PaddingMode.Zeros), HexStringConverter.HexSeparator.None) + HexStringConverter.FromByteArray(icv, HexStringConverter.HexSeparator.None), HexStringConverter.HexSeparator.None);
                string dataLength = HexStringConverter.DecimalToHexString((encrypted_Data.Length));
                return new ApduCommand(data[0], data[1], data[2], data[3], HexStringConverter.ToByte(dataLength), encrypted_Data);
            }
        }

        /// <summary>
        /// Maps the configured mode to the level byte used in the session data; any mode other than
        /// None or MAC maps to CencMac.
        /// </summary>
        private SCP02_SecurityMode GetEncryptionMode()
        {
            if (scp02Configuration.Security_Mode.Equals(SCP02_SecurityMode.None))
                return SCP02_SecurityMode.None;

            else if (scp02Configuration.Security_Mode.Equals(SCP02_SecurityMode.MAC))
                return SCP02_SecurityMode.MAC;

            return SCP02_SecurityMode.CencMac;
        }
    }
}
