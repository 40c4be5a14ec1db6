namespace EncryptionDecryption
{
    using System;

    /// <summary>
    /// Represents an exception that can occur while performing encyrption and decryption on files and string.
    /// </summary>
    public class EncryptionDecryptionException : Exception
    {
        /// <summary>
        /// The message shown to the user when the exception was raised.
        /// </summary>
        private readonly string message = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="EncryptionDecryptionException"/> class.
        /// </summary>
        /// <param name="message">The message to be shown when the exception occured.</param>
        public EncryptionDecryptionException(string message)
            : base(message)
        {
            // This runs after base(message), so the base has already received the value; a null is
            // rejected here with ArgumentNullException.
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            this.message = message;
        }

        /// <summary>
        /// Gets the description of error.
        /// </summary>
        public override string Message
        {
            // Returns the stored field, which is never null because the constructor refuses null.
            get
            {
                return message;
            }
        }
    }
}
