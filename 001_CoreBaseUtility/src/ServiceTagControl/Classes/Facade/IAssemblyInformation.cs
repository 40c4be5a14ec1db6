namespace CoreBaseUtility.ServiceTagControl.Classes.Facade
{
    #region

    using System.Collections.Generic;

    #endregion

    /// <summary>
    /// The entry assembly and the assemblies it references.
    /// </summary>
    public interface IAssemblyInformation
    {
        #region Public Properties

        /// <summary>
        /// Gets AssemblyName.
        /// </summary>
        string AssemblyName { get; }

        /// <summary>
        /// Gets AssemblyVersion.
        /// </summary>
        string AssemblyVersion { get; }

        /// <summary>
        /// Gets ReferenceAssemblyInformation.
        /// </summary>
        ICollection<IModuleInformation> ReferenceAssemblyInformation { get; }

        #endregion
    }
}
