using System;

namespace GALVENIX.IO.SmartCard.EnumTypes
{
    /// <summary>
    /// Each member is a separate bit, so one reader state can combine several of them, such as
    /// Present and Inuse. Test them with bit masks, not with equality.
    /// </summary>
    [Flags]
    internal enum CardReaderStates : int
    {
        /// <summary>
        /// None state
        /// </summary>
        None = 0,

        /// <summary>
        /// state = Application wants status ignored
        /// </summary>
        Ignore = 0x00000001,

        /// <summary>
        /// state = There's been a change in the state of the reader
        /// </summary>
        Changed = 0x00000002,

        /// <summary>
        /// state = Reader unknown
        /// </summary>
        Unknown = 0x00000004,

        /// <summary>
        /// state = Card not inserted
        /// </summary>
        Unavaliable = 0x00000008,

        /// <summary>
        /// state = No card in the reader
        /// </summary>
        Empty = 0x00000010,

        /// <summary>
        /// state = Card inserted or present
        /// </summary>
        Present = 0x00000020,

        /// <summary>
        /// state = ATR matches card
        /// </summary>
        AtrMatch = 0x00000040,

        /// <summary>
        /// state = Exclusive Mode by another application
        /// </summary>
        Exclusive = 0x00000080,

        /// <summary>
        /// state = Shared Mode by one or more applications
        /// </summary>
        Inuse = 0x00000100,

        /// <summary>
        /// state = Unresponsive card
        /// </summary>
        Mute = 0x00000200,
    }
}
