/*
 * Entry point that runs each library demo in turn: an AES-128 round trip, then TLS key derivation,
 * service-tag XML and a smart-card exchange.
 */
namespace Example
{
    using System;
    using EncryptionDecryption;

    /// <summary>
    /// Shows each library's jobs in a few lines.
    /// </summary>
    public static partial class Program
    {
        public static void Main()
        {
            Console.WriteLine("== 002 EncryptionDecryption ==");
            string cipher = AESEncryptionDecryption.EncryptString("00112233445566778899AABBCCDDEEFF", "00CF3BA3E3CC6CC2887CA4115725F521");
            Console.WriteLine("AES-128 encrypt: " + cipher);
            // Decrypts with the same key, so the printed result can be checked against the
            // plaintext hex.
            Console.WriteLine("AES-128 decrypt: " + AESEncryptionDecryption.DecryptString(cipher, "00CF3BA3E3CC6CC2887CA4115725F521"));
            ShowTls();
            ShowServiceTag();
            ShowSmartCard();
        }
    }
}
