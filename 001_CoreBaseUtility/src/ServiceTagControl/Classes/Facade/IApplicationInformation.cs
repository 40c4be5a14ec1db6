namespace CoreBaseUtility.ServiceTagControl.Classes.Facade
{
    #region

    using System.Collections.Generic;

    #endregion

    /// <summary>
    /// The running application: name, version, start folder, modules and certificates.
    /// </summary>
    public interface IApplicationInformation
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

        /// <summary>
        /// Gets StartupPath.
        /// </summary>
        string StartupPath { get; }

        /// <summary>
        /// Gets LicensesInformation.
        /// </summary>
        IEnumerable<ILicenseInformation> LicensesInformation { get; }

        /// <summary>
        /// Gets ModuleInformation.
        /// </summary>
        IEnumerable<IModuleInformation> ModuleInformation { get; }

        /// <summary>
        /// Gets AdditionalModuleInformation.
        /// </summary>
        IEnumerable<IModuleInformation> AdditionalModuleInformation { get; }

        #endregion
    }
}
