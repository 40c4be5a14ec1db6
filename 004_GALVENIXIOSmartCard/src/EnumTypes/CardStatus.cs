namespace GALVENIX.IO.SmartCard.EnumTypes
{
    /// <summary>
    /// Values are sequential states, not flags; compare them with equality only.
    /// </summary>
    public enum CardStatus : int
    {
        /// <summary>
        /// None status
        /// </summary>
        None = 0,

        /// <summary>
        /// card absent
        /// </summary>
        Absent = 1,

        /// <summary>
        /// card present
        /// </summary>
        Present = 2,

        /// <summary>
        /// card allowed
        /// </summary>
        Allowed = 3,

        /// <summary>
        /// card powered
        /// </summary>
        Powered = 4,

        /// <summary>
        /// card negotiable
        /// </summary>
        Negotiable = 5,

        /// <summary>
        /// Specific status
        /// </summary>
        Specific = 6
    }
}
