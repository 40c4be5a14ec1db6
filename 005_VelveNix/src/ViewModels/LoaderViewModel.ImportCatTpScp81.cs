/*
 * Rebuilds CAT_TP and SCP81 loader items from saved XML: each method takes the element for one
 * item and copies its children onto a LoaderItemCommunicationProtocol. Both first set the protocol
 * and name, and go on only when the name contains that protocol's enum member name. They then
 * range-check the hex counter and write it to MainWindowViewModel.retainedValueOfScp80Counter, so
 * the last item imported leaves its counter there. Keyset settings come only from the keyset child
 * element: enum children are parsed by member name through Enum.Parse, and strings are read
 * directly or through GetElementValue. The CAT_TP path also fills OTA settings, falling back to
 * the plain ones, and the SCP81 path ticks matching cipher suites.
 */
using VelveNix.Common;
using VelveNix.Enums;
using System;
using System.Xml;
using VelveNix.SecurityProtocolManager.SCP81SupportedClasses;
using VelveNix.ViewModel;
using VelveNix.ViewModel.Base;
using VelveNix.Models.Configurations;
using VelveNix.Loader;

namespace VelveNix.ViewModels
{
    public partial class LoaderViewModel : BaseViewModel
    {
        #region Methods

        /// <summary>
        /// Fills currentLoaderItem from a CAT_TP item element; node is that element, and its keyset
        /// data sits under a SelectedCATTPKeyset child. Enum children are optional, and when one is
        /// absent its property keeps whatever the new CATTP holds. Text that names no member makes
        /// Enum.Parse throw ArgumentException, which is not caught here, so one bad value ends the
        /// import of this item while the fields already assigned stay on currentLoaderItem.
        /// </summary>
        private void DoImportCat_Tp(object loaderItem, XmlNode node, LoaderItemCommunicationProtocol currentLoaderItem)
        {
            // The protocol is set before the name check, so even an item whose name fails that
            // check comes back marked CAT_TP.
            currentLoaderItem.SelectedProtocol = CommunicationProtocol.CAT_TP;
            currentLoaderItem.Name = GetElementValue(node["Name"]);
            // Gate on the name: CommunicationProtocol.CAT_TP.ToString() yields the member name
            // CAT_TP, and string.Contains is an ordinal, case-sensitive match. An item named 'My
            // CAT_TP item' is imported in full, while one named 'My item' keeps only its protocol
            // and name.
            if (currentLoaderItem.Name.Contains(CommunicationProtocol.CAT_TP.ToString()))
            {
                currentLoaderItem.CurrentCounter = GetElementValue(node["CurrentCounter"]);
                // The counter is held as a hex string and is parsed to a long only for this range
                // check; when it passes, the stored value stays the original text.
                if (HexStringConverter.HexStringToLong(currentLoaderItem.CurrentCounter) <= Constants.COUNTER_MAXIMUM_VALUE)
                {
                    // Within range, the imported counter becomes the value retained in
                    // MainWindowViewModel, and each later import overwrites it.
                    MainWindowViewModel.retainedValueOfScp80Counter = currentLoaderItem.CurrentCounter;
                }
                else
                {
                    // Above the maximum, the counter is clamped to ten hex F digits rather than
                    // rejected, and the item and the retained value are set together so the two
                    // stay in step.
                    currentLoaderItem.CurrentCounter = "FFFFFFFFFF";
                    MainWindowViewModel.retainedValueOfScp80Counter = "FFFFFFFFFF";
                }
                // Without this child, SelectedCATTPKeyset is not touched at all, so the item keeps
                // whatever keyset it already had.
                if (node["SelectedCATTPKeyset"] != null)
                {
                    // A new CATTP is created each time, so no setting from an earlier keyset on
                    // this item survives; everything below fills the fresh instance.
                    currentLoaderItem.SelectedCATTPKeyset = new CATTP();
                    currentLoaderItem.SelectedCATTPKeyset.Name = GetElementValue(node["SelectedCATTPKeyset"]["Name"]);
                    // Each enum child follows one pattern: only when the element is present is its
                    // InnerText parsed as a member name of the property's enum type.
                    if (node["SelectedCATTPKeyset"]["CounterMode"] != null)
                        currentLoaderItem.SelectedCATTPKeyset.CounterMode = (CounterMode)(Enum.Parse(typeof(CounterMode), node["SelectedCATTPKeyset"]["CounterMode"].InnerText));
                    if (node["SelectedCATTPKeyset"]["PORStatus"] != null)
                        currentLoaderItem.SelectedCATTPKeyset.PORStatus = (PORStatus)(Enum.Parse(typeof(PORStatus), node["SelectedCATTPKeyset"]["PORStatus"].InnerText));
                    if (node["SelectedCATTPKeyset"]["PORSecurity"] != null)
                        currentLoaderItem.SelectedCATTPKeyset.PORSecurity = (PORSecurity)(Enum.Parse(typeof(PORSecurity), node["SelectedCATTPKeyset"]["PORSecurity"].InnerText));
                    if (node["SelectedCATTPKeyset"]["CipherMode"] != null)
                        currentLoaderItem.SelectedCATTPKeyset.CipherMode = (CipherMode)(Enum.Parse(typeof(CipherMode), node["SelectedCATTPKeyset"]["CipherMode"].InnerText));
                    if (node["SelectedCATTPKeyset"]["KICAlgoMode"] != null)
                        currentLoaderItem.SelectedCATTPKeyset.KICAlgoMode = (KICAlgoMode)(Enum.Parse(typeof(KICAlgoMode), node["SelectedCATTPKeyset"]["KICAlgoMode"].InnerText));
                    if (node["SelectedCATTPKeyset"]["IntegrityMode"] != null)
                        currentLoaderItem.SelectedCATTPKeyset.IntegrityMode = (IntegrityMode)(Enum.Parse(typeof(IntegrityMode), node["SelectedCATTPKeyset"]["IntegrityMode"].InnerText));
                    if (node["SelectedCATTPKeyset"]["KIDAlgoMode"] != null)
                        currentLoaderItem.SelectedCATTPKeyset.KIDAlgoMode = (KIDAlgoMode)(Enum.Parse(typeof(KIDAlgoMode), node["SelectedCATTPKeyset"]["KIDAlgoMode"].InnerText));
                    if (node["SelectedCATTPKeyset"]["MACLengthMode"] != null)
                        currentLoaderItem.SelectedCATTPKeyset.MACLengthMode = (MACLengthMode)(Enum.Parse(typeof(MACLengthMode), node["SelectedCATTPKeyset"]["MACLengthMode"].InnerText));
                    // SPI, KIC and KID are read through GetElementValue with no presence check,
                    // unlike the enum children. A missing element makes the indexer pass null to
                    // that helper.
                    currentLoaderItem.SelectedCATTPKeyset.SPI = GetElementValue(node["SelectedCATTPKeyset"]["SPI"]);

                    currentLoaderItem.SelectedCATTPKeyset.KIC = GetElementValue(node["SelectedCATTPKeyset"]["KIC"]);

                    currentLoaderItem.SelectedCATTPKeyset.KID = GetElementValue(node["SelectedCATTPKeyset"]["KID"]);

                    if (node["SelectedCATTPKeyset"]["PORResponseMessageType"] != null)
                        currentLoaderItem.SelectedCATTPKeyset.PORResponseMessageType = (PORResponseMessageType)(Enum.Parse(typeof(PORResponseMessageType), node["SelectedCATTPKeyset"]["PORResponseMessageType"].InnerText));
                    // A key index is stored with a leading character that is dropped and replaced
                    // by an underscore before parsing, so text 'K1' is looked up as member '_1'.
                    // An element that is present but empty makes Substring(1) throw
                    // ArgumentOutOfRangeException.
                    if (node["SelectedCATTPKeyset"]["KICkeyIndex"] != null)
                        currentLoaderItem.SelectedCATTPKeyset.KICAlgoKeyIndex = (KICkeyIndex)(Enum.Parse(typeof(KICkeyIndex), "_" + node["SelectedCATTPKeyset"]["KICkeyIndex"].InnerText.Substring(1)));
                    if (node["SelectedCATTPKeyset"]["KIDkeyIndex"] != null)
                        currentLoaderItem.SelectedCATTPKeyset.KIDAlgokeyIndex = (KIDkeyIndex)(Enum.Parse(typeof(KIDkeyIndex), "_" + node["SelectedCATTPKeyset"]["KIDkeyIndex"].InnerText.Substring(1)));
                    if (node["SelectedCATTPKeyset"]["CommandDataFormat"] != null)
                        currentLoaderItem.SelectedCATTPKeyset.CommandDataFormat = (CommandDataFormat)(Enum.Parse(typeof(CommandDataFormat), node["SelectedCATTPKeyset"]["CommandDataFormat"].InnerText));
                    if (node["SelectedCATTPKeyset"]["CRCMode"] != null)
                        currentLoaderItem.SelectedCATTPKeyset.CRCMode = (CRCMode)(Enum.Parse(typeof(CRCMode), node["SelectedCATTPKeyset"]["CRCMode"].InnerText));
                    if (node["SelectedCATTPKeyset"]["KeyLengthKIC"] != null)
                        currentLoaderItem.SelectedCATTPKeyset.KeyLengthKIC = (KeyLengthKICMode)(Enum.Parse(typeof(KeyLengthKICMode), node["SelectedCATTPKeyset"]["KeyLengthKIC"].InnerText));
                    if (node["SelectedCATTPKeyset"]["KeyLengthKID"] != null)
                        currentLoaderItem.SelectedCATTPKeyset.KeyLengthKID = (KeyLengthKIDMode)(Enum.Parse(typeof(KeyLengthKIDMode), node["SelectedCATTPKeyset"]["KeyLengthKID"].InnerText));

                    // The key values and TAR are copied as text, and nothing here checks their
                    // length against the KeyLength settings read above.
                    currentLoaderItem.SelectedCATTPKeyset.KeyKIC = GetElementValue(node["SelectedCATTPKeyset"]["KeyKIC"]);
                    currentLoaderItem.SelectedCATTPKeyset.KeyKID = GetElementValue(node["SelectedCATTPKeyset"]["KeyKID"]);
                    currentLoaderItem.SelectedCATTPKeyset.TAR = GetElementValue(node["SelectedCATTPKeyset"]["TAR"]);

                    // Whether OTA_SPI is present decides the source of every OTA_ setting. If it
                    // exists, each OTA_ property comes from its own OTA_ element; if not, the else
                    // branch copies the plain elements. An item that has OTA_SPI but no OTA_KeyKIC
                    // still takes this branch, so OTA_KeyKIC is read from a missing element rather
                    // than from KeyKIC.
                    if (node["SelectedCATTPKeyset"]["OTA_SPI"] != null)
                    {
                        // Same pattern as the plain settings, but every element name carries the
                        // OTA_ prefix, and each OTA_ enum child is optional on its own.
                        if (node["SelectedCATTPKeyset"]["OTA_CounterMode"] != null)
                            currentLoaderItem.SelectedCATTPKeyset.OTA_CounterMode = (CounterMode)(Enum.Parse(typeof(CounterMode), node["SelectedCATTPKeyset"]["OTA_CounterMode"].InnerText));
                        if (node["SelectedCATTPKeyset"]["OTA_PORStatus"] != null)
                            currentLoaderItem.SelectedCATTPKeyset.OTA_PORStatus = (PORStatus)(Enum.Parse(typeof(PORStatus), node["SelectedCATTPKeyset"]["OTA_PORStatus"].InnerText));
                        if (node["SelectedCATTPKeyset"]["OTA_PORSecurity"] != null)
                            currentLoaderItem.SelectedCATTPKeyset.OTA_PORSecurity = (PORSecurity)(Enum.Parse(typeof(PORSecurity), node["SelectedCATTPKeyset"]["OTA_PORSecurity"].InnerText));
                        if (node["SelectedCATTPKeyset"]["OTA_CipherMode"] != null)
                            currentLoaderItem.SelectedCATTPKeyset.OTA_CipherMode = (CipherMode)(Enum.Parse(typeof(CipherMode), node["SelectedCATTPKeyset"]["OTA_CipherMode"].InnerText));
                        if (node["SelectedCATTPKeyset"]["OTA_KICAlgoMode"] != null)
                            currentLoaderItem.SelectedCATTPKeyset.OTA_KICAlgoMode = (KICAlgoMode)(Enum.Parse(typeof(KICAlgoMode), node["SelectedCATTPKeyset"]["OTA_KICAlgoMode"].InnerText));
                        if (node["SelectedCATTPKeyset"]["OTA_IntegrityMode"] != null)
                            currentLoaderItem.SelectedCATTPKeyset.OTA_IntegrityMode = (IntegrityMode)(Enum.Parse(typeof(IntegrityMode), node["SelectedCATTPKeyset"]["OTA_IntegrityMode"].InnerText));
                        if (node["SelectedCATTPKeyset"]["OTA_KIDAlgoMode"] != null)
                            currentLoaderItem.SelectedCATTPKeyset.OTA_KIDAlgoMode = (KIDAlgoMode)(Enum.Parse(typeof(KIDAlgoMode), node["SelectedCATTPKeyset"]["OTA_KIDAlgoMode"].InnerText));
                        if (node["SelectedCATTPKeyset"]["OTA_MACLengthMode"] != null)
                            currentLoaderItem.SelectedCATTPKeyset.OTA_MACLengthMode = (MACLengthMode)(Enum.Parse(typeof(MACLengthMode), node["SelectedCATTPKeyset"]["OTA_MACLengthMode"].InnerText));
                        currentLoaderItem.SelectedCATTPKeyset.OTA_SPI = GetElementValue(node["SelectedCATTPKeyset"]["OTA_SPI"]);
                        currentLoaderItem.SelectedCATTPKeyset.OTA_KIC = GetElementValue(node["SelectedCATTPKeyset"]["OTA_KIC"]);
                        currentLoaderItem.SelectedCATTPKeyset.OTA_KID = GetElementValue(node["SelectedCATTPKeyset"]["OTA_KID"]);
                        if (node["SelectedCATTPKeyset"]["OTA_PORResponseMessageType"] != null)
                            currentLoaderItem.SelectedCATTPKeyset.OTA_PORResponseMessageType = (PORResponseMessageType)(Enum.Parse(typeof(PORResponseMessageType), node["SelectedCATTPKeyset"]["OTA_PORResponseMessageType"].InnerText));
                        // OTA key indexes get the same first-character-to-underscore rewrite as
                        // the plain ones, and the same exception on empty text.
                        if (node["SelectedCATTPKeyset"]["OTA_KICkeyIndex"] != null)
                            currentLoaderItem.SelectedCATTPKeyset.OTA_KICAlgoKeyIndex = (KICkeyIndex)(Enum.Parse(typeof(KICkeyIndex), "_" + node["SelectedCATTPKeyset"]["OTA_KICkeyIndex"].InnerText.Substring(1)));
                        if (node["SelectedCATTPKeyset"]["OTA_KIDkeyIndex"] != null)
                            currentLoaderItem.SelectedCATTPKeyset.OTA_KIDAlgokeyIndex = (KIDkeyIndex)(Enum.Parse(typeof(KIDkeyIndex), "_" + node["SelectedCATTPKeyset"]["OTA_KIDkeyIndex"].InnerText.Substring(1)));
                        if (node["SelectedCATTPKeyset"]["OTA_CommandDataFormat"] != null)
                            currentLoaderItem.SelectedCATTPKeyset.OTA_CommandDataFormat = (CommandDataFormat)(Enum.Parse(typeof(CommandDataFormat), node["SelectedCATTPKeyset"]["OTA_CommandDataFormat"].InnerText));
                        if (node["SelectedCATTPKeyset"]["OTA_CRCMode"] != null)
                            currentLoaderItem.SelectedCATTPKeyset.OTA_CRCMode = (CRCMode)(Enum.Parse(typeof(CRCMode), node["SelectedCATTPKeyset"]["OTA_CRCMode"].InnerText));
                        if (node["SelectedCATTPKeyset"]["OTA_KeyLengthKIC"] != null)
                            currentLoaderItem.SelectedCATTPKeyset.OTA_KeyLengthKIC = (KeyLengthKICMode)(Enum.Parse(typeof(KeyLengthKICMode), node["SelectedCATTPKeyset"]["OTA_KeyLengthKIC"].InnerText));
                        if (node["SelectedCATTPKeyset"]["OTA_KeyLengthKID"] != null)
                            currentLoaderItem.SelectedCATTPKeyset.OTA_KeyLengthKID = (KeyLengthKIDMode)(Enum.Parse(typeof(KeyLengthKIDMode), node["SelectedCATTPKeyset"]["OTA_KeyLengthKID"].InnerText));
                        currentLoaderItem.SelectedCATTPKeyset.OTA_KeyKIC = GetElementValue(node["SelectedCATTPKeyset"]["OTA_KeyKIC"]);
                        currentLoaderItem.SelectedCATTPKeyset.OTA_KeyKID = GetElementValue(node["SelectedCATTPKeyset"]["OTA_KeyKID"]);
                        currentLoaderItem.SelectedCATTPKeyset.OTA_TAR = GetElementValue(node["SelectedCATTPKeyset"]["OTA_TAR"]);
                    }
                    else
                    {
                        // Fallback for items with no OTA_SPI: each OTA_ property is parsed again
                        // from the plain element, which gives OTA settings equal to the main ones.
                        // An absent enum child leaves both the plain and the OTA property at the
                        // values of the new CATTP.
                        if (node["SelectedCATTPKeyset"]["CounterMode"] != null)
                            currentLoaderItem.SelectedCATTPKeyset.OTA_CounterMode = (CounterMode)(Enum.Parse(typeof(CounterMode), node["SelectedCATTPKeyset"]["CounterMode"].InnerText));
                        if (node["SelectedCATTPKeyset"]["PORStatus"] != null)
                            currentLoaderItem.SelectedCATTPKeyset.OTA_PORStatus = (PORStatus)(Enum.Parse(typeof(PORStatus), node["SelectedCATTPKeyset"]["PORStatus"].InnerText));
                        if (node["SelectedCATTPKeyset"]["PORSecurity"] != null)
                            currentLoaderItem.SelectedCATTPKeyset.OTA_PORSecurity = (PORSecurity)(Enum.Parse(typeof(PORSecurity), node["SelectedCATTPKeyset"]["PORSecurity"].InnerText));
                        if (node["SelectedCATTPKeyset"]["CipherMode"] != null)
                            currentLoaderItem.SelectedCATTPKeyset.OTA_CipherMode = (CipherMode)(Enum.Parse(typeof(CipherMode), node["SelectedCATTPKeyset"]["CipherMode"].InnerText));
                        if (node["SelectedCATTPKeyset"]["KICAlgoMode"] != null)
                            currentLoaderItem.SelectedCATTPKeyset.OTA_KICAlgoMode = (KICAlgoMode)(Enum.Parse(typeof(KICAlgoMode), node["SelectedCATTPKeyset"]["KICAlgoMode"].InnerText));
                        if (node["SelectedCATTPKeyset"]["IntegrityMode"] != null)
                            currentLoaderItem.SelectedCATTPKeyset.OTA_IntegrityMode = (IntegrityMode)(Enum.Parse(typeof(IntegrityMode), node["SelectedCATTPKeyset"]["IntegrityMode"].InnerText));
                        if (node["SelectedCATTPKeyset"]["KIDAlgoMode"] != null)
                            currentLoaderItem.SelectedCATTPKeyset.OTA_KIDAlgoMode = (KIDAlgoMode)(Enum.Parse(typeof(KIDAlgoMode), node["SelectedCATTPKeyset"]["KIDAlgoMode"].InnerText));
                        if (node["SelectedCATTPKeyset"]["MACLengthMode"] != null)
                            currentLoaderItem.SelectedCATTPKeyset.OTA_MACLengthMode = (MACLengthMode)(Enum.Parse(typeof(MACLengthMode), node["SelectedCATTPKeyset"]["MACLengthMode"].InnerText));
                        // Text fields fall back the same way, so OTA_SPI, OTA_KIC and OTA_KID take
                        // the plain SPI, KIC and KID.
                        currentLoaderItem.SelectedCATTPKeyset.OTA_SPI = GetElementValue(node["SelectedCATTPKeyset"]["SPI"]);
                        currentLoaderItem.SelectedCATTPKeyset.OTA_KIC = GetElementValue(node["SelectedCATTPKeyset"]["KIC"]);
                        currentLoaderItem.SelectedCATTPKeyset.OTA_KID = GetElementValue(node["SelectedCATTPKeyset"]["KID"]);
                        if (node["SelectedCATTPKeyset"]["PORResponseMessageType"] != null)
                            currentLoaderItem.SelectedCATTPKeyset.OTA_PORResponseMessageType = (PORResponseMessageType)(Enum.Parse(typeof(PORResponseMessageType), node["SelectedCATTPKeyset"]["PORResponseMessageType"].InnerText));
                        if (node["SelectedCATTPKeyset"]["KICkeyIndex"] != null)
                            currentLoaderItem.SelectedCATTPKeyset.OTA_KICAlgoKeyIndex = (KICkeyIndex)(Enum.Parse(typeof(KICkeyIndex), "_" + node["SelectedCATTPKeyset"]["KICkeyIndex"].InnerText.Substring(1)));
                        if (node["SelectedCATTPKeyset"]["KIDkeyIndex"] != null)
                            currentLoaderItem.SelectedCATTPKeyset.OTA_KIDAlgokeyIndex = (KIDkeyIndex)(Enum.Parse(typeof(KIDkeyIndex), "_" + node["SelectedCATTPKeyset"]["KIDkeyIndex"].InnerText.Substring(1)));
                        if (node["SelectedCATTPKeyset"]["CommandDataFormat"] != null)
                            currentLoaderItem.SelectedCATTPKeyset.OTA_CommandDataFormat = (CommandDataFormat)(Enum.Parse(typeof(CommandDataFormat), node["SelectedCATTPKeyset"]["CommandDataFormat"].InnerText));
                        if (node["SelectedCATTPKeyset"]["CRCMode"] != null)
                            currentLoaderItem.SelectedCATTPKeyset.OTA_CRCMode = (CRCMode)(Enum.Parse(typeof(CRCMode), node["SelectedCATTPKeyset"]["CRCMode"].InnerText));
                        if (node["SelectedCATTPKeyset"]["KeyLengthKIC"] != null)
                            currentLoaderItem.SelectedCATTPKeyset.OTA_KeyLengthKIC = (KeyLengthKICMode)(Enum.Parse(typeof(KeyLengthKICMode), node["SelectedCATTPKeyset"]["KeyLengthKIC"].InnerText));
                        if (node["SelectedCATTPKeyset"]["KeyLengthKID"] != null)
                            currentLoaderItem.SelectedCATTPKeyset.OTA_KeyLengthKID = (KeyLengthKIDMode)(Enum.Parse(typeof(KeyLengthKIDMode), node["SelectedCATTPKeyset"]["KeyLengthKID"].InnerText));

                        // Keys and TAR are copied last, so after this branch an item without OTA
                        // elements gets an OTA keyset identical to its plain one.
                        currentLoaderItem.SelectedCATTPKeyset.OTA_KeyKIC = GetElementValue(node["SelectedCATTPKeyset"]["KeyKIC"]);
                        currentLoaderItem.SelectedCATTPKeyset.OTA_KeyKID = GetElementValue(node["SelectedCATTPKeyset"]["KeyKID"]);
                        currentLoaderItem.SelectedCATTPKeyset.OTA_TAR = GetElementValue(node["SelectedCATTPKeyset"]["TAR"]);
                    }

                    // These settings are read after the OTA choice and are shared by both
                    // branches. Here the channel element is named ChannelNumber, while the
                    // property is ChannelID and the SCP81 import reads an element named ChannelID.
                    if (node["SelectedCATTPKeyset"]["ChannelNumber"] != null)
                        currentLoaderItem.SelectedCATTPKeyset.ChannelID = (ChannelID)(Enum.Parse(typeof(ChannelID), node["SelectedCATTPKeyset"]["ChannelNumber"].InnerText));
                    // CommandDetail, DeviceIdentity, AlphaIdentifier and BearerDescription are
                    // plain strings: InnerText is taken as it is when present, and an absent
                    // element leaves the property untouched.
                    if (node["SelectedCATTPKeyset"]["CommandDetail"] != null)
                        currentLoaderItem.SelectedCATTPKeyset.CommandDetail = node["SelectedCATTPKeyset"]["CommandDetail"].InnerText;
                    if (node["SelectedCATTPKeyset"]["DeviceIdentity"] != null)
                        currentLoaderItem.SelectedCATTPKeyset.DeviceIdentity = node["SelectedCATTPKeyset"]["DeviceIdentity"].InnerText;
                    if (node["SelectedCATTPKeyset"]["AlphaIdentifier"] != null)
                        currentLoaderItem.SelectedCATTPKeyset.AlphaIdentifier = node["SelectedCATTPKeyset"]["AlphaIdentifier"].InnerText;
                    if (node["SelectedCATTPKeyset"]["BearerDescription"] != null)
                        currentLoaderItem.SelectedCATTPKeyset.BearerDescription = node["SelectedCATTPKeyset"]["BearerDescription"].InnerText;
                    // Buffer size, access name, address and login data go through GetElementValue
                    // with no presence check, so these properties are always assigned, whatever
                    // that helper returns for a missing element.
                    currentLoaderItem.SelectedCATTPKeyset.BufferSize = GetElementValue(node["SelectedCATTPKeyset"]["BufferSize"]);
                    currentLoaderItem.SelectedCATTPKeyset.NetworkAccessName = GetElementValue(node["SelectedCATTPKeyset"]["NetworkAccessName"]);
                    currentLoaderItem.SelectedCATTPKeyset.OtherAddress = GetElementValue(node["SelectedCATTPKeyset"]["OtherAddress"]);
                    currentLoaderItem.SelectedCATTPKeyset.UserLogin = GetElementValue(node["SelectedCATTPKeyset"]["UserLogin"]);
                    currentLoaderItem.SelectedCATTPKeyset.Password = GetElementValue(node["SelectedCATTPKeyset"]["Password"]);
                    // TransportLevel, TextAttribute and FrameIdentifier follow the guarded
                    // InnerText pattern, while the fields between them use GetElementValue.
                    if (node["SelectedCATTPKeyset"]["TransportLevel"] != null)
                        currentLoaderItem.SelectedCATTPKeyset.TransportLevel = node["SelectedCATTPKeyset"]["TransportLevel"].InnerText;
                    currentLoaderItem.SelectedCATTPKeyset.DataDestinationAddress = GetElementValue(node["SelectedCATTPKeyset"]["DataDestinationAddress"]);
                    if (node["SelectedCATTPKeyset"]["TextAttribute"] != null)
                        currentLoaderItem.SelectedCATTPKeyset.TextAttribute = node["SelectedCATTPKeyset"]["TextAttribute"].InnerText;
                    if (node["SelectedCATTPKeyset"]["FrameIdentifier"] != null)
                        currentLoaderItem.SelectedCATTPKeyset.FrameIdentifier = node["SelectedCATTPKeyset"]["FrameIdentifier"].InnerText;
                    // Port, SDU size, initial sequence number and identification data are kept as
                    // text, with no numeric parsing or range check on import.
                    currentLoaderItem.SelectedCATTPKeyset.DestinationPort = GetElementValue(node["SelectedCATTPKeyset"]["DestinationPort"]);
                    currentLoaderItem.SelectedCATTPKeyset.MaxSDUSize = GetElementValue(node["SelectedCATTPKeyset"]["MaxSDUSize"]);
                    currentLoaderItem.SelectedCATTPKeyset.InitialSequenceNumber = GetElementValue(node["SelectedCATTPKeyset"]["InitialSequenceNumber"]);
                    currentLoaderItem.SelectedCATTPKeyset.IdentificationData = GetElementValue(node["SelectedCATTPKeyset"]["IdentificationData"]);
                }
            }
        }

        /// <summary>
        /// Fills currentLoaderItem from an SCP81 item element with the same protocol, name and
        /// counter steps as the CAT_TP import, then reads the SelectedSCP81Keyset child. Settings
        /// shared with SCP80 are delegated to SetSCP80AndSCP81CommonProperties, and the cipher
        /// suite list is restored by ticking entries by name. As in the CAT_TP import, an enum
        /// child whose text names no member throws from Enum.Parse.
        /// </summary>
        private void DoImportScp81(object loaderItem, XmlNode node, LoaderItemCommunicationProtocol currentLoaderItem)
        {
            currentLoaderItem.SelectedProtocol = CommunicationProtocol.SCP81;
            currentLoaderItem.Name = GetElementValue(node["Name"]);
            // Name gate against 'SCP81', the member name of CommunicationProtocol.SCP81; an item
            // whose name lacks it keeps only its protocol and name.
            if (currentLoaderItem.Name.Contains(CommunicationProtocol.SCP81.ToString()))
            {
                currentLoaderItem.CurrentCounter = GetElementValue(node["CurrentCounter"]);
                // Same range check and clamp as for CAT_TP. The counter also goes to
                // retainedValueOfScp80Counter, the same value the CAT_TP import writes, so
                // whichever item is imported last sets it.
                if (HexStringConverter.HexStringToLong(currentLoaderItem.CurrentCounter) <= Constants.COUNTER_MAXIMUM_VALUE)
                {
                    MainWindowViewModel.retainedValueOfScp80Counter = currentLoaderItem.CurrentCounter;
                }
                else
                {
                    currentLoaderItem.CurrentCounter = "FFFFFFFFFF";
                    MainWindowViewModel.retainedValueOfScp80Counter = "FFFFFFFFFF";
                }
                if (node["SelectedSCP81Keyset"] != null)
                {
                    // A fresh SCP81 replaces any existing keyset before the helper below runs.
                    currentLoaderItem.SelectedSCP81Keyset = new SCP81();
                    // Called only after the new SCP81 is assigned, and given the whole item
                    // element. Anything it writes onto SelectedSCP81Keyset stays, unless one of
                    // the reads that follow assigns the same property.
                    SetSCP80AndSCP81CommonProperties(currentLoaderItem, node);
                    currentLoaderItem.SelectedSCP81Keyset.Name = GetElementValue(node["SelectedSCP81Keyset"]["Name"]);
                    // Optional enum children use the guarded Enum.Parse pattern. Address,
                    // credentials, PSK identity and key, key version, and admin host, URI and
                    // agent are copied as text through GetElementValue.
                    if (node["SelectedSCP81Keyset"]["BearerDescriptionType"] != null)
                        currentLoaderItem.SelectedSCP81Keyset.BearerDescriptionType = (BearerDescriptionType)(Enum.Parse(typeof(BearerDescriptionType), node["SelectedSCP81Keyset"]["BearerDescriptionType"].InnerText));
                    currentLoaderItem.SelectedSCP81Keyset.BearerDescriptionParameter = GetElementValue(node["SelectedSCP81Keyset"]["BearerDescriptionParameter"]);
                    currentLoaderItem.SelectedSCP81Keyset.BufferSize = GetElementValue(node["SelectedSCP81Keyset"]["BufferSize"]);
                    currentLoaderItem.SelectedSCP81Keyset.NetworkAccessName = GetElementValue(node["SelectedSCP81Keyset"]["NetworkAccessName"]); ;
                    if (node["SelectedSCP81Keyset"]["TransportProtocolType"] != null)
                        currentLoaderItem.SelectedSCP81Keyset.TransportProtocolType = (TransportProtocolType)(Enum.Parse(typeof(TransportProtocolType), node["SelectedSCP81Keyset"]["TransportProtocolType"].InnerText));
                    currentLoaderItem.SelectedSCP81Keyset.PortNumber = GetElementValue(node["SelectedSCP81Keyset"]["PortNumber"]);
                    if (node["SelectedSCP81Keyset"]["IPType"] != null)
                        currentLoaderItem.SelectedSCP81Keyset.IPType = (IPType)(Enum.Parse(typeof(IPType), node["SelectedSCP81Keyset"]["IPType"].InnerText));
                    currentLoaderItem.SelectedSCP81Keyset.IpAddress = GetElementValue(node["SelectedSCP81Keyset"]["IpAddress"]);
                    currentLoaderItem.SelectedSCP81Keyset.UserLogin = GetElementValue(node["SelectedSCP81Keyset"]["UserLogin"]);
                    currentLoaderItem.SelectedSCP81Keyset.Password = GetElementValue(node["SelectedSCP81Keyset"]["Password"]);
                    currentLoaderItem.SelectedSCP81Keyset.PSKIdentity = GetElementValue(node["SelectedSCP81Keyset"]["PSKIdentity"]);
                    currentLoaderItem.SelectedSCP81Keyset.PSKTLSKey = GetElementValue(node["SelectedSCP81Keyset"]["PSKTLSKey"]);
                    currentLoaderItem.SelectedSCP81Keyset.KeyVersion = GetElementValue(node["SelectedSCP81Keyset"]["KeyVersion"]);
                    currentLoaderItem.SelectedSCP81Keyset.AdminHost = GetElementValue(node["SelectedSCP81Keyset"]["AdminHost"]);
                    currentLoaderItem.SelectedSCP81Keyset.AdminURI = GetElementValue(node["SelectedSCP81Keyset"]["AdminURI"]);
                    currentLoaderItem.SelectedSCP81Keyset.AgentID = GetElementValue(node["SelectedSCP81Keyset"]["AgentID"]);
                    // Cipher suites are saved as one string of names joined by '/'. A null or
                    // empty value leaves the suite list as it is.
                    string cipherSuites = GetElementValue(node["SelectedSCP81Keyset"]["CipherSuites"]);
                    if (!string.IsNullOrEmpty(cipherSuites))
                    {
                        // The list is created through SetCipherSuites only when absent, so an
                        // existing list is ticked in place.
                        if (currentLoaderItem.SelectedSCP81Keyset.CipherSuites == null)
                            currentLoaderItem.SelectedSCP81Keyset.CipherSuites = SetCipherSuites();
                        // For example, 'X/Y' splits into 'X' and 'Y', and each part is matched
                        // against CipherSuite_Name with ordinal, case-sensitive equality.
                        string[] cipherSuitesArray = cipherSuites.Split('/');
                        foreach (var cS in cipherSuitesArray)
                        {
                            // Nested loop: for every saved name, scan the list and tick the first
                            // suite with exactly that name. Saved names with no match are ignored,
                            // and suites that are not named are not cleared, so a suite ticked
                            // earlier stays ticked.
                            foreach (CipherSuite cipherSuite in currentLoaderItem.SelectedSCP81Keyset.CipherSuites)
                            {
                                if (cS == cipherSuite.CipherSuite_Name)
                                {
                                    cipherSuite.Check_Status = true;
                                    // Stop at the first match. If the list holds two suites with
                                    // the same name, only the first is ticked; a name repeated in
                                    // the saved string just ticks the same suite again.
                                    break;
                                }
                            }
                        }
                    }
                    // Unlike the CAT_TP import, the channel comes from an element named ChannelID.
                    if (node["SelectedSCP81Keyset"]["ChannelID"] != null)
                        currentLoaderItem.SelectedSCP81Keyset.ChannelID = (ChannelID)(Enum.Parse(typeof(ChannelID), node["SelectedSCP81Keyset"]["ChannelID"].InnerText));
                    // The target application AID is taken as raw InnerText when present, with no
                    // format check.
                    if (node["SelectedSCP81Keyset"]["TargetApplicationAID"] != null)
                        currentLoaderItem.SelectedSCP81Keyset.TargetApplicationAID = node["SelectedSCP81Keyset"]["TargetApplicationAID"].InnerText;
                }
            }
        }

        #endregion Methods
    }
}
