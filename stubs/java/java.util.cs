// Stand-in for java.util.Formatter, which the IKVM-converted 003_TLS calls (and java.lang.String.format hands on to),
// built on .NET string formatting.
using System;
using System.Globalization;
using System.Text;

namespace java.util
{
    /// <summary>
    /// Java's Formatter for the specifiers 003 uses: %[0][width]conversion with the flag '0' (zero-pad), the
    /// conversions s (text, "null" for null) and x (hex of a Byte as its unsigned two's complement, or of a
    /// BigInteger).
    /// </summary>
    public sealed class Formatter
    {
        private readonly StringBuilder text = new StringBuilder();

        public Formatter format(string format, params object[] args)
        {
            int next = 0;
            for (int i = 0; i < format.Length; i++)
            {
                if (format[i] != '%')
                {
                    text.Append(format[i]);
                    continue;
                }

                int start = i++;
                // The '0' flag is taken here with %s and with no width. Java's Formatter throws
                // for both: FormatFlagsConversionMismatchException for "%05s" and
                // MissingFormatWidthException for "%0x".
                bool zero = i < format.Length && format[i] == '0';

                int width = 0;
                for (; i < format.Length && char.IsDigit(format[i]); i++)
                {
                    width = width * 10 + (format[i] - '0');
                }

                if (i == format.Length)
                {
                    throw new FormatException("Unknown format conversion: '" + format.Substring(start) + "'");
                }

                char conversion = format[i];
                string value;
                switch (conversion)
                {
                    case 's':
                        value = java.lang.String.valueOf(Argument(args, next++, format, start, i));
                        break;
                    case 'x':
                        value = Hex(Argument(args, next++, format, start, i));
                        break;
                    default:
                        // Other conversions throw FormatException here. Java's Formatter prints
                        // '%' for %% and a line separator for %n, and throws
                        // UnknownFormatConversionException for unknown conversions.
                        throw new FormatException("Unknown format conversion: '" + conversion + "'");
                }

                if (value.Length < width)
                {
                    value = new string(zero ? '0' : ' ', width - value.Length) + value;
                }

                text.Append(value);
            }

            return this;
        }

        public string toString()
        {
            return text.ToString();
        }

        private static object Argument(object[] args, int index, string format, int start, int end)
        {
            if (args == null || index >= args.Length)
            {
                throw new FormatException("Format specifier '" + format.Substring(start, end - start + 1) + "' has no argument");
            }

            return args[index];
        }

        private static string Hex(object arg)
        {
            switch (arg)
            {
                case null:
                    return "null";
                case java.lang.Byte b:
                    return b.Value.ToString("x", CultureInfo.InvariantCulture);
                case java.math.BigInteger big:
                    return big.ToHex();
                default:
                    throw new FormatException("%x does not take " + arg.GetType().FullName);
            }
        }
    }
}
