/*
 * Checks the string and file helpers of EncryptionDecryption against fixed vectors. Data and key
 * go in as upper-case hex text, data first, and the result comes back the same way. AES and DES
 * are tested in one direction and back, triple DES in ECB and CBC, and the AES input checks by
 * their messages. A file round trip pins the exact encrypted bytes.
 */
namespace Security.Tests
{
    using System.IO;
    using System.Security.Cryptography;
    using EncryptionDecryption;
    using NUnit.Framework;

    [TestFixture]
    public class EncryptionDecryptionTest
    {
        [Test]
        public void AesEncryptsAndDecryptsFips197Vector()
        {
            // FIPS-197 appendix C.1
            string cipher = AESEncryptionDecryption.EncryptString("00112233445566778899AABBCCDDEEFF", "00CF3BA3E3CC6CC2887CA4115725F521");
            // Sixteen bytes in give 32 hex digits out, so a full block gets no extra padding
            // block.
            Assert.AreEqual("69C4E0D86A7B0430D8CDB78070B4C55A", cipher);
            Assert.AreEqual("00112233445566778899AABBCCDDEEFF", AESEncryptionDecryption.DecryptString(cipher, "00CF3BA3E3CC6CC2887CA4115725F521"));
        }

        [Test]
        public void DesEncryptsAndDecryptsKnownVector()
        {
            // The classic DES example (key 133457799BBCDFF1, block 0123456789ABCDEF gives 85E813540F0AB405), ECB
            string cipher = DESEncryptionDecryption.EncryptString("0123456789ABCDEF1122334455667788", "133457799BBCDFF1");
            // The first 16 hex digits equal the single-block result in the comment above. The
            // second block is enciphered on its own, and the output stays 16 bytes.
            Assert.AreEqual("85E813540F0AB40571D528C6050FF828", cipher);
            Assert.AreEqual("0123456789ABCDEF1122334455667788", DESEncryptionDecryption.DecryptString(cipher, "133457799BBCDFF1"));
        }

        /// <summary>
        /// The two values share their first 16 digits. With a zero IV, the first CBC block is XORed
        /// with nothing and equals ECB; only the second block differs. The 16-byte key gives
        /// two-key triple DES.
        /// </summary>
        [TestCase(CipherMode.ECB, "1A4D672DCA6CB3353EB3B72576BBBE83")]
        [TestCase(CipherMode.CBC, "1A4D672DCA6CB3359540D94D63B55E47")]
        public void TripleDesEncryptsAndDecryptsInEachMode(CipherMode mode, string expected)
        {
            // Values from openssl des-ede / des-ede-cbc with a zero IV
            string cipher = TripleDESEncryptionDecryption.EncryptString("0123456789ABCDEF1122334455667788", "0123456789ABCDEFFEDCBA9876543210", mode);
            Assert.AreEqual(expected, cipher);
            Assert.AreEqual("0123456789ABCDEF1122334455667788", TripleDESEncryptionDecryption.DecryptString(cipher, "0123456789ABCDEFFEDCBA9876543210", mode));
        }

        /// <summary>
        /// Each case breaks one rule. The data has 31 hex digits; the key has 31; the data holds
        /// 'X'; the key holds 'G'.
        /// </summary>
        [TestCase("0011223344556677889AABBCCDDEEFF", "00CF3BA3E3CC6CC2887CA4115725F521", "Please provide 16 bytes data.")]
        [TestCase("00112233445566778899AABBCCDDEEFF", "0004F6A12F3D44504A7715F25AE0E58", "Please provide 16 bytes key.")]
        [TestCase("0011223344556677889XAABBCCDDEEFF", "00CF3BA3E3CC6CC2887CA4115725F521", "Please provide valid hexadecimal data.")]
        [TestCase("00112233445566778899AABBCCDDEEFF", "002014449835480529132Z5L2E6L9O4I", "Please provide valid hexadecimal key.")]
        public void AesRejectsWrongInput(string data, string key, string message)
        {
            // EncryptString itself throws, and the message names which input is wrong.
            var ex = Assert.Throws<EncryptionDecryptionException>(() => AESEncryptionDecryption.EncryptString(data, key));
            Assert.AreEqual(message, ex.Message);
        }

        [Test]
        public void FileRoundTrip()
        {
            // GetTempFileName creates each file empty, so EncryptFile and DecryptFile write over
            // existing files.
            string plain = Path.GetTempFileName(), encrypted = Path.GetTempFileName(), decrypted = Path.GetTempFileName();
            File.WriteAllText(plain, "keyset file contents");
            var files = new FileEncryptionDecryption();
            files.EncryptFile(plain, encrypted);
            // openssl enc -aes-128-cbc with the key and IV the class uses (the UTF-16 bytes of its passphrase)
            Assert.AreEqual("CE4FCC8B5BFE059D728524516C6D04C3F84BC9735391E25E824EC4F62080E855", System.BitConverter.ToString(File.ReadAllBytes(encrypted)).Replace("-", ""));
            files.DecryptFile(encrypted, decrypted);
            // ReadAllText reads back with the same default UTF-8 that WriteAllText used.
            Assert.AreEqual("keyset file contents", File.ReadAllText(decrypted));
            File.Delete(plain);
            File.Delete(encrypted);
            File.Delete(decrypted);
        }
    }
}
