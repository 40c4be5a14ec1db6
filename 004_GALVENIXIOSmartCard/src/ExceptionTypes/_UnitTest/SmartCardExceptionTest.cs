/*
 * NUnit test that SmartcardException keeps both its message and its error code, using 0x80100007
 * as a sample code.
 */
using NUnit.Framework;

namespace GALVENIX.IO.SmartCard.ExceptionTypes._UnitTest
{
    [TestFixture]
    public class SmartCardExceptionTest
    {
        private SmartcardException smartcardException;

        [Test]
        public void PropertyTest()
        {
            this.smartcardException = new SmartcardException("test", 0x80100007);
            Assert.AreEqual("test", smartcardException.Message);
            // The L suffix makes the expected value a long, matching the ErrorCode property type.
            Assert.AreEqual(0x80100007L, smartcardException.ErrorCode);
        }
    }
}
