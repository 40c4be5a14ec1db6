/*
 * Shared status code, wait value and error message strings.
 */
namespace GALVENIX.IO.SmartCard.Utilities
{
    public static class Constants
    {
        public const int Success = 0;
            
        /// <summary>
        /// 2,500,000,000 is larger than int.MaxValue (2,147,483,647), so the constant must be uint.
        /// </summary>
        public const uint WaitTime = 2500000000u;
    
        public const string CardStatusError = "Please connect card to get card status.";

        public const string CardDisconnectedError = "Card is not connected.";

        public const string WrongApduCommandMessage =
            "Apdu must contain five bytes and in Hex format.";

        /// <summary>
        /// This is the message for responses shorter than two bytes.
        /// </summary>
        public const string WrongApduResponseMessage =
            "Response must contain at least two bytes (SW1/SW2).";

    }
}
