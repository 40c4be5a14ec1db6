namespace CoreBaseUtility.ServiceTagControl.Classes
{
    /// <summary>
    /// The WMI scope and queries, and the registry key, that the hardware information is read from.
    /// </summary>
    public static class WindowReferencePath
    {
        #region Constants

        /// <summary>
        /// The WMI namespace of the Win32 classes.
        /// </summary>
        public const string Cimvroot = @"root\CIMV2";

        /// <summary>
        /// The devices of the SmartCardReader setup class.
        /// </summary>
        public const string CardReaderPath = "SELECT DeviceID, Name FROM Win32_PnPEntity WHERE ClassGuid = '{50DD5230-BA8A-11D1-BF5D-0000F805F530}'";

        /// <summary>
        /// The USB hubs and the devices attached to them.
        /// </summary>
        public const string UsbHubPath = "SELECT DeviceID, Name FROM Win32_USBHub";

        /// <summary>
        /// The registry key (under HKEY_LOCAL_MACHINE) holding ProcessorNameString of the first processor.
        /// </summary>
        public const string ProcessorKeyPath = @"HARDWARE\DESCRIPTION\System\CentralProcessor\0";

        #endregion
    }
}
