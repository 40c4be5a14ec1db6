/*
 * Builds a snapshot of the entry assembly's name and version, plus the name and version of each
 * assembly it references that can be loaded. All of this runs once, in the constructor; the
 * properties only return the stored results. Each referenced assembly is loaded into the current
 * application domain so that its name can be read.
 */
namespace CoreBaseUtility.ServiceTagControl.Classes
{
    #region

    using System.Collections.Generic;
    using System.Reflection;

    using CoreBaseUtility.ServiceTagControl.Classes.Facade;

    #endregion

    /// <summary>
    /// The assembly information.
    /// </summary>
    public class AssemblyInformation : IAssemblyInformation
    {
        #region Fields

        /// <summary>
        /// The assemblyname.
        /// </summary>
        private string assemblyname;

        /// <summary>
        /// The assemblyversion.
        /// </summary>
        private string assemblyversion;

        /// <summary>
        /// The _refernce assembly.
        /// </summary>
        private readonly List<IModuleInformation> refernceAssembly;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AssemblyInformation"/> class.
        /// </summary>
        public AssemblyInformation()
        {
            // The list must exist before AssemblyInformationDetail runs, because that method adds
            // to it; reversing these two lines would throw a NullReferenceException.
            this.refernceAssembly = new List<IModuleInformation>();
            this.AssemblyInformationDetail();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets AssemblyName.
        /// </summary>
        public string AssemblyName
        {
            get
            {
                return this.assemblyname;
            }
        }

        /// <summary>
        /// Gets AssemblyVersion.
        /// </summary>
        public string AssemblyVersion
        {
            get
            {
                return this.assemblyversion;
            }
        }

        /// <summary>
        /// Gets ReferenceAssemblyInformation.
        /// </summary>
        public ICollection<IModuleInformation> ReferenceAssemblyInformation
        {
            // Returns the internal list itself, not a copy.
            get
            {
                return this.refernceAssembly;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The assembly information detail.
        /// </summary>
        private void AssemblyInformationDetail()
        {
            // Assembly Details
            this.assemblyname = Assembly.GetEntryAssembly().GetName().Name;
            this.assemblyversion = Assembly.GetEntryAssembly().GetName().Version.ToString();

            // Only assemblies recorded as references in the entry assembly's metadata are listed,
            // not those loaded later by reflection.
            AssemblyName[] referencedAssemblies = Assembly.GetEntryAssembly().GetReferencedAssemblies();
            foreach (AssemblyName referencedAssembly in referencedAssemblies)
            {
                Assembly someClassInReferencedAssembly;
                try
                {
                    someClassInReferencedAssembly = Assembly.Load(referencedAssembly);
                }
                catch
                {
                    // Any load failure skips that reference, so the collection can hold fewer
                    // entries than there are references.
                    continue;
                }

                // The name and version come from the assembly that was actually loaded, so binding
                // can make the version differ from the one in the reference.
                string moduleName = someClassInReferencedAssembly.GetName().Name;
                string moduleVersion = someClassInReferencedAssembly.GetName().Version.ToString();
                this.refernceAssembly.Add(new ModuleInformation(moduleName, moduleVersion));
            }
        }

        #endregion
    }
}
