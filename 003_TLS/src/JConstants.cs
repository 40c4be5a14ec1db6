using System.Runtime.CompilerServices;
using global::IKVM.Attributes;
using global::IKVM.Runtime;
using JConstants = global::TLS.JConstants;
namespace TLS
{
    /// <summary>
    /// Holds the algorithm names, PRF labels, cipher suite names and protocol version names as
    /// instance fields. Every field is set once in the constructor and never written again here.
    /// </summary>
    public class JConstants : object
    {
        [LineNumberTable(new byte[] {
        159, 149, 136, 107, 107, 107, 107, 107, 107, 139, 
        107, 107, 139, 107, 107, 203, 107, 107, 107, 107, 
        107, 107, 107, 235, 37})]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public JConstants() : base()
        {
            // The labels and algorithm names are given as exact strings. A PRF label becomes part
            // of the seed and an algorithm name is passed to a provider lookup, so any change in
            // spelling or case alters derived keys or fails the lookup.
            string text = "HmacMD5";
            this.HMAC_MD5_ALGORITHM = text;
            text = "master secret";
            this.MASTER_KEY_LABEL = text;
            text = "key expansion";
            this.KEY_MATIRIAL_LABEL = text;
            text = "client finished";
            this.CLIENT_FINISHED_LABEL = text;
            text = "server finished";
            this.SERVER_FINISHED_LABEL = text;
            // Direction names and version names are plain tags with no wire encoding. Code that
            // compares against them has to use exactly these strings.
            text = "ClientToServer";
            this.CLIENT_TO_SERVER = text;
            text = "ServerToClient";
            this.SERVER_TO_CLIENT = text;
            text = "HmacSHA1";
            this.HMAC_SHA1_ALGORITHM = text;
            text = "HmacSHA256";
            this.HMAC_SHA256_ALGORITHM = text;
            text = "HmacSHA384";
            this.HMAC_SHA384_ALGORITHM = text;
            text = "SHA-1";
            this.HASH_SHA1_ALGORITHM = text;
            text = "SHA-256";
            this.HASH_SHA256_ALGORITHM = text;
            text = "SHA-384";
            this.HASH_SHA384_ALGORITHM = text;
            // The cipher suite names are held as text only. Mapping them to suite identifiers is
            // not done in this class.
            text = "TLS_PSK_WITH_NULL_SHA";
            this.TLS_PSK_WITH_NULL_SHA = text;
            text = "TLS_PSK_WITH_3DES_EDE_CBC_SHA";
            this.TLS_PSK_WITH_3DES_EDE_CBC_SHA = text;
            text = "TLS_PSK_WITH_AES_128_CBC_SHA";
            this.TLS_PSK_WITH_AES_128_CBC_SHA = text;
            text = "TLS_PSK_WITH_AES_128_CBC_SHA256";
            this.TLS_PSK_WITH_AES_128_CBC_SHA256 = text;
            text = "TLS_PSK_WITH_NULL_SHA256";
            this.TLS_PSK_WITH_NULL_SHA256 = text;
            text = "TLS_1_0";
            this.TLS_1_0 = text;
            text = "TLS_1_1";
            this.TLS_1_1 = text;
            text = "TLS_1_2";
            this.TLS_1_2 = text;
        }

        internal string HMAC_MD5_ALGORITHM;

        internal string MASTER_KEY_LABEL;

        internal string KEY_MATIRIAL_LABEL;

        internal string CLIENT_FINISHED_LABEL;

        internal string SERVER_FINISHED_LABEL;

        internal string CLIENT_TO_SERVER;

        internal string SERVER_TO_CLIENT;

        internal string HMAC_SHA1_ALGORITHM;

        internal string HMAC_SHA256_ALGORITHM;

        internal string HMAC_SHA384_ALGORITHM;

        internal string HASH_SHA1_ALGORITHM;

        internal string HASH_SHA256_ALGORITHM;

        internal string HASH_SHA384_ALGORITHM;

        internal string TLS_PSK_WITH_NULL_SHA;

        internal string TLS_PSK_WITH_3DES_EDE_CBC_SHA;

        internal string TLS_PSK_WITH_AES_128_CBC_SHA;

        internal string TLS_PSK_WITH_AES_128_CBC_SHA256;

        internal string TLS_PSK_WITH_NULL_SHA256;

        internal string TLS_1_0;

        internal string TLS_1_1;

        internal string TLS_1_2;
    }
}
