using System;

namespace VelveNix.Exceptions
{
    /// <summary>
    /// The card has no proactive data to fetch where a terminal response expected some.
    /// </summary>
    [Serializable]
    public class TerminalResponseDataNotAvailableException : VelveNixException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TerminalResponseDataNotAvailableException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public TerminalResponseDataNotAvailableException(string message)
            : base(message)
        {
        }
    }
}
