using System;
using System.Text;

namespace GALVENIX.IO.SmartCard.Utilities
{
    /// <summary>
    /// Conversions between hex text, bytes and numbers; hex output is upper case, two digits a byte.
    /// </summary>
    public static class Conversion
    {
        /// <summary>
        /// Converts hex text into bytes, reading it digit by digit; an odd length counts as led by a zero.
        /// </summary>
        /// <param name="hexString">The hex text, without separators.</param>
        /// <param name="reverse">True to return the bytes in reverse order (least significant first).</param>
        /// <exception cref="OverflowException">A character is not a hex digit.</exception>
        public static byte[] ToByteArray(string hexString, bool reverse)
        {
            var odd = hexString.Length % 2;
            var bytes = new byte[(hexString.Length + odd) / 2];
            for (var i = 0; i < bytes.Length; i++)
            {
                var high = i == 0 && odd == 1 ? 0 : HexDigit(hexString[2 * i - odd]);
                bytes[reverse ? bytes.Length - 1 - i : i] = (byte)((high << 4) | HexDigit(hexString[2 * i + 1 - odd]));
            }

            return bytes;
        }

        /// <summary>
        /// Converts hex text of two digits a byte into bytes.
        /// </summary>
        /// <param name="hexString">The hex text, without separators.</param>
        /// <exception cref="FormatException">The length is odd or a character is not a hex digit.</exception>
        public static byte[] ToByteArrayX(string hexString)
        {
            if (hexString.Length % 2 != 0)
            {
                throw new FormatException("Hex text must hold two digits a byte: " + hexString);
            }

            var bytes = new byte[hexString.Length / 2];
            for (var i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            }

            return bytes;
        }

        /// <summary>
        /// Converts a byte into two upper-case hex digits.
        /// </summary>
        public static string ToHex(this byte value)
        {
            return value.ToString("X2");
        }

        /// <summary>
        /// Converts hex text of one byte into the byte.
        /// </summary>
        public static byte HexStringToByte(string hexString)
        {
            return Convert.ToByte(hexString, 16);
        }

        /// <summary>
        /// Converts an int into four bytes, most significant first.
        /// </summary>
        public static byte[] ToByteArray(int value)
        {
            return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }

        /// <summary>
        /// Converts a ushort into two bytes, most significant first.
        /// </summary>
        public static byte[] ToByteArray(ushort value)
        {
            return new[] { (byte)(value >> 8), (byte)value };
        }

        /// <summary>
        /// Converts bytes into upper-case hex text, two digits a byte, without separators.
        /// </summary>
        public static string ToHexAscii(byte[] bytes)
        {
            var hex = new StringBuilder(bytes.Length * 2);
            foreach (var b in bytes)
            {
                hex.Append(b.ToString("X2"));
            }

            return hex.ToString();
        }

        private static int HexDigit(char digit)
        {
            if (digit >= '0' && digit <= '9')
            {
                return digit - '0';
            }

            if (digit >= 'A' && digit <= 'F')
            {
                return digit - 'A' + 10;
            }

            if (digit >= 'a' && digit <= 'f')
            {
                return digit - 'a' + 10;
            }

            throw new OverflowException("'" + digit + "' is not a hex digit.");
        }
    }
}
