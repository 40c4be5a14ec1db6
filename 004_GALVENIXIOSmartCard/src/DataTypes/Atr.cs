using System;

using GALVENIX.IO.SmartCard.Utilities;

namespace GALVENIX.IO.SmartCard.DataTypes
{
    /// <summary>
    /// The answer to reset of a card, held as upper-case hex text; two ATRs are equal when their text is.
    /// </summary>
    public class Atr
    {
        private readonly string atrValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="Atr"/> class from the ATR bytes.
        /// </summary>
        /// <param name="atr">The ATR bytes.</param>
        public Atr(byte[] atr)
        {
            if (atr == null || atr.Length == 0)
            {
                throw new ArgumentNullException("atr");
            }

            this.atrValue = Conversion.ToHexAscii(atr);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Atr"/> class from the ATR as hex text.
        /// </summary>
        /// <param name="atr">The ATR in hex, two digits a byte.</param>
        public Atr(string atr)
        {
            if (string.IsNullOrEmpty(atr))
            {
                throw new ArgumentNullException("atr");
            }

            this.atrValue = Conversion.ToHexAscii(Conversion.ToByteArrayX(atr));
        }

        /// <summary>
        /// Gets the ATR as upper-case hex text.
        /// </summary>
        public string AtrValue
        {
            get { return this.atrValue; }
        }

        public override bool Equals(object obj)
        {
            var other = obj as Atr;
            return other != null && this.atrValue == other.atrValue;
        }

        public override int GetHashCode()
        {
            return this.atrValue.GetHashCode();
        }

        public override string ToString()
        {
            return this.atrValue;
        }
    }
}
