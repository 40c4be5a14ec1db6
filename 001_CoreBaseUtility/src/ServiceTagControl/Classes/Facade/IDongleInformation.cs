namespace CoreBaseUtility.ServiceTagControl.Classes.Facade
{
    /// <summary>
    /// A USB device (dongle) attached to the PC.
    /// </summary>
    public interface IDongleInformation
    {
        #region Public Properties

        /// <summary>
        /// Gets DongleName.
        /// </summary>
        string DongleName { get; }

        /// <summary>
        /// Gets DongleDeviceId.
        /// </summary>
        string DongleDeviceId { get; }

        #endregion
    }
}
