/*
 * Holds shared values for the program's smart card and SCP81 message handling. These are tag and
 * record-type codes written as two-digit hex strings, plain-text labels and option names, a few
 * numeric limits, and a small set of static fields that start empty, null or zero. Most members
 * are const, so their values are compiled into every caller, and changing one means rebuilding the
 * code that uses it. The static fields are not const and act as process-wide state that any code
 * can overwrite.
 */
using System;
using VelveNix.Enums;
using VelveNix.SecurityProtocolManager.SCP81SupportedClasses;

namespace VelveNix.Common
{
    public class Constants
    {
        public const String COMMAND_DETAILS = "01";
        /// <summary>
        /// Each _CR value is its base tag with the top bit added: 01 becomes 81, 35 becomes B5, 41
        /// becomes C1 and 39 becomes B9, and the timer and channel data pairs below follow the same
        /// rule (24/A4, 25/A5, 36/B6, 37/B7).
        /// </summary>
        public const String COMMAND_DETAILS_CR = "81";
        /// <summary>
        /// Shares the value 81 with COMMAND_DETAILS_CR, and AGENT_ID below shares 8B with
        /// SMS_TPDU_TAG, so matching on the byte value alone cannot tell these constants apart.
        /// </summary>
        public const String ADMIN_SESSION_PARAMETERS = "81";
        public const String SECURITY_DOMAIN_PARAMETERS = "83";
        public const String CONNECTION_PARAMETERS = "84";
        public const String BEARER_DESCRIPTION = "35";
        public const String BEARER_DESCRIPTION_CR = "B5";
        public const String SERVICE_RECORD = "41";
        public const String SERVICE_RECORD_CR = "C1";
        public const String BUFFER_SIZE = "39";
        public const String BUFFER_SIZE_CR = "B9";
        public const String NETWORK_ACCESS_NAME = "C7";
        public const String TEXT_STRING = "8D";
        public const String INTERFACE_TRANSPORT_LEVEL = "BC";
        public const String OTHER_ADDRESS = "BE";
        public const String SECURITY_PARAMETERS = "85";
        public const String RETRY_POLICY = "86";
        public const String HTTP_POST_PARAMETERS = "89";
        public const String ADMINISTRATION_HOST = "8A";
        public const String AGENT_ID = "8B";
        public const String ADMINISTRATION_URI = "8C";

        public const String TIMER_IDENTIFIER = "24";
        public const String TIMER_IDENTIFIER_CR = "A4";
        public const String TIMER_VALUE = "25";
        public const String TIMER_VALUE_CR = "A5";

        public const String PLI = "26";
        public const String TIMER = "27";
        public const String POLL_INTERVAL = "03";
        public const String POLLING_OFF = "04";
        /// <summary>
        /// Mutable statics, unlike the consts around them: they start as empty strings and hold
        /// whatever cipher suite and TLS version text was last assigned, shared across the whole
        /// process.
        /// </summary>
        public static String CipherSuiteHex = String.Empty;
        public static String CipherSuiteString = String.Empty;
        public static String TlsVersionHex = String.Empty;
        public static String TlsVersionString = String.Empty;

        public const String CHANNEL_STATUS = "B8";

        public const String CHANNEL_DATA = "36";
        public const String CHANNEL_DATA_CR = "B6";
        public const String CHANNEL_DATA_LENGTH = "37";
        public const String CHANNEL_DATA_LENGTH_CR = "B7";

        public const String OPEN_CHANNEL = "40";
        public const String RECIEVE_DATA = "42";
        public const String SEND_DATA = "43";

        /* handshake protocol message types */
        public const String CHANGE_CIPHER_SPEC_PROTOCOL = "14";
        public const String ALERT_PROTOCOL = "15";
        public const String HANDSHAKE_PROTOCOL = "16";
        public const String APPLICATION_DATA_PROTOCOL = "17";

        /// <summary>
        /// Plain-text labels rather than hex codes; any comparison against them matches these exact
        /// characters, including case and spacing.
        /// </summary>
        public const String CLIENT_HELLO = "Client Hello";
        public const String SERVER_HELLO = "Server Hello";
        public const String SERVER_HELLO_DONE = "Server Hello Done";
        public const String CLIENT_KEY_EXCHANGE = "Client Key Exchange";
        public const String CLIENT_CHIPER_SPEC = "Client Change Chiper Spec";
        public const String SERVER_CHIPER_SPEC = "Server Change Chiper Spec";
        public const String CLIENT_FINISHED = "Client Finished";
        public const String SERVER_FINISHED = "Server Finished";

        public const String HANDSHAKE_MSG = "Handsahke";
        public const String APPLICATION_DATA = "Application Data";
        public const String CLOSE_NOTIFY = "Close Notify";

        /// <summary>
        /// Built from the CHANNEL_DATA_LENGTH tag 37, a length byte 01 and one value byte, which is
        /// 00 here and FF in the FULL form; the two TAG_B7 constants follow the same shape with the
        /// B7 tag and the value bytes 00 and FE.
        /// </summary>
        public const String CHANNEL_DATA_NULL_TLV = "370100";
        public const String CHANNEL_DATA_FULL_TLV = "3701FF";

        /// <summary>
        /// Kept as hex digit pairs, like the tag codes, rather than readable text; CRLF2 is CRLF
        /// written twice.
        /// </summary>
        public const String CONTENT_LENGTH = "436F6E74656E742D4C656E6774683A20";
        public const String CRLF = "0D0A";
        public const String CRLF2 = "0D0A0D0A";

        public const String TARGET_DATA = "X-Admin-Targeted-Application: //aid/";
        public const String STATUS_OK = "200 OK";
        public const String STATUS_NO_CONTENT = "204 No Content";

        public const string ALERT_CLOSE_NOTIFY = "00";
        public const String ALERT_BAD_MAC = "14";
        public const String ALERT_ILLEGAL_PARAMETER = "2F";
        public const String ALERT_INTERNAL_ERROR = "50";

        /* Security Algorithm */
        public const string ALGO_3DES = "3DES";
        public const string ALGO_AES = "AES";

        /* Transmission mode of SCP81 */
        public const String MODE_CLIENT = "ClientToServer";
        public const String MODE_SERVER = "ServerToClient";
        public const String RFM = "RFM";
        public const String RAM = "RAM";

        /* Expansion of lenth 3 octets */
        public const String DEFINITE_EXPAND_TYPE = "DEFINITE";
        public const String INDEFINITE_EXPAND_TYPE = "INDEFINITE";

        /* Length of one octet shall be used in SMS compact Remote Envelope */
        public const String COMPACT_TYPE = "COMPACT";

        /* Cipher Suites */
        public const String TLS_PSK_WITH_NULL_SHA = "TLS_PSK_WITH_NULL_SHA";
        public const String TLS_PSK_WITH_RC4_128_SHA = "TLS_PSK_WITH_RC4_128_SHA";
        public const String TLS_PSK_WITH_3DES_EDE_CBC_SHA = "TLS_PSK_WITH_3DES_EDE_CBC_SHA";
        public const String TLS_PSK_WITH_AES_128_CBC_SHA = "TLS_PSK_WITH_AES_128_CBC_SHA";
        public const String TLS_PSK_WITH_AES_256_CBC_SHA = "TLS_PSK_WITH_AES_256_CBC_SHA";
        public const String TLS_PSK_WITH_AES_128_CBC_SHA256 = "TLS_PSK_WITH_AES_128_CBC_SHA256";
        public const String TLS_PSK_WITH_AES_256_CBC_SHA384 = "TLS_PSK_WITH_AES_256_CBC_SHA384";
        public const String TLS_PSK_WITH_NULL_SHA256 = "TLS_PSK_WITH_NULL_SHA256";
        public const String TLS_PSK_WITH_NULL_SHA384 = "TLS_PSK_WITH_NULL_SHA384";

        /* TLS Version */
        public const String TLS_1_0 = "TLS_1_0";
        public const String TLS_1_1 = "TLS_1_1";
        public const String TLS_1_2 = "TLS_1_2";

        /* Loading approach types */
        public const String WITH_CHOICE_LENGTH = "WithCoiceOfLength";
        public const String WITH_PROACTIVE_LENGTH = "WithProactiveLength";
        public const String WITH_EXPANDED_LENGTH = "WithExpandedLength";

        /* C-APDU TLV */
        public const String C_APDU_TAG = "22";
        public const int SIZE_OF_CHUNKS = 237;

        //Common
        public const String Originating_Address = "81 11 22";
        public const String PID = "7F";
        public const DataCodingScheme DCS = DataCodingScheme.DCS_F6;
        public const String Service_Centre_Time_Stamp = "40 70 70 61 15 35 00";
        /// <summary>
        /// Sixty-four hex digits, that is 32 bytes, each FF.
        /// </summary>
        public const String Default_TP = "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF";
        /// <summary>
        /// Start as null, empty and zero; being static and writable, every reader sees the last
        /// value assigned anywhere in the process.
        /// </summary>
        public static ApplicationData AppsDataForClient = null;
        public static ApplicationData AppsDataForServer = null;
        public static String algoToBeApply = String.Empty;
        public static int blockLength = 0;

        public const String SMS_TPDU_TAG = "8B";
        /// <summary>
        /// Here the pairing is reversed from the _CR tags above: the plain tag 8B has the top bit
        /// and the _CR form 0B does not.
        /// </summary>
        public const String SMS_TPDU_TAG_CR = "0B";

        public const String TAG_B7_WITHOUT_LENGTH = "B70100";
        public const String TAG_B7_WITH_LENGTH = "B701FE";

        /* COUNTER is in range [0000 0000 0000, FFFF FFFF FFFF]
        * COUNTER_MAXIMUM_VALUE = 2 ^ 40 - 1 */
        public const long COUNTER_MAXIMUM_VALUE = 1099511627775;
        /// <summary>
        /// Ten hex digits, or five bytes, all FF; 0xFFFFFFFFFF is the same number as
        /// COUNTER_MAXIMUM_VALUE.
        /// </summary>
        public const String COUNTER_MAXIMUM_VALUE_HEX = "FFFFFFFFFF";

        public const String COMMUNICATION_ERROR = "A communications error with the smart card has been detected. Retry the operation.";
    }
}
