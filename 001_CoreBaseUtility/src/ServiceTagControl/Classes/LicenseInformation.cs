namespace CoreBaseUtility.ServiceTagControl.Classes
{
    #region

    using System;
    using System.Xml;

    using CoreBaseUtility.ServiceTagControl.Classes.Facade;

    #endregion

    /// <summary>
    /// The license information.
    /// </summary>
    public class LicenseInformation : ILicenseInformation
    {
        #region Fields

        /// <summary>
        /// The issuerinformation.
        /// </summary>
        private readonly string issuerInfo;

        /// <summary>
        /// The notafter.
        /// </summary>
        private readonly DateTime notAfter;

        /// <summary>
        /// The notbefore.
        /// </summary>
        private readonly DateTime notBefore;

        /// <summary>
        /// The subject info.
        /// </summary>
        private readonly string subjectInfo;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseInformation"/> class.
        /// </summary>
        /// <param name="subject">
        /// The subject.
        /// </param>
        /// <param name="issuer">
        /// The issuer.
        /// </param>
        /// <param name="before">
        /// The before.
        /// </param>
        /// <param name="after">
        /// The after.
        /// </param>
        public LicenseInformation(string subject, string issuer, DateTime before, DateTime after)
        {
            // Values are stored as given; no check is made that before precedes after or that
            // strings are non-null.
            this.subjectInfo = subject;
            this.issuerInfo = issuer;
            this.notBefore = before;
            this.notAfter = after;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets Subject.
        /// </summary>
        public string Subject
        {
            get
            {
                return this.subjectInfo;
            }
        }

        /// <summary>
        /// Gets Issuer.
        /// </summary>
        public string Issuer
        {
            get
            {
                return this.issuerInfo;
            }
        }

        /// <summary>
        /// Gets NotAfter.
        /// </summary>
        public DateTime NotAfter
        {
            get
            {
                return this.notAfter;
            }
        }

        /// <summary>
        /// Gets NotBefore.
        /// </summary>
        public DateTime NotBefore
        {
            get
            {
                return this.notBefore;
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
        public static void SaveAsXml(ILicenseInformation info, XmlElement parent, XmlDocument document)
        {
            XmlElement licenseInformationElement = document.CreateElement("License");
            licenseInformationElement.SetAttribute("Subject", info.Subject);
            licenseInformationElement.SetAttribute("Issuer", info.Issuer);
            // DateTime.ToString() uses the current culture, so the text differs between machines
            // and is not round-trip parseable across cultures.
            licenseInformationElement.SetAttribute("NotAfter", info.NotAfter.ToString());
            licenseInformationElement.SetAttribute("NotBefore", info.NotBefore.ToString());
            parent.AppendChild(licenseInformationElement);
        }

        #endregion
    }
}
