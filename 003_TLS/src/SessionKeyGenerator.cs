using java.io;
using java.lang;
using java.net;
using java.security;
using javax.crypto;
using javax.crypto.spec;
using System;
using System.Runtime.CompilerServices;
using Utilities = TLS.Utilities;
using global::IKVM.Attributes;
using global::IKVM.Runtime;
using SessionKeyGenerator = global::TLS.SessionKeyGenerator;
namespace TLS
{
    /// <summary>
    /// Derives the PSK master secret, expands it into per-direction keys and builds finished
    /// messages. MD5_secret, SHA1_secret and seed are static, so two instances used at once share
    /// and overwrite that state.
    /// </summary>
    public class SessionKeyGenerator : Utilities
    {
        [Throws(new string[] {
        "java.security.InvalidKeyException", "java.security.NoSuchAlgorithmException"})]
        [LineNumberTable(new byte[] {
        73, 103, 138, 120, 153, 104, 136, 105, 133, 15, 
        236, 69})]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string executeEncryptionSteps(byte[] secretData, string label, string input1, string input2, int len) {
            // Secret_Split and seed_genrator must run first because they fill the static
            // MD5_secret, SHA1_secret and seed read on the next lines.
            base.Secret_Split(secretData);
            seed_genrator(label, input1, input2);
            string text = computePRF_SHA1(seed, MD5_secret, "HmacMD5", len);
            string text2 = computePRF_SHA1(seed, SHA1_secret, hamcAlgoType, len);
            byte[] array = hexStringToByteArray(text2);
            byte[] array2 = hexStringToByteArray(text);
            // The two PRF streams are XORed byte by byte, so each hex result must decode to at
            // least len bytes. For example, len 48 needs 96 hex characters from each stream.
            byte[] array3 = new byte[len];
            for (int i = 0; i < len; i++) {
                array3[i] = (byte)(array[i] ^ array2[i]);
            }
            return toHexString(array3).ToUpper();
        }

        [LineNumberTable(new byte[] {
        160, 100, 98, 119, 107, 119, 139, 119, 107, 119, 
        139, 119, 107, 151, 109})]
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void setSessionKeyData(string hexData) {
            // The key block is read in a fixed order: client MAC key, server MAC key, client write
            // key, server write key, client IV, server IV. Lengths are in bytes, so each hex slice
            // is twice as long. With 20, 16 and 16 byte lengths, the first slice starts at 0, the
            // second at 40 and the first write key at 80.
            int num = 0;
            clientMAC = hexData.Substring(num, MAC_KEY_LENGTH * 2);
            num += MAC_KEY_LENGTH * 2;
            serverMac = hexData.Substring(num, MAC_KEY_LENGTH * 2);
            num += MAC_KEY_LENGTH * 2;
            clientWriteKey = hexData.Substring(num, ENC_KEY_LENGTH * 2);
            num += ENC_KEY_LENGTH * 2;
            serverWriteKey = hexData.Substring(num, ENC_KEY_LENGTH * 2);
            num += ENC_KEY_LENGTH * 2;
            cLientIv = hexData.Substring(num, IV_LENGTH * 2);
            num += IV_LENGTH * 2;
            serverIv = hexData.Substring(num, IV_LENGTH * 2);
            this.setKeysType(Utilities.isClientToServer);
        }

        [Throws(new string[] {
        "java.security.NoSuchAlgorithmException", "java.security.InvalidKeyException", "javax.crypto.ShortBufferException", "java.lang.IllegalStateException"})]
        [LineNumberTable(new byte[] {
        122, 98, 142, 146, 109, 153, 146, 148})]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GetPrf(string handshakeMsg) {
            string text = null;
            // The handshake hash uses hashAlgoType for both branches. The SHA1 branch also adds an
            // MD5 hash and asks for 12 bytes of verify data.
            string text2 = calculateHash(hashAlgoType, handshakeMsg);
            if (hamcAlgoType.Equals("HmacSHA1")) {
                string text3 = calculateHash("MD5", handshakeMsg);
                text = executeEncryptionSteps(masterSecret, lableToBeUse, text3, text2, 12);
            } else if (hamcAlgoType.Equals("HmacSHA256")) {
                text = computePRF_SHA256(masterSecret, lableToBeUse, text2);
            }
            return text;
        }

        [Throws(new string[] {
        "java.security.InvalidKeyException", "java.security.NoSuchAlgorithmException"})]
        [LineNumberTable(new byte[] {
        160, 83, 98, 156, 104, 109, 143, 151})]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string applyDigitalSignature(string dataToBeEncrypt) {
            string text = dataToBeEncrypt;
            // The sequence number is prepended to the data before the MAC is computed. The prefix
            // is also kept in the text that is returned.
            text = new StringBuilder(java.lang.String.valueOf((object)getSequenceNumberBytes())).append(text).toString();
            byte[] key = hexStringToByteArray(text);
            // The hex data is passed first and the MAC key second, so their order follows
            // calculateRFC2104HMAC's parameters.
            byte[] key2 = hexStringToByteArray(macToBeUse);
            string text2 = calculateRFC2104HMAC(key, key2, finalMacType);
            text2 = new StringBuilder(java.lang.String.valueOf((object)text)).append(text2).toString();
            // The first 26 hex characters are dropped from the returned string, which is 13 bytes.
            // The MAC itself is still computed over the whole prefixed text.
            return text2.Substring(26).ToUpper();
        }

        [Throws(new string[] {
        "java.security.InvalidKeyException", "java.security.NoSuchAlgorithmException", "javax.crypto.ShortBufferException", "java.lang.IllegalStateException"})]
        [LineNumberTable(new byte[] {
        159, 176, 232, 72, 235, 69})]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SessionKeyGenerator(string protocolVersion, string finalizedChiperSuite, string communicationWay) : base() {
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
            string text = null;
            // This allocation is replaced by the decoded key on the next lines. Its only use is to
            // size array2 from the hex length, for example 32 hex characters give 16 bytes and a
            // 36-byte premaster secret.
            byte[] array = new byte[pskTlsKey.Length / 2];
            byte[] array2 = new byte[array.Length * 2 + 4];
            array = hexStringToByteArray(pskTlsKey);
            // This builds the PSK premaster secret: a two-byte length N, then N zero bytes, then
            // the same length again, then the key. Each length uses only its low byte, so keys of
            // 256 bytes or more would be encoded wrongly.
            array2[0] = 0;
            array2[1] = (byte)array.Length;
            array2[array.Length + 2] = 0;
            array2[array.Length + 3] = (byte)array.Length;
            for (int i = 0; i < array.Length; i++) {
                array2[i + 2] = 0;
                array2[array.Length + 4 + i] = array[i];
            }
            if (hamcAlgoType.Equals("HmacSHA1")) {
                // Master secret derivation seeds with client random then server random. Key
                // expansion reverses the order to server then client, and swapping either order
                // changes every derived key.
                string text2 = executeEncryptionSteps(array2, "master secret", clientRandom, serverRandom, 48);
                this.masterSecret = hexStringToByteArray(text2);
                text = executeEncryptionSteps(masterSecret, "key expansion", serverRandom, clientRandom, 104);
            } else if (hamcAlgoType.Equals("HmacSHA256")) {
                string text3 = computePRF_SHA256(array2, "master secret", new StringBuilder().append(clientRandom).append(serverRandom).toString());
                this.masterSecret = hexStringToByteArray(text3);
                text = computePRF_SHA256(masterSecret, "key expansion", new StringBuilder().append(serverRandom).append(clientRandom).toString());
            }
            // If hamcAlgoType matches neither branch, text stays null and setSessionKeyData then
            // fails on the Substring call.
            this.setSessionKeyData(text);
            return text;
        }

        [Throws(new string[] {
        "java.security.NoSuchAlgorithmException", "java.security.InvalidKeyException", "javax.crypto.ShortBufferException", "java.lang.IllegalStateException"})]
        [LineNumberTable(new byte[] {
        103, 98, 136, 151})]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GetFinshedMsg(string handshakeMsg, string dataAppendWithPrf) {
            string text = GetPrf(handshakeMsg);
            string dataToBeEncrypt = new StringBuilder(java.lang.String.valueOf((object)dataAppendWithPrf)).append(text).toString();
            return applyDigitalSignature(dataToBeEncrypt);
        }

        [Throws(new string[] {
        "java.security.InvalidKeyException", "java.security.NoSuchAlgorithmException", "javax.crypto.ShortBufferException", "java.lang.IllegalStateException"})]
        [LineNumberTable(new byte[] {
        160, 128, 117, 118})]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void main(string[] s) {
            SessionKeyGenerator sessionKeyGenerator = new SessionKeyGenerator("TLS_1_2", "00AE", "ClientToServer");
            sessionKeyGenerator.Master_Key_Genration("0E0063CCD8667A428CAB526C110BE0D9F48D875010EAF0CA9DBFDE41714AF1A2", "5BCC28DA2B0676AF41203901F39751516E116C193242E23DF8073D9026A4748F", "00000000000000000000000000000000");
        }

        public static byte[] MD5_secret;

        public static byte[] SHA1_secret;

        public static byte[] seed;

        public byte[] masterSecret;
    }
}
