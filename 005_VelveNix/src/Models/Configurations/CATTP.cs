/*
 * Holds one named set of secure-channel settings as a serializable snapshot taken from a
 * secure-channel dialog view model. The second constructor reads two sub-view-models, SCP80VM and
 * OTA_SCP80VM, which expose the same member names. It copies them into two parallel property
 * groups: the unprefixed names and the OTA_-prefixed names. It then copies the channel and
 * transport values that sit directly on the dialog view model. The parameterless constructor
 * leaves every property at its default, so those values must be set one by one afterwards.
 */
using System;
using VelveNix.Enums;
using VelveNix.Common;
using CoreBaseUtility;
using System.ComponentModel;
using VelveNix.Common.Controls;
using System.Windows;
 
namespace VelveNix.Models.Configurations
{
    /// <summary>
    /// BinaryFormatter writes every instance field not marked NonSerialized; the dialog view-model
    /// reference below is not serializable, so it is left out of copies and saved files.
    /// </summary>
    [Serializable]
    public class CATTP : INotifyPropertyChanged
    {        
        /// <summary>
        /// Only the second constructor assigns this reference. It is null on instances built with
        /// the parameterless constructor and on instances restored from a stream, so any code that
        /// reads it must handle null.
        /// </summary>
        [NonSerialized]
        SecureChannelCATTPDialogViewModel SecureChannelCATTPDialogViewModel;

        //CatTPLayer
        public CATTP()
        {
            
        }

        /// <summary>
        /// Each value is read once, when the object is built. Later reassignment of the view
        /// model's Boolean, int or String properties does not reach this object. The argument, its
        /// SCP80VM and its OTA_SCP80VM must all be non-null. A null argument throws a
        /// NullReferenceException at the first SCP80VM read, after Name and the field are already
        /// set.
        /// </summary>
        public CATTP(String name, VelveNix.Common.Controls.SecureChannelCATTPDialogViewModel SecureChannelCATTPDialogViewModel)
        {
            // Name goes through the explicit property and its mName backing field.
            this.Name = name;
            // The parameter has the same name as the field, so the this. prefix is what makes this
            // an assignment to the field. Without it, the parameter would be assigned to itself
            // and the field would stay null.
            this.SecureChannelCATTPDialogViewModel = SecureChannelCATTPDialogViewModel;

            // This first block fills the unprefixed properties from SCP80VM only. Its order
            // matches the OTA block below, member for member, which makes the two easy to compare.
            this.CounterMode = SecureChannelCATTPDialogViewModel.SCP80VM.CounterMode;
            this.PORStatus = SecureChannelCATTPDialogViewModel.SCP80VM.PORStatus;
            this.PORSecurity = SecureChannelCATTPDialogViewModel.SCP80VM.PORSecurity;
            this.PORResponseMessageTypeDeliver = SecureChannelCATTPDialogViewModel.SCP80VM.PORResponseMessageTypeDeliver;
            this.PORResponseMessageType = SecureChannelCATTPDialogViewModel.SCP80VM.PORResponseMessageType;
            this.CipherMode = SecureChannelCATTPDialogViewModel.SCP80VM.CipherMode;
            this.KICAlgoMode = SecureChannelCATTPDialogViewModel.SCP80VM.KICAlgoMode;
            this.KICAlgoKeyIndex = SecureChannelCATTPDialogViewModel.SCP80VM.KICAlgoKeyIndex;
            this.IntegrityMode = SecureChannelCATTPDialogViewModel.SCP80VM.IntegrityMode;
            this.KIDAlgoMode = SecureChannelCATTPDialogViewModel.SCP80VM.KIDAlgoMode;
            this.KIDAlgokeyIndex = SecureChannelCATTPDialogViewModel.SCP80VM.KIDAlgokeyIndex;
            this.MACLengthMode = SecureChannelCATTPDialogViewModel.SCP80VM.MACLengthMode;
            this.CRCMode = SecureChannelCATTPDialogViewModel.SCP80VM.CRCMode;

            // Key lengths, key strings, TAR and the entered KIC and KID lengths are copied as they
            // stand. No length or format check happens here, so an empty or mismatched key string
            // is kept unchanged.
            this.KeyLengthKIC = SecureChannelCATTPDialogViewModel.SCP80VM.KeyLengthKIC;
            this.KeyLengthKID = SecureChannelCATTPDialogViewModel.SCP80VM.KeyLengthKID;
            this.KeyKIC = SecureChannelCATTPDialogViewModel.SCP80VM.KeyKIC;
            this.KeyKID = SecureChannelCATTPDialogViewModel.SCP80VM.KeyKID;
            this.TAR = SecureChannelCATTPDialogViewModel.SCP80VM.TAR;
            this.TxtKICLength = SecureChannelCATTPDialogViewModel.SCP80VM.TxtKICLength;
            this.TxtKIDLength = SecureChannelCATTPDialogViewModel.SCP80VM.TxtKIDLength;

            // SPI, KIC and KID are kept as strings, whatever text the view model holds.
            this.SPI = SecureChannelCATTPDialogViewModel.SCP80VM.SPI;
            this.KIC = SecureChannelCATTPDialogViewModel.SCP80VM.KIC;
            this.KID = SecureChannelCATTPDialogViewModel.SCP80VM.KID;
            this.CommandDataFormat = SecureChannelCATTPDialogViewModel.SCP80VM.CommandDataFormat;

            // The same members are read from OTA_SCP80VM into the OTA_ properties. A setting added
            // to one sub-view-model needs a property in both groups below and a line in both copy
            // blocks, or one side will keep its default.
            this.OTA_CounterMode = SecureChannelCATTPDialogViewModel.OTA_SCP80VM.CounterMode;
            this.OTA_PORStatus = SecureChannelCATTPDialogViewModel.OTA_SCP80VM.PORStatus;
            this.OTA_PORSecurity = SecureChannelCATTPDialogViewModel.OTA_SCP80VM.PORSecurity;
            this.OTA_PORResponseMessageTypeDeliver = SecureChannelCATTPDialogViewModel.OTA_SCP80VM.PORResponseMessageTypeDeliver;
            this.OTA_PORResponseMessageType = SecureChannelCATTPDialogViewModel.OTA_SCP80VM.PORResponseMessageType;
            this.OTA_CipherMode = SecureChannelCATTPDialogViewModel.OTA_SCP80VM.CipherMode;
            this.OTA_KICAlgoMode = SecureChannelCATTPDialogViewModel.OTA_SCP80VM.KICAlgoMode;
            this.OTA_KICAlgoKeyIndex = SecureChannelCATTPDialogViewModel.OTA_SCP80VM.KICAlgoKeyIndex;
            this.OTA_IntegrityMode = SecureChannelCATTPDialogViewModel.OTA_SCP80VM.IntegrityMode;
            this.OTA_KIDAlgoMode = SecureChannelCATTPDialogViewModel.OTA_SCP80VM.KIDAlgoMode;
            this.OTA_KIDAlgokeyIndex = SecureChannelCATTPDialogViewModel.OTA_SCP80VM.KIDAlgokeyIndex;
            this.OTA_MACLengthMode = SecureChannelCATTPDialogViewModel.OTA_SCP80VM.MACLengthMode;
            this.OTA_CRCMode = SecureChannelCATTPDialogViewModel.OTA_SCP80VM.CRCMode;

            this.OTA_KeyLengthKIC = SecureChannelCATTPDialogViewModel.OTA_SCP80VM.KeyLengthKIC;
            this.OTA_KeyLengthKID = SecureChannelCATTPDialogViewModel.OTA_SCP80VM.KeyLengthKID;
            this.OTA_KeyKIC = SecureChannelCATTPDialogViewModel.OTA_SCP80VM.KeyKIC;
            this.OTA_KeyKID = SecureChannelCATTPDialogViewModel.OTA_SCP80VM.KeyKID;
            this.OTA_TAR = SecureChannelCATTPDialogViewModel.OTA_SCP80VM.TAR;
            this.OTA_TxtKICLength = SecureChannelCATTPDialogViewModel.OTA_SCP80VM.TxtKICLength;
            this.OTA_TxtKIDLength = SecureChannelCATTPDialogViewModel.OTA_SCP80VM.TxtKIDLength;

            this.OTA_SPI = SecureChannelCATTPDialogViewModel.OTA_SCP80VM.SPI;
            this.OTA_KIC = SecureChannelCATTPDialogViewModel.OTA_SCP80VM.KIC;
            this.OTA_KID = SecureChannelCATTPDialogViewModel.OTA_SCP80VM.KID;
            this.OTA_CommandDataFormat = SecureChannelCATTPDialogViewModel.OTA_SCP80VM.CommandDataFormat;

            // These values come from the dialog view model itself, not from either SCP80
            // sub-model, so there is only one copy of each.
            this.ChannelID = SecureChannelCATTPDialogViewModel.ChannelID;
            this.CommandDetail = SecureChannelCATTPDialogViewModel.CommandDetail;
            this.DeviceIdentity = SecureChannelCATTPDialogViewModel.DeviceIdentity;
            this.AlphaIdentifier = SecureChannelCATTPDialogViewModel.AlphaIdentifier;
            this.BearerDescription = SecureChannelCATTPDialogViewModel.BearerDescription;
            this.BufferSize = SecureChannelCATTPDialogViewModel.BufferSize;
            this.NetworkAccessName = SecureChannelCATTPDialogViewModel.NetworkAccessName;
            this.OtherAddress = SecureChannelCATTPDialogViewModel.OtherAddress;
            this.UserLogin = SecureChannelCATTPDialogViewModel.UserLogin;
            this.Password = SecureChannelCATTPDialogViewModel.Password;
            this.TransportLevel = SecureChannelCATTPDialogViewModel.TransportLevel;
            this.DataDestinationAddress = SecureChannelCATTPDialogViewModel.DataDestinationAddress;
            this.TextAttribute = SecureChannelCATTPDialogViewModel.TextAttribute;
            this.FrameIdentifier = SecureChannelCATTPDialogViewModel.FrameIdentifier;
            this.DestinationPort = SecureChannelCATTPDialogViewModel.DestinationPort;
            this.MaxSDUSize = SecureChannelCATTPDialogViewModel.MaxSDUSize;
            this.InitialSequenceNumber = SecureChannelCATTPDialogViewModel.InitialSequenceNumber;
            this.IdentificationData = SecureChannelCATTPDialogViewModel.IdentificationData;
        }

        /// <summary>
        /// This group is filled from SCP80VM by the second constructor. Each setting here has a
        /// same-named OTA_ twin below.
        /// </summary>
        public CounterMode CounterMode { get; set; }
        public PORStatus PORStatus { get; set; }
        public PORSecurity PORSecurity { get; set; }
        public Boolean PORResponseMessageTypeDeliver { get; set; }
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
        public String KeyKIC { get; set; }
        public String KeyKID { get; set; }
        public String SPI { get; set; }
        public String KIC { get; set; }
        public String KID { get; set; }
        public String TAR { get; set; }
        /// <summary>
        /// These plain ints are copied without a range check, so zero or a negative value passes
        /// through unchanged.
        /// </summary>
        public int TxtKICLength { get; set; }
        public int TxtKIDLength { get; set; }
        public CommandDataFormat CommandDataFormat { get; set; }

        /// <summary>
        /// This group is filled from OTA_SCP80VM and mirrors the unprefixed group above, one
        /// property for one.
        /// </summary>
        public CounterMode OTA_CounterMode { get; set; }
        public PORStatus OTA_PORStatus { get; set; }
        public PORSecurity OTA_PORSecurity { get; set; }
        public Boolean OTA_PORResponseMessageTypeDeliver { get; set; }
        public PORResponseMessageType OTA_PORResponseMessageType { get; set; }
        public CipherMode OTA_CipherMode { get; set; }
        public KICAlgoMode OTA_KICAlgoMode { get; set; }
        public KICkeyIndex OTA_KICAlgoKeyIndex { get; set; }
        public IntegrityMode OTA_IntegrityMode { get; set; }
        public KIDAlgoMode OTA_KIDAlgoMode { get; set; }
        public KIDkeyIndex OTA_KIDAlgokeyIndex { get; set; }
        public MACLengthMode OTA_MACLengthMode { get; set; }
        public CRCMode OTA_CRCMode { get; set; }

        public KeyLengthKICMode OTA_KeyLengthKIC { get; set; }
        public KeyLengthKIDMode OTA_KeyLengthKID { get; set; }
        public String OTA_KeyKIC { get; set; }
        public String OTA_KeyKID { get; set; }
        public String OTA_SPI { get; set; }
        public String OTA_KIC { get; set; }
        public String OTA_KID { get; set; }
        public String OTA_TAR { get; set; }
        public int OTA_TxtKICLength { get; set; }
        public int OTA_TxtKIDLength { get; set; }
        public CommandDataFormat OTA_CommandDataFormat { get; set; }

        /// <summary>
        /// Name is set by the second constructor. It stays null when the parameterless constructor
        /// is used, until a caller sets it.
        /// </summary>
        public String Name { get { return mName; } set { mName = value; } }
        String mName;

        /// <summary>
        /// ChannelID is copied from the dialog view model along with the string fields that follow.
        /// Each of those strings is taken as given and may be null or empty.
        /// </summary>
        public ChannelID ChannelID { get; set; }
        public String CommandDetail { get; set; }
        public String DeviceIdentity { get; set; }
        public String AlphaIdentifier { get; set; }
        public String BearerDescription { get; set; }
        public String BufferSize { get; set; }
        public String NetworkAccessName { get; set; }
        public String OtherAddress { get; set; }
        public String UserLogin { get; set; }
        public String Password { get; set; }
        public String TransportLevel { get; set; }
        public String DataDestinationAddress { get; set; }
        public String TextAttribute { get; set; }
        public String FrameIdentifier { get; set; }
        public String DestinationPort { get; set; }
        public String MaxSDUSize { get; set; }
        public String InitialSequenceNumber { get; set; }
        public String IdentificationData { get; set; }

        /// <summary>
        /// The field: target puts NonSerialized on the event's delegate field, because the
        /// attribute cannot be placed on the event itself. Subscribers are therefore not written
        /// out, and a restored instance starts with no handlers.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The method is protected and virtual, so derived classes can override it to change or
        /// extend notification. It passes the given name through unchanged and does not check it
        /// against a real property.
        /// </summary>
        protected virtual void OnPropertyChanged(String propertyName)
        {
            // The delegate is null when nothing has subscribed, which includes a freshly restored
            // instance. The check avoids calling a null delegate.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
