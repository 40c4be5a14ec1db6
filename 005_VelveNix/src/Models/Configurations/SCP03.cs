using System;
using VelveNix.Enums;

namespace VelveNix.Models.Configurations
{
    /// <summary>
    /// SCP configurations used for session keys.
    /// </summary>
    [Serializable]
    public class SCP03
    {
        /// <summary>
        /// Gets or sets the name of the SCP configuration.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the encoded encryption key.
        /// </summary>
        /// <value>
        /// The encoded encryption key.
        /// </value>
        public string ENC { get; set; }

        /// <summary>
        /// Gets or sets the encoded key for encrypting the cryptogram.
        /// </summary>
        /// <value>
        /// The encoded mac.
        /// </value>
        public string MAC { get; set; }

        /// <summary>
        /// Gets or sets the encoded key used for encrypting the data.
        /// </summary>
        /// <value>
        /// The encoded key used for encrypting data.
        /// </value>
        public string DEK { get; set; }

        /// <summary>
        /// The enum defines the range. The serialized XML holds the member name, so renaming a
        /// member breaks files already saved.
        /// </summary>
        public SCP03_SecurityLevel SecurityLevel { get; set; }       
        /// <summary>
        /// The lower-case property name becomes the XML element name. Renaming it stops older files
        /// from loading this value.
        /// </summary>
        public string keyVersion { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SCP03"/> class.
        /// </summary>
        public SCP03()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="SCP03"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="enc">The encoded key for encyption.</param>
        /// <param name="mac">The encoded mac.</param>
        /// <param name="dek">The key.</param>
        public SCP03(string name, string enc, string mac, string dek, SCP03_SecurityLevel securityLevel, string Key_Version)
        {
            // Assigns the values as given, with no validation. The parameterless constructor must
            // be kept for deserialization.
            Name = name;
            ENC = enc;
            MAC = mac;
            // For SCP03 the third key is named DEK rather than KEK. Each class has its own file,
            // so the formats stay separate.
            DEK = dek;
            SecurityLevel = securityLevel;
            keyVersion = Key_Version;
        }
    }
}
