/*
 * Derives TLS key material for pre-shared-key cipher suites from hex strings, using HMAC and
 * digest helpers built on the Java crypto API. setMacAndAlgoDetails must run first. It turns a hex
 * cipher suite id and a version name into key, IV and MAC lengths and HMAC and hash algorithm
 * names, and it sets the static direction flag. computePRF_SHA256 and getSequenceNumberBytes later
 * read that state. Secret_Split and seed_genrator return nothing and write their results into
 * static fields of SessionKeyGenerator. Values pass between steps mostly as uppercase hex strings,
 * with toHexString and hexStringToByteArray converting to and from byte arrays.
 */
using System.Runtime.CompilerServices;
using IKVM.Attributes;
using java.awt;
using java.lang;
using java.math;
using java.security;
using java.util;
using javax.crypto;
using javax.crypto.spec;
using javax.swing;


namespace TLS {
   public class Utilities : JConstants {
     /// <summary>
     /// Filled only by setKeysType from either the client or the server set of key fields below.
     /// </summary>
     internal string macToBeUse;
     internal string writeKeyTobeUse;
     internal string ivToBeUse;
     internal string lableToBeUse;
     internal int i;
     internal int j;
     internal int k;
     /// <summary>
     /// Key material for each side, held as strings; setKeysType copies one side's set into the
     /// fields above.
     /// </summary>
     public string clientMAC;
     public string serverMac;
     public string clientWriteKey;
     public string serverWriteKey;
     public string cLientIv;
     public string serverIv;
     /// <summary>
     /// Set by setMacAndAlgoDetails; computePRF_SHA256 uses hamcAlgoType as both the Mac algorithm
     /// and the key algorithm name.
     /// </summary>
     internal string hamcAlgoType;
     internal string hashAlgoType;
     internal string finalMacType;
     /// <summary>
     /// Byte lengths reset to 0 on every setMacAndAlgoDetails call, so the NULL suites leave
     /// ENC_KEY_LENGTH and IV_LENGTH at 0.
     /// </summary>
     public int MAC_KEY_LENGTH;
     public int ENC_KEY_LENGTH;
     public int IV_LENGTH;
     /// <summary>
     /// Static, so every instance shares one direction; getSequenceNumberBytes reads it to choose
     /// which counter to use.
     /// </summary>
     public static bool isClientToServer;
     /// <summary>
     /// Start at 0 and grow by one per getSequenceNumberBytes call in their own direction only.
     /// </summary>
     public int sequenceNumberClient;
     public int sequenceNumberServer;
     
     [LineNumberTable(new byte[] {160, 66, 141, 136, 141, 134})]
     [MethodImpl(MethodImplOptions.NoInlining)]
     private void setCommunicationMode(string communicationMode) {
       // The match is exact and case-sensitive; any other text leaves the flag at its previous
       // value.
       if (String.instancehelper_equals(communicationMode, "ClientToServer")) {
         TLS.Utilities.isClientToServer = true;
       } else {
         if (!String.instancehelper_equals(communicationMode, "ServerToClient")) {
           return;
         }
         TLS.Utilities.isClientToServer = false;
       }
     }

     [LineNumberTable(new byte[] {160, 82, 102, 142, 28, 200})]
     [MethodImpl(MethodImplOptions.NoInlining)]
     internal virtual string toHexString(byte[] bytes) {
       // Java's %02x on a Byte formats the value as unsigned, so the byte -1 gives "ff"; the bytes
       // {0x0A, 0xFF} end as "0AFF" and an empty array gives an empty string.
       Formatter formatter = new Formatter();
       foreach (byte value in bytes) {
         formatter.format("%02x", new object[1]
         {
           Byte.valueOf(value)
         });
       }

       return String.instancehelper_toUpperCase(formatter.toString());
     }

     [LineNumberTable(new byte[] {160, 97, 103, 105, 132, 116, 50, 1, 232, 69})]
     [MethodImpl(MethodImplOptions.NoInlining)]
     internal virtual byte[] hexStringToByteArray(string hex) {
       // Input must have even length. An odd length makes charAt(index + 1) run past the end on
       // the last pair. A non-hex character gives digit -1, which corrupts the byte instead of
       // failing.
       int length = String.instancehelper_length(hex);
       byte[] bytes = new byte[length / 2];
       for (int index = 0; index < length; index += 2) {
         // Each pair of characters becomes one byte, high digit first: "A1" gives (10 << 4) + 1 =
         // 161, which is 0xA1.
         bytes[index / 2] = (byte) ((Character.digit(String.instancehelper_charAt(hex, index), 16) << 4) +
                            Character.digit(String.instancehelper_charAt(hex, index + 1), 16));
       }

       return bytes;
     }

     [LineNumberTable(228)]
     [MethodImpl(MethodImplOptions.NoInlining)]
     internal virtual string toHex(string text) {
       // Encodes the text with the platform default charset, reads the bytes as a positive number
       // and prints it in hex, so "AB" gives "4142". Leading zero nibbles are dropped, so a text
       // whose first byte is below 0x10 yields hex of odd length.
       return String.format("%x", new object[1] { new BigInteger(1, String.instancehelper_getBytes(text)) });
     }

     [MethodImpl(MethodImplOptions.NoInlining)]
     [LineNumberTable(new byte[] {160, 128, 104, 103, 103})]
     [Throws(new string[] {"java.security.NoSuchAlgorithmException", "java.security.InvalidKeyException"})]
     public virtual string calculateRFC2104HMAC(byte[] data, byte[] key, string algo) {
       // The same algo name sets both the key spec and the Mac instance; an unknown name throws
       // NoSuchAlgorithmException.
       SecretKeySpec secretKeySpec = new SecretKeySpec(key, algo);
       Mac mac = Mac.getInstance(algo);
       mac.init(secretKeySpec);
       return this.toHexString(mac.doFinal(data));
     }

     [MethodImpl(MethodImplOptions.NoInlining)]
     [LineNumberTable(new byte[] {159, 190, 232, 38, 231, 72, 103, 103, 231, 83})]
     public Utilities() {
       this.k = 0;
       this.MAC_KEY_LENGTH = 0;
       this.ENC_KEY_LENGTH = 0;
       this.IV_LENGTH = 0;
     }

     [MethodImpl(MethodImplOptions.NoInlining)]
     [LineNumberTable(new byte[] {9, 189, 135, 108, 126, 208, 108, 126, 142})]
     public virtual string getSequenceNumberBytes() {
       // Post-increment means the first call in each direction returns 0. For a counter of 10,
       // toHexString gives "a", %16s pads it with spaces, and the result is "000000000000000A".
       this.i = 1;
       this.j = 1;
       this.k = 1;
       string hexString;
       // The direction comes from the static flag that the last setMacAndAlgoDetails call set.
       if (TLS.Utilities.isClientToServer) {
         hexString = Integer.toHexString(this.sequenceNumberClient);
         hexString = String.instancehelper_replace(String.format("%16s", new object[1] {hexString}), ' ', '0');
         ++this.sequenceNumberClient;
       } else {
         hexString = Integer.toHexString(this.sequenceNumberServer);
         hexString = String.instancehelper_replace(String.format("%16s", new object[1] {hexString}), ' ', '0');
         ++this.sequenceNumberServer;
       }

       return String.instancehelper_toUpperCase(hexString);
     }

     /// <summary>
     /// The label chosen here is one of the two finished labels that computePRF_SHA256 accepts for
     /// a 12-byte output.
     /// </summary>
     internal virtual void setKeysType(bool isClient) {
       if (isClient) {
         this.macToBeUse = this.clientMAC;
         this.writeKeyTobeUse = this.clientWriteKey;
         this.ivToBeUse = this.cLientIv;
         this.lableToBeUse = "client finished";
       } else {
         this.macToBeUse = this.serverMac;
         this.writeKeyTobeUse = this.serverWriteKey;
         this.ivToBeUse = this.serverIv;
         this.lableToBeUse = "server finished";
       }
     }

     [LineNumberTable(new byte[] {60, 107, 103, 103, 103, 130, 223, 38, 102, 104, 165, 102, 104, 107, 130, 102, 104, 104, 104, 130, 102, 104, 104, 104, 107, 130, 102, 104, 103, 232, 69, 109, 109, 141, 109, 141, 107, 176, 109, 109, 109, 109, 109, 141, 107, 203, 137})]
     [MethodImpl(MethodImplOptions.NoInlining)]
     internal virtual void setMacAndAlgoDetails(string version, string cipher, string communicatedBy) {
       // All outputs are reset first, so a suite that sets no lengths leaves them at 0 and
       // finalMacType at HmacSHA1.
       this.finalMacType = "HmacSHA1";
       this.MAC_KEY_LENGTH = 0;
       this.ENC_KEY_LENGTH = 0;
       this.IV_LENGTH = 0;
       string cipherSuiteName;
       // The id is parsed as hex: "008C" gives 140, which is the AES_128_CBC_SHA suite. A non-hex
       // string throws NumberFormatException.
       switch (Integer.parseInt(cipher, 16)) {
         case 44:
           cipherSuiteName = "TLS_PSK_WITH_NULL_SHA";
           this.MAC_KEY_LENGTH = 20;
           break;
         case 139:
           cipherSuiteName = "TLS_PSK_WITH_3DES_EDE_CBC_SHA";
           this.ENC_KEY_LENGTH = 24;
           this.IV_LENGTH = 8;
           this.MAC_KEY_LENGTH = 20;
           break;
         case 140:
           cipherSuiteName = "TLS_PSK_WITH_AES_128_CBC_SHA";
           this.ENC_KEY_LENGTH = 16;
           this.IV_LENGTH = 16;
           this.MAC_KEY_LENGTH = 20;
           break;
         case 174:
           cipherSuiteName = "TLS_PSK_WITH_AES_128_CBC_SHA256";
           this.ENC_KEY_LENGTH = 16;
           this.IV_LENGTH = 16;
           this.MAC_KEY_LENGTH = 32;
           this.finalMacType = "HmacSHA256";
           break;
         case 176:
           cipherSuiteName = "TLS_PSK_WITH_NULL_SHA256";
           this.MAC_KEY_LENGTH = 32;
           this.finalMacType = "HmacSHA256";
           break;
         // With cipherSuiteName empty, neither branch below matches. hamcAlgoType and hashAlgoType then keep
         // the values from any earlier call.
         default:
           cipherSuiteName = "";
           break;
       }

       // Under TLS_1_0 or TLS_1_1 the two SHA256 suites match neither branch, so the algorithm
       // fields are left unchanged.
       if ((String.instancehelper_equals(cipherSuiteName, "TLS_PSK_WITH_3DES_EDE_CBC_SHA") || String.instancehelper_equals(cipherSuiteName,
             "TLS_PSK_WITH_AES_128_CBC_SHA") ||
            String.instancehelper_equals(cipherSuiteName, "TLS_PSK_WITH_NULL_SHA")) &&
           (String.instancehelper_equals(version, "TLS_1_0") ||
            String.instancehelper_equals(version, "TLS_1_1"))) {
         this.hamcAlgoType = "HmacSHA1";
         this.hashAlgoType = "SHA-1";
       } else if ((String.instancehelper_equals(cipherSuiteName, "TLS_PSK_WITH_3DES_EDE_CBC_SHA") ||
                   String.instancehelper_equals(cipherSuiteName,
                     "TLS_PSK_WITH_AES_128_CBC_SHA") ||
                   (String.instancehelper_equals(cipherSuiteName,
                      "TLS_PSK_WITH_NULL_SHA") ||
                    String.instancehelper_equals(cipherSuiteName,
                      "TLS_PSK_WITH_AES_128_CBC_SHA256")) ||
                   String.instancehelper_equals(cipherSuiteName, "TLS_PSK_WITH_NULL_SHA256")) &&
                  String.instancehelper_equals(version, "TLS_1_2")) {
         // Under TLS_1_2 all five named suites use SHA-256 for the PRF, even where finalMacType
         // stayed HmacSHA1.
         this.hamcAlgoType = "HmacSHA256";
         this.hashAlgoType = "SHA-256";
       }

       // Runs last, so the direction is set even for an unknown suite.
       this.setCommunicationMode(communicatedBy);
     }

     [LineNumberTable(new byte[] {160, 142, 103, 104})]
     [MethodImpl(MethodImplOptions.NoInlining)]
     [Throws(new string[] {"java.security.NoSuchAlgorithmException"})]
     public virtual string calculateHash(string algo, string dataToBeEncrypt) {
       // The input is hex and is decoded to bytes before hashing; the digest comes back as
       // uppercase hex.
       MessageDigest instance = MessageDigest.getInstance(algo);
       byte[] data = this.hexStringToByteArray(dataToBeEncrypt);
       return String.instancehelper_toUpperCase(this.toHexString(instance.digest(data)));
     }

     [LineNumberTable(new byte[] {160, 155, 135, 107, 139, 132, 106, 236, 61, 232, 69})]
     [MethodImpl(MethodImplOptions.NoInlining)]
     public virtual void Secret_Split(byte[] input_secret) {
       // Rounds up, so the two halves share the middle byte when the length is odd. With 5 bytes,
       // length is 3: MD5_secret takes bytes 0–2 and SHA1_secret takes bytes 2–4. With 48 bytes
       // the two 24-byte halves do not overlap.
       int length = (input_secret.Length + 1) / 2;
       SessionKeyGenerator.MD5_secret = new byte[length];
       SessionKeyGenerator.SHA1_secret = new byte[length];
       for (int index = 0; index < length; ++index) {
         SessionKeyGenerator.MD5_secret[index] = input_secret[index];
         SessionKeyGenerator.SHA1_secret[index] = input_secret[input_secret.Length - length + index];
       }
     }

     [LineNumberTable(new byte[] {160, 175, 104, 104, 104, 114, 108})]
     [MethodImpl(MethodImplOptions.NoInlining)]
     internal virtual void seed_genrator(string label, string firstRandom, string secondRandom) {
       // Only the label is converted from text to hex. firstRandom and secondRandom must already
       // be hex strings when passed in.
       string labelHex = this.toHex(label);
       string labelAndFirstRandom = String.instancehelper_concat(labelHex, firstRandom);
       string seedHex = String.instancehelper_concat(labelAndFirstRandom, secondRandom);
       // The seed bytes are the label text's bytes followed by the two randoms, in the order
       // given.
       SessionKeyGenerator.seed = this.hexStringToByteArray(seedHex);
     }

     [LineNumberTable(new byte[] {160, 193, 198, 106, 112, 112, 113, 114, 114, 178, 111, 111, 111, 112, 112, 112, 176, 114, 114, 114, 114, 114, 114, 178, 99, 105, 105, 105, 105, 105, 137, 140, 113, 166, 159, 17, 98, 105, 98, 135})]
     [MethodImpl(MethodImplOptions.NoInlining)]
     internal virtual string computePRF_SHA1(byte[] seed, byte[] secret, string hmacAlgo, int output_length) {
       // Stays empty if an HMAC step throws, because the catch blocks only print the stack trace.
       string prf = "";
       try {
         // In every call here, the seed-derived bytes are the HMAC data and the secret is the
         // HMAC key.
         string data1 = this.calculateRFC2104HMAC(seed, secret, hmacAlgo);
         // Each value is the HMAC of the one before it, giving seven chained values from the seed.
         string data2 = this.calculateRFC2104HMAC(this.hexStringToByteArray(data1), secret, hmacAlgo);
         string data3 = this.calculateRFC2104HMAC(this.hexStringToByteArray(data2), secret, hmacAlgo);
         string data4 = this.calculateRFC2104HMAC(this.hexStringToByteArray(data3), secret, hmacAlgo);
         string data5 = this.calculateRFC2104HMAC(this.hexStringToByteArray(data4), secret, hmacAlgo);
         string data6 = this.calculateRFC2104HMAC(this.hexStringToByteArray(data5), secret, hmacAlgo);
         string data7 = this.calculateRFC2104HMAC(this.hexStringToByteArray(data6), secret, hmacAlgo);
         // Each chained value is extended with the seed before the second round of HMACs.
         string str1 = String.instancehelper_concat(data1, this.toHexString(seed));
         string str2 = String.instancehelper_concat(data2, this.toHexString(seed));
         string str3 = String.instancehelper_concat(data3, this.toHexString(seed));
         string str4 = String.instancehelper_concat(data4, this.toHexString(seed));
         string str5 = String.instancehelper_concat(data5, this.toHexString(seed));
         string str6 = String.instancehelper_concat(data6, this.toHexString(seed));
         string str7 = String.instancehelper_concat(data7, this.toHexString(seed));
         // Seven output blocks, one for each chained value, are joined in order as hex.
         string data8 = this.calculateRFC2104HMAC(this.hexStringToByteArray(str1), secret, hmacAlgo);
         string data9 = this.calculateRFC2104HMAC(this.hexStringToByteArray(str2), secret, hmacAlgo);
         string data10 = this.calculateRFC2104HMAC(this.hexStringToByteArray(str3), secret, hmacAlgo);
         string data11 = this.calculateRFC2104HMAC(this.hexStringToByteArray(str4), secret, hmacAlgo);
         string data12 = this.calculateRFC2104HMAC(this.hexStringToByteArray(str5), secret, hmacAlgo);
         string data13 = this.calculateRFC2104HMAC(this.hexStringToByteArray(str6), secret, hmacAlgo);
         string data14 = this.calculateRFC2104HMAC(this.hexStringToByteArray(str7), secret, hmacAlgo);
         prf = data8;
         prf = String.instancehelper_concat(prf, data9);
         prf = String.instancehelper_concat(prf, data10);
         prf = String.instancehelper_concat(prf, data11);
         prf = String.instancehelper_concat(prf, data12);
         prf = String.instancehelper_concat(prf, data13);
         prf = String.instancehelper_concat(prf, data14);
         // Seven blocks give a fixed maximum: 280 hex characters (140 bytes) with HmacSHA1, or 224
         // (112 bytes) with HmacMD5. A longer request shows a dialog and ends the process.
         if (String.instancehelper_length(prf) < output_length * 2) {
           JOptionPane.showMessageDialog((Component) null, "More rounds required of MD5/SHA1",
             "information", JOptionPane.INFORMATION_MESSAGE);
           java.lang.System.exit(0);
         }

         // output_length is in bytes, so twice that many hex characters are kept.
         prf = String.instancehelper_substring(prf, 0, output_length * 2);
       } catch (InvalidKeyException ex) {
         Throwable.instancehelper_printStackTrace(ex);
       } catch (NoSuchAlgorithmException ex) {
         Throwable.instancehelper_printStackTrace(ex);
       }

       return prf;
     }

     [LineNumberTable(new byte[] {160, 252, 135, 141, 138, 141, 102, 137, 154, 202, 174, 105, 136, 136, 109, 142, 105, 99, 104, 106, 133, 105, 104, 104, 137, 106, 201, 117, 130, 235, 49, 233, 82})]
     [MethodImpl(MethodImplOptions.NoInlining)]
     [Throws(new string[] {"java.security.NoSuchAlgorithmException", "java.security.InvalidKeyException", "javax.crypto.ShortBufferException", "java.lang.IllegalStateException"})]
     internal virtual string computePRF_SHA256(byte[] secret, string label, string seed) {
       byte[] data;
       // The label picks the output size: 48 bytes for the master secret, 128 for key expansion
       // and 12 for finished.
       if (String.instancehelper_equals(label, "master secret")) {
         data = new byte[48];
       } else if (String.instancehelper_equals(label, "key expansion")) {
         data = new byte[128];
       } else if (String.instancehelper_equals(label, "server finished") ||
                  String.instancehelper_equals(label, "client finished")) {
         data = new byte[12];
       } else {
         data = new byte[String.instancehelper_length(label) / 2];
       }

       // The text label is hex-encoded and then turned back into its bytes. The seed parameter,
       // by contrast, is already hex.
       label = this.toHex(label);
       byte[] labelBytes = this.hexStringToByteArray(label);
       byte[] seedBytes = this.hexStringToByteArray(seed);
       // Depends on hamcAlgoType, so setMacAndAlgoDetails must have set it earlier.
       Mac mac = Mac.getInstance(this.hamcAlgoType);
       SecretKeySpec key = new SecretKeySpec(secret, this.hamcAlgoType);
       mac.init(key);
       int offset = 0;
       mac.update(labelBytes);
       // The first chained value is the HMAC of label bytes followed by seed bytes; doFinal also
       // resets the Mac for the next updates.
       byte[] output = mac.doFinal(seedBytes);
       while (offset < data.Length) {
         mac.update(output);
         mac.update(labelBytes);
         mac.update(seedBytes);
         // Each block is the HMAC of the chained value, label and seed. For 48 bytes, the first
         // pass writes 32 bytes at offset 0. The second pass copies the remaining 16 bytes and
         // stops. For 128 bytes, passes at offsets 0, 32 and 64 write full blocks, and the last
         // pass copies 32 bytes.
         if (offset + 32 < data.Length) {
           mac.doFinal(data, offset);
           offset += 32;
         } else {
           java.lang.System.arraycopy(mac.doFinal(), 0, data, offset, data.Length - offset);
           break;
         }

         // The next chained value is the HMAC of the current one alone.
         output = mac.doFinal(output);
       }

       // Returns twice as many hex characters as the output has bytes, so 12 bytes give 24
       // characters.
       return this.toHexString(data);
     }
   }
}
