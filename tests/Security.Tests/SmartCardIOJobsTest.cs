/*
 * Runs SmartCardIO against the virtual reader. Each test opens its own instance and disposes it,
 * except the unknown-reader case. The tests cover reader listing and ATR lookup, the insertion
 * event from the detection thread, and an APDU exchange with its sent and received events. They
 * also cover the event order for connect, reset and disconnect, status queries before and after
 * connecting, and how reader errors map to SmartcardException with code and text.
 */
namespace Security.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using GALVENIX.IO.SmartCard;
    using GALVENIX.IO.SmartCard.DataTypes;
    using GALVENIX.IO.SmartCard.EnumTypes;
    using GALVENIX.IO.SmartCard.ExceptionTypes;
    using NUnit.Framework;

    /// <summary>
    /// The jobs of the smart-card library, run against the stand-in reader of stubs/winscard: one reader
    /// "Virtual Reader 0" holding a loopback card with the ATR 3B80800101.
    /// </summary>
    [TestFixture]
    public class SmartCardIOJobsTest
    {
        private const string Reader = "Virtual Reader 0";

        /// <summary>
        /// The card's ATR. The list call may return a longer buffer, so tests compare only this
        /// many bytes.
        /// </summary>
        private static readonly byte[] CardAtr = { 0x3B, 0x80, 0x80, 0x01, 0x01 };

        [Test]
        public void ListsTheReadersWithTheirCardAtr()
        {
            CollectionAssert.Contains(SmartCardIO.GetReaderList(), Reader);
            // Each reader maps to a pair: Key is the ATR buffer and Value the count of valid bytes
            // in it, here 5.
            var atr = SmartCardIO.GetCardReadersAndCardATR()[Reader];
            Assert.AreEqual(CardAtr.Length, atr.Value);
            CollectionAssert.AreEqual(CardAtr, atr.Key.Take(CardAtr.Length));
            // A pattern that begins the ATR, 3B 80, finds the reader. One that differs in its
            // second byte finds none, giving an empty list.
            CollectionAssert.AreEqual(new[] { Reader }, SmartCardIO.GetCardReaderNamefromATR(new byte[] { 0x3B, 0x80 }));
            CollectionAssert.IsEmpty(SmartCardIO.GetCardReaderNamefromATR(new byte[] { 0x3B, 0x9F }));
        }

        [Test]
        public void ReportsTheSeatedCardOnceWhenDetectionStarts()
        {
            int inserted = 0;
            // The handler runs on the detection thread while the test thread reads the count,
            // hence Interlocked.
            EventHandler<EventArgs> count = (sender, e) => Interlocked.Increment(ref inserted);
            using (var cardIo = new SmartCardIO(Reader, Protocols.T0))
            {
                // Detection starts in the constructor and waits 5 ms before its first look at the reader. It runs on
                // a thread-pool thread, which can take seconds to come when earlier instances' loops hold the pool.
                cardIo.CardInserted += count;
                // Polls every 50 ms for up to 60 s and stops at the first event.
                for (int waited = 0; inserted == 0 && waited < 60000; waited += 50)
                {
                    Thread.Sleep(50);
                }

                // A further 200 ms gives a duplicate event time to arrive before the count must be
                // exactly 1.
                Thread.Sleep(200);
                Assert.AreEqual(1, inserted);
            }
        }

        [Test]
        public void SendsAnApduAndReceivesTheLoopbackResponseWithBothEvents()
        {
            // Protocols.Auto is what the program asks for; the card then runs T=1.
            using (var cardIo = new SmartCardIO(Reader, Protocols.Auto))
            {
                var sent = new List<ApduCommand>();
                var received = new List<ApduResponse>();
                // The handlers record each event's argument in order.
                cardIo.ApduCommandSent += (sender, e) => sent.Add(e.Argument);
                cardIo.ApduResponseReceived += (sender, e) => received.Add(e.Argument);
                cardIo.ConnectCard();

                // A command with the 7-byte data field A0000000871002. The loopback card returns
                // that data followed by status 9000, as the next assertion shows.
                var command = new ApduCommand("00A4040007A0000000871002");
                var response = cardIo.SendApdu(command);

                Assert.AreEqual("A00000008710029000", response.ToString());
                // One event each for the first send, carrying values equal to the command given
                // and the response returned. The lists are checked before the second send.
                CollectionAssert.AreEqual(new[] { command }, sent);
                CollectionAssert.AreEqual(new[] { response }, received);
                // A command with no data field gets only the status word back.
                Assert.AreEqual("9000", cardIo.SendApdu(new ApduCommand("0084000008")).ToString());
            }
        }

        [Test]
        public void ConnectsResetsAndDisconnectsWithTheCardEvents()
        {
            using (var cardIo = new SmartCardIO(Reader, Protocols.T0))
            {
                var events = new List<string>();
                cardIo.CardConnected += (sender, e) => events.Add("connected " + e.Argument);
                cardIo.CardReconnected += (sender, e) => events.Add("reconnected " + e.Argument);
                cardIo.CardDisconnected += (sender, e) => events.Add("disconnected");

                cardIo.ConnectCard();
                CollectionAssert.AreEqual(CardAtr, cardIo.WarmReset());
                CollectionAssert.AreEqual(CardAtr, cardIo.ColdReset());
                cardIo.DisconnectCard();

                // Traced: ConnectCard gives connected; WarmReset gives reconnected; ColdReset
                // gives disconnected and then connected; DisconnectCard gives disconnected. Each
                // connect event carries the ATR in hex.
                CollectionAssert.AreEqual(
                    new[] { "connected 3B80800101", "reconnected 3B80800101", "disconnected", "connected 3B80800101", "disconnected" },
                    events);
                // After DisconnectCard there is no card connection, so the status query fails.
                Assert.Throws<SmartcardException>(() => cardIo.GetCardStatus());
            }
        }

        [Test]
        public void ReadsTheAtrCardStatusAndReaderStatus()
        {
            using (var cardIo = new SmartCardIO(Reader, Protocols.T0))
            {
                // Another instance that comes and goes releases its own context, not this one's.
                new SmartCardIO(Reader, Protocols.T0).Dispose();

                bool isCardSeated, isCardConnected;
                // Before ConnectCard the card is seated but not connected.
                cardIo.GetReaderStatus(out isCardSeated, out isCardConnected);
                Assert.IsTrue(isCardSeated);
                Assert.IsFalse(isCardConnected);

                cardIo.ConnectCard();
                cardIo.GetReaderStatus(out isCardSeated, out isCardConnected);

                Assert.IsTrue(isCardConnected);
                CollectionAssert.AreEqual(CardAtr, cardIo.GetAtr());
                Assert.AreEqual(CardStatus.Specific, cardIo.GetCardStatus());
            }
        }

        [Test]
        public void ReportsReaderErrorsWithTheirCodeAndText()
        {
            using (var cardIo = new SmartCardIO(Reader, Protocols.T0))
            {
                // Sending before ConnectCard fails. ErrorCode holds the 32-bit code as signed and
                // widened to long, so 0x80100003 reads as -2146435069.
                var ex = Assert.Throws<SmartcardException>(() => cardIo.SendApdu(new ApduCommand("0084000008")));
                Assert.AreEqual("The supplied handle was invalid.", ex.Message);
                Assert.AreEqual((long)unchecked((int)0x80100003), ex.ErrorCode);
            }

            // Not disposed: Dispose asks for the reader's status, which fails the same way.
            var unknownReader = new SmartCardIO("Unknown Reader", Protocols.T0);
            // Constructing with an unknown name succeeds; the error comes only at ConnectCard.
            var unknown = Assert.Throws<SmartcardException>(() => unknownReader.ConnectCard());
            Assert.AreEqual("The specified reader name is not recognized.", unknown.Message);
        }
    }
}
