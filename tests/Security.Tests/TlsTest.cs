/*
 * Tests SessionKeyGenerator with a fixed client random, server random, PSK and handshake
 * transcript. Master_Key_Genration must run first, because it fills the key fields and the state
 * that GetPrf, GetFinshedMsg and applyDigitalSignature use; Session does this for the later tests.
 * The tests check how the key block is split into keys, the Finished verify_data, the Finished
 * message with its record MAC, and the record MAC changing with the sequence number.
 */
namespace Security.Tests
{
    using System;
    using NUnit.Framework;
    using TLS;

    /// <summary>
    /// PSK-TLS key derivation as SCP81's ApplicationData and HandshakeProcess call it. The expected values were
    /// computed independently with Python's hmac/hashlib: RFC 4279 premaster (len(N) || N zeros || len(N) || psk),
    /// RFC 2246 PRF (P_MD5 xor P_SHA1) and RFC 5246 PRF (P_SHA256) for master secret, key block and Finished
    /// verify_data, and HMAC(MAC key, seq_num || record header || fragment) for the record MAC.
    /// </summary>
    [TestFixture]
    public class TlsTest
    {
        private const string ClientRandom = "0E0063CCD8667A428CAB526C110BE0D9F48D875010EAF0CA9DBFDE41714AF1A2";
        private const string ServerRandom = "5BCC28DA2B0676AF41203901F39751516E116C193242E23DF8073D9026A4748F";
        private const string Psk = "000102030405060708090A0B0C0D0E0F";
        private const string HandshakeMessages = "0100002E030100000000000000000200002A03011111111111111111";

        /// <summary>
        /// 104 bytes, 208 hex digits: two 20-byte MAC keys, two 16-byte write keys and two 16-byte
        /// IVs.
        /// </summary>
        private const string KeyBlock10 =
            "BB459AF15AB9B000D2BE3CA79AA8AC9CD387C9C4E4B5B7A9FE9FBF36C3355402E227F5EC5D9DE7B55A793BB5AB13CA6ADC866EA2" +
            "D5969B09CB906D37D353631C01AE75641B50CDA63829FA793584D98518682988167F4063F93B9FE991D2923C5DD9AFFA4835C586";

        /// <summary>
        /// 128 bytes, 256 hex digits: two 32-byte MAC keys, two 16-byte write keys and two 16-byte
        /// IVs.
        /// </summary>
        private const string KeyBlock12 =
            "41311A0774F01216AC4C724981C95DBAAD078493B19949907D40D9B842732436681D1276261DC5045FA6B51956AED96C5FCC2F3B" +
            "CE1981E3E27D20CC182A6C0BDC2569630BF4FE4BA75CF9D32A4E4E017084B65DE4EA9755C60DF8F8C9DFE503B6D145CE5381C714" +
            "1495321F830A5AB91D5FDEA32BABD3D5207821A311152DC8";

        private static SessionKeyGenerator Session(string version, string cipherSuite, string direction)
        {
            var generator = new SessionKeyGenerator(version, cipherSuite, direction);
            // Returns the key block, and also stores the derived keys in the generator for later
            // calls.
            generator.Master_Key_Genration(ClientRandom, ServerRandom, Psk);
            return generator;
        }

        [TestCase("TLS_1_0", "008C", KeyBlock10, 20, 16, 16)]
        [TestCase("TLS_1_2", "00AE", KeyBlock12, 32, 16, 16)]
        public void KeyBlockIsDerivedFromPskAndSplitIntoKeys(string version, string cipherSuite, string keyBlock, int mac, int key, int iv)
        {
            var generator = new SessionKeyGenerator(version, cipherSuite, "ClientToServer");
            Assert.AreEqual(keyBlock, generator.Master_Key_Genration(ClientRandom, ServerRandom, Psk));

            string[] keys = { generator.clientMAC, generator.serverMac, generator.clientWriteKey, generator.serverWriteKey, generator.cLientIv, generator.serverIv };
            int[] lengths = { mac, mac, key, key, iv, iv };
            // at advances by two hex digits per byte. For TLS 1.0 the slices are 0–40, 40–80,
            // 80–112, 112–144, 144–176 and 176–208, in the order client MAC, server MAC, client
            // key, server key, client IV, server IV.
            for (int i = 0, at = 0; i < keys.Length; at += lengths[i++] * 2)
            {
                Assert.AreEqual(keyBlock.Substring(at, lengths[i] * 2), keys[i]);
            }
        }

        [TestCase("TLS_1_0", "008C", "ClientToServer", "29422AE76D46D83FAC0A3CA7")]
        [TestCase("TLS_1_2", "00AE", "ServerToClient", "14CA2217DD42DB4798503291")]
        public void PrfGivesFinishedVerifyDataForTheDirection(string version, string cipherSuite, string direction, string verifyData)
        {
            // The verify_data is 12 bytes, 24 hex digits, in both versions.
            Assert.AreEqual(verifyData, Session(version, cipherSuite, direction).GetPrf(HandshakeMessages));
        }

        [Test]
        public void FinishedMessageCarriesVerifyDataAndRecordMac()
        {
            // The server Finished as HandshakeProcess builds it: record header 16 0303 0010, handshake header 14 00000C
            SessionKeyGenerator server = Session("TLS_1_2", "00AE", "ServerToClient");
            // The first part is the Finished handshake header followed by the same verify_data as
            // the TLS_1_2 case above, since the inputs match. A 32-byte HMAC, 64 hex digits,
            // follows.
            Assert.AreEqual("1400000C14CA2217DD42DB4798503291" + "8661EA097A99B813B391728C86AAFA2D70562C95CF21F9A0EB24761B7BCF98DD",
                server.GetFinshedMsg(HandshakeMessages, "16" + "0303" + "0010" + "1400000C"));
        }

        [Test]
        public void RecordMacCoversSequenceNumberThatCountsUp()
        {
            // Application data records "Hello" (17 0301 0005 ...) under HMAC-SHA1, sequence numbers 0 and 1
            SessionKeyGenerator server = Session("TLS_1_0", "008C", "ServerToClient");
            // The fragment is returned followed by a 20-byte MAC. The same record gives a
            // different MAC the second time because the generator's sequence number has moved from
            // 0 to 1, so call order matters.
            Assert.AreEqual("48656C6C6F" + "97985AF68C5599ECE0033D513E41A6E5F3B5AF17", server.applyDigitalSignature("170301000548656C6C6F"));
            Assert.AreEqual("48656C6C6F" + "1057DE25D9CE1CA3ADB20D6C43393114EF72B3BB", server.applyDigitalSignature("170301000548656C6C6F"));
        }
    }
}
