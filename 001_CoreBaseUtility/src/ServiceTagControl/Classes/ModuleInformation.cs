namespace CoreBaseUtility.ServiceTagControl.Classes
{
    #region

    using System.Xml;

    using CoreBaseUtility.ServiceTagControl.Classes.Facade;

    #endregion

    /// <summary>
    /// The module information.
    /// </summary>
    public class ModuleInformation : IModuleInformation
    {
        #region Fields

        /// <summary>
        /// The module name.
        /// </summary>
        private readonly string name;

        /// <summary>
        /// The module version.
        /// </summary>
        private readonly string version;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ModuleInformation"/> class.
        /// </summary>
        /// <param name="name">
        /// The module name.
        /// </param>
        /// <param name="version">
        /// The module version.
        /// </param>
        public ModuleInformation(string name, string version)
        {
            this.name = name;
            this.version = version;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets Name.
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
        }

        /// <summary>
        /// Gets Version.
        /// </summary>
        public string Version
        {
            get
            {
                return this.version;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The save as xml.
        /// </summary>
        /// <param name="info">
        /// The info.
        /// </param>
        /// <param name="parent">
        /// The parent.
        /// </param>
        /// <param name="document">
        /// The document.
        /// </param>
        public static void SaveAsXml(IModuleInformation info, XmlElement parent, XmlDocument document)
        {
            XmlElement moduleInformationElement = document.CreateElement("Module");
            moduleInformationElement.SetAttribute("Name", info.Name);
            moduleInformationElement.SetAttribute("Version", info.Version);
            parent.AppendChild(moduleInformationElement);
        }

        #endregion
    }
}
