/*
 * Card status-word constants: the int members are single SW1 byte values, and the string members
 * are full SW1SW2 pairs written as four uppercase hex digits.
 */
using VelveNix.Enums;

namespace VelveNix.Common
{
    static class StatusWord
    {
        #region Private Members
        /// <summary>
        /// Held as ints rather than hex strings, these match only the first status byte.
        /// </summary>
        public const int Success2GResponseSw1_9F = 0x9f;
        public const int Success2GResponseSw1_9E = 0x9e;
        public const int Success3GResponseSw1 = 0x61;
        public const int DataAvailableForFetch = 0x91;


        /// <summary>
        /// Each string is SW1 followed by SW2; "6A88" is SW1 0x6A with SW2 0x88.
        /// </summary>
        public const string Success = "9000";
        public const string CorrectExecution = "6101";
        public const string KeyBlocked3G = "6983";
        public const string KeyDisabled3G = "6984";
        public const string WrongADMValue3G = "9804";
        public const string CardLock3G = "9840";
        /// <summary>
        /// Unlike the string pairs around it, this is an int SW1 value, so it covers the first byte
        /// only.
        /// </summary>
        public const int WrongLength = 0x6C;
        public const string MoreDataAvailable = "6310";
        public const string UiccMoreDataAvailable = "62F1";
        public const string ReferenceDataNotFound = "6A88";
        public const string FunctionNotSupported = "6A81";
        public const string FileCanNotBeDeleted = "6985";
        public const string NoInfoGiven = "6200";
        public const string WrongIns = "6D00";
        public const string verificationFailed = "6A80";
        public const string NotEnoughMemorySpace = "6A84";
        public const string MemoryFailure = "6581";
        public const string CorrectExecuation = "6101";
        #endregion
    }
}
