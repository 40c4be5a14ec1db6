/*
 * Gathers the fixed string names the TLS code works with: JCA algorithm names for HMAC and message
 * digests, PRF labels, direction tags, PSK cipher suite names and protocol version tags. Each
 * value is assigned once, in the constructor, to an instance field.
 */
using System.Runtime.CompilerServices;
using global::IKVM.Attributes;
using global::IKVM.Runtime;
namespace TLS
{
    public class JConstants
    {
        /// <summary>
        /// The fields are instance members, so callers need a JConstants object to read them, and
        /// this constructor is the only place in the class that assigns them.
        /// </summary>
        [LineNumberTable(new byte[] {
        159, 149, 136, 107, 107, 107, 107, 107, 107, 139, 
        107, 107, 139, 107, 107, 203, 107, 107, 107, 107, 
        107, 107, 107, 235, 37})]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public JConstants()
        {
            // The HMAC names follow javax.crypto.Mac naming and the digest names follow
            // java.security.MessageDigest naming, so each can be passed straight to the matching
            // getInstance call.
            this.HMAC_MD5_ALGORITHM = "HmacMD5";
            // SessionKeyGenerator writes "master secret", "key expansion" and the HMAC names as
            // literals instead of reading these fields, so editing a value here does not change
            // its behaviour.
            this.MASTER_KEY_LABEL = "master secret";
            this.KEY_MATIRIAL_LABEL = "key expansion";
            this.CLIENT_FINISHED_LABEL = "client finished";
            this.SERVER_FINISHED_LABEL = "server finished";
            // ClientToServer matches the direction string that SessionKeyGenerator.main passes to
            // its constructor.
            this.CLIENT_TO_SERVER = "ClientToServer";
            this.SERVER_TO_CLIENT = "ServerToClient";
            this.HMAC_SHA1_ALGORITHM = "HmacSHA1";
            this.HMAC_SHA256_ALGORITHM = "HmacSHA256";
            this.HMAC_SHA384_ALGORITHM = "HmacSHA384";
            this.HASH_SHA1_ALGORITHM = "SHA-1";
            this.HASH_SHA256_ALGORITHM = "SHA-256";
            this.HASH_SHA384_ALGORITHM = "SHA-384";
            this.TLS_PSK_WITH_NULL_SHA = "TLS_PSK_WITH_NULL_SHA";
            this.TLS_PSK_WITH_3DES_EDE_CBC_SHA = "TLS_PSK_WITH_3DES_EDE_CBC_SHA";
            this.TLS_PSK_WITH_AES_128_CBC_SHA = "TLS_PSK_WITH_AES_128_CBC_SHA";
            this.TLS_PSK_WITH_AES_128_CBC_SHA256 = "TLS_PSK_WITH_AES_128_CBC_SHA256";
            this.TLS_PSK_WITH_NULL_SHA256 = "TLS_PSK_WITH_NULL_SHA256";
            this.TLS_1_0 = "TLS_1_0";
            this.TLS_1_1 = "TLS_1_1";
            this.TLS_1_2 = "TLS_1_2";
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
