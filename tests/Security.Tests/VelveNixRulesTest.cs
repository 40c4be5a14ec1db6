namespace Security.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.Security.Cryptography;
    using GALVENIX.IO.SmartCard.DataTypes;
    using GALVENIX.IO.SmartCard.Facades;
    using NUnit.Framework;
    using VelveNix.AlgoManager;
    using VelveNix.CardManager;
    using VelveNix.CommandsManager;
    using VelveNix.Common;
    using VelveNix.Enums;
    using VelveNix.Exceptions;
    using VelveNix.Loader;
    using VelveNix.Models.Configurations;
    using VelveNix.SecurityProtocolManager;
    using VelveNix.SessionManager;
    using VelveNix.ViewModels.Base;

    /// <summary>
    /// The rules the VelveNix jobs rest on: hex text and lengths, TLVs, the expanded remote command
    /// format, the INSTALL data, the proactive answers, the proof of receipt, the MACs and CRCs.
    /// Expected values come from the standards named at each test, or were worked out by hand.
    /// </summary>
    [TestFixture]
    public class VelveNixRulesTest
    {
        [TestCase(127, "WithExpandedLength", "7F")]
        [TestCase(128, "WithExpandedLength", "8180")]
        [TestCase(200, "WithProactiveLength", "81C8")]
        [TestCase(5, "WithCoiceOfLength", "0005")]
        public void LengthsAreWrittenInTheAskedForm(int bytes, string format, string expected)
        {
            // BER definite length (ISO/IEC 8825-1); COMPREHENSION-TLV length (ETSI TS 102 223 annex C).
            Assert.AreEqual(expected, HexStringConverter.GetLengthAsRequired(string.Concat(Enumerable.Repeat("A5", bytes)), 2, format));
        }

        [Test]
        public void HexTextTurnsIntoBytesAndBack()
        {
            CollectionAssert.AreEqual(new byte[] { 0x00, 0xA4, 0x04, 0xFF }, HexStringConverter.ToByteArray("00 a4$04$FF", HexStringConverter.HexSeparator.Dollar));
            Assert.AreEqual("00 A4 04 FF", HexStringConverter.FromByteArray(new byte[] { 0x00, 0xA4, 0x04, 0xFF }, HexStringConverter.HexSeparator.Space));
            Assert.AreEqual("012C", HexStringConverter.DecimalToHexString(300));
            Assert.AreEqual("16 01 2", HexStringConverter.VerifyHex("1x6 0-12", HexStringConverter.HexSeparator.Space));
            Assert.Throws<FormatException>(() => HexStringConverter.ToByteArray("A4 0"));
            Assert.Throws<FormatException>(() => HexStringConverter.ToByteArray("A4 0G"));
        }

        [Test]
        public void CardResourceTlvsAreSplitAndFound()
        {
            // GET DATA FF21 (ETSI TS 102 226 8.2.1.7): 81 applications, 82 free non-volatile, 83 free volatile memory.
            byte[][] tlvs;
            Assert.IsTrue(TLVHelper.SplitTLVArray(Hex("810105820201F483027FFF"), new byte[0], out tlvs));
            Assert.AreEqual(3, tlvs.Length);
            CollectionAssert.AreEqual(Hex("820201F4"), tlvs[TLVHelper.FindTagInTLVArray(tlvs, 0x82)]);
            Assert.AreEqual(-1, TLVHelper.FindTagInTLVArray(tlvs, 0x84));

            Assert.IsTrue(TLVHelper.SplitTLVArray(Hex("810105FF8101"), new byte[] { 0xFF }, out tlvs));
            Assert.AreEqual(1, tlvs.Length);
            Assert.IsFalse(TLVHelper.SplitTLVArray(Hex("810105820201"), new byte[0], out tlvs));
        }

        [Test]
        public void BerTlvObjectsAreParsedAndRebuilt()
        {
            string longValue = string.Concat(Enumerable.Repeat("5A", 128));
            var collection = new TLVDataCollection(TagCoding.BerTlv, LengthCoding.BerTlvETSI, Hex("9F700107" + "FF00" + "A28180" + longValue));

            Assert.AreEqual(2, collection.Count);
            Assert.AreEqual(0x9F70u, collection[0].Tag);
            CollectionAssert.AreEqual(new byte[] { 0x07 }, collection[0].Value);
            Assert.AreEqual(1, collection.FindFirstTag(0xA2));
            CollectionAssert.AreEqual(Hex(longValue), collection.CurrentTLV.Value);
            CollectionAssert.AreEqual(Hex("9F700107A28180" + longValue), collection.RawData);
            Assert.Throws<ArgumentException>(() => new TLVDataCollection(TagCoding.BerTlv, LengthCoding.BerTlvETSI, Hex("A2050102")));

            // A simple TLV, as the CAT_TP channel data (tag 36) is read.
            var channelData = new TLVDataObject(Hex("3603AABBCC"));
            Assert.AreEqual(0x36u, channelData.Tag);
            CollectionAssert.AreEqual(Hex("AABBCC"), channelData.Value);
        }

        [TestCase("DEFINITE", "AA11" + "220880E60C0003AABBCC" + "220580CA00FE00")]
        [TestCase("INDEFINITE", "AE80" + "220880E60C0003AABBCC" + "220580CA00FE00" + "0000")]
        [TestCase("Compact", "80E60C0003AABBCC80CA00FE00")]
        public void RemoteCommandsAreWrittenInTheirFormat(string format, string expected)
        {
            // ETSI TS 102 226 5.2: C-APDU TLVs (tag 22) in a definite (AA) or indefinite (AE 80 .. 00 00) script.
            Assert.AreEqual(expected, CommonUtility.ConvertInExpandedFormatForSCP80("80E60C0003AABBCC80CA00FE00", format));
        }

        [Test]
        public void InstallForInstallDataNamesTheAidsAndPrivileges()
        {
            // GlobalPlatform Card Specification 11.5.2.3: load file, module and application AIDs,
            // each after its length, then the privileges (three bytes 00 00 00 unless chosen).
            var execution = new LoaderExecution();
            var applet = new LoaderItemApplet { PackageAID = "A0 00 00 00 87", AppletAID = "A0 00 00 00 87 10 02", InstanceAID = "A0000000871002FF" };
            Assert.AreEqual("05A000000087" + "07A0000000871002" + "08A0000000871002FF" + "03000000", execution.InstallForInstallComand(applet));

            Assert.AreEqual("8180" + string.Concat(Enumerable.Repeat("C9", 128)), execution.DataLenGreaterThan255(string.Concat(Enumerable.Repeat("C9", 128))));
            Assert.Throws<VelveNixException>(() => execution.DataLenGreaterThan255(string.Concat(Enumerable.Repeat("C9", 256))));
            applet.PackageAID = string.Empty;
            Assert.Throws<VelveNixException>(() => execution.InstallForInstallComand(applet));
        }

        // ETSI TS 102 223 6.8: command details from the FETCH, device identities terminal to UICC,
        // result 00; POLL INTERVAL adds the duration it was given.
        [TestCase("D00D" + "8103010300" + "82028182" + "8402010A", 0, "8014000010" + "8103010300" + "02028281" + "030100" + "8402010A")]
        [TestCase("D0818B" + "8103012180" + "82028102" + "8D817F04", 126, "801400000C" + "8103012180" + "02028281" + "030100")]
        public void ProactiveCommandsAreAnswered(string fetched, int textBytes, string terminalResponse)
        {
            byte[] command = Hex(fetched + string.Concat(Enumerable.Repeat("41", textBytes)));
            Assert.AreEqual(terminalResponse, CommandBuilder.GetTerminalResponse(command).ToString());
        }

        [TestCase(false, 0xA0, "A0C0000010")]
        [TestCase(false, 0x80, "00C0000010")]
        [TestCase(true, 0xA0, "00C0000010")]
        public void GetResponseTakesTheClassOfTheChannel(bool isScp, int classByte, string expected)
        {
            // GSM 11.11 cards take class A0; UICC and GlobalPlatform secure channels take 00.
            byte keptClass = ResourceManager.ClassByte;
            try
            {
                ResourceManager.IsSCPCondition = isScp;
                ResourceManager.ClassByte = (byte)classByte;
                Assert.AreEqual(expected, CommandBuilder.GetResponseCommand(0x10).ToString());
            }
            finally
            {
                ResourceManager.IsSCPCondition = false;
                ResourceManager.ClassByte = keptClass;
            }
        }

        [Test]
        public void ProofOfReceiptIsReadFromTheDeliverReport()
        {
            // ETSI TS 102 225 5.2.2 / 102 226 5.1.2: the envelope's 9F15 brings the response packet;
            // compact additional data = commands run, last status word, last response data.
            var session = new ScriptedSession(Por("00") + "9000");
            ApduResponse last;
            Assert.AreEqual("3F00", PORHelper.FetchedDataFromSmsDeliverOrSubmit(session, new ApduResponse("9F15"), out last));

            Assert.AreEqual("3F009000", last.ToString());
            Assert.AreEqual("9000", PORHelper.StatusWord_LastExecutedCommand);
            CollectionAssert.AreEqual(new[] { "00C0000015" }, session.Sent);
        }

        [Test]
        public void ProofOfReceiptIsReadFromTheSubmittedShortMessage()
        {
            // 91xx: FETCH the SEND SHORT MESSAGE, answer it (ETSI TS 102 223), and take the user
            // data of its SMS-SUBMIT (3GPP TS 23.040: UDHI set, address of 3 digits, no validity period).
            string tpdu = "41" + "00" + "03" + "81" + "21F3" + "7F" + "F6" + "15" + Por("00");
            string proactive = "D029" + "8103011300" + "82028183" + "8B1E" + tpdu;
            var session = new ScriptedSession(proactive + "9000", "9000");
            ApduResponse last;
            Assert.AreEqual("3F00", PORHelper.FetchedDataFromSmsDeliverOrSubmit(session, new ApduResponse("912B"), out last));

            Assert.AreEqual("3F009000", last.ToString());
            CollectionAssert.AreEqual(new[] { "801200002B", "801400000C" + "8103011300" + "02028281" + "030100" }, session.Sent);
        }

        [Test]
        public void FailedProofOfReceiptIsReported()
        {
            // Response status 09 (ETSI TS 102 225 table 5.5).
            var ex = Assert.Throws<VelveNixException>(() =>
            {
                ApduResponse last;
                PORHelper.FetchedDataFromSmsDeliverOrSubmit(new ScriptedSession(Por("09") + "9000"), new ApduResponse("9F15"), out last);
            });
            Assert.AreEqual("POR Response Status : TAR unknown", ex.Message);
        }

        // RFC 4493 examples 1, 2 and 3; SCP03 keeps the first 8 bytes.
        [TestCase("", 16, "BB1D6929E95937287FA37D129B756746")]
        [TestCase("6BC1BEE22E409F96E93D7E117393172A", 16, "070A16B46B4D4144F79BDD9DD04A287C")]
        [TestCase("6BC1BEE22E409F96E93D7E117393172AAE2D8A571E03AC9C9EB76FAC45AF8E5130C81C46A35CE411", 8, "DFA66747DE9AE630")]
        public void AesCmacMatchesRfc4493(string data, int length, string mac)
        {
            Assert.AreEqual(mac, HexStringConverter.FromByteArray(AES.MacFrom_CMAC("2B7E151628AED2A6ABF7158809CF4F3C", data, length)));
        }

        [Test, Timeout(10000)]
        public void Scp03CommandIcvHoldsACounterPastOneByte()
        {
            // GlobalPlatform Amendment D: the ICV is the counter as one 16-byte block, enciphered
            // under S-ENC (here the all-zero AES-128 key); value worked out with openssl.
            var scp03 = new SCP03Security(null, null, new SCP03 { ENC = string.Join(" ", Enumerable.Repeat("00", 16)) }) { Counter = 0x100 };
            Assert.AreEqual("FB56CC09B680B1D07C5A52149E29F07C", HexStringConverter.FromByteArray(scp03.GetICVUsedForCDataEncryption()));
        }

        [Test]
        public void DesMacsMatchIso9797()
        {
            // Worked out with an independent DES: CBC-MAC with 3DES (algorithm 1), and the retail
            // MAC (algorithm 3, padding method 2) that SCP02 puts on its commands.
            byte[] key = Hex("404142434445464748494A4B4C4D4E4F");
            Assert.AreEqual("3BF906A43A70FD7C", HexStringConverter.FromByteArray(TrippleDES.GetMAC(key, Hex("0102030405060708090A0B0C0D0E0F10"), PaddingMode.None)));
            Assert.AreEqual("2AF55B55B59EF245", SimpleDES.C_MAC(key, Hex("84820000101122334455667788")));
        }

        [Test]
        public void CrcsMatchTheirCheckValues()
        {
            // Check values of the CRC catalogue for the two redundancy checks SCP80 offers:
            // CRC-32 (ISO-HDLC) and CRC-16/X-25, set up as SCP80Security sets them up.
            byte[] data = System.Text.Encoding.ASCII.GetBytes("123456789");
            var crc = new CrcTool();
            crc.Init(CrcTool.CrcCode.Crc32);
            Assert.AreEqual(0xCBF43926UL, crc.Crctablefast(data));
            crc.Init(16, 0x1021, 0xFFFF, 0xFFFF, 1, 1);
            Assert.AreEqual(0x906EUL, crc.Crctablefast(data));
        }

        [Test]
        public void CardScanKeepsThePackagesOfEveryPage()
        {
            // GlobalPlatform GET STATUS: 6310 brings a page and asks for the next (P2 01); 9000 ends.
            var session = new ScriptedSession("03A000010100" + "6310", "03A000020100" + "6310", "03A000030100" + "9000");
            var cardItems = new ObservableCollection<CardItem>();
            var manager = CardManagerOver(new SCP02(), session, cardItems);

            typeof(CardManager).GetMethod("ScanPackages", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(manager, null);

            CollectionAssert.AreEqual(new[] { "A0 00 01", "A0 00 02", "A0 00 03" }, cardItems.Select(item => item.AID));
            CollectionAssert.AreEqual(new[] { "80F22000024F00", "80F22001024F00", "80F22001024F00" }, session.Sent);
        }

        [Test]
        public void OtaLinkScanEndsOnAnUnexpectedStatus()
        {
            // Over SCP80 a page of links that ends in another status is reported, and paging ends.
            var session = new ScriptedSession("6310", "9000", "6A82");
            var messages = new List<string>();
            var manager = CardManagerOver(new SCP80(), session, new ObservableCollection<CardItem>());
            manager.CustomMessageSent += (sender, e) => messages.Add(e.Argument);

            typeof(CardManager).GetMethod("ScanLinksPackageToApplets", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(manager, null);

            CollectionAssert.AreEqual(new[] { "Get Response on Get Status List Packages-Applets (Suite) returns the status 6A82" }, messages);
        }

        [Test]
        public void ParameterizedCommandWithoutACanExecuteCheckCanRun()
        {
            Assert.IsTrue(new RelayCommandParameterized(parameter => { }, null).CanExecute(null));
        }

        private static byte[] Hex(string hex)
        {
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }

        /// <summary>
        /// A card manager for the configuration's protocol that talks to the given session.
        /// </summary>
        private static CardManager CardManagerOver(object configuration, ISessionManager session, ObservableCollection<CardItem> cardItems)
        {
            var details = new Dictionary<string, Dictionary<GetStatusCommandTags, string>>();
            var manager = new CardManager(string.Empty, configuration, ref cardItems, ref details);
            typeof(CardManager).GetField("sessionManager", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, session);
            return manager;
        }

        /// <summary>
        /// A response packet with its user data header: RPL, RHL, TAR, CNTR, PCNTR, the status and,
        /// in compact format, one command run that answered 3F00 9000.
        /// </summary>
        private static string Por(string status)
        {
            return "027100" + "0010" + "0A" + "B00010" + "0000000002" + "00" + status + "01" + "9000" + "3F00";
        }

        /// <summary>
        /// A session whose card gives the listed answers in turn, over a channel without security.
        /// </summary>
        private sealed class ScriptedSession : ISessionManager
        {
            private readonly Queue<string> answers;

            public ScriptedSession(params string[] answers)
            {
                this.answers = new Queue<string>(answers);
            }

            event EventHandler<GenericEventArgs<string>> ISessionManager.ApduCommandSent { add { } remove { } }

            event EventHandler<GenericEventArgs<string>> ISessionManager.ApduResponseReceived { add { } remove { } }

            event EventHandler<GenericEventArgs<string>> ISessionManager.CustomMessageSent { add { } remove { } }

            public List<string> Sent { get; } = new List<string>();

            public string AID { get; set; }

            public object Configuration { get; set; }

            public object OverConfiguration { get; set; }

            public ApduResponse TransmitCommand(ApduCommand command, bool isWrappingRequired = false)
            {
                Sent.Add(command.ToString());
                return new ApduResponse(answers.Dequeue());
            }

            public string UnWrapResponseData(string dataToBeUnWrapped)
            {
                return dataToBeUnWrapped;
            }

            ISmartCardIO ISessionManager.ConnectCard() => null;

            bool ISessionManager.IsCardConnected() => true;

            void ISessionManager.DisconnectCard()
            {
            }

            bool ISessionManager.EstablishSession() => true;

            bool ISessionManager.CloseSession() => true;

            void ISessionManager.TerminateSession()
            {
            }
        }
    }
}
