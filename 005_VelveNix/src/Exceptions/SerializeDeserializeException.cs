using System;

namespace VelveNix.Exceptions
{
    /// <summary>
    /// A keyset file could not be written or read back.
    /// </summary>
    [Serializable]
    public class SerializeDeserializeException : VelveNixException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SerializeDeserializeException"/> class.
        /// </summary>
        public SerializeDeserializeException()
            : base("The configuration file could not be serialized or deserialized.")
        {
        }
    }
}
