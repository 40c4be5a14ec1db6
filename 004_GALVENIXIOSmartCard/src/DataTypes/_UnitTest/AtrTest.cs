/*
 * Checks that Atr can be built from a hex string or from a byte array, and that AtrValue and
 * ToString both return uppercase hex. Empty or null input is expected to throw
 * ArgumentNullException.
 */
using System;
using NUnit.Framework;

namespace GALVENIX.IO.SmartCard.DataTypes._UnitTest
{
    [TestFixture]
    public class AtrTest
    {
        /// <summary>
        /// An empty string is treated like null input.
        /// </summary>
        [Test]
        [ExpectedException(typeof(ArgumentNullException))]
        public void TestConstructorForNullAtrString()
        {
            //Act
            Atr atr = new Atr(string.Empty);
        }

        [Test]
        [ExpectedException(typeof(ArgumentNullException))]
        public void TestConstructorForNullAtrByte()
        {
            //Variable
            byte[] input = null;

            //Act
            Atr atr = new Atr(input);
        }

        [Test]
        public void AtrConstructorWithStringInputTest()
        {
            //Act
            Atr atr = new Atr("90123BA87D113B4E");
            
            //Assert
            Assert.AreEqual(atr.AtrValue, "90123BA87D113B4E");
            Assert.AreEqual("90123BA87D113B4E", atr.ToString());

            // Two separately built Atr objects with the same string must compare equal by value.
            Atr expected = new Atr("90123BA87D113B4E");
            bool res = atr.Equals(expected);
            Assert.AreEqual(true, res);
        }

        /// <summary>
        /// Each byte becomes two uppercase hex digits, so 0x0C gives "0C" and keeps its leading
        /// zero.
        /// </summary>
        [Test]
        public void AtrConstructorTestWithByteArrayInputTest()
        {
            //Variable
            byte[] input = { 0x5A, 0x0C, 0x20, 0x0B };

            //Act
            Atr atr = new Atr(input);

            //Assert
            Assert.AreEqual(atr.AtrValue, "5A0C200B");
        }
    }
}
