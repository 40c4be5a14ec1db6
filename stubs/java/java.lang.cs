// Stand-in for the Java runtime types of java.lang that the IKVM-converted 003_TLS calls: the String helpers IKVM
// uses for Java string methods, StringBuilder, Byte, Character, Integer, System and Throwable, handing the work on
// to the .NET Framework.
using System;
using System.Globalization;
using System.Text;

namespace java.lang
{
    /// <summary>
    /// Java's String methods as IKVM calls them on a .NET string: the receiver is the first argument.
    /// </summary>
    public static class String
    {
        /// <summary>
        /// Java's equals; a null receiver, as 003's suite check passes for an unknown suite, equals nothing.
        /// </summary>
        public static bool instancehelper_equals(string @this, object obj)
        {
            return @this != null && @this.Equals(obj);
        }

        public static string instancehelper_concat(string @this, string str)
        {
            return @this + str;
        }

        public static int instancehelper_length(string @this)
        {
            return @this.Length;
        }

        public static string instancehelper_toUpperCase(string @this)
        {
            return @this.ToUpperInvariant();
        }

        public static char instancehelper_charAt(string @this, int index)
        {
            return @this[index];
        }

        public static string instancehelper_replace(string @this, char oldChar, char newChar)
        {
            return @this.Replace(oldChar, newChar);
        }

        /// <summary>
        /// The string's bytes in UTF-8, Java's default charset.
        /// </summary>
        public static byte[] instancehelper_getBytes(string @this)
        {
            return Encoding.UTF8.GetBytes(@this);
        }

        /// <summary>
        /// The characters from beginIndex up to, not including, endIndex.
        /// </summary>
        public static string instancehelper_substring(string @this, int beginIndex, int endIndex)
        {
            return @this.Substring(beginIndex, endIndex - beginIndex);
        }

        /// <summary>
        /// Java's String.format: see <see cref="java.util.Formatter"/> for the specifiers.
        /// </summary>
        public static string format(string format, params object[] args)
        {
            return new java.util.Formatter().format(format, args).toString();
        }

        /// <summary>
        /// The object's text, or "null" for null.
        /// </summary>
        public static string valueOf(object obj)
        {
            return obj == null ? "null" : obj.ToString();
        }
    }

    /// <summary>
    /// Java's StringBuilder; appending null appends "null".
    /// </summary>
    public sealed class StringBuilder
    {
        private readonly global::System.Text.StringBuilder text;

        public StringBuilder()
        {
            text = new global::System.Text.StringBuilder();
        }

        public StringBuilder(string str)
        {
            text = new global::System.Text.StringBuilder(str.Length + 16).Append(str);
        }

        public StringBuilder append(string str)
        {
            text.Append(str ?? "null");
            return this;
        }

        public string toString()
        {
            return text.ToString();
        }
    }

    /// <summary>
    /// Java's boxed byte. Java's byte is signed; %x formats it as its unsigned two's complement.
    /// </summary>
    public sealed class Byte
    {
        private Byte(byte value)
        {
            Value = value;
        }

        internal byte Value { get; }

        public static Byte valueOf(byte b)
        {
            return new Byte(b);
        }
    }

    public static class Character
    {
        /// <summary>
        /// The value of the digit ch in the radix (letters count from 10), or -1 when ch is no such digit.
        /// </summary>
        public static int digit(char ch, int radix)
        {
            if (radix < 2 || radix > 36)
            {
                return -1;
            }

            int value;
            if (ch >= 'a' && ch <= 'z')
            {
                value = ch - 'a' + 10;
            }
            else if (ch >= 'A' && ch <= 'Z')
            {
                value = ch - 'A' + 10;
            }
            else
            {
                value = CharUnicodeInfo.GetDecimalDigitValue(ch);
            }

            return value < radix ? value : -1;
        }
    }

    public static class Integer
    {
        /// <summary>
        /// The int as unsigned lower-case hex, without leading zeros (-1 gives "ffffffff").
        /// </summary>
        public static string toHexString(int i)
        {
            return ((uint)i).ToString("x", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Parses an optionally signed whole number in the radix; anything else, or an overflow, throws
        /// <see cref="FormatException"/> (Java's NumberFormatException).
        /// </summary>
        public static int parseInt(string s, int radix)
        {
            if (string.IsNullOrEmpty(s) || radix < 2 || radix > 36)
            {
                throw NotANumber(s);
            }

            bool negative = s[0] == '-';
            int start = negative || s[0] == '+' ? 1 : 0;
            if (start == s.Length)
            {
                throw NotANumber(s);
            }

            long value = 0;
            for (int i = start; i < s.Length; i++)
            {
                int digit = Character.digit(s[i], radix);
                value = value * radix + digit;
                if (digit < 0 || value > (negative ? -(long)int.MinValue : int.MaxValue))
                {
                    throw NotANumber(s);
                }
            }

            return (int)(negative ? -value : value);
        }

        private static FormatException NotANumber(string s)
        {
            return new FormatException("For input string: \"" + s + "\"");
        }
    }

    public static class System
    {
        /// <summary>
        /// Ends the process with the status.
        /// </summary>
        public static void exit(int status)
        {
            Environment.Exit(status);
        }

        /// <summary>
        /// Copies length elements of the array src from srcPos into the array dest from destPos.
        /// </summary>
        public static void arraycopy(object src, int srcPos, object dest, int destPos, int length)
        {
            Array.Copy((Array)src, srcPos, (Array)dest, destPos, length);
        }
    }

    /// <summary>
    /// Java's Throwable methods as IKVM calls them on a .NET exception.
    /// </summary>
    public static class Throwable
    {
        /// <summary>
        /// Writes the exception and its stack trace to the standard error stream.
        /// </summary>
        public static void instancehelper_printStackTrace(Exception @this)
        {
            Console.Error.WriteLine(@this);
        }
    }
}

namespace java.io
{
    // Imported by 003 and not otherwise used: the namespace has only to exist.
    internal static class Placeholder
    {
    }
}

namespace java.net
{
    // Imported by 003 and not otherwise used: the namespace has only to exist.
    internal static class Placeholder
    {
    }
}
