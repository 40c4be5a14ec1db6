/*
 * NUnit tests for CardErrorCode.GetErrorCodeDetails: a known PC/SC code maps to its message, and
 * any code not in the table falls back to a fixed unknown-code text.
 */
using NUnit.Framework;

namespace GALVENIX.IO.SmartCard.Utilities._UnitTest
{
    [TestFixture]
    public class CardErrorCodeTest
    {
        [Test]
        public void GetErrorCodeDetailsWithNegativecodeTest()
        {
            // A negative value matches no entry, so it gets the fallback text.
            Assert.AreEqual(CardErrorCode.GetErrorCodeDetails(-12111), "Unknown PC/SC Error Code - No Further Information Is Available.");
        }

        [Test]
        public void GetErrorCodeDetailspositiveTest()
        {
            // Held as long so the high-bit code stays positive when passed in.
            const long code = 0x80100031;
            Assert.AreEqual(CardErrorCode.GetErrorCodeDetails(code), "The Smart card resource manager is too busy to complete this operation.");
        }

       [Test]
       public void GetErrorCodeDetailsTest()
        {
            Assert.AreEqual(CardErrorCode.GetErrorCodeDetails(12), "Unknown PC/SC Error Code - No Further Information Is Available.");
        }
    }
}
