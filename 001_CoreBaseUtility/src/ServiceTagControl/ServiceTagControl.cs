namespace CoreBaseUtility.ServiceTagControl
{
    #region

    using System.IO;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Xml;

    using CoreBaseUtility.ServiceTagControl.Classes;
    using CoreBaseUtility.ServiceTagControl.Classes.Facade;

    #endregion

    /// <summary>
    /// Shows the service tag: the application with its modules and certificates, the PC hardware,
    /// the card readers and the dongles, as one XML document read when the control is created.
    /// </summary>
    public class ServiceTagControl : TextBox
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceTagControl"/> class.
        /// </summary>
        public ServiceTagControl()
        {
            this.IsReadOnly = true;
            this.FontFamily = new FontFamily("Consolas");
            this.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            this.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;

            StringWriter text = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true }))
            {
                CreateDocument().Save(writer);
            }

            this.Text = text.ToString();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Builds the service-tag document from the information classes.
        /// </summary>
        /// <returns>
        /// The <see cref="XmlDocument"/>.
        /// </returns>
        public static XmlDocument CreateDocument()
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("ServiceTag");
            document.AppendChild(root);

            ApplicationInformation application = new ApplicationInformation();
            ApplicationInformation.SaveAsXml(new IApplicationInformation[] { application }, root, document);

            // The application's SaveAsXml leaves the certificates out; they get their own section.
            XmlElement licenses = document.CreateElement("LicenseInformation");
            foreach (ILicenseInformation license in application.LicensesInformation)
            {
                LicenseInformation.SaveAsXml(license, licenses, document);
            }

            root.AppendChild(licenses);

            ComputerHardwareInformation.SaveAsXml(new ComputerHardwareInformation(), root, document);
            CardReaderInformation.SaveAsXml(CardReaderInformation.GetAllReaders(), root, document);
            DongleHardwareInformation.SaveAsXml(DongleHardwareInformation.GetAllDongles(), root, document);
            return document;
        }

        #endregion
    }
}
