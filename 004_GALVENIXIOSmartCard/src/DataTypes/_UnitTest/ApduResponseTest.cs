/*
 * Exercises ApduResponse through its constructors: two status bytes plus data, raw response bytes,
 * and a hex string. Each positive test checks that ToString gives the data in uppercase hex
 * followed by SW1 and SW2, and that ResponseData and Sw1Sw2 split that string at its last four hex
 * digits. The negative tests expect null or empty input to throw ArgumentNullException and input
 * shorter than two bytes to throw ArgumentException.
 */
using NUnit.Framework;
using System;

namespace GALVENIX.IO.SmartCard.DataTypes._UnitTest
{
    [TestFixture]
    public class ApduResponseTest
    {
        [Test]
        [ExpectedException(typeof(ArgumentNullException))]
        public void TestApduResponseForNullData()
        {
            //Arga
            byte[] responseData = null;

            //Act
            ApduResponse apduResponse = new ApduResponse(144, 0, responseData);
        }

        /// <summary>
        /// SW1 = 144 is 0x90 and SW2 = 0 is 0x00, so the status word is "9000". The data bytes 12,
        /// 23, 31 are 0C, 17, 1F, which gives "0C171F9000".
        /// </summary>
        [Test]
        public void ApduResponseTestPositive()
        {
            //Arga
            byte[] responseData = { 12, 23, 31 };

            //Act
            ApduResponse apduResponse = new ApduResponse(144, 0, responseData);

            //assert
            Assert.AreEqual(apduResponse.ToString(), "0C171F9000");
            Assert.AreEqual("9000", apduResponse.Sw1Sw2);
        }


        /// <summary>
        /// The data bytes are already hex literals, so ResponseData should echo them unchanged as
        /// "3E200B14".
        /// </summary>
        [Test]
        public void ApduResponseCtrTestPositive()
        {
            //Arga
            byte[] responseData = { 0x3E, 0x20, 0x0B, 0x14 };

            //Act
            ApduResponse apduResponse = new ApduResponse(144, 0, responseData);

            //assert
            Assert.AreEqual(apduResponse.ToString(), "3E200B149000");
            Assert.AreEqual("3E200B14", apduResponse.ResponseData);

        }

      

        [Test]
        [ExpectedException(typeof(ArgumentNullException))]
        public void TestApduResponseForNullByte()
        {
            //Arga
            byte[] responseBytes = null;

            //Act
            ApduResponse apduResponse = new ApduResponse(responseBytes);
        }

        /// <summary>
        /// A single byte cannot hold both SW1 and SW2, so the constructor should throw before the
        /// assertion runs.
        /// </summary>
        [Test]
        [ExpectedException(typeof(ArgumentException))]
        public void ApduResponseCtrTestNegative()
        {
            //Assert
            Assert.AreEqual(new ApduResponse(new byte[] { 0x3E }).ToString(), "3E");
        }

        /// <summary>
        /// An empty string is expected to be rejected as if it were null, not as a too-short
        /// response.
        /// </summary>
        [Test]
        [ExpectedException(typeof(ArgumentNullException))]
        public void TestApduResponseForNullString()
        {
            //Act
            ApduResponse apduResponse = new ApduResponse(string.Empty);
        }

        /// <summary>
        /// "62" parses to one byte, so this test expects the same ArgumentException as the one-byte
        /// array case.
        /// </summary>
        [Test]
        [ExpectedException(typeof(ArgumentException))]
        public void ApduResponseCtrStringTestNegative()
        {
            //Assert
            Assert.AreEqual(new ApduResponse("62").ToString(), "3E");
        }

        [Test]
        public void ApduResponseCtrStringTestPositive()
        {
            //Variables
            ApduResponse resultResponse;

            //Act
            resultResponse = new ApduResponse("62321120131242354765786879807523423412313424354657323424325121324423545649657567569000");

            //assert
            Assert.AreEqual(resultResponse.ToString(), "62321120131242354765786879807523423412313424354657323424325121324423545649657567569000");
            // The last four hex digits, "9000", are split off as the status word, and the rest of
            // the string is the data.
            Assert.AreEqual("6232112013124235476578687980752342341231342435465732342432512132442354564965756756", resultResponse.ResponseData);
        }

   
        [Test]
        public void TestStatusWord()
        {
            //Arga
            byte[] responseData = { 12, 23, 31 };

            //Act
            ApduResponse apduResponse = new ApduResponse(144, 0, responseData);
            // Sw1 and Sw2 are compared through their decimal ToString, so 0x90 shows as "144".
            Assert.AreEqual("144", apduResponse.Sw1.ToString());
            Assert.AreEqual("0", apduResponse.Sw2.ToString());
            Assert.AreEqual("9000", apduResponse.Sw1Sw2);
            // A second instance built from the same values must be Equal, so equality compares by
            // value, not by reference.
            ApduResponse expected = new ApduResponse(144, 0, responseData);
            Assert.AreEqual(true, apduResponse.Equals(expected));
        }
    }
}
