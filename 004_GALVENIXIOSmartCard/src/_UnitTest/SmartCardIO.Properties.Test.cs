/*
 * Checks that the resource strings keyed by PC/SC error codes hold exactly the expected texts.
 * CardErrorCode.GetErrorCodeDetails builds its lookup key as "E_" plus the code written as "0X"
 * and uppercase hex. When that lookup gives null or an empty string, it returns the Unknown string
 * instead. Each assertion here therefore guards one key that the lookup depends on.
 * Assert.AreEqual compares whole strings, so any edit to a resource text fails the test until the
 * expected value here is changed too, down to spelling, spacing and punctuation.
 */
using NUnit.Framework;

namespace GALVENIX.IO.SmartCard._UnitTest
{
    /// <summary>
    /// No SetUp or TearDown is declared; the single test only reads static resource properties, so
    /// there is no per-test state to build or clear.
    /// </summary>
    [TestFixture]
    public class SmartCardIOPropertiesTest
    {
        [Test]
        public void TestProperties()
        {
            //Testing SmartCardIO Resource files
            Assert.AreEqual("An internal consistency check failed.", Properties.Resources.E_0X80100001);
            // Worked key example: the long 2148532226 is written in hex as 0X80100002, and "E_" is
            // put in front, which gives this key. The negative -2146435070 takes the int-cast
            // branch and prints the same 32-bit pattern, so it lands on this key as well.
            Assert.AreEqual("The action was cancelled by an SCardCancel request.", Properties.Resources.E_0X80100002);
            Assert.AreEqual("The supplied handle was invalid.", Properties.Resources.E_0X80100003);
            Assert.AreEqual("One or more of the supplied parameters could not be properly interpreted.", Properties.Resources.E_0X80100004);
            Assert.AreEqual("Registry startup information is missing or invalid.", Properties.Resources.E_0X80100005);
            Assert.AreEqual("Not enough memory available to complete this command.", Properties.Resources.E_0X80100006);
            Assert.AreEqual("An internal consistency timer has expired.", Properties.Resources.E_0X80100007);
            Assert.AreEqual("The data buffer to receive returned data is too small for the returned data.", Properties.Resources.E_0X80100008);
            Assert.AreEqual("The specified reader name is not recognized.", Properties.Resources.E_0X80100009);
            // Hex letters in keys are uppercase, matching the {0:X} format; ResourceManager name
            // lookup is case-sensitive by default, so an entry spelled with lowercase letters such
            // as E_0X8010000a would not be found.
            Assert.AreEqual("The user-specified timeout value has expired.", Properties.Resources.E_0X8010000A);
            Assert.AreEqual("The smart card cannot be accessed because of other connections outstanding.", Properties.Resources.E_0X8010000B);
            Assert.AreEqual("The operation requires a Smart Card, but no Smart Card is currently in the device.", Properties.Resources.E_0X8010000C);
            Assert.AreEqual("The specified smart card name is not recognized.", Properties.Resources.E_0X8010000D);
            Assert.AreEqual("The system could not dispose of the media in the requested manner.", Properties.Resources.E_0X8010000E);
            Assert.AreEqual("The requested protocols are incompatible with the protocol currently in use with the smart card.", Properties.Resources.E_0X8010000F);
            Assert.AreEqual("The reader or smart card is not ready to accept commands.", Properties.Resources.E_0X80100010);
            Assert.AreEqual("One or more of the supplied parameters values could not be properly interpreted.", Properties.Resources.E_0X80100011);
            Assert.AreEqual("The action was cancelled by the system, presumably to log off or shut down.", Properties.Resources.E_0X80100012);
            Assert.AreEqual("An internal communications error has been detected.", Properties.Resources.E_0X80100013);
            Assert.AreEqual("An internal error has been detected, but the source is unknown.", Properties.Resources.E_0X80100014);
            Assert.AreEqual("An ATR obtained from the registry is not a valid ATR string.", Properties.Resources.E_0X80100015);
            Assert.AreEqual("An attempt was made to end a non-existent transaction.", Properties.Resources.E_0X80100016);
            Assert.AreEqual("The specified reader is not currently available for use.", Properties.Resources.E_0X80100017);
            Assert.AreEqual("The operation has been aborted to allow the server application to exit.", Properties.Resources.E_0X80100018);
            Assert.AreEqual("The PCI Receive buffer was too small.", Properties.Resources.E_0X80100019);
            Assert.AreEqual("The reader driver does not meet minimal requirements for support.", Properties.Resources.E_0X8010001A);
            Assert.AreEqual("The reader driver did not produce a unique reader name.", Properties.Resources.E_0X8010001B);
            Assert.AreEqual("The smart card does not meet minimal requirements for support.", Properties.Resources.E_0X8010001C);
            // The messages for 0X8010001D and 0X8010001E differ only in "is not running" versus
            // "has shut down", so these two checks also guard against the texts being swapped
            // between keys.
            Assert.AreEqual("The Smart card resource manager is not running.", Properties.Resources.E_0X8010001D);
            Assert.AreEqual("The Smart card resource manager has shut down.", Properties.Resources.E_0X8010001E);
            Assert.AreEqual("An unexpected card error has occurred.", Properties.Resources.E_0X8010001F);
            Assert.AreEqual("No Primary Provider can be found for the smart card.", Properties.Resources.E_0X80100020);
            Assert.AreEqual("The requested order of object creation is not supported.", Properties.Resources.E_0X80100021);
            Assert.AreEqual("This smart card does not support the requested feature.", Properties.Resources.E_0X80100022);
            Assert.AreEqual("The identified directory does not exist in the smart card.", Properties.Resources.E_0X80100023);
            Assert.AreEqual("The identified file does not exist in the smart card.", Properties.Resources.E_0X80100024);
            Assert.AreEqual("The supplied path does not represent a smart card directory.", Properties.Resources.E_0X80100025);
            Assert.AreEqual("The supplied path does not represent a smart card file.", Properties.Resources.E_0X80100026);
            Assert.AreEqual("Access is denied to this file.", Properties.Resources.E_0X80100027);
            Assert.AreEqual("The smartcard does not have enough memory to store the information.", Properties.Resources.E_0X80100028);
            Assert.AreEqual("There was an error trying to set the smart card file object pointer.", Properties.Resources.E_0X80100029);
            Assert.AreEqual("The supplied PIN is incorrect.", Properties.Resources.E_0X8010002A);
            Assert.AreEqual("An unrecognized error code was returned from a layered component.", Properties.Resources.E_0X8010002B);
            Assert.AreEqual("The requested certificate does not exist.", Properties.Resources.E_0X8010002C);
            Assert.AreEqual("The requested certificate could not be obtained.", Properties.Resources.E_0X8010002D);
            Assert.AreEqual("Error while retriving the CardReaders list, At least one PS/SC CardReader driver must installed on the system.", Properties.Resources.E_0X8010002E);
            Assert.AreEqual("A communications error with the smart card has been detected.Retry the operation.", Properties.Resources.E_0X8010002F);
            Assert.AreEqual("The requested key container does not exist on the smart card.", Properties.Resources.E_0X80100030);
            Assert.AreEqual("The Smart card resource manager is too busy to complete this operation.", Properties.Resources.E_0X80100031);
            // The asserted codes jump from 0X80100031 to 0X80100065. Codes in that gap are not
            // checked here. GetErrorCodeDetails returns the Unknown text for any of them that has
            // no resource entry.
            Assert.AreEqual("The reader cannot communicate with the card, due to ATR string configuration conflicts.", Properties.Resources.E_0X80100065);
            Assert.AreEqual("The smart card is not responding to a reset.", Properties.Resources.E_0X80100066);
            Assert.AreEqual("Power has been removed from the smart card, so that further communication is not possible.", Properties.Resources.E_0X80100067);
            Assert.AreEqual("The smart card has been reset, so any shared state information is invalid.", Properties.Resources.E_0X80100068);
            Assert.AreEqual("The smart card has been removed, so further communication is not possible.", Properties.Resources.E_0X80100069);
            Assert.AreEqual("Access was denied because of a security violation.", Properties.Resources.E_0X8010006A);
            Assert.AreEqual("The card cannot be accessed because the wrong PIN was presented.", Properties.Resources.E_0X8010006B);
            Assert.AreEqual("The card cannot be accessed because the maximum number of PIN entry attempts has been reached.", Properties.Resources.E_0X8010006C);
            Assert.AreEqual("The end of the smart card file has been reached.", Properties.Resources.E_0X8010006D);
            Assert.AreEqual("The action was canceled by the user.", Properties.Resources.E_0X8010006E);
            Assert.AreEqual("No PIN was presented to the Smart card.", Properties.Resources.E_0X8010006F);
            // Unknown is what GetErrorCodeDetails returns whenever the "E_" lookup gives null or
            // an empty string. For example, code 0 produces key E_0X0 and falls back to this text
            // if that entry is missing. Blanking any message above would also silently turn it
            // into this text.
            Assert.AreEqual("Unknown PC/SC Error Code - No Further Information Is Available.", Properties.Resources.Unknown);
        }
    }
}
