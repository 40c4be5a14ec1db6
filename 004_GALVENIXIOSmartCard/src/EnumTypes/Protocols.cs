using System;

namespace GALVENIX.IO.SmartCard.EnumTypes
{
    /// <summary>
    /// Flags, so a protocol request may combine several members.
    /// </summary>
    [Flags]
    public enum Protocols : int
    {
        /* No Protocol*/
        None = 0x00000000,

        /// <summary>
        /// No protocol chosen yet; the same value as None.
        /// </summary>
        NOTSET = None,

        /* T0 as the active protocol.*/
        T0 = 0x00000001,

        /* T1 as the active protocol.*/
        T1 = 0x00000002,

        /* 'Raw' as the active protocol.*/
        Raw = 0x00000004,

        /// <summary>
        /// T15 as the active protocol.
        /// </summary>
        T15 = 0x00000008,

        /// <summary>
        /// Lets the reader negotiate either T0 or T1.
        /// </summary>
        T0OrT1 = T0 | T1,

        /// <summary>
        /// Lets the reader choose the protocol the card offers: T0 or T1.
        /// </summary>
        Auto = T0OrT1,

        // Default protocol is T0 or Raw. this is for SCardConnect.
        Default = T0 | Raw
    }
}
