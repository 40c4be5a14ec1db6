/*
 * Derives TLS session keys from a pre-shared key and produces Finished message data. The
 * constructor sets algorithm and direction state through the base class. Master_Key_Genration then
 * builds the PSK premaster secret, derives the master secret and key block, and slices the block
 * into keys and IVs. GetFinshedMsg later runs the PRF over the stored master secret and appends a
 * MAC, so it depends on Master_Key_Genration having run first. On the HmacSHA1 path the PRF XORs
 * an HMAC-MD5 stream with a second HMAC stream, which is the TLS 1.0/1.1 construction.
 */
using java.io;
using java.lang;
using java.net;
using java.security;
using javax.crypto;
using javax.crypto.spec;
using System;
using System.Runtime.CompilerServices;
using global::IKVM.Attributes;
using global::IKVM.Runtime;
namespace TLS
{
    public class SessionKeyGenerator : Utilities
    {
        /// <summary>
        /// Returns len bytes as upper-case hex, made by XOR of an HmacMD5 stream and an
        /// hamcAlgoType stream over the same seed; for example, len 48 gives 96 hex characters. The
        /// two PRF calls read the static seed, MD5_secret and SHA1_secret fields, so they come
        /// after Secret_Split and seed_genrator.
        /// </summary>
        [Throws(new string[] {
        "java.security.InvalidKeyException", "java.security.NoSuchAlgorithmException"})]
        [LineNumberTable(new byte[] {
        73, 103, 138, 120, 153, 104, 136, 105, 133, 15, 
        236, 69})]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string executeEncryptionSteps(byte[] secretData, string label, string input1, string input2, int len) {
            base.Secret_Split(secretData);
            seed_genrator(label, input1, input2);
            string md5Output = computePRF_SHA1(seed, MD5_secret, "HmacMD5", len);
            string sha1Output = computePRF_SHA1(seed, SHA1_secret, hamcAlgoType, len);
            byte[] sha1Bytes = hexStringToByteArray(sha1Output);
            byte[] md5Bytes = hexStringToByteArray(md5Output);
            // Both decoded streams must hold at least len bytes, or the loop indexes past their
            // end.
            byte[] output = new byte[len];
            for (int i = 0; i < len; i++) {
                output[i] = (byte)(sha1Bytes[i] ^ md5Bytes[i]);
            }
            return toHexString(output).ToUpper();
        }

        /// <summary>
        /// Cuts the hex key block into the client MAC key, server MAC key, client write key, server
        /// write key, client IV and server IV, in that order. Each length is a byte count, so each
        /// slice is twice as many hex characters. For example, 20-byte MAC keys, 16-byte keys and
        /// 16-byte IVs use 2*(20+16+16) = 104 bytes, the block size asked for on the HmacSHA1 path.
        /// Extra trailing characters are ignored, and a shorter string makes Substring throw.
        /// </summary>
        [LineNumberTable(new byte[] {
        160, 100, 98, 119, 107, 119, 139, 119, 107, 119, 
        139, 119, 107, 151, 109})]
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void setSessionKeyData(string hexData) {
            int offset = 0;
            clientMAC = hexData.Substring(offset, MAC_KEY_LENGTH * 2);
            offset += MAC_KEY_LENGTH * 2;
            serverMac = hexData.Substring(offset, MAC_KEY_LENGTH * 2);
            offset += MAC_KEY_LENGTH * 2;
            clientWriteKey = hexData.Substring(offset, ENC_KEY_LENGTH * 2);
            offset += ENC_KEY_LENGTH * 2;
            serverWriteKey = hexData.Substring(offset, ENC_KEY_LENGTH * 2);
            offset += ENC_KEY_LENGTH * 2;
            cLientIv = hexData.Substring(offset, IV_LENGTH * 2);
            offset += IV_LENGTH * 2;
            serverIv = hexData.Substring(offset, IV_LENGTH * 2);
            this.setKeysType(Utilities.isClientToServer);
        }

        /// <summary>
        /// Hashes the handshake messages with hashAlgoType and runs the PRF keyed by masterSecret
        /// under lableToBeUse. On the HmacSHA1 path an MD5 hash goes first in the seed and the
        /// output is fixed at 12 bytes. Any hamcAlgoType other than the two handled ones returns
        /// null.
        /// </summary>
        [Throws(new string[] {
        "java.security.NoSuchAlgorithmException", "java.security.InvalidKeyException", "javax.crypto.ShortBufferException", "java.lang.IllegalStateException"})]
        [LineNumberTable(new byte[] {
        122, 98, 142, 146, 109, 153, 146, 148})]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GetPrf(string handshakeMsg) {
            string prf = null;
            string handshakeHash = calculateHash(hashAlgoType, handshakeMsg);
            if (hamcAlgoType.Equals("HmacSHA1")) {
                string md5HandshakeHash = calculateHash("MD5", handshakeMsg);
                prf = executeEncryptionSteps(masterSecret, lableToBeUse, md5HandshakeHash, handshakeHash, 12);
            } else if (hamcAlgoType.Equals("HmacSHA256")) {
                prf = computePRF_SHA256(masterSecret, lableToBeUse, handshakeHash);
            }
            return prf;
        }

        /// <summary>
        /// Puts the sequence number in front of the hex payload, decodes it and computes an HMAC of
        /// type finalMacType keyed by macToBeUse. The MAC hex is appended to that string and the
        /// first 26 hex characters (13 bytes) are then dropped. The result is the rest of the data
        /// followed by the MAC, in upper case.
        /// </summary>
        [Throws(new string[] {
        "java.security.InvalidKeyException", "java.security.NoSuchAlgorithmException"})]
        [LineNumberTable(new byte[] {
        160, 83, 98, 156, 104, 109, 143, 151})]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string applyDigitalSignature(string dataToBeEncrypt) {
            string sequencedData = new StringBuilder(java.lang.String.valueOf(getSequenceNumberBytes())).append(dataToBeEncrypt).toString();
            byte[] data = hexStringToByteArray(sequencedData);
            byte[] macKey = hexStringToByteArray(macToBeUse);
            string mac = calculateRFC2104HMAC(data, macKey, finalMacType);
            mac = new StringBuilder(java.lang.String.valueOf(sequencedData)).append(mac).toString();
            return mac.Substring(26).ToUpper();
        }

        /// <summary>
        /// setMacAndAlgoDetails sets the algorithm, MAC and direction state that the other methods
        /// read.
        /// </summary>
        [Throws(new string[] {
        "java.security.InvalidKeyException", "java.security.NoSuchAlgorithmException", "javax.crypto.ShortBufferException", "java.lang.IllegalStateException"})]
        [LineNumberTable(new byte[] {
        159, 176, 232, 72, 235, 69})]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SessionKeyGenerator(string protocolVersion, string finalizedChiperSuite, string communicationWay) {
            setMacAndAlgoDetails(protocolVersion, finalizedChiperSuite, communicationWay);
        }

        [Throws(new string[] {
        "java.security.InvalidKeyException", "java.security.NoSuchAlgorithmException", "javax.crypto.ShortBufferException", "java.lang.IllegalStateException"})]
        [LineNumberTable(new byte[] {
        17, 194, 110, 140, 136, 100, 134, 103, 137, 132, 
        102, 235, 61, 233, 70, 178, 114, 206, 184, 146, 
        117, 142, 185, 103})]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string Master_Key_Genration(string clientRandom, string serverRandom, string pskTlsKey) {
            string keyBlock = null;
            // This allocation is replaced by the decoded key on the next lines. Its only use is to
            // size premasterSecret from the hex length, for example 32 hex characters give 16 bytes and a
            // 36-byte premaster secret.
            byte[] pskKey = new byte[pskTlsKey.Length / 2];
            // Builds the premaster secret as a two-byte length, that many zero bytes, the same
            // length again, and then the key. Each length is a zero byte followed by the length in
            // one byte. For example, a 4-byte key gives 00 04 00 00 00 00 00 04 k0 k1 k2 k3.
            byte[] premasterSecret = new byte[pskKey.Length * 2 + 4];
            pskKey = hexStringToByteArray(pskTlsKey);
            premasterSecret[0] = 0;
            premasterSecret[1] = (byte)pskKey.Length;
            premasterSecret[pskKey.Length + 2] = 0;
            premasterSecret[pskKey.Length + 3] = (byte)pskKey.Length;
            for (int i = 0; i < pskKey.Length; i++) {
                premasterSecret[i + 2] = 0;
                premasterSecret[pskKey.Length + 4 + i] = pskKey[i];
            }
            // The 48-byte master secret is seeded with the client random first, and the key block
            // seed reverses the order. The master secret is stored so that GetPrf can use it
            // later.
            if (hamcAlgoType.Equals("HmacSHA1")) {
                string masterSecretHex = executeEncryptionSteps(premasterSecret, "master secret", clientRandom, serverRandom, 48);
                this.masterSecret = hexStringToByteArray(masterSecretHex);
                keyBlock = executeEncryptionSteps(masterSecret, "key expansion", serverRandom, clientRandom, 104);
            } else if (hamcAlgoType.Equals("HmacSHA256")) {
                string masterSecretHex = computePRF_SHA256(premasterSecret, "master secret", new StringBuilder().append(clientRandom).append(serverRandom).toString());
                this.masterSecret = hexStringToByteArray(masterSecretHex);
                keyBlock = computePRF_SHA256(masterSecret, "key expansion", new StringBuilder().append(serverRandom).append(clientRandom).toString());
            }
            // If hamcAlgoType matches neither branch, keyBlock stays null and setSessionKeyData then
            // fails on the Substring call.
            this.setSessionKeyData(keyBlock);
            return keyBlock;
        }

        /// <summary>
        /// Appends the PRF hex to dataAppendWithPrf and passes the combined string to
        /// applyDigitalSignature for the MAC step.
        /// </summary>
        [Throws(new string[] {
        "java.security.NoSuchAlgorithmException", "java.security.InvalidKeyException", "javax.crypto.ShortBufferException", "java.lang.IllegalStateException"})]
        [LineNumberTable(new byte[] {
        103, 98, 136, 151})]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GetFinshedMsg(string handshakeMsg, string dataAppendWithPrf) {
            string prf = GetPrf(handshakeMsg);
            string dataToBeEncrypt = new StringBuilder(java.lang.String.valueOf(dataAppendWithPrf)).append(prf).toString();
            return applyDigitalSignature(dataToBeEncrypt);
        }

        /// <summary>
        /// Builds a TLS_1_2 client-to-server generator, runs key generation on fixed hex inputs and
        /// discards the returned key block.
        /// </summary>
        [Throws(new string[] {
        "java.security.InvalidKeyException", "java.security.NoSuchAlgorithmException", "javax.crypto.ShortBufferException", "java.lang.IllegalStateException"})]
        [LineNumberTable(new byte[] {
        160, 128, 117, 118})]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void main(string[] s) {
            SessionKeyGenerator sessionKeyGenerator = new SessionKeyGenerator("TLS_1_2", "00AE", "ClientToServer");
            sessionKeyGenerator.Master_Key_Genration("0E05696EF6CF1DAAA56B79290E8B43627DA6370C2748BAC826668DC725116E43", "5BC45E51C555F7980BEEE5C4AAFF0209DBDFEDECBFB472FF58E4A3DD636E1B74", "00000000000000000000000000000000");
        }

        /// <summary>
        /// These three arrays are static, so every instance shares them.
        /// </summary>
        public static byte[] MD5_secret;

        public static byte[] SHA1_secret;

        public static byte[] seed;

        /// <summary>
        /// Set by Master_Key_Genration and read by GetPrf as the PRF secret.
        /// </summary>
        public byte[] masterSecret;
    }
}
