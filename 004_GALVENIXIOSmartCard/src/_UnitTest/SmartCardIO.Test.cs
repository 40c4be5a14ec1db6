/*
 * Unit tests for SmartCardIO, mostly negative cases that expect a specific exception type. SetUp
 * builds a fresh instance on DummyNativeMethodsWrapper before every test, so its native calls
 * reach canned stubs, and TearDown drops it. Several tests replace that instance with one made by
 * the two-argument constructor, which takes no wrapper. Exceptions are checked through NUnit's
 * ExpectedException attribute, so a test passes when the named exception type escapes from any
 * statement in its body.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

using GALVENIX.IO.SmartCard._UnitTest._UnitTestHelper;
using GALVENIX.IO.SmartCard.ManagedTypes;
using GALVENIX.IO.SmartCard.Facades;
using GALVENIX.IO.SmartCard.EventArgsType;
using GALVENIX.IO.SmartCard.DataTypes;
using GALVENIX.IO.SmartCard.EnumTypes;
using GALVENIX.IO.SmartCard.ExceptionTypes;

using NMock2;

using NUnit.Framework;

namespace GALVENIX.IO.SmartCard._UnitTest
{
    [TestFixture]
    public class SmartCardIOTest
    {
        /// <summary>
        /// Runs before every test case to instantiate SmartCardIO using a DummyNativeMethodsWrapper object.
        /// </summary>
        [SetUp]
        public void SetUpMethod()
        {
            // Uses reader name "aaa" and Protocols.T0. The wrapper's SCard stubs all return 0 and
            // ignore their handle arguments, so calls made through this instance touch no reader
            // hardware.
            smartCardIO = new SmartCardIO("aaa", Protocols.T0, (NativeMethodsWrapperBase)new DummyNativeMethodsWrapper());

            // The handlers only set the invoked flags. They are attached here, before any test
            // body runs, so a CardConnected or CardReconnected event raised during a test is not
            // missed.
            smartCardIO.CardConnected += SmartCardIOCardConnected;
            smartCardIO.CardReconnected += SmartCardIOCardReconnected;

            // A new NMock2 Mockery per test yields a dynamic ISmartCardIO implementation whose
            // expectations are declared with Expect.On.
            Mockery m = new Mockery();
            smartCardIOMock = (ISmartCardIO)m.NewMock(typeof(ISmartCardIO));
        }

        [TearDown]
        public void TearDownMethod()
        {
            // Clearing the field means an instance that a test swapped in cannot linger, because
            // every test starts from the one SetUp builds.
            smartCardIO = null;
        }

        private byte[] atr = new byte[]{0x3B, 0x9F, 0x96, 0x80, 0x1F, 0xC7, 0x80, 0x31, 0xE0, 0x73, 
												0xFE, 0x21, 0x13, 0x67, 0x94, 0x03, 0x07, 0x04, 0x05, 
												0x05, 0x05, 0x49};

        private IList<string> readersList = new List<string>() { "aaa", "bbb" };

        private ISmartCardIO smartCardIO;
        private ISmartCardIO smartCardIOMock;
        private bool isCardConnectedInvoked,isCardReconnectedInvoked;

        private void SmartCardIOCardReconnected(object sender, GenericEventArgs<Atr> e)
        {
            isCardReconnectedInvoked = true;
        }

        private void SmartCardIOCardConnected(object sender, GenericEventArgs<Atr> e)
        {
            isCardConnectedInvoked = true;
        }

        /// <summary>
        /// A test for SmartCardIO Constructor(String cardReaderName, Protocols protocol).
        ///</summary>
        [Test]
        [ExpectedException(typeof(ArgumentNullException))]
        public void ConstructorTestNegative1()
        {
            // A null reader name must be rejected with ArgumentNullException at construction time.
            new SmartCardIO(null, Protocols.T0);
        }

        /// <summary>
        /// A test for SmartCardIO Constructor(String cardReaderName, Protocols protocol).
        ///</summary>
        [Test]
        [ExpectedException(typeof(ArgumentException))]
        public void ConstructorTestNegative2()
        {
            // Protocols.None is rejected as a general argument error, not a null-argument error.
            new SmartCardIO("aaa", Protocols.None);
        }

        /// <summary>
        /// 1.A test for ConnectCard().
        ///</summary>
        [Test]
        [ExpectedException(typeof(SmartcardException))]
        public void ConnectCardTestNegative()
        {
            // Reader name "aaaa" differs from the fixture's "aaa" and this instance is built
            // without the dummy wrapper, so ConnectCard is expected to raise SmartcardException.
            smartCardIO = new SmartCardIO("aaaa", Protocols.T0);
            smartCardIO.ConnectCard();
        }

        /// <summary>
        /// 1.A test for ReconnectCard().
        ///</summary>
        [Test]
        [ExpectedException(typeof(SmartcardException))]
        public void ReConnectCardTestNegative1()
        {
          smartCardIO = new SmartCardIO("aaa", Protocols.T0);
          smartCardIO.ReconnectCard();
        }

        /// <summary>
        /// 1.A test for ReconnectCard().
        ///</summary>
        [Test]
        [ExpectedException(typeof(SmartcardException))]
        public void ReConnectCardTestNegative2()
        {
            Expect.AtLeastOnce.On(smartCardIOMock).Method("ReconnectCard").With(new object[]{Disposition.Unpower});
            smartCardIO.ReconnectCard();
        }

        /// <summary>
        /// 1.A test for GetCardStatus().
        ///</summary>
        [Test]
        [ExpectedException(typeof(SmartcardException))]
        public void GetCardStatusTestNegative1()
        {
            // This runs on the dummy-backed fixture instance without a prior ConnectCard and still
            // expects SmartcardException.
            smartCardIO.GetCardStatus();
        }

        /// <summary>
        /// 2.A test for SendApdu(byte[] command)..
        ///</summary>
        [Test]
        [ExpectedException(typeof(ArgumentNullException))]
        public void SendApduTestNegative()
        {
            // A null APDU is rejected with ArgumentNullException before anything is sent.
            smartCardIO.SendApdu(null);
        }

        #region GetReaderStatus()
        /// <summary>
        /// A test for GetReaderStatus().
        ///</summary>
        [Test]
        [ExpectedException(typeof(SmartcardException))]
        public void GetReaderStatusTestNegative()
        {
            smartCardIO = new SmartCardIO("aaa", Protocols.T0);
            bool isCardPresent, isCardPowered;
            // Out arguments are positional: the first lands in isCardPowered and the second in
            // isCardPresent, whatever the locals are named.
            smartCardIO.GetReaderStatus(out isCardPowered, out isCardPresent);
        }

        /// <summary>
        /// A test for GetReaderStatus().
        ///</summary>
        [Test]
        public void GetReaderStatusTest()
        {
            bool isCardPresent, isCardPowered;
            smartCardIO.GetReaderStatus(out isCardPowered, out isCardPresent);
            // Unlike the negative case above, this uses the dummy-backed instance and expects both
            // flags to be false from its canned replies.
            Assert.IsFalse(isCardPresent);
            Assert.IsFalse(isCardPowered);
        }

        /// <summary>
        /// A test for GetAtr().
        ///</summary>
        [Test]
        [ExpectedException(typeof(SmartcardException))]
        public void GetAtrTestNegative1()
        {
            smartCardIO = new SmartCardIO("aaaa", Protocols.T0);
            smartCardIO.GetAtr();
        }

        /// <summary>
        /// A test for GetCardReaderNamefromATR().
        ///</summary>
        [Test]
        [ExpectedException(typeof(ArgumentNullException))]
        public void GetCardReaderNamefromATRTest()
        {
            // GetCardReaderNamefromATR is static, so no instance is involved; a null ATR must
            // raise ArgumentNullException.
            SmartCardIO.GetCardReaderNamefromATR(null);
        }
        #endregion
    }//Class End
}
