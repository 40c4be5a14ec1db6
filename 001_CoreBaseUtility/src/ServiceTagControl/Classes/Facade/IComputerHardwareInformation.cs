namespace CoreBaseUtility.ServiceTagControl.Classes.Facade
{
    /// <summary>
    /// The PC's processor and memory.
    /// </summary>
    public interface IComputerHardwareInformation
    {
        #region Public Properties

        /// <summary>
        /// Gets CpuDetails.
        /// </summary>
        string CpuDetails { get; }

        /// <summary>
        /// Gets Memory.
        /// </summary>
        string Memory { get; }

        /// <summary>
        /// Gets AvailableMemory.
        /// </summary>
        string AvailableMemory { get; }

        #endregion
    }
}
