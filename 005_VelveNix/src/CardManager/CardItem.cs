using VelveNix.Common;
using VelveNix.Enums;
using VelveNix.ViewModel.Base;
using System;

namespace VelveNix.CardManager
{
    /// <summary>
    /// Data object to hold all Card item information, getter and setters of all card items.
    /// </summary>
    public class CardItem : BaseViewModel
    {
        /// <summary>
        /// Constructor for the custom card item, this would be called when we need to show the custom information from the the available parameters.
        /// </summary>
        /// <param name="aid">The AID of the item</param>
        /// <param name="status">The life cycle state of the item</param>
        public CardItem(string aid, string status, CardItemType type)
        {
            // Status text is stored as given, not decoded; Privilege is not set here.
            this.AID = aid;
            this.Status = status;
            this.Type = type;
        }

        /// <summary>
        /// Constructor for the simple level
        /// </summary>
        /// <param name="content">The response content from which the item is read</param>
        /// <param name="index">The index from which the data is to be kept</param>
        public CardItem(byte[] content, int index ,CardItemType type)
        {
            // Layout at index: AID length byte, the AID, the life-cycle byte, then the privilege
            // byte. E.g. 05 A0 00 00 00 01 07 80 at index 0 gives a 5-byte AID, state 07 and
            // privilege 80.
            byte[] tempArray = new byte[content[index]];
            Array.Copy(content, index + 1, tempArray, 0, content[index]);
            this.AID = HexStringConverter.FromByteArray(tempArray, HexStringConverter.HexSeparator.Space);
            this.Privilege = HexStringConverter.FromByte(content[index + content[index] + 2]);
            // A privilege whose first binary digit is 1, such as 80, turns the item into a
            // security domain unless it was read as the card manager.
            if (HexStringConverter.HexStringToBinary(this.Privilege).Substring(0, 1) == "1" && type !=  CardItemType.CardManager)
                type = CardItemType.SecurityDomain;
            this.Type = type;
            // Type must be settled before this call, since the state byte is decoded per type.
            this.SetStatus(content[content[index] + 1 + index]);
        }

        /// <summary>
        /// This method would return the string converted for the specified application life cycle
        /// </summary>
        /// <param name="status">The Life Cycle Status</param>
        private void SetStatus(byte status)
        {
            // States not matched below stay "Unknown".
            this.Status = "Unknown";
            if (this.Type == CardItemType.CardManager)
            {
                switch (status)
                {
                    case 0x01:
                        this.Status = "OP Ready";
                        break;

                    case 0x07:
                        this.Status = "Initialized";
                        break;

                    case 0x0f:
                        this.Status = "Secured";
                        break;

                    case 0x7f:
                        this.Status = "Card locked";
                        break;

                    case 0xff:
                        this.Status = "Terminated";
                        break;
                }
            }
            else if (this.Type == CardItemType.Package)
            {
                // Packages decode only 01; every other state stays "Unknown".
                if (status == 1)
                    this.Status = "Loaded";
            }
            else if (this.Type == CardItemType.Applet)
            {
                // 03 is tested first. Selectable needs bits 0 to 2 set and bit 7 clear (07, 0F,
                // 7F). Locked needs bit 7 and bits 0 to 1 set (83, 87).
                if (status == 0x03)
                    this.Status = "Installed";
                else if ((status & 0x87) == 7)
                    this.Status = "Selectable";
                else if ((status & 0x83) == 0x83)
                    this.Status = "Locked";
            }
            else if (this.Type == CardItemType.SecurityDomain)
            {
                // Security domains match 03, 07 and 0F exactly. Locked ignores bits 2 and 3, so
                // 83, 87 and 8F all match.
                if (status == 0x03)
                    this.Status = "Installed";
                else if (status == 7)
                    this.Status = "Selectable";
                else if (status == 15)
                    this.Status = "Personalized";
                else if ((status & 243) == 131)
                    this.Status = "Locked";
            }
        }

        public string TypeName()
        {
            // Display name for the type; any other type gives an empty string.
            switch (this.Type)
            {
                case CardItemType.CardManager: return "Issuer Security Domain";
                case CardItemType.SecurityDomain: return "Security Domain";
                case CardItemType.Package: return "Package";
                case CardItemType.Applet: return "Applet";
                default: return string.Empty;
            }
        }

        #region Public Variables

        private bool m_isItemChecked;
        /// <summary>
        /// This holds whether the item has been checked or not.
        /// </summary>
        public bool IsItemChecked
        {
            get { return this.m_isItemChecked; }
            set
            {
                // Raises the change notice on every set, even when the value is unchanged.
                this.m_isItemChecked = value;
                this.OnPropertyChanged("IsItemChecked");
            }
        }

        private string m_status;
        /// <summary>
        /// This would hold the status of the card item
        /// </summary>
        public string Status
        {
            get { return this.m_status; }
            set
            {
                this.m_status = value;
                this.OnPropertyChanged("Status");
            }
        }

        private string m_aid;
        /// <summary>
        /// This would hold the AID of the package, module or instance.
        /// </summary>
        public string AID
        {
            get { return this.m_aid; }
            set
            {
                this.m_aid = value;
                this.OnPropertyChanged("AID");
            }
        }

        private CardItem m_parentItem;
        /// <summary>
        /// This would hold the reference to the parent card item
        /// </summary>
        public CardItem ParentItem
        {
            get { return this.m_parentItem; }
            set
            {
                this.m_parentItem = value;
                this.OnPropertyChanged("ParentItem");
            }
        }

        private CardItemType m_type;
        /// <summary>
        /// This would hold the type of the card item
        /// </summary>
        public CardItemType Type
        {
            get { return this.m_type; }
            set
            {
                this.m_type = value;
                this.OnPropertyChanged("Type");
            }
        }

        private string m_privilege;
        /// <summary>
        /// This would hold the privilege byte of the card item
        /// </summary>
        public string Privilege
        {
            get { return m_privilege; }
            set { SetProperty(ref m_privilege, value);}
        }

        private string m_fileversion;
        /// <summary>
        /// This would hold the File Version byte of the application.
        /// </summary>
        public string FileVersion
        {
            get { return m_fileversion; }
            set { SetProperty(ref m_fileversion, value);}
        }

        private string m_installedApplicationsCount;
        /// <summary>
        /// This would hold the total no. of instance installed
        /// </summary>
        public string InstalledApplicationsCount
        {
            get { return m_installedApplicationsCount; }
            set { SetProperty(ref m_installedApplicationsCount, value); }
        }

        private string m_freeNonVolatileMemory;
        /// <summary>
        /// This would hold the free amount of NVM on your card
        /// </summary>
        public string FreeNonVolatileMemory
        {
            get { return m_freeNonVolatileMemory; }
            set { SetProperty(ref m_freeNonVolatileMemory, value); }
        }

        private string m_freeVolatileMemory;
        /// <summary>
        /// This would hold the free amount of RAM on your card
        /// </summary>
        public string FreeVolatileMemory
        {
            get { return m_freeVolatileMemory; }
            set { SetProperty(ref m_freeVolatileMemory, value); }
        }

        private string m_menuParameters;

        public string MenuParameters
        {
            get { return m_menuParameters; }
            set { SetProperty(ref m_menuParameters, value); }
        }
        #endregion
    }
}
