using System;
using VelveNix.Enums;

namespace VelveNix.Models.Configurations
{
    /// <summary>
    /// SCP configurations used for session keys.
    /// </summary>
    [Serializable]
    public class SCP02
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
        public string KEK { get; set; }

        /// <summary>
        /// The set of allowed values comes from the enum. The serialized XML holds the member name.
        /// </summary>
        public SCP02_SCPMode SCP_Mode { get; set; }

        /// <summary>
        /// The value is stored alongside the keys, so an imported set carries its own security
        /// mode.
        /// </summary>
        public SCP02_SecurityMode Security_Mode { get; set; }
        /// <summary>
        /// This is kept as a string and is not validated, so any text round-trips through save and
        /// import.
        /// </summary>
        public string Key_Version { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SCP02"/> class.
        /// </summary>
        public SCP02()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="SCP02"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="enc">The encoded key for encyption.</param>
        /// <param name="mac">The encoded mac.</param>
        /// <param name="kek">The key.</param>
        public SCP02(string name, string enc, string mac, string kek, SCP02_SCPMode scpMode, SCP02_SecurityMode securityMode,string keyVersion)
        {
            // The constructor does no validation. Null keys are stored as given and are left out
            // of the serialized XML.
            Name = name;
            ENC = enc;
            MAC = mac;
            // The parameterless constructor is required for XML deserialization. Both constructors
            // must be kept.
            KEK = kek;            
            SCP_Mode = scpMode;
            Security_Mode = securityMode;
            Key_Version = keyVersion;
        }
    }
}
