/*
 * NUnit tests for the Conversion helpers: hex strings to bytes, bytes to hex text, and integers to
 * big-endian bytes. Two loop tests time ToByteArray against ToByteArrayX.
 */
using GALVENIX.IO.SmartCard.Utilities;
using NUnit.Framework;
using System;

namespace GALVENIX.IO.SmartCard.Utilities._UnitTest
{
    [TestFixture]
    public class ConversionTest
    {
        [Test]
        public void ToByteArray()
        {
            // The 50 hex characters give 25 bytes, read two characters at a time. Index 16 is
            // 0x10, and index 17 is 0x20, which is 32.
            var result = Conversion.ToByteArray("000102030405060708090A0B0C0D0E0F102030405060708090", false);

            Assert.AreEqual(0, result[0]);
            Assert.AreEqual(5, result[5]);
            Assert.AreEqual(11, result[11]);
            Assert.AreEqual(32, result[17]);

            // The odd 49-character string must be read as if a leading 0 were added. That makes it
            // match the string above, so the same index checks hold.
            var result2 = Conversion.ToByteArray("00102030405060708090A0B0C0D0E0F102030405060708090", false);

            Assert.AreEqual(0, result2[0]);
            Assert.AreEqual(5, result2[5]);
            Assert.AreEqual(11, result2[11]);
            Assert.AreEqual(32, result2[17]);
        }

        [Test]
        [ExpectedException(typeof(OverflowException))]
        public void ToByteArrayFormatException()
        {
            // The non-hex characters "GG" must make the conversion throw OverflowException.
            var result = Conversion.ToByteArray("000102030405060708090A0B0C0D0E0F1GG030405060708090", false);

            Assert.AreEqual(0, result[0]);
            Assert.AreEqual(5, result[5]);
            Assert.AreEqual(11, result[11]);
            Assert.AreEqual(32, result[17]);
        }

        [Test]
        public void ToByteArrayPerformance()
        {
            // There is no assertion here; the test only shows that 500000 conversions finish, for
            // timing against the ToByteArrayX loop below.
            for (var i = 0; i < 500000; i++)
            {
                Conversion.ToByteArray("000102030405060708090A0B0C0D0E0F102030405060708090", false);
            }
        }
        [Test]
        public void ToByteArrayXPerformance()
        {
            for (var i = 0; i < 500000; i++)
            {
                Conversion.ToByteArrayX("000102030405060708090A0B0C0D0E0F102030405060708090");
            }
        }

        [Test]
        public void ToHexTestWithByteValue()
        {
            byte input = 0xA0;
            // A byte becomes exactly two uppercase hex digits.
            Assert.AreEqual(input.ToHex(), "A0");
        }

        [Test]
        public void TestHexStringToByte()
        {
            var result = Conversion.HexStringToByte("02");

            Assert.AreEqual(2, result);
        }

        [Test]
        public void TestToByteArrayFotInt()
        {
            // The int 10 becomes four bytes, most significant first: 00 00 00 0A.
            var result = Conversion.ToByteArray(10);

            Assert.AreEqual(0, result[0]);
            Assert.AreEqual(10, result[3]);
        }

        [Test]
        public void TestToByteArrayForUShort()
        {
            // A ushort gives two bytes, high byte first: 00 0A.
            var result = Conversion.ToByteArray((ushort)10);

            Assert.AreEqual(0, result[0]);
            Assert.AreEqual(10, result[1]);
        }

        [Test]
        public void TestToHexAscii()
        {
            var result = Conversion.ToHexAscii(new byte[] { 0x01, 0x02 });

            // Each byte turns into two hex digits, joined with no separator.
            Assert.AreEqual("0102", result);
        }
    }
}
