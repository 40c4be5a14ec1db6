using System;

namespace GALVENIX.IO.SmartCard.Utilities
{
    /// <summary>
    /// Provides the method to get the error code details based on the error code
    /// </summary>
    public static class CardErrorCode
    {
        /// <summary>
        /// Converts the error constant value to appropriate error description.
        /// </summary>
        /// <param name="code">The erorr code in decimal format</param>
        /// <returns>Error detail based on given error code.</returns>
        public static String GetErrorCodeDetails(long code)
        {
            string errorCode;
            // Negative codes come from sign-extended 32-bit values; casting to int keeps only the
            // low 32 bits, so the result has eight hex digits and no leading Fs.
            if (code < 0)
            {
                // Here, the PInvoke returns positive decimal value.
                // For some error values, the resource file has -ve value
                // For Ex,  an SCardCancel failed. The error string value from resource file is 0X80100002
                // but  API gives +2147483650
                int valueInInt32 = (int)code;
                // e.g. -2146435070 as int formats to 0X80100002, the same key 2147483650 gives
                // through the else branch.
                errorCode = String.Format("0X{0:X}", valueInInt32);
            }
            else
            {
                errorCode = String.Format("0X{0:X}", code);
            }            

            // Key built as "E_0X" plus upper-case hex with no zero padding, which has to match the
            // resource names exactly.
            String errorDetails = Properties.Resources.ResourceManager.GetString("E_" + errorCode);
            // Codes with no entry map to the Unknown text, so this never returns null.
            if (String.IsNullOrEmpty(errorDetails))
            {
                errorDetails = Properties.Resources.Unknown;
            }

            return errorDetails;
        }
    }
}
