namespace Example
{
    using System;
    using System.Xml;
    using CoreBaseUtility.ServiceTagControl.Classes;
    using CoreBaseUtility.ServiceTagControl.Classes.Facade;

    public static partial class Program
    {
        /// <summary>
        /// Prints the service-tag XML of this program and its certificates. The PC hardware, card
        /// readers and dongles come from WMI and the registry, which run on Windows only.
        /// </summary>
        static void ShowServiceTag()
        {
            Console.WriteLine("== 001 CoreBaseUtility ==");
            var document = new XmlDocument();
            XmlElement root = document.CreateElement("ServiceTag");
            document.AppendChild(root);
            var application = new ApplicationInformation();
            ApplicationInformation.SaveAsXml(new IApplicationInformation[] { application }, root, document);
            XmlElement licenses = document.CreateElement("LicenseInformation");
            foreach (ILicenseInformation license in application.LicensesInformation)
            {
                LicenseInformation.SaveAsXml(license, licenses, document);
            }

            root.AppendChild(licenses);
            using (XmlWriter writer = XmlWriter.Create(Console.Out, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true }))
            {
                document.Save(writer);
            }

            Console.WriteLine();
        }
    }
}
