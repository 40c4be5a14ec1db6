#region NameSpaces
using VelveNix.Common.Controls;
using VelveNix.Enums;
using VelveNix.SecurityProtocolManager.SCP81SupportedClasses;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

#endregion NameSpaces

namespace VelveNix.Models.Configurations
{
    /// <summary>
    /// Holds a snapshot of the SCP81 dialog so it can be saved with a configuration and read back.
    /// The parameterless constructor leaves every property at its default: null for strings and the
    /// collection, zero for ints, and the zero value for enums.
    /// </summary>
    [Serializable]
    public class SCP81 : INotifyPropertyChanged
    {
        #region Declaration
        /// <summary>
        /// Reference to SecureChannel81DialogViewModel used for Callback Function
        /// </summary>
        [NonSerialized]
        private SecureChannel81DialogViewModel secureChannel81DialogViewModel;

        #endregion Declaration

        #region Implementation
        #region Constructor
        /// <summary>
        /// Default Construtor - Used for SerializableCurrentConfiguration
        /// </summary>
        public SCP81() { }

        /// <summary>
        /// Cappturing the data for Rereading
        /// </summary>
        /// <param name="name"></param>
        /// <param name="secureChannel81DialogViewModel"></param>
        public SCP81(string name, SecureChannel81DialogViewModel secureChannel81DialogViewModel)
        {
            // The dialog view model and its SCP80VM must both be non-null, or the first SCP80VM
            // read below throws. Values are read once here, so later edits in the dialog need a
            // new instance to be captured.
            this.Name = name;
            this.secureChannel81DialogViewModel = secureChannel81DialogViewModel;
            // From here through CommandDataFormat the values come from the nested SCP80 view
            // model. Keep this list in step with the SCP80 class constructor so both snapshots
            // record the same fields.
            this.CounterMode = secureChannel81DialogViewModel.SCP80VM.CounterMode;
            this.PORStatus = secureChannel81DialogViewModel.SCP80VM.PORStatus;
            this.PORSecurity = secureChannel81DialogViewModel.SCP80VM.PORSecurity;
            this.PORResponseMessageTypeDeliver = secureChannel81DialogViewModel.SCP80VM.PORResponseMessageTypeDeliver;
            this.PORResponseMessageType = secureChannel81DialogViewModel.SCP80VM.PORResponseMessageType;
            this.CipherMode = secureChannel81DialogViewModel.SCP80VM.CipherMode;
            this.KICAlgoMode = secureChannel81DialogViewModel.SCP80VM.KICAlgoMode;
            this.KICAlgoKeyIndex = secureChannel81DialogViewModel.SCP80VM.KICAlgoKeyIndex;
            this.IntegrityMode = secureChannel81DialogViewModel.SCP80VM.IntegrityMode;
            this.KIDAlgoMode = secureChannel81DialogViewModel.SCP80VM.KIDAlgoMode;
            this.KIDAlgokeyIndex = secureChannel81DialogViewModel.SCP80VM.KIDAlgokeyIndex;
            this.MACLengthMode = secureChannel81DialogViewModel.SCP80VM.MACLengthMode;
            this.CRCMode = secureChannel81DialogViewModel.SCP80VM.CRCMode;
            this.KeyLengthKIC = secureChannel81DialogViewModel.SCP80VM.KeyLengthKIC;
            this.KeyLengthKID = secureChannel81DialogViewModel.SCP80VM.KeyLengthKID;
            this.KeyKIC = secureChannel81DialogViewModel.SCP80VM.KeyKIC;
            this.KeyKID = secureChannel81DialogViewModel.SCP80VM.KeyKID;
            this.TAR = secureChannel81DialogViewModel.SCP80VM.TAR;
            this.TxtKICLength = secureChannel81DialogViewModel.SCP80VM.TxtKICLength;
            this.TxtKIDLength = secureChannel81DialogViewModel.SCP80VM.TxtKIDLength;
            this.SPI = secureChannel81DialogViewModel.SCP80VM.SPI;
            this.KIC = secureChannel81DialogViewModel.SCP80VM.KIC;
            this.KID = secureChannel81DialogViewModel.SCP80VM.KID;
            this.CommandDataFormat = secureChannel81DialogViewModel.SCP80VM.CommandDataFormat;
            // The rest come from the SCP81 dialog itself: bearer, network, TLS and admin settings.
            this.BearerDescriptionType = secureChannel81DialogViewModel.BearerDescriptionType;
            this.TransportProtocolType = secureChannel81DialogViewModel.TransportProtocolType;
            this.IPType = secureChannel81DialogViewModel.IPType;
            this.BearerDescriptionParameter = secureChannel81DialogViewModel.BearerDescriptionParameter;
            this.NetworkAccessName = secureChannel81DialogViewModel.NetworkAccessName;
            this.PortNumber = secureChannel81DialogViewModel.PortNumber;
            this.IpAddress = secureChannel81DialogViewModel.IpAddress;
            this.UserLogin = secureChannel81DialogViewModel.UserLogin;
            this.Password = secureChannel81DialogViewModel.Password;
            this.PSKIdentity = secureChannel81DialogViewModel.PSKIdentity;
            this.PSKTLSKey = secureChannel81DialogViewModel.PSKTLSKey;
            this.KeyVersion = secureChannel81DialogViewModel.KeyVersion;
            this.AdminHost = secureChannel81DialogViewModel.AdminHost;
            this.AdminURI = secureChannel81DialogViewModel.AdminURI;
            this.AgentID = secureChannel81DialogViewModel.AgentID;
            // This keeps the collection instance the view model returns rather than a copy made
            // here. Changes made to that collection after this point also show up in this
            // snapshot.
            this.CipherSuites = secureChannel81DialogViewModel.CipherSuites;
            this.ChannelID = secureChannel81DialogViewModel.ChannelID;
            this.TargetApplicationAID = secureChannel81DialogViewModel.TargetApplicationAID;
            // This sits with the SCP80 related properties but is read from the SCP81 dialog, not
            // from SCP80VM.
            this.BearerParameterMaxLength = secureChannel81DialogViewModel.BearerParameterMaxLength;
            this.BufferSize = secureChannel81DialogViewModel.BufferSize;
        }

        #endregion Constructor

        #region Properties

        #region SCP80 RelatedProperties
        /// <summary>
        /// These match the SCP80 class property for property, plus BearerParameterMaxLength. A
        /// property added here needs its assignment in the constructor, or it is saved with its
        /// default.
        /// </summary>
        public CounterMode CounterMode { get; set; }
        public PORStatus PORStatus { get; set; }
        public PORSecurity PORSecurity { get; set; }
        public bool PORResponseMessageTypeDeliver { get; set; }
        public PORResponseMessageType PORResponseMessageType { get; set; }
        public CipherMode CipherMode { get; set; }
        public KICAlgoMode KICAlgoMode { get; set; }
        public KICkeyIndex KICAlgoKeyIndex { get; set; }
        public IntegrityMode IntegrityMode { get; set; }
        public KIDAlgoMode KIDAlgoMode { get; set; }
        public KIDkeyIndex KIDAlgokeyIndex { get; set; }
        public MACLengthMode MACLengthMode { get; set; }
        public CRCMode CRCMode { get; set; }
        public KeyLengthKICMode KeyLengthKIC { get; set; }
        public KeyLengthKIDMode KeyLengthKID { get; set; }
        public string KeyKIC { get; set; }
        public string KeyKID { get; set; }
        public string SPI { get; set; }
        public string KIC { get; set; }
        public string KID { get; set; }
        public string TAR { get; set; }
        public int TxtKICLength { get; set; }
        public int TxtKIDLength { get; set; }
        public CommandDataFormat CommandDataFormat { get; set; }
        public int BearerParameterMaxLength { get; set; }

        #endregion SCP80 RelatedProperties

        /// <summary>
        /// Gets or sets the name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the BearerDescriptionType
        /// </summary>
        public BearerDescriptionType BearerDescriptionType { get; set; }

        /// <summary>
        /// Gets or sets the TransportProtocolType
        /// </summary>
        public TransportProtocolType TransportProtocolType { get; set; }

        /// <summary>
        /// Gets or sets the IPType
        /// </summary>
        public IPType IPType { get; set; }

        /// <summary>
        /// Gets or sets the BearerDescriptionParameter
        /// </summary>
        public string BearerDescriptionParameter { get; set; }

        /// <summary>
        /// Gets or sets the BufferSize
        /// </summary>
        public string BufferSize { get; set; }

        /// <summary>
        /// Gets or sets the NetworkAccessName
        /// </summary>
        public string NetworkAccessName { get; set; }

        /// <summary>
        /// Gets or sets the PortNumber
        /// </summary>
        public string PortNumber { get; set; }

        /// <summary>
        /// Gets or sets the IpAddress
        /// </summary>
        public string IpAddress { get; set; }

        /// <summary>
        /// Gets or sets the UserLogin
        /// </summary>
        public string UserLogin { get; set; }

        /// <summary>
        /// Gets or sets the Password
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets the PSKIdentity
        /// </summary>
        public string PSKIdentity { get; set; }

        /// <summary>
        /// Gets or sets the PSKTLSKey
        /// </summary>
        public string PSKTLSKey { get; set; }

        /// <summary>
        /// Gets or sets the KeyVersion
        /// </summary>
        public string KeyVersion { get; set; }

        /// <summary>
        /// Gets or sets the AdminHost
        /// </summary>
        public string AdminHost { get; set; }

        /// <summary>
        /// Gets or sets the AdminURI
        /// </summary>
        public string AdminURI { get; set; }

        /// <summary>
        /// Gets or sets the AgentID
        /// </summary>
        public string AgentID { get; set; }

        /// <summary>
        /// Gets or sets the CipherSuites
        /// </summary>
        public ObservableCollection<CipherSuite> CipherSuites { get; set; }

        /// <summary>
        /// Gets or sets the ChannelID
        /// </summary>
        public ChannelID ChannelID { get; set; }

        /// <summary>
        /// Gets or sets the TargetApplicationAID
        /// </summary>
        public string TargetApplicationAID { get; set; }
        #endregion Properties

        /// <summary>
        /// Property Change Implementation for SerializableCurrentConfiguration
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// All properties are auto-implemented, so no setter here raises the event. Bound views
        /// only see a change if code calls this with the property name.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The event's backing field is not serialized, which keeps subscribers out of the
            // saved data. After reading back the field is null until a handler attaches, and the
            // null-conditional call makes that a no-op.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion Implementation
    }
}
