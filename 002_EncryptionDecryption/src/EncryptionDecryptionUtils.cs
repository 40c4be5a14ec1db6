namespace EncryptionDecryption
{
    using System;
    using System.Text;

    /// <summary>
    /// Hexadecimal helpers shared by the encryption and decryption classes
    /// </summary>
    public static class EncryptionDecryptionUtils
    {
        /// <summary>
        /// Checks that the string holds only hexadecimal digits
        /// </summary>
        /// <param name="hexString">String to be checked</param>
        public static bool IsHexadecimal(string hexString)
        {
            foreach (char c in hexString)
            {
                if (!Uri.IsHexDigit(c))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Converts a hexadecimal string into bytes, two digits a byte
        /// </summary>
        /// <param name="hexString">Hexadecimal string</param>
        public static byte[] ToByteArrayX(string hexString)
        {
            if (!IsHexadecimal(hexString))
            {
                throw new FormatException("Not a hexadecimal string: " + hexString);
            }

            byte[] bytes = new byte[hexString.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            }

            return bytes;
        }

        /// <summary>
        /// Converts bytes into an upper-case hexadecimal string, two digits a byte
        /// </summary>
        /// <param name="bytes">Bytes to be converted</param>
        public static string ToHexAscii(byte[] bytes)
        {
            StringBuilder hex = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
            {
                hex.Append(b.ToString("X2"));
            }

            return hex.ToString();
        }
    }
}
