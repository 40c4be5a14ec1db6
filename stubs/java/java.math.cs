// Stand-in for java.math.BigInteger as the IKVM-converted 003_TLS calls it: built from a sign and a big-endian
// magnitude, and printed in hex by java.util.Formatter's %x.
using System;
using System.Text;

namespace java.math
{
    /// <summary>
    /// A whole number held as its sign (-1, 0, 1) and big-endian magnitude without leading zero bytes.
    /// </summary>
    public sealed class BigInteger
    {
        private readonly int signum;
        private readonly byte[] magnitude;

        /// <summary>
        /// The number signum * magnitude (big-endian, unsigned); signum is -1, 0 or 1, and 0 only with a zero
        /// magnitude (else <see cref="FormatException"/>, Java's NumberFormatException).
        /// </summary>
        public BigInteger(int signum, byte[] magnitude)
        {
            if (signum < -1 || signum > 1)
            {
                throw new FormatException("Invalid signum value");
            }

            int first = 0;
            while (first < magnitude.Length && magnitude[first] == 0)
            {
                first++;
            }

            this.magnitude = new byte[magnitude.Length - first];
            Array.Copy(magnitude, first, this.magnitude, 0, this.magnitude.Length);
            if (signum == 0 && this.magnitude.Length > 0)
            {
                throw new FormatException("signum-magnitude mismatch");
            }

            this.signum = this.magnitude.Length == 0 ? 0 : signum;
        }

        /// <summary>
        /// Lower-case hex without leading zeros ("0" for zero), with a minus sign when negative.
        /// </summary>
        internal string ToHex()
        {
            if (signum == 0)
            {
                return "0";
            }

            StringBuilder hex = new StringBuilder(signum < 0 ? "-" : string.Empty);
            hex.Append(magnitude[0].ToString("x"));
            for (int i = 1; i < magnitude.Length; i++)
            {
                hex.Append(magnitude[i].ToString("x2"));
            }

            return hex.ToString();
        }
    }
}
