using System;

using GALVENIX.IO.SmartCard.Utilities;

namespace GALVENIX.IO.SmartCard.DataTypes
{
    /// <summary>
    /// A command APDU: CLA INS P1 P2 P3 followed by the data, if any.
    /// </summary>
    public class ApduCommand
    {
        /// <summary>
        /// The command bytes, at least the five header bytes.
        /// </summary>
        private readonly byte[] command;

        /// <summary>
        /// Initializes a new instance of the <see cref="ApduCommand"/> class from the command in hex.
        /// </summary>
        /// <param name="apduCommand">The command in hex, two digits a byte, without separators.</param>
        public ApduCommand(string apduCommand)
            : this(FromHex(apduCommand))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApduCommand"/> class from the command bytes.
        /// </summary>
        /// <param name="apduCommand">The command bytes.</param>
        public ApduCommand(byte[] apduCommand)
        {
            if (apduCommand == null || apduCommand.Length < 5)
            {
                throw new ArgumentException(Constants.WrongApduCommandMessage);
            }

            this.command = (byte[])apduCommand.Clone();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApduCommand"/> class from the header bytes and the data.
        /// </summary>
        /// <param name="cla">The class byte.</param>
        /// <param name="ins">The instruction byte.</param>
        /// <param name="p1">The first parameter.</param>
        /// <param name="p2">The second parameter.</param>
        /// <param name="p3">The length byte.</param>
        /// <param name="data">The data; null for none.</param>
        public ApduCommand(byte cla, byte ins, byte p1, byte p2, byte p3, byte[] data)
        {
            data = data ?? new byte[0];
            this.command = new byte[5 + data.Length];
            this.command[0] = cla;
            this.command[1] = ins;
            this.command[2] = p1;
            this.command[3] = p2;
            this.command[4] = p3;
            Array.Copy(data, 0, this.command, 5, data.Length);
        }

        /// <summary>
        /// Gets the instruction byte.
        /// </summary>
        public byte Ins
        {
            get { return this.command[1]; }
        }

        /// <summary>
        /// Gets the second parameter.
        /// </summary>
        public byte P2
        {
            get { return this.command[3]; }
        }

        /// <summary>
        /// Gets the length byte.
        /// </summary>
        public byte P3
        {
            get { return this.command[4]; }
        }

        /// <summary>
        /// Gets the bytes to send to the card.
        /// </summary>
        /// <returns>CLA INS P1 P2 P3 and the data.</returns>
        public byte[] Serialize()
        {
            return (byte[])this.command.Clone();
        }

        /// <summary>
        /// Gets the command as upper-case hex, without separators.
        /// </summary>
        public override string ToString()
        {
            return Conversion.ToHexAscii(this.command);
        }

        private static byte[] FromHex(string apduCommand)
        {
            try
            {
                return Conversion.ToByteArrayX(apduCommand ?? string.Empty);
            }
            catch (FormatException)
            {
                throw new ArgumentException(Constants.WrongApduCommandMessage);
            }
        }
    }
}
