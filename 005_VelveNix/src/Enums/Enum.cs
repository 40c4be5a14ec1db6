using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VelveNix.Enums
{
    /// <summary>
    /// The value is a single byte containing the coding scheme, 
    /// the number of additional octets to be read from the SMS 
    /// transport layer receive buffer for this create command and the alpha-identifier for the new channel.
    /// 
    /// Coding scheme
    /// 'xxx xxxx'
    /// xxx = '000': 8 bit
    /// xxx = '100': UCS2 (16 bit)
    /// xxx = '111': National Language Single Shift (3GPP TS 23.038 [64]):
    /// all characters in the string use the same language.
    /// All other codings are RFU.
    /// </summary>
    public enum DataCodingScheme
    {
        /// <summary>
        /// DCS_F6
        /// </summary>
        [Description("F6")]
        DCS_F6 = 246,
        /// <summary>
        /// DCS_16
        /// </summary>
        [Description("16")]
        DCS_16 = 22
    }

    /// <summary>
    /// Credentials for Edit Type
    /// Credentials(37) in Bytes(2)
    /// </summary>
    public enum EditType
    {
        /// <summary>
        /// EditType Delete(0)
        /// </summary>
        Delete = 0,
        /// <summary>
        /// EditType Cut(1)
        /// </summary>
        Cut = 1,
        /// <summary>
        /// EditType Copy(2)
        /// </summary>
        Copy = 2,
        /// <summary>
        /// EditType Paste(3)
        /// </summary>
        Paste = 3
    }
}

namespace VelveNix.Common
{
    /// <summary>
    /// To identify the type of key or counter value 
    /// (when 	counter value and challenge value are mixed for computation) is required in definite length.
    /// </summary>  
    public enum LengthCoding
    {
        /// <summary>
        /// Value 0 shows key or counter value does not require any Length value.
        /// </summary>
        OneByte,

        /// <summary>
        /// Value 1 shows key or counter value is of definite Length in BER-TLV coding.
        /// </summary>
        BerTlvETSI //Length is coded as per BER-TLV in accordance with ETSI TS 102 226 & ETSI TS 101 220
    }

    /// <summary>
    /// Tag coding used for key data objects.
    /// </summary>   
    public enum TagCoding
    {
        /// <summary>
        /// Non BER-TLV simple data objects encoded as “value” objects. 
        /// A data object contains one or several key data elements or counter value.
        /// </summary>
        /// <remarks>Obsolete. Use TagCoding.SimpleTLV instead!</remarks>
        [Obsolete("Use TagCoding.SimpleTLV instead!")]
        OneByte = 1,
        /// <summary>
        /// Non BER-TLV simple data objects encoded as “value” objects. 
        /// A data object contains one or several key data elements or counter value
        /// </summary>
        SimpleTLV = 1,
        /// <summary>
        /// BER-TLV encoding as defined in ISO/IEC 7816-4 	
        /// </summary>
        BerTlv = 2
    }
}

namespace VelveNix.Enums
{
    /// <summary>
    /// Gets and sets the counter value mode i.e. No counter, replay/synchro counter value is EqualTo receiving counter, 
    /// replay/synchro counter value is Lower to receiving counter, 
    /// Counter value is HigherBy1 than receiving counter.
    /// </summary>
    public enum CounterMode
    {
        /// <summary>
        /// 000 - No counter is used i.e. counter is '0'
        /// </summary>
        [Description("No Counter available")]
        NoCounter = 0,

        /// <summary>
        /// 001 - counter value (replay/synchro) is EqualTo receiving counter, neglecting checking
        /// </summary>
        [Description("Counter available; no checking")]
        CounterAvailableNotChecking = 1,

        /// <summary>
        /// 010 - counter value (Replay/Synchro) is Lower than receiving counter, 
        /// increment to accepted counter and verify 	
        /// </summary>
        [Description("Counter Must be Higher")] 
        CounterMustBeHigher = 10,
        /// <summary>
        /// 011 - Counter value is HigherBy1 than receiving counter 
        /// </summary>
        [Description("Counter Must be Higher by 1")]
        CounterMustBeHigherbyOne = 11
        
    }

    /// <summary>
    /// Gets and sets the Cipher mode i.e. Ciphered or No Ciphering.
    /// </summary>
    public enum CipherMode
    {
        /// <summary>
        /// No ciphering i.e value 0
        /// </summary>
        [Description("No Ciphering")]
        NoCiphering = 0,

        /// <summary>
        /// Ciphered i.e value 1
        /// </summary>
        [Description("Ciphering")]
        Ciphering = 1
    }

    /// <summary>
    /// The type of addressing, i.e., any other coding than compact format shall require a recompile of the whole APDU script. 
    /// </summary>
    public enum CommandDataFormat
    {
        ///<summary>
        /// Compact length: 1-127 bytes free
        /// In this mode the length definition shall be inserted once
        ///</summary>
        [Description("Compact")]
        Compact = 1,
        /// <summary>
        /// Expanded definite length: up to 32 kbytes ( Actual may depend on card's ROM capacity )
        /// </summary>
        [Description("Expanded - Definite")]
        Expanded = 2,
        /// <summary>
        /// Expanded indefinite length
        /// </summary>
        [Description("Expanded - Indefinite")]
        Expanded_Indefinite = 3
    }

    /// <summary>
    /// The number of channel identifier to be allocated when opening a new channel.
    /// </summary>
    public enum ChannelID
    {
        /// <summary>
        /// '000': No channel available
        /// </summary>
        [Description("No channel available")]
        ChannelId_0 = 0,
        /// <summary>
        /// '001': Channel identifier to be allocated: 1
        /// </summary>
        [Description("Channel identifier : 1")]
        ChannelId_1 = 1,
        /// <summary>
        /// '010': Channel identifier to be allocated: 2
        /// </summary>
        [Description("Channel identifier : 2")]
        ChannelId_2 = 10,
        /// <summary>
        /// '011': Channel identifier to be allocated: 3
        /// </summary>
        [Description("Channel identifier : 3")]
        ChannelId_3 = 11,
        /// <summary>
        /// '100': Channel identifier to be allocated: 4
        /// </summary>
        [Description("Channel identifier : 4")]
        ChannelId_4 = 100,
        /// <summary>
        /// '101': Channel identifier to be allocated: 5
        /// </summary>
        [Description("Channel identifier : 5")]
        ChannelId_5 = 101,
        /// <summary>
        /// '110': Channel identifier to be allocated: 6
        /// </summary>
        [Description("Channel identifier : 6")]
        ChannelId_6 = 110,
        /// <summary>
        /// '111': Channel identifier to be allocated: 7
        /// </summary>
        [Description("Channel identifier : 7")]
        ChannelId_7 = 111
    }

    /// <summary>
    /// The number of channel identifier to be allocated when opening a new channel for Bearer Independent.
    /// </summary>
    public enum ChannelNumber
    {
        /// <summary>
        /// '0000': No channel available
        /// </summary>
        [Description("No channel available")]
        NoChannelAvailable = 0,
        /// <summary>
        /// '0001': Channel identifier to be allocated: 1
        /// </summary>
        [Description("Channel identifier : 1")]
        ChannelIdentifier1 = 1,
        /// <summary>
        /// '0010': Channel identifier to be allocated: 2
        /// </summary>
        [Description("Channel identifier : 2")]
        ChannelIdentifier2 = 2,
        /// <summary>
        /// '0011': Channel identifier to be allocated: 3
        /// </summary>
        [Description("Channel identifier : 3")]
        ChannelIdentifier3 = 3,
        /// <summary>
        /// '0100': Channel identifier to be allocated: 4
        /// </summary>
        [Description("Channel identifier : 4")]
        ChannelIdentifier4 = 4,
        /// <summary>
        /// '0101': Channel identifier to be allocated: 5
        /// </summary>
        [Description("Channel identifier : 5")]
        ChannelIdentifier5 = 5,
        /// <summary>
        /// '0110': Channel identifier to be allocated: 6
        /// </summary>
        [Description("Channel identifier : 6")]
        ChannelIdentifier6 = 6,
        /// <summary>
        /// '0111': Channel identifier to be allocated: 7
        /// </summary>
        [Description("Channel identifier : 7")]
        ChannelIdentifier7 = 7,
    }

    /// <summary>
    /// Show the card item type .i.e. Package, Applet, Instance & Issuer Security Domain
    /// </summary>
    public enum CardItemType
    {
        /// <summary>
        /// Shows the card item is Card Manager
        /// </summary>
        [Description("Issuer Security Domain")]
        CardManager = 0,
        /// <summary>
        /// Shows the card item is Security Domain
        /// </summary>
        [Description("Security Domain")]
        SecurityDomain,
        /// <summary>
        /// Shows the card item is Package
        /// </summary>
        [Description("Package")]
        Package,
        /// <summary>
        /// Shows the card item is Applet
        /// </summary>
        [Description("Applet")]
        Applet,
        /// <summary>
        /// Shows the card item type is none
        /// </summary>
        [Description("None")]
        None
    }

    /// <summary>
    /// Enumeration showing ST8x2 Triggering Event
    /// </summary>
    public enum TriggerEvent
    {
        /// <summary>
        /// ST8x2 will be triggered through SMS_PP interface (CAT_R2.c)
        /// </summary>
        OverSMS_PP,
        /// <summary>
        /// ST8x2 will be triggered by modification of AEMF
        /// </summary>
        OnAemfChange
    }

    /// <summary>
    /// The type of CAT Bearer used for SCWP.
    /// </summary>
    public enum BearerDescriptionType
    {
        /// <summary>
        /// Blank Bearer 
        /// </summary>
        [Description("Not Required")]
        Blank = 00,

        /// <summary>
        /// CSD Bearer - 2G 
        /// </summary>
        [Description("CSD")]
        CSD = 01,

        /// <summary>
        /// GPRS/UTRAN/E-UTRAN Bearer - 2G 
        /// </summary>
        [Description("GPRS/UTRAN/E-UTRAN")]
        GPRS_UTRAN_EUTRAN = 02,

        /// <summary>
        /// The bearer selected is the default EPS bearer associated to the PDN.
        /// </summary>
        [Description("Default bearer")] 
        DefaultBearer = 03,

        /// <summary>
        /// The bearer will be established over the local link. 
        /// The technology is not specified by ETSI (private specification). 
        /// This bearer can only be used in combination with “I-WLAN Open Channel”.
        /// </summary>
        [Description("Local link technology independent")]
        Local_Link_Technology_Independent = 04,

        /// <summary>
        /// The bearer selected is the secondary EPS bearer associated to the PDN.
        /// </summary>
        [Description("GPRS/UTRAN/E-UTRAN With Extended Parametes")] 
        GPRS_UTRAN_EUTRAN_With_Extended_Parametes = 09,

        /// <summary>
        /// The bearer selected is EPS Bearer Context (this means a transport channel over user-plane)
        /// </summary>
        [Description("E-UTRAN/mapped UTRAN packet service")]
        EUTRAN_Mapped_UTRAN_packet_service = 12
    }

    /// <summary>
    /// Values are proactive command type codes written in decimal: PlayTone 32 is 0x20, Timer 39 is
    /// 0x27, OpenChannel 64 is 0x40, SendData 67 is 0x43 and SendSMS 19 is 0x13.
    /// </summary>
    public enum CommandType
    {
        /// <summary>
        /// None is 0, so default(CommandType) is None.
        /// </summary>
        [Description("None")]
        None = 00,
        [Description("More Time")]
        MoreTime = 02,
        [Description("Play Tone")]
        PlayTone = 32,
        [Description("Timer")]
        Timer = 39,
        [Description("Open Channel")]
        OpenChannel = 64,
        [Description("Close Channel")]
        CloseChannel = 65,
        [Description("Receive Data")]
        ReceiveData = 66,
        [Description("Send Data")]
        SendData = 67,
        /// <summary>
        /// Declared last, but value-sorted lists, such as the one from Enum.GetValues, place
        /// SendSMS right after MoreTime.
        /// </summary>
        [Description("Send SMS")]
        SendSMS = 19
    }

    /// <summary>
    /// Enumeration showing the way an array is padded
    /// </summary>
    public enum ArrayPaddingModes
    {
        /// <summary>
        /// Repeats all bytes of the array
        /// </summary>
        RepeatAllBytes = 0,
        /// <summary>
        /// Repeats the last byte of the array
        /// </summary>
        RepeatLastByte = 1,
        /// <summary>
        /// Appends zero bytes to the array
        /// </summary>
        AppendZeros = 2
    }

    /// <summary>
    /// Enumeration showing CRC mode
    /// </summary>
    public enum CRCMode
    {
        /// <summary>
        /// CRC-16
        /// </summary>
        [Description("CRC-16")]
        CRC16 = 16,
        /// <summary>
        /// CRC-32
        /// </summary>
        [Description("CRC-32")]
        CRC32 = 32
    }

    /// <summary>
    /// Enumeration showing the component tags of a CAP file
    /// </summary>
    public enum ComponentTags
    {
        /// <summary>
        /// Each value is the tag byte that opens a CAP component, followed by a two-byte size, so
        /// they must stay 1 to 12. Tag order is not load order: loading sends Import before Applet
        /// and ConstantPool after Export.
        /// </summary>
        Header = 1,
        Directory = 2,
        /// <summary>
        /// Present only in CAP files that define applets.
        /// </summary>
        Applet = 3,
        Import = 4,
        ConstantPool = 5,
        Class = 6,
        Method = 7,
        StaticField = 8,
        ReferenceLocation = 9,
        Export = 10,
        Descriptor = 11,
        /// <summary>
        /// Optional; a CAP file may lack it.
        /// </summary>
        Debug = 12
    }

    /// <summary>
    /// Enumeration containing Input XML Tags
    /// </summary>
    public enum InputXML_Tags
    {
        /// <summary>
        /// Shows the XML input tag
        /// </summary>
        Root,
        /// <summary>
        /// Shows the Operation Prameter
        /// </summary>
        OperationParameter,
        /// <summary>
        /// Shows the Key Settings
        /// </summary>
        KeySettings,
        /// <summary>
        /// Shows the Key
        /// </summary>
        Key
    }

    /// <summary>
    /// Enumeration containing Output XML tags
    /// </summary>
    public enum OutputXML_Tags
    {
        /// <summary>
        /// Shows the Output XML Script
        /// </summary>
        OutputXMLScript,
        /// <summary>
        /// Shows the Header
        /// </summary>
        Header,
        /// <summary>
        /// Shows the ApduCommand
        /// </summary>
        ApduCommand
    }

    /// <summary>
    /// Enumeration showing ST8x2 Xml Types
    /// </summary>
    public enum ST8x2XmlType
    {
        /// <summary>
        /// ST8x2 R2 Xml type
        /// </summary>
        R2
    }

    /// <summary>
    /// Enumeration showing ST8x2 Profile R2 Xml item types
    /// </summary>
    public enum ST8x2ProfileItemType
    {
        /// <summary>
        /// Shows root element
        /// </summary>
        Root,
        /// <summary>
        /// Shows Profile Description element
        /// </summary>
        ProfileDescription,
        /// <summary>
        /// Shows Protocol Stack element
        /// </summary>
        ProtocolStack,
        /// <summary>
        /// Shows protocol manager
        /// </summary>
        ProtocolManager,
        /// <summary>
        /// Shows deactivation list
        /// </summary>
        DeactivationList,
        /// <summary>
        /// Shows access domain parameters element
        /// </summary>
        AccessDomainParameters,
        /// <summary>
        /// Shows proactive session parameters
        /// </summary>
        ProactiveSessionParameters,
        /// <summary>
        /// Shows event list
        /// </summary>
        EventList,
        /// <summary>
        /// Shows discovery menu
        /// </summary>
        DiscoveryMenu,
        /// <summary>
        /// Shows RFU element
        /// </summary>
        RFU,
        /// <summary>
        /// Shows Data coding scheme
        /// </summary>
        DataCodingScheme,
        /// <summary>
        /// Shows relative API SMS parameter
        /// </summary>
        RelativeAPISMSParameters,
        /// <summary>
        /// Shows protocol parameter
        /// </summary>
        ProtocolParameters,
        /// <summary>
        /// Shows remote management
        /// </summary>
        RemoteManagement,
        /// <summary>
        /// Shows SCP Parameters
        /// </summary>
        SCP_Parameters,
        /// <summary>
        /// Shows toolkit registry
        /// </summary>
        ToolkitRegistry,
        /// <summary>
        /// Shows the configuration that supports PSK keys
        /// </summary>
        PSKToolkitRegistry,
        /// <summary>
        /// No Item
        /// </summary>
        None
    }

    /// <summary>
    /// Enumeration showing ST8x2 Profile Size Configuration
    /// </summary>
    public enum ST8x2ProfileSizeConfiguration
    {
        /// <summary>
        /// Shows the size setting for short profile (max profile size less than 256 bytes)
        /// </summary>
        InShortProfile,
        /// <summary>
        /// Shows the size setting for long profile (max profile size more than 256 bytes)
        /// </summary>
        InLongProfile
    }

    /// <summary>
    /// Enumeration showing Display Message Type
    /// </summary>
    public enum DisplayMessageType
    {
        /// <summary>
        /// First member, so default(DisplayMessageType) is None.
        /// </summary>
        [Description("None")]
        None,
        /// <summary>
        /// Shows the Display Message Type ASCII
        /// </summary>
        [Description("Format ASCII")]
        FormatASCII,
        /// <summary>
        /// Shows the Display Message Type BCD
        /// </summary>
        [Description("Format BCD")]
        FormatBCD,
        /// <summary>
        /// Shows the Display Message Type HEX
        /// </summary>
        [Description("Format HEX")]
        FormatHEX,
        /// <summary>
        /// Shows the Display Message Type UTF8
        /// </summary>
        [Description("Format UTF-8")]
        FormatUTF8
    }

    /// <summary>
    /// Enumeration for the ST8x2 Toolkit Protocol
    /// </summary>
    public enum ST8x2ToolkitProtocol
    {
        /// <summary>
        /// CAT_TP protocol
        /// </summary>
        [Description("CAT-TP")]
        CAT_TP,
        /// <summary>
        /// SCP80 protocol
        /// </summary>
        [Description("SCP80")]
        SCP80,
        /// <summary>
        /// SCP81 protocol
        /// </summary>
        [Description("SCP81")]
        SCP81
    }

    /// <summary>
    /// Enumeration containing Bearer Type
    /// </summary>
    public enum ST8x2ToolkitBearerType
    {
        /// <summary>
        /// Shows the CSD Bearer
        /// </summary>
        CSD,
        /// <summary>
        /// Shows the SMS Bearer
        /// </summary>
        SMS,
        /// <summary>
        /// Shows the GPRS/UTRAN Bearer
        /// </summary>
        GPRS_UTRAN,
        /// <summary>
        /// Shows the I-WLAN Bearer
        /// </summary>
        I_WLAN
    }

    /// <summary>
    /// Enumeration showing Compilation Sourcing Target
    /// </summary>
    public enum CompilationSourceTarget
    {
        /// <summary>
        /// Members are 0 to 3. The Java level text comes only from the Description attribute:
        /// Source_16 is 1 but reads "1.6".
        /// </summary>
        [Description("1.5")]
        Source_15,
        [Description("1.6")]
        Source_16,
        [Description("1.7")]
        Source_17,
        [Description("1.8")]
        Source_18
    }

    /// <summary>
    /// Enumeration showing Activation State
    /// </summary>
    public enum ActivationState
    {
        /// <summary>
        /// Values run one above the codes in the descriptions: Deactivated is 1 but described as
        /// (00), and Activated is 2 but described as (01). Casting the enum does not yield the
        /// described code.
        /// </summary>
        [Description("None")]
        None,
        /// <summary>
        /// Shows the deactivated state of applet
        /// </summary>
        [Description("(00) Deactivated")]
        Deactivated,
        /// <summary>
        /// Shows the activated state of applet
        /// </summary>
        [Description("(01) Activated")]
        Activated
    }

    /// <summary>
    /// Enumeration showing MD5 parameter type
    /// </summary>
    public enum Md5ParameterType
    {
        /// <summary>
        /// Shows the file type MD5 parameter
        /// </summary>
        File,
        /// <summary>
        /// Shows the text type MD5 parameter
        /// </summary> 
        Text
    }

    /// <summary>
    /// Enumeration showing Menu Edit Action
    /// </summary>
    public enum MenuEditAction
    {
        /// <summary>
        /// Shows the Menu Edit Action Cut
        /// </summary>
        Cut,
        /// <summary>
        /// Shows the Menu Edit Action Copy
        /// </summary>
        Copy,
        /// <summary>
        /// Shows the Menu Edit Action Paste
        /// </summary>
        Paste,
        /// <summary>
        /// Shows the Menu Edit Action Delete
        /// </summary>
        Delete
    }

    /// <summary>
    /// Enumeration showing Proactive Session End Type
    /// </summary>
    public enum ProactiveSessionEndType
    {
        /// <summary>
        /// Shows the Proactive Session End Normal
        /// </summary>
        Normal,
        /// <summary>
        /// Shows the Proactive Session End Backward
        /// </summary>
        Backward
    }

    /// <summary>
    /// Enumeration showing TimeSequenceIntervalType
    /// </summary>
    public enum TimeSequenceIntervalType
    {
        /// <summary>
        /// Shows the Type Positive time shift from discovery timestamp
        /// </summary>
        TimeShiftFromDiscoveryTimestamp,
        /// <summary>
        /// Shows the Type Negative time shift to end timestamp
        /// </summary>
        TimeShiftToEndTimestamp,
        /// <summary>
        /// Shows the Type Delay between invocations
        /// </summary>
        DelayBetweenInvocations
    }

    /// <summary>
    /// Enumeration showing ST8x2 Toolkit Message Type
    /// </summary>
    public enum ST8x2ApplicationMessageType
    {
        /// <summary>
        /// CAT type
        /// </summary>
        CAT,
        /// <summary>
        /// CAT_TP type
        /// </summary>
        CAT_TP,
        /// <summary>
        /// SCP80 type
        /// </summary>
        SCP80,
        /// <summary>
        /// SCP81 type
        /// </summary>
        SCP81,
        /// <summary>
        /// PSK type
        /// </summary>
        PSK
    }

    /// <summary>
    /// Enumeration showing TestItemState
    /// </summary>
    public enum TestItemState
    {
        /// <summary>
        /// Shows the Inactive State
        /// </summary>
        Inactive,
        /// <summary>
        /// Shows the Active State
        /// </summary>
        Active,
        /// <summary>
        /// Shows the Active Not Supported State
        /// </summary>
        ActiveNotSupported
    }

    /// <summary>
    /// Order in which the Menu item shell be shown in e.g. “0-first, 1-second, 2-third”.
    /// </summary>
    public enum ItemOrder
    {
        /// <summary>
        /// First item in menu, sets all within the range to 0-first.
        /// </summary>
        First,
        /// <summary>
        /// Second item in menu, sets all within the range to 1-second..
        /// </summary>
        Second,
        /// <summary>
        /// Second item in menu, Sets all within the range to 2-third.
        /// </summary>
        Third
    }

    /// <summary>
    /// Application Access Control parameters
    /// </summary>
    /// <value>
    /// FullAccess (equals zero) signifies all access domains are ok<p/>
    /// UICCAccessMechanism (equals 0x03000000) signifies UICC Access as per item B9 in EN 101 266<p/>
    /// ProprietaryMechanism (equals 0x80) signifies Proprietary access mechanism as per item B9 in<p/>
    ///     EN 101 266<p/>
    ///  NoAccess(equals 0xFF) signifies no access allowed at all.
    /// </value>
    public enum AccessDomains
    {
        /// <summary>
        /// FullAccess (equals zero) signifies all access domains are allowed
        /// </summary>
        [Description("Full Access")]
        FullAccess = 0,
        /// <summary>
        /// UICCAccessMechanism (equals 0x03000000) signifies UICC Access as per item B9 in EN 101 266
        /// </summary>
        [Description("UICC access mechanism")]
        UICCAccessMechanism = 50331648,
        /// <summary>
        /// ProprietaryMechanism (equals 0x80) signifies Proprietary access mechanism as per item B9 in EN 101 266
        /// </summary>
        [Description("Proprietary mechanism")]
        ProprietaryMechanism = 128,
        /// <summary>
        /// NoAccess(equals 0xFF) signifies no access allowed at all.
        /// </summary>
        [Description("No access")]
        NoAccess = 255
    }

    /// <summary>
    /// Specify which algorithm to use for verification, message
    ///    authentication code generation and encryption.
    /// </summary>
    /// <value>
    /// None (equals zero) signifies no algorithm is available (Normal value if 
    ///     APPLICATION PROFILE is included in formatting data)<p/>
    /// StringRecognition (equals 0x01) Means that the Proprietary algorithm is to be contacted with 
    ///     the Toolkit character string as input<p/>
    ///  BitmapRecognition (equals 0x02) Means that the Proprietary algorithm is to be contacted with 
    ///     the Toolkit Bitmap object converted to a character string as described in Annex Y, 
    ///     using the 8-bit default; ISO 8859-1 alphabet
    ///     <p/>
    /// </value>
    public enum AlgoIdentifier
    {
        /// <summary>
        /// None (equals zero) signifies no algorithm is available (Normal value if APPLICATION PROFILE is included in formatting data)
        /// </summary>
        [Description("None")]
        None = 0,
        /// <summary>
        /// StringRecognition (equals 0x01) Means that the Proprietary algorithm is to be contacted with the Toolkit character string as input
        /// </summary>
        [Description("String Recognition")]
        StringRecognition = 1,
        /// <summary>
        /// BitmapRecognition (equals 0x02) Means that the Proprietary algorithm is to be contacted with the Toolkit Bitmap object converted to a character string as described in Annex Y, using the 8-bit default; ISO 8859-1 alphabet
        /// </summary>
        [Description("Bitmap Recognition")]
        BitmapRecognition = 2
    }

    /// <summary>
    /// Items with subscriber names
    /// </summary>
    public enum SubscriberName
    {
        Home = 0,
        Operator = 1,
        User = 2,
        Applicant = 3
    }

    /// <summary>
    /// The table below gives all the possible values for the byte that is used to indicate the combination of supported domains,
    ///  the basic service, and at which layer the data oject resides.
    /// </summary>
    public enum ContactlessItemType
    {
        [Description("Root")]
        Root = 0,
        [Description("Contactless Protocol Parameters")]
        ContactlessProtocolParameters = 1,
        [Description("Contactless Protocol Profiles")]
        ContactlessProtocolProfiles = 2,
        [Description("Protocol Parameters for Type A")]
        ProtocolParametersForTypeA = 3,
        [Description("Protocol Parameters for Type B")]
        ProtocolParametersForTypeB = 4,
        [Description("User Interaction Parameters")]
        UserInteractionParameters = 5,
        [Description("Add Group Authorization List")]
        GroupAuthorizationList = 6,
        [Description("Add CREL List")]
        CRELList = 7,
        [Description("Add Policy Restricted Applications")]
        PolicyRestrictedApplications = 8,
        [Description("Reader Mode Parameters")]
        ReaderModeParameters=9,
        /// <summary>
        /// None is 10, not 0, so an unassigned field of this type reads as Root.
        /// </summary>
        [Description("None")]
        None = 10

    }

    /// <summary>
    /// Argument to define the direction the search done in operation maintained in the directory. 
    /// The scope has the following alternative values:
    /// <para>
    /// 0 - SingleLevel
    /// </para>
    /// <para>
    /// 1 - SingleLevelWithSubHeader
    /// </para>
    /// <para>
    /// 2 - WholeSubTree
    /// </para>
    /// </summary>
    public enum OidScopeValue
    {
        /// <summary>
        /// SingleLevel. The scope is limited to the entry itself.
        /// </summary>
        SingleLevel = 0,
        /// <summary>
        /// SingleLevelWithSubHeader
        /// </summary>
        SingleLevelWithSubHeader = 1,
        /// <summary>
        /// WholeSubTree. The scope is limited to the entry and all of its subordinates .
        /// </summary>
        WholeSubTree = 2,
    }

    /// <summary>
    /// Security level defines the protocol to be used for communication.
    /// </summary>
    /// <example>
    /// 01, for SCP 02, with Implicit initiation<p/>
    /// 11, for SCP 02, with Explicit initiation<p/>
    /// 03, for SCP 03, with Implicit initiation not yet supported<p/>
    /// 13, for SCP 03, with Explicit initiation not yet supported
    /// </example>
    public enum SecurityLevel
    {
        /// <summary>
        /// 01, for SCP 02, with Implicit initiation
        /// </summary>
        [Description("SCP02 / Implicit Initiation")]
        SCP02_Implicit = 1,
        /// <summary>
        /// 11, for SCP 02, with Explicit initiation
        /// </summary>
        [Description("SCP02 / Explicit Initiation")]
        SCP02_Explicit = 17,
        /// <summary>
        /// 03, for SCP 03, with Implicit initiation not yet supported
        /// </summary>
        [Description("SCP03 / Implicit Initiation")]
        SCP03_Implicit = 3,
        /// <summary>
        /// 13, for SCP 03, with Explicit initiation not yet supported 
        /// </summary>
        [Description("SCP03 / Explicit Initiation")]
        SCP03_Explicit = 19
    }

    /// <summary>
    /// This value differentiate the downloaded SD with other remote OTA and OTA (Ex: TC T=0, T=1, Secure remote OTA)
    /// </summary>
    public enum EnumDownLoadedDeviceIdType
    {
        Default = 0,
        ComonDeviceId_GIP_ME_CardContentManagement = 1,//Here the device id is 13
        Remote = 2//Remote OTA (Tar1=B20001, B20002, etc) remote OTA : Devices must be 0e and 81
    }

    /// <summary>
    /// Tag Coding values
    /// </summary>
    public enum EnumTagCoding
    {
        /// <summary>
        /// 00 - Non-BER-TLV simple data objects encoded as “value” objects. A data object contains one or several key data elements or counter value.
        /// </summary>
        NonBERTLVSimpleDataObjects,
        /// <summary>
        /// 01 - BER-TLV encoding as defined in ISO/IEC 7819
        /// </summary>
        BER_TLVEncoding
    }

    /// <summary>
    /// Event type received for a SCWP app.
    /// </summary>
    public enum EventType
    {
        /// <summary>
        /// No member is 0, so default(EventType) has no name and prints as "0". Value-sorted lists
        /// run Binary, Get, Put, Close, Abort, AbortResponse, NA rather than in declaration order.
        /// </summary>
        Abort = 5,
        AbortResponse = 6,
        Binary = 1,
        Close = 4,
        Get = 2,
        Put = 3,
        NA=10
    }

    /// <summary>
    /// Possible Values for ExitType
    /// </summary>
    public enum ExitType
    {
        /// <summary>
        /// Named codes are 0, 8 to 11, 17 to 19 and 38 to 43. Any other code cast to ExitType has
        /// no name, and Enum.IsDefined returns false for it.
        /// </summary>
        SuccesfulCompletion = 0x00,
        UserRejectionInstall = 8,
        TerminalSideInstallError = 9,
        UICCSideInstallError = 10,
        ABORTFetchedCommandFromUICC = 11,
        NoResponseInstallNotificationUICC = 17,
        UICCBusyInstallNotification = 18,
        UserTimeoutinstall = 19,
        UserAbortedPROACTIVEINSTALLINSTALLFORLOAD=38,
        USEROTAINSTALLORDELETENOTACCEPTEDUI_ON_TE=39,
        UICCSideInstallDeleteError=40,
        UICCSideDeleteError=41,
        UICCBusyDeleteNotification=42,
        NoResponseDeleteNotificationUICC=43,
        /// <summary>
        /// Same value 11 as ABORTFetchedCommandFromUICC. The two compare equal, and ToString on 11
        /// may return either name.
        /// </summary>
        ABORTFetchedCommandFromUICCInstall=11
    }

    /// <summary>
    /// Same members in the same 0 to 2 order as ST8x2ToolkitProtocol, so a numeric cast between the
    /// two keeps the protocol; reordering either enum breaks that.
    /// </summary>
    public enum CommunicationProtocol
    {
        [Description("Shows the CAT-TP Protocol")]
        CAT_TP,
        [Description("Shows the SCP80 Protocol")]
        SCP80,
        [Description("Shows the SCP81 Protocol")]
        SCP81
    }

    /// <summary>
    /// This enumeration is used to identify the Card Identifier field support of any applet registered as Card Reader or uicc access feature.
    /// </summary>
    public enum Card_Identifier_Field_Support
    {
        /// <summary>
        /// None (0) means unset, which is distinct from CID_Not_Supported (2).
        /// </summary>
        [Description("None")]
        None = 0,

        [Description("CID supported")]
        CID_Supported = 1,

        [Description("CID not supported")]
        CID_Not_Supported = 2
    }

    /// <summary>
    /// Specify the Authentication and Encryption algorithm used for the 16 bit TAR value that is to be used.
    /// </summary>
    /// <value>
    /// 01 -   16 bit TAR will be used with 3G security for SCWP packets<br/>
    /// 02 -   16 bit TAR will be used with Triple-DES CBC with 8 byte MAC length for secured packets for SCWP packets<br/>
    /// 04 -   16 bit TAR will be used with SHA-1 for SCWP packets
    /// </value>
    public enum TargetAdressType
    {
        /// <summary>
        /// Values are the single bits 01, 02 and 04. Without [Flags], a combination such as 3 has
        /// no name and ToString gives "3".
        /// </summary>
        _3GSecurity = 1,
        TripleDES = 2,
        SHA_1 = 4
    }

    /// <summary>
    /// Possible Values for the Continuous Tag in Open Channel Command
    /// </summary>
    public enum Continuous_Processing
    {
        /// <summary>
        /// Shows not filled for continuous tag
        /// </summary>
        [Description("None")]
        None = 00,
        /// <summary>
        /// Continuous Processing Disabled
        /// </summary>
        [Description("Continuous Processing Disabled")]
        ContinuousProcessingDisabled = 01,
        /// <summary>
        /// Continuous Processing Enabled
        /// </summary>
        [Description("Continuous Processing Enabled")]
        ContinuousProcessingEnabled = 02
    }

    /// <summary>
    /// Values are single bits, with 16 unused and no [Flags] attribute. All is its own bit, 128,
    /// not the OR of the others (1+2+4+8+32+64 = 111), so testing for All means testing bit 128
    /// itself.
    /// </summary>
    public enum WordHideState
    {
        NoHidden = 0,
        SSHidden = 1,
        SSUSSDHidden = 2,
        DisplayTextHidden = 4,
        InutTextHidden = 8,
        UserExpectedHidden = 32,
        CardAppRelatedurl = 64,
        All = 128
    }
}
