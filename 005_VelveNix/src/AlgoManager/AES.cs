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
    /// Stateless helpers. Each cipher call builds its own RijndaelManaged, and the MACs use Bouncy
    /// Castle's AES CMAC.
    /// </summary>
    public static class AES
    {
        #region Public Functions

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
            // The default 128-bit block size makes this AES. The key must be 16, 24 or 32 bytes
            // and the iv 16 bytes, or CreateEncryptor throws. With PaddingMode.None, data must be
            // a multiple of 16 bytes.
            RijndaelManaged rijndaelManaged = new RijndaelManaged();
            byte[] result = new byte[0];
            rijndaelManaged.Mode = Mode;
            rijndaelManaged.Padding = Padding;

            try
            {
                ICryptoTransform cryptoTransform = rijndaelManaged.CreateEncryptor(key, iv);
                result = cryptoTransform.TransformFinalBlock(data, 0, data.Length);
            }
            catch (Exception)
            {
                throw;
            }
            return result;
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
            // Same key, iv and block-size rules as Encrypt. With PKCS7 padding, a wrong key or
            // damaged data usually fails the padding check and throws CryptographicException.
            RijndaelManaged rijndaelManaged = new RijndaelManaged();
            byte[] result = new byte[0];
            rijndaelManaged.Mode = Mode;
            rijndaelManaged.Padding = Padding;

            try
            {
                ICryptoTransform cryptoTransform = rijndaelManaged.CreateDecryptor(key, iv);
                result = cryptoTransform.TransformFinalBlock(data, 0, data.Length);
            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }

        /// <summary>
        /// C MAC based on the Key and data provided.
        /// The MAC length is of 16 bytes.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] C_MAC(string key, string data)
        {
            // Both strings are plain hex with no separators. The key must decode to 16, 24 or 32
            // bytes.
            byte[] _key = HexStringConverter.ToByteArray(key, HexStringConverter.HexSeparator.None);
            byte[] _data = HexStringConverter.ToByteArray(data, HexStringConverter.HexSeparator.None);
            // 16 bytes is the AES block size and the full CMAC output.
            byte[] result = new byte[16];
            KeyParameter p = new KeyParameter(_key);
            CMac cmac = new CMac(new AesEngine());
            cmac.Init(p);
            cmac.BlockUpdate(_data, 0, _data.Length);
            cmac.DoFinal(result, 0);
            return result;
        }

        /// <summary>
        /// MAC creation using the provided macLenValue
        /// </summary>
        /// <param name="key"></param>
        /// <param name="data"></param>
        /// <param name="macLenValue"></param>
        /// <returns></returns>
        public static byte[] MacFrom_CMAC(string key, string data, int macLenValue)
        {
            byte[] sourcedata = C_MAC(key, data);
            byte[] destData = new byte[macLenValue];
            // Keeps the leftmost macLenValue bytes, so 8 gives the first half of the CMAC. A value
            // above 16 makes Array.Copy throw.
            Array.Copy(sourcedata, 0, destData, 0, macLenValue);
            return destData;
        }

        /// <summary>
        /// Function to add block padding to provided data.
        /// </summary>
        /// <param name="data"></param>
        public static string GetPadding(string data)
        {
            // Returns only the pad bytes as hex, not the data plus padding. Each pad byte holds
            // the pad count minus one: 20 data bytes leave 4 in the last block, so twelve bytes of
            // 0B are returned. A null string fails at data.Length. An empty or one-digit string
            // throws VelveNixException, and an odd trailing hex digit is ignored.
            StringBuilder sbPad = new StringBuilder();
            const int Blk_Cipher_Len = 16;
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
                        // Pad values 0 to 14 need a leading zero to fill one two-digit hex byte.
                        padByte = padByte.PadLeft(2, '0');
                    }
                    for (int i = 0; i < padding_BLK; i++)
                    {
                        sbPad.Append(padByte);
                    }
                }
                else
                {
                    // Aligned data still gets a full block of sixteen 0F bytes, which follows the
                    // count-minus-one rule.
                    return "0F0F0F0F0F0F0F0F0F0F0F0F0F0F0F0F";
                }
                return sbPad.ToString();
            }
            else
            {
                throw new VelveNixException("Invalid data for padding.");
            }
        }



        #endregion
    }
}
