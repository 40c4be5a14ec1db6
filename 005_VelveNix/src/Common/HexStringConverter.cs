using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace VelveNix.Common
{
    /// <summary>
    /// Conversions between hex text, bytes, numbers and bit strings. Hex text is written with
    /// upper-case digits, two a byte; a separator, when asked for, stands between the bytes.
    /// </summary>
    public static class HexStringConverter
    {
        #region Enums

        /// <summary>
        /// The character between two bytes of hex text.
        /// </summary>
        public enum HexSeparator
        {
            None,
            Space,
            Dollar
        }

        /// <summary>
        /// How a length is written in front of data.
        /// </summary>
        public enum HexLengthFormat
        {
            /// <summary>
            /// The length on a fixed number of bytes.
            /// </summary>
            WithCoiceOfLength,

            /// <summary>
            /// The BER-TLV length: one byte below 128, else 81, 82 or 83 and the length.
            /// </summary>
            WithExpandedLength,

            /// <summary>
            /// The length of a proactive (COMPREHENSION-TLV) object: one byte below 128, else 81 and the length.
            /// </summary>
            WithProactiveLength
        }

        #endregion

        #region Bytes

        /// <summary>
        /// Converts hex text (spaces and the given separator ignored) into bytes.
        /// </summary>
        /// <param name="hexString">The hex text.</param>
        /// <param name="separator">The separator between bytes.</param>
        /// <returns>The bytes; empty for null or empty text.</returns>
        /// <exception cref="FormatException">The text has an odd number of digits or a non-hex character.</exception>
        public static byte[] ToByteArray(string hexString, HexSeparator separator = HexSeparator.None)
        {
            string hex = RemoveSeparator(hexString, separator);
            if (hex.Length % 2 != 0)
            {
                throw new FormatException("Hex string must have an even number of digits: " + hexString);
            }

            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = ToByte(hex.Substring(i * 2, 2));
            }

            return bytes;
        }

        /// <summary>
        /// Converts bytes into hex text, the given separator between the bytes.
        /// </summary>
        /// <param name="bytes">The bytes.</param>
        /// <param name="separator">The separator between bytes.</param>
        /// <returns>The hex text; empty for null.</returns>
        public static string FromByteArray(byte[] bytes, HexSeparator separator = HexSeparator.None)
        {
            if (bytes == null)
            {
                return string.Empty;
            }

            string separatorString = GetSeparator(separator);
            StringBuilder hex = new StringBuilder(bytes.Length * (2 + separatorString.Length));
            for (int i = 0; i < bytes.Length; i++)
            {
                if (i != 0)
                {
                    hex.Append(separatorString);
                }

                hex.Append(bytes[i].ToString("X2", CultureInfo.InvariantCulture));
            }

            return hex.ToString();
        }

        /// <summary>
        /// Converts one byte into two hex digits.
        /// </summary>
        public static string FromByte(byte value)
        {
            return value.ToString("X2", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Converts hex text of at most two digits into a byte.
        /// </summary>
        /// <exception cref="FormatException">The text is not hex.</exception>
        /// <exception cref="OverflowException">The value does not fit a byte.</exception>
        public static byte ToByte(string hexString)
        {
            return Convert.ToByte(CheckHex(hexString), 16);
        }

        #endregion

        #region Numbers

        /// <summary>
        /// Writes a number as hex text with an even number of upper-case digits, e.g. 10 gives "0A",
        /// 300 gives "012C".
        /// </summary>
        public static string DecimalToHexString(int value)
        {
            string hex = value.ToString("X", CultureInfo.InvariantCulture);
            return hex.Length % 2 == 0 ? hex : "0" + hex;
        }

        /// <summary>
        /// Reads hex text (spaces ignored) as a number.
        /// </summary>
        /// <exception cref="FormatException">The text is empty or not hex.</exception>
        public static int HexStringToDecimal(string hexString)
        {
            return Convert.ToInt32(CheckHex(hexString), 16);
        }

        /// <summary>
        /// Reads hex text (spaces ignored) as a long number, e.g. a 5-byte counter.
        /// </summary>
        /// <exception cref="FormatException">The text is empty or not hex.</exception>
        public static long HexStringToLong(string hexString)
        {
            return Convert.ToInt64(CheckHex(hexString), 16);
        }

        #endregion

        #region Lengths

        /// <summary>
        /// Gets the number of bytes of hex text, the separator and spaces not counted.
        /// </summary>
        public static int Length(string hexString, HexSeparator separator)
        {
            return RemoveSeparator(hexString, separator).Length / 2;
        }

        /// <summary>
        /// Gets the number of bytes of hex text, spaces not counted.
        /// </summary>
        public static int GetLengthAsInt(string hexString)
        {
            return Length(hexString, HexSeparator.None);
        }

        /// <summary>
        /// Gets the length of hex data written as hex text in the given format; the name of the format as text.
        /// </summary>
        /// <param name="hexString">The data.</param>
        /// <param name="numberOfBytes">The number of length bytes (WithCoiceOfLength only).</param>
        /// <param name="format">The name of a <see cref="HexLengthFormat"/>.</param>
        public static string GetLengthAsRequired(string hexString, int numberOfBytes, string format)
        {
            return GetLengthAsRequired(hexString, numberOfBytes, (HexLengthFormat)Enum.Parse(typeof(HexLengthFormat), format));
        }

        /// <summary>
        /// Gets the length of hex data written as hex text in the given format, e.g. for 200 bytes:
        /// WithCoiceOfLength on 2 bytes gives "00C8"; WithExpandedLength and WithProactiveLength give "81C8".
        /// </summary>
        /// <param name="hexString">The data.</param>
        /// <param name="numberOfBytes">The number of length bytes (WithCoiceOfLength only).</param>
        /// <param name="format">The format.</param>
        public static string GetLengthAsRequired(string hexString, int numberOfBytes, HexLengthFormat format)
        {
            int length = GetLengthAsInt(hexString);
            switch (format)
            {
                case HexLengthFormat.WithCoiceOfLength:
                    return length.ToString("X" + (numberOfBytes * 2), CultureInfo.InvariantCulture);

                case HexLengthFormat.WithProactiveLength:
                    return length < 0x80 ? FromByte((byte)length) : "81" + FromByte(checked((byte)length));

                default:
                    if (length < 0x80)
                    {
                        return FromByte((byte)length);
                    }

                    string value = DecimalToHexString(length);
                    return (0x80 + (value.Length / 2)).ToString("X2", CultureInfo.InvariantCulture) + value;
            }
        }

        #endregion

        #region Text

        /// <summary>
        /// Converts text into the hex text of its bytes, e.g. "AB" gives "4142".
        /// </summary>
        public static string GetHexString(string text)
        {
            return FromByteArray(Encoding.UTF8.GetBytes(text ?? string.Empty), HexSeparator.None);
        }

        /// <summary>
        /// Converts ASCII text into the hex text of its bytes, e.g. "AB" gives "4142".
        /// </summary>
        public static string ASCIIToHexString(string text)
        {
            return GetHexString(text);
        }

        /// <summary>
        /// Converts hex text (spaces ignored) into the text its bytes spell.
        /// </summary>
        public static string ConvertHexStringToASCII(string hexString)
        {
            return Encoding.UTF8.GetString(ToByteArray(hexString, HexSeparator.None));
        }

        #endregion

        #region Bits

        /// <summary>
        /// Converts hex text into bits, four a digit, e.g. "40" gives "01000000"; empty text gives "".
        /// </summary>
        public static string HexStringToBinary(string hexString)
        {
            if (string.IsNullOrEmpty(RemoveSeparator(hexString, HexSeparator.None)))
            {
                return string.Empty;
            }

            string hex = CheckHex(hexString);
            StringBuilder binary = new StringBuilder(hex.Length * 4);
            foreach (char digit in hex)
            {
                binary.Append(HexCharToBinary(digit.ToString()));
            }

            return binary.ToString();
        }

        /// <summary>
        /// Converts one hex digit into four bits, e.g. "3" gives "0011".
        /// </summary>
        public static string HexCharToBinary(string hexChar)
        {
            return Convert.ToString(Convert.ToInt32(CheckHex(hexChar), 16), 2).PadLeft(4, '0');
        }

        /// <summary>
        /// Converts bits into hex text, four bits a digit (left-padded to whole bytes), e.g. "00010101" gives "15".
        /// </summary>
        public static string BinaryToHexString(string binary)
        {
            string bits = (binary ?? string.Empty).Replace(" ", string.Empty);
            int digits = (bits.Length + 3) / 4;
            bits = bits.PadLeft(digits * 4, '0');
            StringBuilder hex = new StringBuilder(digits + 1);
            for (int i = 0; i < bits.Length; i += 4)
            {
                hex.Append(Convert.ToInt32(bits.Substring(i, 4), 2).ToString("X", CultureInfo.InvariantCulture));
            }

            return hex.Length % 2 == 0 ? hex.ToString() : "0" + hex;
        }

        #endregion

        #region Verification

        /// <summary>
        /// Keeps only the hex digits of the input, upper-cased, paired into bytes with the given
        /// separator; an odd last digit stands alone. Used by setters to clean what the user typed.
        /// </summary>
        public static string VerifyHex(string input, HexSeparator separator = HexSeparator.None)
        {
            return Verify(input, "[0-9A-F]", separator);
        }

        /// <summary>
        /// Keeps only the decimal digits of the input, paired with the given separator.
        /// </summary>
        public static string VerifyDigits(string input, HexSeparator separator)
        {
            return Verify(input, "[0-9]", separator);
        }

        #endregion

        #region Private methods

        private static string Verify(string input, string pattern, HexSeparator separator)
        {
            if (string.IsNullOrEmpty(input))
            {
                return string.Empty;
            }

            MatchCollection matches = Regex.Matches(input.ToUpperInvariant(), pattern);
            string separatorString = GetSeparator(separator);
            StringBuilder verified = new StringBuilder();
            for (int i = 0; i < matches.Count; i++)
            {
                if (i != 0 && i % 2 == 0)
                {
                    verified.Append(separatorString);
                }

                verified.Append(matches[i].Value);
            }

            return verified.ToString();
        }

        private static string GetSeparator(HexSeparator separator)
        {
            switch (separator)
            {
                case HexSeparator.Space:
                    return " ";
                case HexSeparator.Dollar:
                    return "$";
                default:
                    return string.Empty;
            }
        }

        private static string RemoveSeparator(string hexString, HexSeparator separator)
        {
            string hex = (hexString ?? string.Empty).Replace(" ", string.Empty);
            return separator == HexSeparator.Dollar ? hex.Replace("$", string.Empty) : hex;
        }

        /// <summary>
        /// The text without spaces, when it holds only hex digits.
        /// </summary>
        private static string CheckHex(string hexString)
        {
            string hex = RemoveSeparator(hexString, HexSeparator.None);
            if (hex.Length == 0 || !Regex.IsMatch(hex, "^[0-9A-Fa-f]+$"))
            {
                throw new FormatException("Invalid hex string: " + hexString);
            }

            return hex;
        }

        #endregion
    }
}
