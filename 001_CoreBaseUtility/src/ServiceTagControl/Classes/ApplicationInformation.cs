/*
 * Builds a snapshot of the running application when it is constructed: the assembly name and
 * version, the reference list from the assembly information, the DLLs found beside the executable,
 * and the certificates in the current user's personal store. The constructor calls
 * SolutionInformation, which sets name and version and then calls Moduleinfo. Moduleinfo takes the
 * reference list first and then fills the additional modules and the licences. The static
 * SaveAsXml overloads write one or many snapshots into an XmlDocument.
 */
namespace CoreBaseUtility.ServiceTagControl.Classes
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;
    using System.Xml;

    using CoreBaseUtility.ServiceTagControl.Classes.Facade;

    public class ApplicationInformation : IApplicationInformation
    {
        #region Constructor

        public ApplicationInformation()
        {
            // All three lists must exist before SolutionInformation runs, because the steps it
            // chains into add to them. The modules list created here is then replaced in
            // Moduleinfo.
            this.modules = new List<IModuleInformation>();
            this.additionalModules = new List<IModuleInformation>();
            this.licencesInformation = new List<ILicenseInformation>();

            // The field initializer for assemblyInformation has already run by this point, so the
            // chain can read from it.
            this.SolutionInformation();
            this.startupPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
        }
        #endregion

        #region Fields
        /// <summary>
        /// This is the only source for name, version and the referenced modules.
        /// </summary>
        private readonly IAssemblyInformation assemblyInformation = new AssemblyInformation();

        private string name;

        private string version;

        private readonly List<ILicenseInformation> licencesInformation;

        /// <summary>
        /// This list is not readonly because Moduleinfo swaps in the list returned by
        /// assemblyInformation.
        /// </summary>
        private List<IModuleInformation> modules;

        private List<IModuleInformation> additionalModules;

        private readonly string startupPath;
        #endregion

        #region Properties
        public string Name
        {
            get
            {
                return this.name;
            }
        }


        public string Version
        {
            get
            {
                return this.version;
            }
        }


        public IEnumerable<ILicenseInformation> LicensesInformation
        {
            get
            {
                return this.licencesInformation;
            }
        }


        public IEnumerable<IModuleInformation> ModuleInformation
        {
            get
            {
                return this.modules;
            }
        }


        public IEnumerable<IModuleInformation> AdditionalModuleInformation
        {
            get
            {
                return this.additionalModules;
            }
        }


        public string StartupPath
        {
            get
            {
                return this.startupPath;
            }
        }
        #endregion

        #region Methods
        private void SolutionInformation()
        {

            this.name = this.assemblyInformation.AssemblyName;
            this.version = this.assemblyInformation.AssemblyVersion;
            this.Moduleinfo();
        }

        private void Moduleinfo()
        {

            // The cast throws InvalidCastException unless the returned object really is a
            // List<IModuleInformation>. The list must be set before AdditionalModuleInfo runs,
            // because that step skips any DLL whose name is already in it.
            this.modules = (List<IModuleInformation>)this.assemblyInformation.ReferenceAssemblyInformation;
            this.AdditionalModuleInfo();
            this.CertificateInfo();
        }

        private void AdditionalModuleInfo()
        {
            string path = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            if (path != null)
            {
                // Only the top directory is scanned, not subfolders. ToLower makes the extension
                // test ignore case, so both "A.DLL" and "a.dll" match.
                IEnumerable<string> dllFile = Directory.EnumerateFiles(path).Where(s => s.ToLower().EndsWith(".dll"));
                foreach (string file in dllFile)
                {
                    FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(file);
                    string moduleName = Path.GetFileNameWithoutExtension(file);
                    if (moduleName != null)
                    {
                        ModuleInformation additional = new ModuleInformation(
                            moduleName,
                            versionInfo.FileMajorPart + "." +
                            versionInfo.FileMinorPart + "." +
                                           versionInfo.FileBuildPart + "." +
                                           versionInfo.FilePrivatePart);

                        // A DLL is added only if no referenced module and no earlier additional
                        // module has the same name. The match is case-sensitive, so "Foo" in
                        // modules skips Foo.dll but not foo.dll.
                        if (this.modules.All(module => module.Name != additional.Name)
                            && this.additionalModules.All(module => module.Name != additional.Name))
                            this.additionalModules.Add(additional);
                    }
                }
            }
        }

        private void CertificateInfo()
        {
            // StoreName.My with the default location is the current user's personal store. Every
            // certificate in it is recorded, with no filtering.
            X509Store store = new X509Store(StoreName.My);
            store.Open(OpenFlags.ReadOnly);
            foreach (X509Certificate2 certificate in store.Certificates)
            {
                string issuer = certificate.Issuer;
                string subject = certificate.Subject;
                DateTime notBefore = certificate.NotBefore;
                DateTime notAfter = certificate.NotAfter;

                this.licencesInformation.Add(new LicenseInformation(subject, issuer, notBefore, notAfter));
            }

            store.Close();
        }

        /// <summary>
        /// Appends two sibling elements to parent: "Application", with attributes and one child per
        /// referenced module, and then "AdditionalReferences". If info is null, both elements are
        /// still appended, but empty.
        /// </summary>
        public static void SaveAsXml(IApplicationInformation info, XmlElement parent, XmlDocument document)
        {
            XmlElement element = document.CreateElement("Application");
            if (info != null)
            {
                element.SetAttribute("Name", info.Name);
                element.SetAttribute("Version", info.Version);
                element.SetAttribute("StartupPath", info.StartupPath);
                foreach (IModuleInformation module in info.ModuleInformation)
                {
                    global::CoreBaseUtility.ServiceTagControl.Classes.ModuleInformation.SaveAsXml(module, element, document);
                }
            }

            parent.AppendChild(element);
            element = document.CreateElement("AdditionalReferences");
            if (info != null)
            {
                foreach (IModuleInformation module in info.AdditionalModuleInformation)
                {
                    global::CoreBaseUtility.ServiceTagControl.Classes.ModuleInformation.SaveAsXml(module, element, document);
                }
            }

            parent.AppendChild(element);
        }

        /// <summary>
        /// Each snapshot adds its own Application and AdditionalReferences pair under a single
        /// "ApplicationInformations" element. If infos is null, that element is appended empty.
        /// </summary>
        public static void SaveAsXml(IEnumerable<IApplicationInformation> infos, XmlElement parent, XmlDocument document)
        {
            XmlElement element = document.CreateElement("ApplicationInformations");

            if (infos != null)
            {
                foreach (var info in infos)
                {
                    SaveAsXml(info, element, document);
                }
            }

            parent.AppendChild(element);

        }
        #endregion
    }
}
