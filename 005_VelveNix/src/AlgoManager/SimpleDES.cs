using VelveNix.Common;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Macs;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;
using System;
using System.Reflection;
using System.Security.Cryptography;

namespace VelveNix.AlgoManager
{
    /// <summary>
    /// Single-DES helpers. Encrypt and Decrypt share one DES instance.
    /// </summary>
    public static class SimpleDES
    {
        /// <summary>
        /// On .NET Framework, DES.Create returns a DESCryptoServiceProvider, and the casts below
        /// depend on that. Every call sets Mode and Padding on this instance before using it.
        /// </summary>
        private static DES _simpleDes = DES.Create();

        /// <summary>
        /// Encryption
        /// </summary>
        /// <param name="key"></param>
        /// <param name="iv"></param>
        /// <param name="data"></param>
        /// <param name="Mode"></param>
        /// <param name="Padding"></param>
        /// <returns></returns>
        public static byte[] Encrypt(byte[] key, byte[] iv, byte[] data, CipherMode Mode, PaddingMode Padding)
        {
            _simpleDes.Mode = Mode;
            _simpleDes.Padding = Padding;   
            DESCryptoServiceProvider des = _simpleDes as DESCryptoServiceProvider;
            // Calls the framework's non-public _NewEncryptor by name with key, mode, iv, feedback
            // size and direction, instead of CreateEncryptor, which rejects weak and semi-weak DES
            // keys. The member name and argument list are framework internals.
            MethodInfo method = des.GetType().GetMethod("_NewEncryptor", BindingFlags.NonPublic | BindingFlags.Instance);
            // The last argument 0 selects encryption; Decrypt passes 1 to the same method.
            object[] param = new object[] { key, des.Mode, iv, des.FeedbackSize, 0 };
            return ((method.Invoke(des, param)) as ICryptoTransform).TransformFinalBlock(data, 0, data.Length);
        }

        /// <summary>
        /// Decryption
        /// </summary>
        /// <param name="key"></param>
        /// <param name="iv"></param>
        /// <param name="data"></param>
        /// <param name="Mode"></param>
        /// <param name="Padding"></param>
        /// <returns></returns>
        public static byte[] Decrypt(byte[] key, byte[] iv, byte[] data, CipherMode Mode, PaddingMode Padding)
        {
            _simpleDes.Mode = Mode;
            _simpleDes.Padding = Padding;
            DESCryptoServiceProvider des = _simpleDes as DESCryptoServiceProvider;
            // Same non-public method as Encrypt; only the direction argument differs.
            MethodInfo method = des.GetType().GetMethod("_NewEncryptor", BindingFlags.NonPublic | BindingFlags.Instance);
            // 1 selects decryption.
            object[] param = new object[] { key, des.Mode, iv, des.FeedbackSize, 1 };
            return ((method.Invoke(des, param)) as ICryptoTransform).TransformFinalBlock(data, 0, data.Length);
        }

        /// <summary>
        /// MAC using key and data provided.
        /// Block size is of 8 bytes and the default MAC length is 8 bytes.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="data"></param>
        /// <param name="cipherMode"></param>
        /// <param name="mode"></param>
        /// <param name="macLength"></param>
        /// <returns></returns>
        public static byte[] GetMAC(byte[] key, byte[] data, CipherMode cipherMode, PaddingMode mode, int macLength = 8)
        {
            // All-zero 8-byte IV.
            byte[] iv = new byte[8];
            return GetMAC(key, iv, data, cipherMode, mode, macLength);
        }

        /// <summary>
        /// MAC using key and data provided.
        /// Block size is of 8 bytes and the default MAC length is 8 bytes.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="iv"></param>
        /// <param name="data"></param>
        /// <param name="cipherMode"></param>
        /// <param name="mode"></param>
        /// <param name="macLength"></param>
        /// <returns></returns>
        public static byte[] GetMAC(byte[] key, byte[] iv, byte[] data, CipherMode cipherMode, PaddingMode mode, int macLength)
        {
            // The MAC is cut from the final cipher block, so with CBC this is a CBC-MAC over the
            // padded data.
            byte[] encValue = Encrypt(key, iv, data, cipherMode, mode);
            if (encValue.Length >= macLength)
            {
                byte[] mac = new byte[macLength];
                // The copy starts at the final 8-byte block whatever macLength is, so macLength 4
                // gives that block's first 4 bytes and anything over 8 makes Array.Copy throw.
                // Output shorter than macLength returns null.
                Array.Copy(encValue, encValue.Length - 8, mac, 0, macLength);
                return mac;
            }
            return null;
        }

        /// <summary>
        /// C-MAC using key and data provided.
        /// Block size is of 8 bytes.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string C_MAC(byte[] key, byte[] data)
        {
            // ISO 9797-1 algorithm 3 over DES: single-DES CBC with the final block processed as
            // triple DES. ISO 7816-4 padding appends 80 and then zeros, so at least one byte is
            // always added. The key must be 16 or 24 bytes.
            byte[] outBytes = new byte[8];
            try
            {
                KeyParameter param = new KeyParameter(key);
                ISO9797Alg3Mac mac = new ISO9797Alg3Mac(new DesEngine(), new ISO7816d4Padding());
                mac.Init(param);
                mac.BlockUpdate(data, 0, data.Length);
                mac.DoFinal(outBytes, 0);
            }
            catch (ArgumentException)
            {
                // Any ArgumentException raised in the try, such as a bad key length, surfaces with
                // this one message.
                throw new ArgumentException("Invalide key value or length");
            }
            catch (Exception)
            {
                throw;
            }
            // The 8-byte MAC comes back as 16 hex digits with no separator.
            return HexStringConverter.FromByteArray(outBytes, HexStringConverter.HexSeparator.None);
        }
    }
}
