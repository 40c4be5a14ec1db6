namespace VelveNix.SecurityProtocolManager
{
    /// <summary>
    /// Status words the secure channels test while opening a session.
    /// </summary>
    internal static class SecurityProtocolConstants
    {
        /// <summary>
        /// Normal ending of a command.
        /// </summary>
        public const string RC_9000 = "9000";

        /// <summary>
        /// File or application not found (the ISD/SD ID is wrong).
        /// </summary>
        public const string _6A82_CODE = "6A82";
    }
}
