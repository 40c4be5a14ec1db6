/*
 * Holds a named snapshot of the secure channel settings read from a
 * SecureChannel80DialogViewModel, so that they can be serialized and read back later. The
 * parameterless constructor is for deserialization, and the other constructor fills every property
 * from the view model in one pass. The properties are auto-implemented, so setting one never
 * raises PropertyChanged; only OnPropertyChanged raises it.
 */
#region NameSpaces
using VelveNix.Common.Controls;
using VelveNix.Enums;
using System;
using System.ComponentModel;
#endregion NameSpaces

namespace VelveNix.Models.Configurations
{
    /// <summary>
    /// Binary serialization writes every instance field, including the hidden backing fields of the
    /// auto-properties; only the event field is left out.
    /// </summary>
    [Serializable]
    public class SCP80 : INotifyPropertyChanged
    {
        #region Implementation
        #region Constructor
        /// <summary>
        /// Default Construtor - Used for SerializableCurrentConfiguration
        /// </summary>
        public SCP80() { }

        /// <summary>
        /// Cappturing the data for Rereading
        /// </summary>
        /// <param name="name"></param>
        /// <param name="sCP80VM"></param>
        public SCP80(string name, SecureChannel80DialogViewModel sCP80VM)
        {
            // Name comes from the caller and not from the view model, so it is the only value this
            // constructor does not read from sCP80VM.
            this.Name = name;
            // Each value is read once here, so later edits in the dialog do not change this
            // object's enum, bool, int or string properties.
            this.CounterMode = sCP80VM.CounterMode;
            this.PORStatus = sCP80VM.PORStatus;
            this.PORSecurity = sCP80VM.PORSecurity;
            this.PORResponseMessageTypeDeliver = sCP80VM.PORResponseMessageTypeDeliver;
            this.PORResponseMessageType = sCP80VM.PORResponseMessageType;
            this.CipherMode = sCP80VM.CipherMode;
            this.KICAlgoMode = sCP80VM.KICAlgoMode;
            this.KICAlgoKeyIndex = sCP80VM.KICAlgoKeyIndex;
            this.IntegrityMode = sCP80VM.IntegrityMode;
            this.KIDAlgoMode = sCP80VM.KIDAlgoMode;
            this.KIDAlgokeyIndex = sCP80VM.KIDAlgokeyIndex;
            this.MACLengthMode = sCP80VM.MACLengthMode;
            this.CRCMode = sCP80VM.CRCMode;
            this.KeyLengthKIC = sCP80VM.KeyLengthKIC;
            this.KeyLengthKID = sCP80VM.KeyLengthKID;
            this.KeyKIC = sCP80VM.KeyKIC;
            this.KeyKID = sCP80VM.KeyKID;
            this.TAR = sCP80VM.TAR;
            this.TxtKICLength = sCP80VM.TxtKICLength;
            this.TxtKIDLength = sCP80VM.TxtKIDLength;
            this.SPI = sCP80VM.SPI;
            this.KIC = sCP80VM.KIC;
            this.KID = sCP80VM.KID;
            this.CommandDataFormat = sCP80VM.CommandDataFormat;
        }

        #endregion Constructor

        #region Properties
        /// <summary>
        /// Gets or sets the name
        /// </summary>
        public string Name { get; set; }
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
        /// <summary>
        /// KeyLengthKIC holds the chosen length mode as an enum, while TxtKICLength stores a
        /// separate integer length; both are saved.
        /// </summary>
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
        #endregion Properties

        /// <summary>
        /// Property Change Implementation for SerializableCurrentConfiguration
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Nothing in this class calls this method. It is virtual so that a derived class can
        /// override it.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Because the event field is not serialized, it is null after deserialization, and
            // this call does nothing until a handler is attached again.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion Implementation
    }
}
