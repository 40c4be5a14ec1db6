namespace GALVENIX.IO.SmartCard.EnumTypes
{
    /// <summary>
    /// Share mode requested on connect; the numeric values must stay as they are because they are
    /// sent on as plain integers.
    /// </summary>
    public enum CardShareMode : int
    {
        /// <summary>
        /// None type Protocol
        /// </summary>
        None = 0,

        /// <summary>
        /// Exclusive mode
        /// </summary>
        Exclusive = 1,

        /// <summary>
        /// Shared mode
        /// </summary>
        Shared = 2,

        /// <summary>
        /// Direct mode
        /// </summary>
        Direct = 3
    }
}
