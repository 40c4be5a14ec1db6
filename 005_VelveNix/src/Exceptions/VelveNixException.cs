using System;

namespace VelveNix.Exceptions
{
    /// <summary>
    /// The program's own error: a failed job step whose message is shown to the user as it is.
    /// </summary>
    [Serializable]
    public class VelveNixException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VelveNixException"/> class.
        /// </summary>
        /// <param name="message">The message shown to the user.</param>
        public VelveNixException(string message)
            : base(message)
        {
        }
    }
}
