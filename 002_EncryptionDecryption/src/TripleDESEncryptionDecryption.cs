namespace EncryptionDecryption
{
    using System;
    using System.IO;
    using System.Security.Cryptography;

   /// <summary>
   /// Hex-in, hex-out Triple DES with the cipher mode chosen by the caller and no padding.
   /// BlockSize is left at its 64-bit default, so the 16-byte data is two blocks.
   /// </summary>
   public class TripleDESEncryptionDecryption
    {
        /// <summary>
        /// Encrypt the hexadecimal string passed with the help of the key passed
        /// </summary>
        /// <param name="hexString">String to be encrypted</param>
        /// <param name="encryptionKey">the key that will be used to encrypt the string</param>
        /// <param name="cipherMode">Cipher mode (ECB, CBC, etc) that will be used for encrytpion</param>
        public static string EncryptString(string hexString, string encryptionKey, CipherMode cipherMode)
        {
            // Every failure, including the validation exceptions below, is rethrown as a new
            // EncryptionDecryptionException carrying only the message; null arguments surface as a
            // NullReferenceException message.
            try
            {
                // 32 hex characters are 16 bytes, two whole 8-byte blocks as PaddingMode.None
                // requires.
                if (hexString.Length != 32)
                {
                    throw new EncryptionDecryptionException("Please provide 16 bytes data.");
                }

                // 32 or 48 hex characters give a 16- or 24-byte key, the two-key and three-key
                // forms of Triple DES.
                if (encryptionKey.Length != 32 && encryptionKey.Length != 48)
                {
                    throw new EncryptionDecryptionException("Please provide 16 or 24 bytes key.");
                }

                if (!EncryptionDecryptionUtils.IsHexadecimal(hexString))
                {
                    throw new EncryptionDecryptionException("Please provide valid hexadecimal data.");
                }

                if (!EncryptionDecryptionUtils.IsHexadecimal(encryptionKey))
                {
                    throw new EncryptionDecryptionException("Please provide valid hexadecimal key.");
                }

                byte[] bytKey = EncryptionDecryptionUtils.ToByteArrayX(encryptionKey);

                // 16 hex zeros are an 8-byte IV matching the 64-bit block. Chaining modes such as
                // CBC use it and ECB ignores it; decryption passes the same IV.
                byte[] bytIV = EncryptionDecryptionUtils.ToByteArrayX("0000000000000000");

                MemoryStream memoryStream = new MemoryStream();

                //Use the traiple des cryptoservices provider
                TripleDESCryptoServiceProvider tripleDESCrypto =
                    new TripleDESCryptoServiceProvider()
                        {
                            //Set the mode (ECB, CBC, etc)
                            Mode = cipherMode,
                            Padding = PaddingMode.None
                        };

                //Create the cryptostream to perform the encrytpion.  
                //Pass the key and IV to the encryptor
                CryptoStream crStream = new CryptoStream(
                    memoryStream, tripleDESCrypto.CreateEncryptor(bytKey, bytIV), CryptoStreamMode.Write);

                //Get the string to be encrytped into byte array
                byte[] bData = EncryptionDecryptionUtils.ToByteArrayX(hexString);

                //Write into memorystream with the help of cryptostream
                crStream.Write(bData, 0, bData.Length);

                //To ensure the writing to memory stream is completed
                crStream.FlushFinalBlock();

                //Get the data from memory stream
                byte[] bEnData = memoryStream.ToArray();

                //Convert it to hexadecimal format
                string strEncryptedData = EncryptionDecryptionUtils.ToHexAscii(bEnData);

                // Without padding the result is always 32 hex characters, whatever mode was used.
                return strEncryptedData;
            }
            catch (Exception ex)
            {
                throw new EncryptionDecryptionException(ex.Message);
            }
        }

        /// <summary>
        /// Decrypt the encoded hexadecimal string passed with the help of the key passed
        /// </summary>
        /// <param name="data">String encrypted with Triple DES algortithm</param>
        /// <param name="decryptionKey"> Key that will be used to decrypt the string </param>
        /// <param name="cipherMode">Cipher mode (ECB, CBC, etc) that will be used for decrypting</param>
        public static string DecryptString(string data, string decryptionKey, CipherMode cipherMode)
        {
            // cipherMode and key must be the ones used to encrypt; a mismatch produces wrong bytes
            // rather than an exception, since no padding is checked.
            try
            {
                if (data.Length != 32)
                {
                    throw new EncryptionDecryptionException("Please provide 16 bytes encrypted data.");
                }

                if (decryptionKey.Length != 32 && decryptionKey.Length != 48)
                {
                    throw new EncryptionDecryptionException("Please provide 16 or 24 bytes key.");
                }

                if (!EncryptionDecryptionUtils.IsHexadecimal(decryptionKey))
                {
                    throw new EncryptionDecryptionException("Please provide valid hexadecimal key.");
                }

                byte[] bData = EncryptionDecryptionUtils.ToByteArrayX(data);

                byte[] bytKey = EncryptionDecryptionUtils.ToByteArrayX(decryptionKey);

                byte[] bytIV = EncryptionDecryptionUtils.ToByteArrayX("0000000000000000");

                MemoryStream mStreamIn = new MemoryStream(bData);

                //Use the traiple des cryptoservices provider
                TripleDESCryptoServiceProvider tripleDESCrypto =
                    new TripleDESCryptoServiceProvider()
                        {
                            //Set the mode (ECB, CBC, etc)
                            Mode = cipherMode,
                            Padding = PaddingMode.None
                        };

                // Create a CryptoStream using the memory streams and the 
                // passed key and initialization vector (IV).
                CryptoStream cStream = new CryptoStream(
                    mStreamIn, tripleDESCrypto.CreateDecryptor(bytKey, bytIV), CryptoStreamMode.Read);

                // Sized to the input, because without padding both lengths are equal.
                byte[] bResults = new byte[bData.Length];

                //Read the data from the stream 
                int iSize = cStream.Read(bResults, 0, bResults.Length);

                //convert back to hexadecimal format
                string data1 = EncryptionDecryptionUtils.ToHexAscii(bResults).Substring(0, iSize * 2);

                // Read may return fewer bytes than requested; the hex is cut to two characters per
                // byte read, e.g. 16 bytes give 32 characters.
                return data1;
            }
            catch (Exception ex)
            {
                throw new EncryptionDecryptionException(ex.Message);
            }
        }
    }
}
