namespace CoreBaseUtility.ServiceTagControl.Classes.Facade
{
    /// <summary>
    /// A smart-card reader attached to the PC.
    /// </summary>
    public interface ICardReader
    {
        #region Public Properties

        /// <summary>
        /// Gets CardReaderName.
        /// </summary>
        string CardReaderName { get; }

        /// <summary>
        /// Gets CardReaderDeviceId.
        /// </summary>
        string CardReaderDeviceId { get; }

        #endregion
    }
}
