namespace CoreBaseUtility.ServiceTagControl.Classes
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Management;
    using System.Xml;

    using CoreBaseUtility.ServiceTagControl.Classes.Facade;

    #endregion

    /// <summary>
    /// The dongle hardware information.
    /// </summary>
    public class DongleHardwareInformation : IDongleInformation, IHardwareInformation
    {
        #region Fields

        /// <summary>
        /// The dongle device id.
        /// </summary>
        private readonly string dongleDeviceId;

        /// <summary>
        /// The dongle details.
        /// </summary>
        private readonly string dongledetails;

        /// <summary>
        /// The dongle name.
        /// </summary>
        private readonly string dongleName;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DongleHardwareInformation"/> class.
        /// </summary>
        /// <param name="dongleName">
        /// The dongle name.
        /// </param>
        /// <param name="dongleDeviceId">
        /// The dongle device id.
        /// </param>
        /// <param name="dongledetails">
        /// The dongle Details.
        /// </param>
        public DongleHardwareInformation(string dongleName, string dongleDeviceId, string dongledetails)
        {
            this.dongleName = dongleName;
            this.dongleDeviceId = dongleDeviceId;
            this.dongledetails = dongledetails;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets DongleName.
        /// </summary>
        public string DongleName
        {
            get
            {
                return this.dongleName;
            }
        }

        /// <summary>
        /// Gets DongleDeviceId.
        /// </summary>
        public string DongleDeviceId
        {
            get
            {
                return this.dongleDeviceId;
            }
        }

        /// <summary>
        /// Gets DongleDetails.
        /// </summary>
        public string DongleDetails
        {
            get
            {
                return this.dongledetails;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The get all dongles.
        /// </summary>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<IDongleInformation> GetAllDongles()
        {
            // The query enumerates USB hubs; every entry except root hubs is reported as a dongle.
            var usbSearcher = new ManagementObjectSearcher(WindowReferencePath.Cimvroot, WindowReferencePath.UsbHubPath);
            ManagementObjectCollection attachedUsbHubs = usbSearcher.Get();
            foreach (ManagementObject usbEntry in attachedUsbHubs)
            {
                // Root hubs are recognised by their device id prefix, which does not depend on
                // the display language or the USB version.
                if (!usbEntry["DeviceID"].ToString().StartsWith("USB\\ROOT_HUB", StringComparison.OrdinalIgnoreCase))
                {
                    // A null DeviceID or Name throws here and stops enumeration partway.
                    string dongleDeviceId = usbEntry["DeviceID"].ToString();
                    string dongleName = usbEntry["Name"].ToString();
                    // Details are "Name , DeviceID"; they are kept in memory but not written to
                    // XML.
                    string dongledetails = usbEntry["Name"] + " , " + usbEntry["DeviceID"];
                    yield return new DongleHardwareInformation(dongleName, dongleDeviceId, dongledetails);
                }
            }
        }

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
        public static void SaveAsXml(IDongleInformation info, XmlElement parent, XmlDocument document)
        {
            // Only name and device id are written, one Dongle element per device.
            XmlElement dongleInformationElement = document.CreateElement("Dongle");
            dongleInformationElement.SetAttribute("DongleName", info.DongleName);
            dongleInformationElement.SetAttribute("DongleDeviceId", info.DongleDeviceId);
            parent.AppendChild(dongleInformationElement);
        }

        /// <summary>
        /// The save as xml.
        /// </summary>
        /// <param name="infos">
        /// The infos.
        /// </param>
        /// <param name="parent">
        /// The parent.
        /// </param>
        /// <param name="document">
        /// The document.
        /// </param>
        public static void SaveAsXml(IEnumerable<IDongleInformation> infos, XmlElement parent, XmlDocument document)
        {
            // Dongle information section
            XmlElement dongleInformationElement = document.CreateElement("DongleInformation");
            // Passing GetAllDongles directly runs the WMI query here.
            foreach (IDongleInformation info in infos)
            {
                SaveAsXml(info, dongleInformationElement, document);
            }

            // The wrapper is appended even when empty, so the section is always present.
            parent.AppendChild(dongleInformationElement);
        }

        #endregion
    }
}
