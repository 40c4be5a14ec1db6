namespace CoreBaseUtility.ServiceTagControl.Classes
{
    #region

    using System.Collections.Generic;
    using System.Management;
    using System.Xml;

    using CoreBaseUtility.ServiceTagControl.Classes.Facade;

    #endregion

    /// <summary>
    /// The card reader information.
    /// </summary>
    public class CardReaderInformation : ICardReader, IHardwareInformation
    {
        #region Fields

        /// <summary>
        /// The card reader device id.
        /// </summary>
        private readonly string cardReaderDeviceId;

        /// <summary>
        /// The card reader details.
        /// </summary>
        private readonly string cardReaderDetails;

        /// <summary>
        /// The card reader name.
        /// </summary>
        private readonly string cardReaderName;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CardReaderInformation"/> class.
        /// </summary>
        /// <param name="cardReaderName">
        /// The card reader name.
        /// </param>
        /// <param name="cardReaderDeviceId">
        /// The card reader device id.
        /// </param>
        /// <param name="cardReaderDetails">
        /// The card reader Details.
        /// </param>
        public CardReaderInformation(string cardReaderName, string cardReaderDeviceId, string cardReaderDetails)
        {
            this.cardReaderName = cardReaderName;
            this.cardReaderDeviceId = cardReaderDeviceId;
            this.cardReaderDetails = cardReaderDetails;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets CardReaderName.
        /// </summary>
        public string CardReaderName
        {
            get
            {
                return this.cardReaderName;
            }
        }

        /// <summary>
        /// Gets CardReaderDeviceId.
        /// </summary>
        public string CardReaderDeviceId
        {
            get
            {
                return this.cardReaderDeviceId;
            }
        }

        /// <summary>
        /// Gets CardReaderDetails.
        /// </summary>
        public string CardReaderDetails
        {
            get
            {
                return this.cardReaderDetails;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The get all card readers.
        /// </summary>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<ICardReader> GetAllReaders()
        {
            // Both the namespace and the query come from shared path constants, so the set of
            // devices reported depends on those values.
            var searcher = new ManagementObjectSearcher(WindowReferencePath.Cimvroot, WindowReferencePath.CardReaderPath);
            ManagementObjectCollection collection = searcher.Get();
            // The search runs when the collection is enumerated, and because this method yields,
            // no query happens until the caller iterates.
            foreach (ManagementObject mo in collection)
            {
                // A device without a DeviceID or Name makes ToString throw here and ends the
                // enumeration.
                string cardReaderDeviceId = mo["DeviceID"].ToString();
                string cardReaderName = mo["Name"].ToString();
                // Details are "Name , DeviceID", for example "Reader A , USB\\VID_1". They are
                // kept in memory but not written to XML.
                string cardReaderDetails = mo["Name"] + " , " + mo["DeviceID"];
                yield return new CardReaderInformation(cardReaderName, cardReaderDeviceId, cardReaderDetails);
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
        public static void SaveAsXml(ICardReader info, XmlElement parent, XmlDocument document)
        {
            // Only name and device id become attributes; one CardReader element is written per
            // reader.
            XmlElement cardReaderInformationElement = document.CreateElement("CardReader");
            cardReaderInformationElement.SetAttribute("CardReaderName", info.CardReaderName);
            cardReaderInformationElement.SetAttribute("CardReaderDeviceId", info.CardReaderDeviceId);
            parent.AppendChild(cardReaderInformationElement);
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
        public static void SaveAsXml(IEnumerable<ICardReader> infos, XmlElement parent, XmlDocument document)
        {
            // The wrapper element is always appended, so with no readers it appears empty rather
            // than missing.
            XmlElement cardReaderInformationElement = document.CreateElement("CardReaderInformation");
            foreach (ICardReader info in infos)
            {
                // Iterating here is what runs the WMI query when a lazy sequence from
                // GetAllReaders is passed in.
                SaveAsXml(info, cardReaderInformationElement, document);
            }

            parent.AppendChild(cardReaderInformationElement);
        }

        #endregion
    }
}
