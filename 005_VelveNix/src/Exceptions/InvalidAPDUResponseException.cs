using System;
using GALVENIX.IO.SmartCard.DataTypes;

namespace VelveNix.Exceptions
{
    /// <summary>
    /// A command answered with an unexpected status word; the response is kept for the caller.
    /// </summary>
    [Serializable]
    public class InvalidAPDUResponseException : VelveNixException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidAPDUResponseException"/> class.
        /// </summary>
        /// <param name="message">The message shown to the user.</param>
        /// <param name="response">The response the card gave.</param>
        public InvalidAPDUResponseException(string message, ApduResponse response)
            : base(message)
        {
            Response = response;
        }

        /// <summary>
        /// Gets the response the card gave.
        /// </summary>
        public ApduResponse Response { get; private set; }
    }
}
