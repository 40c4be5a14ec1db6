/*
 * Collects a one-time description of the machine when constructed: the processor name from the
 * registry, total physical memory from WMI Win32_ComputerSystem, and free physical memory from WMI
 * Win32_OperatingSystem. Each value is stored as a display string and never refreshed. SaveAsXml
 * writes these three strings as attributes of a ComputerHardware element under a given parent.
 */
namespace CoreBaseUtility.ServiceTagControl.Classes
{
    #region

    using System;
    using System.Management;
    using System.Xml;

    using CoreBaseUtility.ServiceTagControl.Classes.Facade;

    using Microsoft.Win32;

    #endregion

    /// <summary>
    /// The computer hardware information.
    /// </summary>
    public class ComputerHardwareInformation : IComputerHardwareInformation, IHardwareInformation
    {
        #region Fields

        /// <summary>
        /// The availablememory.
        /// </summary>
        private readonly string availablememory;

        /// <summary>
        /// The cpudetails.
        /// </summary>
        private readonly string cpudetails;

        /// <summary>
        /// The memory.
        /// </summary>
        private readonly string memory;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ComputerHardwareInformation"/> class.
        /// </summary>
        public ComputerHardwareInformation()
        {
            // All three lookups run synchronously inside the constructor, so creating an instance
            // waits on the registry and WMI. Any exception they throw comes out of the
            // constructor.
            this.cpudetails = this.GetProcessorName();
            this.memory = this.GetMemorySize();
            this.availablememory = this.GetAvailableMemory();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets CpuDetails.
        /// </summary>
        public string CpuDetails
        {
            get
            {
                return this.cpudetails;
            }
        }

        /// <summary>
        /// Gets Memory.
        /// </summary>
        public string Memory
        {
            get
            {
                return this.memory;
            }
        }

        /// <summary>
        /// Gets AvailableMemory.
        /// </summary>
        public string AvailableMemory
        {
            get
            {
                return this.availablememory;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The get processor name.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        private string GetProcessorName()
        {
            string processorName = string.Empty;
            RegistryKey mlocalmachine = Registry.LocalMachine;
            string mprocessorkeypath = WindowReferencePath.ProcessorKeyPath;
            // The key is opened read-only. If it does not exist, the processor name stays an empty
            // string.
            RegistryKey processorKey = mlocalmachine.OpenSubKey(mprocessorkeypath, false);
            if (processorKey != null)
            {
                // GetValue returns null when the value name is absent, so the result can be null
                // rather than empty.
                processorName = (string)processorKey.GetValue("ProcessorNameString");
                processorKey.Close();
            }

            mlocalmachine.Close();

            return processorName;
        }

        /// <summary>
        /// The get memory size.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        private string GetMemorySize()
        {
            var wmilocalComputerObjectquerycmd = new WqlObjectQuery("SELECT TotalPhysicalMemory FROM Win32_ComputerSystem");
            var session = new ManagementObjectSearcher(wmilocalComputerObjectquerycmd);
            // Only one object is taken from the query result. When none is returned, the method
            // gives an empty string.
            var mo = LinqExtentions.FirstOrDefault(session.Get()) as ManagementBaseObject;
            if (mo != null)
            {
                // TotalPhysicalMemory is in bytes, and dividing by 1073741824 (2^30) gives
                // gigabytes rounded to two decimals. For example, 16,000,000,000 bytes gives
                // 14.901… and is written as "14.9 GB (Usable)", using the current culture's
                // decimal separator.
                return Convert.ToString(Math.Round(Convert.ToDouble(mo.Properties["TotalPhysicalMemory"].Value) / 1073741824.0, 2)) + " GB (Usable)";
            }

            return string.Empty;
        }

        /// <summary>
        /// The get available memory.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        private string GetAvailableMemory()
        {
            var wmilocalComputerObjectquery = new WqlObjectQuery("SELECT FreePhysicalMemory FROM Win32_OperatingSystem");
            var session = new ManagementObjectSearcher(wmilocalComputerObjectquery);
            string availableMemory = string.Empty;
            var mo = LinqExtentions.FirstOrDefault(session.Get()) as ManagementBaseObject;
            if (mo != null)
            {
                double mValue = Convert.ToDouble(mo.Properties["FreePhysicalMemory"].Value);
                // FreePhysicalMemory is reported in kilobytes, and multiplying by 1024^-2 converts
                // it to gigabytes. For example, 4,194,304 KB becomes "4.00 GB"; the decimal
                // separator follows the current culture.
                availableMemory = (mValue * Math.Pow(1024, -2)).ToString(".00") + " GB";
            }

            return availableMemory;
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
        public static void SaveAsXml(ComputerHardwareInformation info, XmlElement parent, XmlDocument document)
        {
            // The element is created and appended even when info is null, so the output always
            // contains a ComputerHardware element, with no attributes in that case.
            XmlElement computerInformationElement = document.CreateElement("ComputerHardware");
            if (info != null)
            {
                computerInformationElement.SetAttribute("CpuDetails", info.CpuDetails);
                computerInformationElement.SetAttribute("Memory", info.Memory);
                computerInformationElement.SetAttribute("AvailableMemory", info.AvailableMemory);
            }

            // The parent must belong to the same document that created the element, or AppendChild
            // throws.
            parent.AppendChild(computerInformationElement);
        }

        #endregion
    }
}
