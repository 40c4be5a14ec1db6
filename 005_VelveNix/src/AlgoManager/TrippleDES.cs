using VelveNix.Common;
using VelveNix.Exceptions;
using System;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Macs;
using Org.BouncyCastle.Crypto.Parameters;
using VelveNix.AlgoManager;

namespace VelveNix.AlgoManager
{
    /// <summary>
    /// Triple-DES helpers. Keys that reduce to single DES are routed to SimpleDES.
    /// </summary>
    public static class TrippleDES
    {
        #region Private Members

        /// <summary>
        /// Shared by all calls. Encrypt and Decrypt set Mode and Padding on it each time.
        /// </summary>
        private static TripleDESCryptoServiceProvider _TripleDes = new TripleDESCryptoServiceProvider();

        #endregion

        /// <summary>
        /// Encrypt function 
        /// </summary>
        /// <param name="key"></param>
        /// <param name="iv"></param>
        /// <param name="data"></param>
        /// <param name="Mode"></param>
        /// <param name="Padding"></param>
        /// <returns></returns>
        public static byte[] Encrypt(byte[] key, byte[] iv, byte[] data, CipherMode Mode, PaddingMode Padding)
        {
            _TripleDes.Mode = Mode;
            _TripleDes.Padding = Padding;

            // Key parts are compared as hex text. When K1 equals K2, EDE reduces to single DES,
            // and the framework's TripleDES rejects such keys as weak, so they go to SimpleDES
            // with K1.
            string strKey = HexStringConverter.FromByteArray(key, HexStringConverter.HexSeparator.None);
            if(strKey.Length == 32 && strKey.Substring(0, 16) == strKey.Substring(16, 16))
            {
                return SimpleDES.Encrypt(HexStringConverter.ToByteArray(strKey.Substring(0, 16), HexStringConverter.HexSeparator.None), iv, data, Mode, Padding);
            }
            else if (strKey.Length == 48)
            {
                // With a 24-byte key and K1 equal to K2, E(K1) followed by D(K1) cancels out,
                // leaving DES with K3, the last 8 bytes.
                if (strKey.Substring(0, 16) == strKey.Substring(16, 16))
                {
                    return SimpleDES.Encrypt(HexStringConverter.ToByteArray(strKey.Substring(32, 16), HexStringConverter.HexSeparator.None), iv, data, Mode, Padding);
                }
                else if (strKey.Substring(16, 16) == strKey.Substring(32, 16))
                {
                    // When K2 equals K3, D(K2) followed by E(K3) cancels out, leaving DES with K1.
                    return SimpleDES.Encrypt(HexStringConverter.ToByteArray(strKey.Substring(0, 16), HexStringConverter.HexSeparator.None), iv, data, Mode, Padding);
                }
            }
            // Only this path replaces a null iv with zeros; the SimpleDES branches above get the
            // iv exactly as passed.
            if (iv == null)
            {
                iv = new byte[8];
            }
            // The key must be 16 or 24 bytes. A 16-byte key is used as K1, K2, K1.
            return _TripleDes.CreateEncryptor(key, iv).TransformFinalBlock(data, 0, data.Length);
        }

        /// <summary>
        /// Decrypt function
        /// </summary>
        /// <param name="key"></param>
        /// <param name="iv"></param>
        /// <param name="data"></param>
        /// <param name="Mode"></param>
        /// <param name="Padding"></param>
        /// <returns></returns>
        public static byte[] Decrypt(byte[] key, byte[] iv, byte[] data, CipherMode Mode, PaddingMode Padding)
        {
            _TripleDes.Mode = Mode;
            _TripleDes.Padding = Padding;

            // Same key reduction as Encrypt, so a degenerate key decrypts what Encrypt produced
            // with it.
            string strKey = HexStringConverter.FromByteArray(key, HexStringConverter.HexSeparator.None);
            if (strKey.Length == 32 && strKey.Substring(0, 16) == strKey.Substring(16, 16))
            {
                return SimpleDES.Decrypt(HexStringConverter.ToByteArray(strKey.Substring(0, 16), HexStringConverter.HexSeparator.None), iv, data, Mode, Padding);
            }
            else if (strKey.Length == 48)
            {
                if (strKey.Substring(0, 16) == strKey.Substring(16, 16))
                {
                    return SimpleDES.Decrypt(HexStringConverter.ToByteArray(strKey.Substring(32, 16), HexStringConverter.HexSeparator.None), iv, data, Mode, Padding);
                }
                else if (strKey.Substring(16, 16) == strKey.Substring(32, 16))
                {
                    return SimpleDES.Decrypt(HexStringConverter.ToByteArray(strKey.Substring(0, 16), HexStringConverter.HexSeparator.None), iv, data, Mode, Padding);
                }
            }
            // As in Encrypt, only this path turns a null iv into zeros.
            if (iv == null)
            {
                iv = new byte[8];
            }
            return _TripleDes.CreateDecryptor(key, iv).TransformFinalBlock(data, 0, data.Length);
        }
        
        /// <summary>
        /// MAC using key and data provided.
        /// Block size is of 8 bytes and the default MAC length is 8 bytes.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="data"></param>
        /// <param name="mode"></param>
        /// <param name="macLength"></param>
        /// <returns></returns>
        public static byte[] GetMAC(byte[] key, byte[] data, PaddingMode mode, int macLength = 8)
        {
            // All-zero IV, which with CBC gives a plain CBC-MAC.
            byte[] iv = new byte[8];
            return GetMAC(key, data, mode, iv, macLength);
        }
        
        /// <summary>
        /// MAC using key and data provided.
        /// Block size is of 8 bytes and the default MAC length is 8 bytes.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="data"></param>
        /// <param name="mode"></param>
        /// <param name="iv"></param>
        /// <param name="macLength"></param>
        /// <returns></returns>
        public static byte[] GetMAC(byte[] key, byte[] data, PaddingMode mode, byte[] iv, int macLength)
        {
            // Always CBC, whatever the caller uses elsewhere. The MAC is the last cipher block,
            // and a degenerate key makes it a single-DES CBC-MAC.
            byte[] encValue = Encrypt(key, iv, data, CipherMode.CBC, mode);
            if (encValue.Length >= macLength)
            {
                byte[] mac = new byte[macLength];
                // Starts at the last 8-byte block: a macLength up to 8 takes its leading bytes,
                // and a larger one throws in Array.Copy. Returns null when the output is shorter
                // than macLength.
                Array.Copy(encValue, encValue.Length - 8, mac, 0, macLength);
                return mac;
            }
            return null;
        }
        
        /// <summary>
        /// Function to add block padding to provided data.
        /// </summary>
        /// <param name="data"></param>
        public static string GetPadding(string data)
        {
            // The 8-byte-block counterpart of AES.GetPadding. It returns only the pad bytes, each
            // equal to the pad count minus one: 5 data bytes give three bytes of 02, that is
            // "020202". Null data fails at data.Length, and empty or one-digit input throws
            // VelveNixException.
            StringBuilder sbPad = new StringBuilder();
            const int Blk_Cipher_Len = 8;
            int dataLen = data.Length / 2;
            if (!string.IsNullOrEmpty(data) && dataLen > 0)
            {
                int leftByteCount = dataLen % Blk_Cipher_Len;
                int padding_BLK = 0;

                if (leftByteCount > 0)
                {
                    padding_BLK = Blk_Cipher_Len - leftByteCount;
                    string padByte = HexStringConverter.DecimalToHexString(padding_BLK - 1);
                    if (padByte.Length < 2)
                    {
                        // Pad values 0 to 6 need a leading zero to make one two-digit byte.
                        padByte = padByte.PadLeft(2, '0');
                    }
                    for (int i = 0; i < padding_BLK; i++)
                    {
                        sbPad.Append(padByte);
                    }
                }
                else
                {
                    // Aligned data gets a full block of eight 07 bytes.
                    return "0707070707070707";
                }
                return sbPad.ToString();
            }
            else
            {
                throw new VelveNixException("Invalid data for padding.");
            }
        }

        
    }
}
