namespace CoreBaseUtility.ServiceTagControl.Classes.Facade
{
    /// <summary>
    /// A module (assembly or library) by name and version.
    /// </summary>
    public interface IModuleInformation
    {
        #region Public Properties

        /// <summary>
        /// Gets Name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets Version.
        /// </summary>
        string Version { get; }

        #endregion
    }
}
