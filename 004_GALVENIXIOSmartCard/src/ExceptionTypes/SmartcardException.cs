/*
 * Exception carrying a numeric PC/SC error code beside its message, so catchers can branch on the
 * code rather than the text.
 */
using System;

namespace GALVENIX.IO.SmartCard.ExceptionTypes
{
    public class SmartcardException : Exception
    {
        private readonly long errorCode;

        public SmartcardException(string message, long errorValue)
            : base(message)
        {
            this.errorCode = errorValue;
        }

        public long ErrorCode
        {
            get { return this.errorCode; }
        }
    }
}
