using System;

using GALVENIX.IO.SmartCard.Utilities;

namespace GALVENIX.IO.SmartCard.DataTypes
{
    /// <summary>
    /// A response APDU: the data, if any, followed by the status word SW1 SW2.
    /// </summary>
    public class ApduResponse
    {
        private readonly byte[] data;

        private readonly byte sw1;

        private readonly byte sw2;

        /// <summary>
        /// Initializes a new instance of the <see cref="ApduResponse"/> class from the response bytes.
        /// </summary>
        /// <param name="response">The data followed by SW1 SW2.</param>
        public ApduResponse(byte[] response)
        {
            if (response == null)
            {
                throw new ArgumentNullException("response");
            }

            if (response.Length < 2)
            {
                throw new ArgumentException(Constants.WrongApduResponseMessage);
            }

            this.data = Arrays.SubArray(response, 0, response.Length - 2);
            this.sw1 = response[response.Length - 2];
            this.sw2 = response[response.Length - 1];
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApduResponse"/> class from the response in hex.
        /// </summary>
        /// <param name="response">The data followed by SW1 SW2, in hex.</param>
        public ApduResponse(string response)
            : this(FromHex(response))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApduResponse"/> class from the status word and the data.
        /// </summary>
        /// <param name="sw1">The first status byte.</param>
        /// <param name="sw2">The second status byte.</param>
        /// <param name="data">The data.</param>
        public ApduResponse(byte sw1, byte sw2, byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            this.data = (byte[])data.Clone();
            this.sw1 = sw1;
            this.sw2 = sw2;
        }

        public byte Sw1
        {
            get { return this.sw1; }
        }

        public byte Sw2
        {
            get { return this.sw2; }
        }

        /// <summary>
        /// Gets the status word in hex, e.g. "9000".
        /// </summary>
        public string Sw1Sw2
        {
            get { return this.sw1.ToHex() + this.sw2.ToHex(); }
        }

        /// <summary>
        /// Gets the data without the status word in hex; empty when the response is the status word alone.
        /// </summary>
        public string ResponseData
        {
            get { return Conversion.ToHexAscii(this.data); }
        }

        public bool Sw1_Equals(byte value)
        {
            return this.sw1 == value;
        }

        /// <summary>
        /// Compares the status word with a hex text such as "9000", in either case.
        /// </summary>
        public bool Sw1Sw2_Equals(string value)
        {
            return string.Equals(this.Sw1Sw2, value, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            var other = obj as ApduResponse;
            return other != null && this.ToString() == other.ToString();
        }

        public override int GetHashCode()
        {
            return this.ToString().GetHashCode();
        }

        /// <summary>
        /// Gets the data followed by the status word, in hex.
        /// </summary>
        public override string ToString()
        {
            return this.ResponseData + this.Sw1Sw2;
        }

        private static byte[] FromHex(string response)
        {
            if (string.IsNullOrEmpty(response))
            {
                throw new ArgumentNullException("response");
            }

            return Conversion.ToByteArrayX(response);
        }
    }
}
