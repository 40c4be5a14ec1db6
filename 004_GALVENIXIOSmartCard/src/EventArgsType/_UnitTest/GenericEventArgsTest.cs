/*
 * NUnit test checking that a string passed to the GenericEventArgs constructor comes back
 * unchanged from Argument.
 */
using NUnit.Framework;

namespace GALVENIX.IO.SmartCard.EventArgsType._UnitTest
{
    [TestFixture]
    public class GenericEventArgsTest
    {
        [Test]
        public void ArgumentPropertyTest()
        {
            var argument = new GenericEventArgs<string>("Exception");
            Assert.AreEqual("Exception", argument.Argument);
        }
    }
}
