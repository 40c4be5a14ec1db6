/*
 * Encrypts and decrypts whole files with Rijndael through a CryptoStream, copying one byte at a
 * time between file streams and the crypto stream. Both methods derive the same 16-byte value from
 * one fixed string and use it as key and IV, so DecryptFile reverses only output made the same way
 * as EncryptFile's. Any failure is rethrown as EncryptionDecryptionException carrying only the
 * original message.
 */
namespace EncryptionDecryption
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;

    public class FileEncryptionDecryption
    {
        public void EncryptFile(string inputFilePath, string outputFilePath)
        {
            FileStream outputStream = null;
            CryptoStream cryptoStream = null;
            FileStream inputStream = null;

            try
            {
                UnicodeEncoding unicodeEncoding = new UnicodeEncoding();

                // UnicodeEncoding gives two bytes per character, so the 8 characters yield 16
                // bytes, a 128-bit key; the same array also serves as the IV, which matches the
                // default 128-bit block size.
                byte[] key = unicodeEncoding.GetBytes("CHANGEME");

                string outputFile = outputFilePath;

                // FileMode.Create truncates an existing file, so earlier output is replaced, not
                // appended to.
                outputStream = new FileStream(outputFile, FileMode.Create);

                RijndaelManaged rijndaelManaged = new RijndaelManaged();

                cryptoStream = new CryptoStream(outputStream, rijndaelManaged.CreateEncryptor(key, key), CryptoStreamMode.Write);

                inputStream = new FileStream(inputFilePath, FileMode.Open);

                int data;
                while ((data = inputStream.ReadByte()) != -1)
                {
                    cryptoStream.WriteByte((byte)data);
                }

                inputStream.Close();

                // Closing the crypto stream writes the padded final block, so it has to come
                // before closing outputStream or the file ends short.
                cryptoStream.Close();

                outputStream.Close();
            }
            catch (Exception ex)
            {
                throw new EncryptionDecryptionException(ex.Message);
            }
            finally
            {
                // These closes repeat the ones above for the error path; closing an already closed
                // stream has no effect.
                if (inputStream != null)
                {
                    inputStream.Close();
                }

                if (cryptoStream != null)
                {
                    cryptoStream.Close();
                }

                if (outputStream != null)
                {
                    outputStream.Close();
                }
            }
        }

        public void DecryptFile(string inputFilePath, string outputFilePath)
        {
            FileStream fileStramOut = null;
            FileStream fileStreamIn = null;
            CryptoStream cStream = null;
            try
            {
                UnicodeEncoding uEncode = new UnicodeEncoding();

                byte[] bytKey = uEncode.GetBytes("CHANGEME");

                fileStreamIn = new FileStream(inputFilePath, FileMode.Open);

                RijndaelManaged RMCrypto = new RijndaelManaged();

                // In Read mode the stream pulls ciphertext from the input file and yields
                // plaintext with the padding removed; a different key or a damaged file shows up
                // as an exception, wrapped by the catch below.
                cStream = new CryptoStream(fileStreamIn, RMCrypto.CreateDecryptor(bytKey, bytKey), CryptoStreamMode.Read);

                fileStramOut = new FileStream(outputFilePath, FileMode.Create);

                int data;
                // ReadByte returns -1 once the decrypted data is exhausted.
                while ((data = cStream.ReadByte()) != -1)
                {
                    fileStramOut.WriteByte((byte)data);
                }

                fileStramOut.Close();
                cStream.Close();
                fileStreamIn.Close();
            }
            catch (Exception ex)
            {
                throw new EncryptionDecryptionException(ex.Message);
            }
            finally
            {
                if (fileStramOut != null)
                {
                    fileStramOut.Close();
                }

                if (cStream != null)
                {
                    cStream.Close();
                }

                if (fileStreamIn != null)
                {
                    fileStreamIn.Close();
                }
            }
        }
    }
}
