namespace GALVENIX.IO.SmartCard._UnitTest
{
    using System;
    using EnumTypes;
    using ExceptionTypes;
    using ManagedTypes;
    using NUnit.Framework;

    /// <summary>
    /// This class contains the card io for simulator test cases.
    /// </summary>
    [TestFixture]
    public class CardIOForSimulatorTest
    {
        /// <summary>
        /// The card io for simulator
        /// </summary>
        private CardIoForSimulator cardIoForSimulator;

        #region constructor testcases

        /// <summary>
        /// Constructor for null card reader.
        /// </summary>
        [Test]
        [ExpectedException(typeof(ArgumentNullException))]
        public void TestConstructorForNullCardReader()
        {
            // The null name fails the argument check before any native call.
            this.cardIoForSimulator = new CardIoForSimulator(null, Protocols.T0);
        }

        /// <summary>
        /// Constructor for none protocol.
        /// </summary>
        [Test]
        [ExpectedException(typeof(ArgumentException))]
        public void TestConstructorForNoneProtocol()
        {
            // A valid name with protocol None must still fail, during argument validation.
            this.cardIoForSimulator = new CardIoForSimulator("aaa", Protocols.None);
        }

        /// <summary>
        /// Constructor for dll not found.
        /// </summary>
        [Test]
        [ExpectedException(typeof(DllNotFoundException))]
        public void TestConstructorForDllNotFound()
        {
            // Valid arguments pass validation, so the first native call is reached; the test
            // expects that call to fail because the library cannot be loaded.
            this.cardIoForSimulator = new CardIoForSimulator("aaa", Protocols.T0);
        }
        #endregion
    }
}
