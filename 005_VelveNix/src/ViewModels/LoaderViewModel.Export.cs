/*
 * Serializes the loader's item tree to XML through an XmlTextWriter supplied by the caller.
 * Exportreecontent walks a collection of loader items, asks GetLoaderItemType for each item's
 * kind, and hands the item to the writer method for that kind. It recurses into container kinds so
 * their children are written inside the parent's element. Reset, APDU, Script and Applet writers
 * open and close their own Item element. The SecurityProtocol and Package writers leave their Item
 * open, and Exportreecontent closes it after the children. The keyset writers add nested keyset
 * elements and skip them entirely when no named keyset is selected.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml;

using VelveNix.ViewModel.Base;
using VelveNix.Loader;
using VelveNix.Enums;
using VelveNix.Contactless.ViewModels;

namespace VelveNix.ViewModels
{
    public partial class LoaderViewModel : BaseViewModel
    {

        #region Private Methods

        /// <summary>
        /// Writes the selected CATTP keyset of a communication-protocol item as one
        /// SelectedCATTPKeyset element. It holds the security fields, the same fields again under
        /// OTA_ names, the channel number and the CATTP channel parameters.
        /// </summary>
        private void DoExportCATTPKeyset(XmlTextWriter textWriter, object values)
        {
            // values must be a LoaderItemCommunicationProtocol: for any other object the as-cast
            // yields null, and reading SelectedCATTPKeyset then throws NullReferenceException.
            var selectedCATTPProtocol = (values as LoaderItemCommunicationProtocol).SelectedCATTPKeyset;

            // A keyset whose Name is null or empty counts as no selection, so the whole element is
            // skipped rather than written empty.
            if (selectedCATTPProtocol != null && !String.IsNullOrEmpty(selectedCATTPProtocol.Name))
            {
                // The keyset becomes a child of whatever element the writer has open. The
                // SelectedKeyset attribute has to come before the first child element, because
                // XmlWriter only accepts attributes while the start tag is still open.
                textWriter.WriteStartElement("SelectedCATTPKeyset");
                textWriter.WriteAttributeString("SelectedKeyset", "CATTPKeyset");
                textWriter.WriteElementString("Name", selectedCATTPProtocol.Name);
                String counterMode = selectedCATTPProtocol.CounterMode.ToString();
                PORStatus porStatus = selectedCATTPProtocol.PORStatus;
                PORSecurity porSecurity = selectedCATTPProtocol.PORSecurity;
                CipherMode cipherMode = selectedCATTPProtocol.CipherMode;
                KICAlgoMode kic_algoMode = selectedCATTPProtocol.KICAlgoMode;
                IntegrityMode integrityMode = selectedCATTPProtocol.IntegrityMode;
                KIDAlgoMode kid_algoMode = selectedCATTPProtocol.KIDAlgoMode;
                MACLengthMode macLengthMode = selectedCATTPProtocol.MACLengthMode;

                // Enum fields are written by member name through ToString, so renaming an enum
                // member changes the exported text; the elements always appear in this fixed
                // order.
                textWriter.WriteElementString("CounterMode", counterMode);
                textWriter.WriteElementString("PORStatus", porStatus.ToString());
                textWriter.WriteElementString("PORSecurity", porSecurity.ToString());
                textWriter.WriteElementString("CipherMode", cipherMode.ToString());
                textWriter.WriteElementString("KICAlgoMode", kic_algoMode.ToString());
                textWriter.WriteElementString("IntegrityMode", integrityMode.ToString());
                textWriter.WriteElementString("KIDAlgoMode", kid_algoMode.ToString());
                textWriter.WriteElementString("MACLengthMode", macLengthMode.ToString());
                // SPI, KIC and KID are written as stored strings, unlike the enum fields before
                // them.
                textWriter.WriteElementString("SPI", selectedCATTPProtocol.SPI);
                textWriter.WriteElementString("KIC", selectedCATTPProtocol.KIC);
                textWriter.WriteElementString("KID", selectedCATTPProtocol.KID);
                PORResponseMessageType porResponseMsgCount = selectedCATTPProtocol.PORResponseMessageType;
                textWriter.WriteElementString("PORResponseMessageType", porResponseMsgCount.ToString());
                KICkeyIndex kickeyindex = selectedCATTPProtocol.KICAlgoKeyIndex;
                // Key indexes are written from the enum member name with underscores removed and a
                // 0 added in front; for example a member named _3 becomes 3 and then 03.
                string val = kickeyindex.ToString().Replace("_", "");
                // Replacing the whole string with 0 plus itself matches exactly once, so the
                // result is just 0 followed by val; val is never empty, because an enum ToString
                // always yields text.
                string val2 = val.Replace(val, "0" + val);
                textWriter.WriteElementString("KICkeyIndex", val2.ToString());
                KIDkeyIndex kidkeyindex = selectedCATTPProtocol.KIDAlgokeyIndex;
                string val3 = kidkeyindex.ToString().Replace("_", "");
                string val4 = val3.Replace(val3, "0" + val3);
                textWriter.WriteElementString("KIDkeyIndex", val4.ToString());
                CommandDataFormat commandDataFormat = selectedCATTPProtocol.CommandDataFormat;
                textWriter.WriteElementString("CommandDataFormat", commandDataFormat.ToString());
                CRCMode crcMode = selectedCATTPProtocol.CRCMode;
                textWriter.WriteElementString("CRCMode", crcMode.ToString());
                KeyLengthKICMode keyLengthKICMode = selectedCATTPProtocol.KeyLengthKIC;
                textWriter.WriteElementString("KeyLengthKIC", keyLengthKICMode.ToString());
                KeyLengthKIDMode keyLengthKIDMode = selectedCATTPProtocol.KeyLengthKID;
                textWriter.WriteElementString("KeyLengthKID", keyLengthKIDMode.ToString());
                textWriter.WriteElementString("KeyKIC", selectedCATTPProtocol.KeyKIC);
                textWriter.WriteElementString("KeyKID", selectedCATTPProtocol.KeyKID);
                textWriter.WriteElementString("TAR", selectedCATTPProtocol.TAR);

                // OTA values opted from the UI.
                CounterMode ota_counterMode = selectedCATTPProtocol.OTA_CounterMode;
                // counterMode is reused for the OTA value; the output stays correct only because
                // its first value was already written as CounterMode above.
                counterMode = ota_counterMode.ToString();
                PORStatus ota_porStatus = selectedCATTPProtocol.OTA_PORStatus;
                PORSecurity ota_porSecurity = selectedCATTPProtocol.OTA_PORSecurity;
                CipherMode ota_cipherMode = selectedCATTPProtocol.OTA_CipherMode;
                KICAlgoMode ota_kic_algoMode = selectedCATTPProtocol.OTA_KICAlgoMode;
                IntegrityMode ota_integrityMode = selectedCATTPProtocol.OTA_IntegrityMode;
                KIDAlgoMode ota_kid_algoMode = selectedCATTPProtocol.OTA_KIDAlgoMode;
                MACLengthMode ota_macLengthMode = selectedCATTPProtocol.OTA_MACLengthMode;

                // The OTA_ block mirrors the first block field for field and in the same order,
                // reading the OTA_ properties of the same keyset.
                textWriter.WriteElementString("OTA_CounterMode", counterMode);
                textWriter.WriteElementString("OTA_PORStatus", ota_porStatus.ToString());
                textWriter.WriteElementString("OTA_PORSecurity", ota_porSecurity.ToString());
                textWriter.WriteElementString("OTA_CipherMode", ota_cipherMode.ToString());
                textWriter.WriteElementString("OTA_KICAlgoMode", ota_kic_algoMode.ToString());
                textWriter.WriteElementString("OTA_IntegrityMode", ota_integrityMode.ToString());
                textWriter.WriteElementString("OTA_KIDAlgoMode", ota_kid_algoMode.ToString());
                textWriter.WriteElementString("OTA_MACLengthMode", ota_macLengthMode.ToString());
                textWriter.WriteElementString("OTA_SPI", selectedCATTPProtocol.OTA_SPI);
                textWriter.WriteElementString("OTA_KIC", selectedCATTPProtocol.OTA_KIC);
                textWriter.WriteElementString("OTA_KID", selectedCATTPProtocol.OTA_KID);
                PORResponseMessageType ota_porResponseMsgCount = selectedCATTPProtocol.OTA_PORResponseMessageType;
                textWriter.WriteElementString("OTA_PORResponseMessageType", ota_porResponseMsgCount.ToString());
                // Same underscore removal and 0 prefix as the KICkeyIndex above, applied to the
                // OTA key indexes.
                KICkeyIndex ota_KickeyIndex = selectedCATTPProtocol.OTA_KICAlgoKeyIndex;
                string ota_KICkeyIndex = ota_KickeyIndex.ToString().Replace("_", "");
                string ota_KICkeyIndexSave = ota_KICkeyIndex.Replace(ota_KICkeyIndex, "0" + ota_KICkeyIndex);
                textWriter.WriteElementString("OTA_KICkeyIndex", ota_KICkeyIndexSave);
                KIDkeyIndex ota_Kidkeyindex = selectedCATTPProtocol.OTA_KIDAlgokeyIndex;
                string ota_KIDkeyIndex = ota_Kidkeyindex.ToString().Replace("_", "");
                string ota_KIDkeyIndexSave = ota_KIDkeyIndex.Replace(ota_KIDkeyIndex, "0" + ota_KIDkeyIndex);
                textWriter.WriteElementString("OTA_KIDkeyIndex", ota_KIDkeyIndexSave.ToString());
                CommandDataFormat ota_commandDataFomat = selectedCATTPProtocol.OTA_CommandDataFormat;
                textWriter.WriteElementString("OTA_CommandDataFormat", ota_commandDataFomat.ToString());
                CRCMode ota_crcMode = selectedCATTPProtocol.OTA_CRCMode;
                textWriter.WriteElementString("OTA_CRCMode", ota_crcMode.ToString());
                KeyLengthKICMode ota_keyLengthKICMode = selectedCATTPProtocol.OTA_KeyLengthKIC;
                textWriter.WriteElementString("OTA_KeyLengthKIC", ota_keyLengthKICMode.ToString());
                KeyLengthKIDMode ota_keyLengthKIDMode = selectedCATTPProtocol.OTA_KeyLengthKID;
                textWriter.WriteElementString("OTA_KeyLengthKID", ota_keyLengthKIDMode.ToString());
                textWriter.WriteElementString("OTA_KeyKIC", selectedCATTPProtocol.OTA_KeyKIC);
                textWriter.WriteElementString("OTA_KeyKID", selectedCATTPProtocol.OTA_KeyKID);
                textWriter.WriteElementString("OTA_TAR", selectedCATTPProtocol.OTA_TAR);

                // Channel Number.
                ChannelID chlNo = selectedCATTPProtocol.ChannelID;
                textWriter.WriteElementString("ChannelNumber", chlNo.ToString());

                // CATTP.
                textWriter.WriteElementString("CommandDetail", selectedCATTPProtocol.CommandDetail);
                // The CATTP fields from CommandDetail to IdentificationData are copied as stored
                // strings, with no defaulting or checks.
                textWriter.WriteElementString("DeviceIdentity", selectedCATTPProtocol.DeviceIdentity);
                textWriter.WriteElementString("AlphaIdentifier", selectedCATTPProtocol.AlphaIdentifier);
                textWriter.WriteElementString("BearerDescription", selectedCATTPProtocol.BearerDescription);
                textWriter.WriteElementString("BufferSize", selectedCATTPProtocol.BufferSize);
                textWriter.WriteElementString("NetworkAccessName", selectedCATTPProtocol.NetworkAccessName);
                textWriter.WriteElementString("OtherAddress", selectedCATTPProtocol.OtherAddress);
                textWriter.WriteElementString("UserLogin", selectedCATTPProtocol.UserLogin);
                textWriter.WriteElementString("Password", selectedCATTPProtocol.Password);
                textWriter.WriteElementString("TransportLevel", selectedCATTPProtocol.TransportLevel);
                textWriter.WriteElementString("DataDestinationAddress", selectedCATTPProtocol.DataDestinationAddress);
                textWriter.WriteElementString("TextAttribute", selectedCATTPProtocol.TextAttribute);
                textWriter.WriteElementString("FrameIdentifier", selectedCATTPProtocol.FrameIdentifier);
                textWriter.WriteElementString("DestinationPort", selectedCATTPProtocol.DestinationPort);
                textWriter.WriteElementString("MaxSDUSize", selectedCATTPProtocol.MaxSDUSize);
                textWriter.WriteElementString("InitialSequenceNumber", selectedCATTPProtocol.InitialSequenceNumber);
                textWriter.WriteElementString("IdentificationData", selectedCATTPProtocol.IdentificationData);

                // Closes SelectedCATTPKeyset only; the element that encloses it stays open for the
                // caller.
                textWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes the selected SCP80 keyset as a SelectedSCP80Keyset element. It has the same
        /// fields, order and key-index formatting as the first block of the CATTP keyset, without
        /// the OTA_, channel and CATTP parameters.
        /// </summary>
        private void DoExportScp80Keyset(XmlTextWriter textWriter, object values)
        {
            // values must be a LoaderItemCommunicationProtocol, and nothing is written when no
            // keyset is selected or its Name is null or empty.
            var selectedSecurityProtocol = (values as LoaderItemCommunicationProtocol).SelectedSCP80Keyset;

            if (selectedSecurityProtocol != null && !String.IsNullOrEmpty(selectedSecurityProtocol.Name))
            {
                textWriter.WriteStartElement("SelectedSCP80Keyset");

                // The attribute has to precede the Name child element, and it records which keyset
                // kind this element holds.
                textWriter.WriteAttributeString("SelectedKeyset", "SCP80Keyset");
                textWriter.WriteElementString("Name", selectedSecurityProtocol.Name);

                String counterMode = selectedSecurityProtocol.CounterMode.ToString();
                PORStatus porStatus = selectedSecurityProtocol.PORStatus;
                PORSecurity porSecurity = selectedSecurityProtocol.PORSecurity;
                CipherMode cipherMode = selectedSecurityProtocol.CipherMode;
                KICAlgoMode kic_algoMode = selectedSecurityProtocol.KICAlgoMode;
                IntegrityMode integrityMode = selectedSecurityProtocol.IntegrityMode;
                KIDAlgoMode kid_algoMode = selectedSecurityProtocol.KIDAlgoMode;
                MACLengthMode macLengthMode = selectedSecurityProtocol.MACLengthMode;

                textWriter.WriteElementString("CounterMode", counterMode);
                textWriter.WriteElementString("PORStatus", porStatus.ToString());
                textWriter.WriteElementString("PORSecurity", porSecurity.ToString());
                textWriter.WriteElementString("CipherMode", cipherMode.ToString());
                textWriter.WriteElementString("KICAlgoMode", kic_algoMode.ToString());
                textWriter.WriteElementString("IntegrityMode", integrityMode.ToString());
                textWriter.WriteElementString("KIDAlgoMode", kid_algoMode.ToString());
                textWriter.WriteElementString("MACLengthMode", macLengthMode.ToString());
                textWriter.WriteElementString("SPI", selectedSecurityProtocol.SPI);
                textWriter.WriteElementString("KIC", selectedSecurityProtocol.KIC);
                textWriter.WriteElementString("KID", selectedSecurityProtocol.KID);
                PORResponseMessageType porResponseMsgCount = selectedSecurityProtocol.PORResponseMessageType;
                textWriter.WriteElementString("PORResponseMessageType", porResponseMsgCount.ToString());
                KICkeyIndex kickeyindex = selectedSecurityProtocol.KICAlgoKeyIndex;
                // Underscores are removed and a 0 is put in front, as in the CATTP keyset: a
                // member named _3 yields 03.
                string val = kickeyindex.ToString().Replace("_", "");
                string val2 = val.Replace(val, "0" + val);
                textWriter.WriteElementString("KICkeyIndex", val2.ToString());
                KIDkeyIndex kidkeyindex = selectedSecurityProtocol.KIDAlgokeyIndex;
                string val3 = kidkeyindex.ToString().Replace("_", "");
                string val4 = val3.Replace(val3, "0" + val3);
                textWriter.WriteElementString("KIDkeyIndex", val4.ToString());
                CommandDataFormat commandDataFormat = selectedSecurityProtocol.CommandDataFormat;
                textWriter.WriteElementString("CommandDataFormat", commandDataFormat.ToString());
                CRCMode crcMode = selectedSecurityProtocol.CRCMode;
                textWriter.WriteElementString("CRCMode", crcMode.ToString());
                KeyLengthKICMode keyLengthKICMode = selectedSecurityProtocol.KeyLengthKIC;
                textWriter.WriteElementString("KeyLengthKIC", keyLengthKICMode.ToString());
                KeyLengthKIDMode keyLengthKIDMode = selectedSecurityProtocol.KeyLengthKID;
                textWriter.WriteElementString("KeyLengthKID", keyLengthKIDMode.ToString());
                textWriter.WriteElementString("KeyKIC", selectedSecurityProtocol.KeyKIC);
                textWriter.WriteElementString("KeyKID", selectedSecurityProtocol.KeyKID);
                textWriter.WriteElementString("TAR", selectedSecurityProtocol.TAR);

                // Closes only the SelectedSCP80Keyset element.
                textWriter.WriteEndElement();
            }
        }


        /// <summary>
        /// Opens an Item for a security-protocol node and writes its selected protocol, keyset,
        /// SD_AID, name and session fields. The Item is left open: Exportreecontent writes the
        /// node's children into it and then calls WriteEndElement, so any other caller needs a
        /// matching close. values must be a LoaderItemSecurityProtocol.
        /// </summary>
        private void DoExportSecurityProtocol(XmlTextWriter textWriter, object values)
        {
            textWriter.WriteStartElement("Item");
            // Type and Enable are attributes, so they must be written before the first child
            // element while the start tag is still open.
            textWriter.WriteAttributeString("Type", "SecurityProtocol");
            textWriter.WriteAttributeString("Enable", (values as LoaderItemSecurityProtocol).IsItemEnabled.ToString());
            // SelectedProtocol is written as its ToString text and compared as text below.
            var selectedSecurityProtocol = (values as LoaderItemSecurityProtocol).SelectedProtocol;
            textWriter.WriteElementString("SelectedProtocol", selectedSecurityProtocol.ToString());
            // Only the text SCP02 selects the SCP02 keyset; every other protocol value falls
            // through to the SCP03 keyset writer.
            if (selectedSecurityProtocol.ToString() == "SCP02")
            {
                ExportSelectedSCP02Keyset(textWriter, values);

            }
            else
            {
                ExportSelectedSCP03Keyset(textWriter, values);
            }
            // name must not be null, since ToString is called on it for the comparison below.
            string name = (values as LoaderItemSecurityProtocol).Name;
            // An item still named SecurityProtocol takes SD_AID from the General/DefaultAID
            // configuration entry instead of its own SD_AID property; any other name exports the
            // item's own value.
            if (name.ToString() == "SecurityProtocol")
            {
                textWriter.WriteElementString("SD_AID", Models.Configurations.ConfigurationManager.GetConfiguration("General", "DefaultAID").Value);
            }
            else
            {
                textWriter.WriteElementString("SD_AID", (values as LoaderItemSecurityProtocol).SD_AID);
            }

            textWriter.WriteElementString("Name", name);
            // Sequence_Counter and Initialize_Host_Challenge come from Seq_counter and
            // Init_HostChallenege as stored strings, after Name.
            textWriter.WriteElementString("Sequence_Counter", (values as LoaderItemSecurityProtocol).Seq_counter);
            textWriter.WriteElementString("Initialize_Host_Challenge", (values as LoaderItemSecurityProtocol).Init_HostChallenege);

        }

        /// <summary>
        /// Writes the SCP03 keyset as a SelectedSCP03Keyset element with ENC, MAC and DEK, the
        /// security level and the key version. It is skipped when no keyset is selected or its Name
        /// is empty. Unlike the SCP80 and CATTP keyset writers, it adds no SelectedKeyset
        /// attribute.
        /// </summary>
        private void ExportSelectedSCP03Keyset(XmlTextWriter textWriter, object values)
        {
            var selectedProtocol = (values as LoaderItemSecurityProtocol).SelectedSCP03Keyset;

            if (selectedProtocol != null && !String.IsNullOrEmpty(selectedProtocol.Name))
            {
                textWriter.WriteStartElement("SelectedSCP03Keyset");

                textWriter.WriteElementString("Name", selectedProtocol.Name);
                textWriter.WriteElementString("ENC", selectedProtocol.ENC);
                textWriter.WriteElementString("MAC", selectedProtocol.MAC);
                textWriter.WriteElementString("DEK", selectedProtocol.DEK);

                /** SCP03 is enableed**/
                SCP03_SecurityLevel SCP02_securitymode = selectedProtocol.SecurityLevel;
                // The security level is written by enum member name under SCP03_SecurityLevel.
                textWriter.WriteElementString("SCP03_SecurityLevel", SCP02_securitymode.ToString());
            
                /**Key version **/
                if (string.IsNullOrEmpty(selectedProtocol.keyVersion))
                {
                    // An empty key version is replaced by 00 on the keyset object itself, not only
                    // in the output, so the model keeps 00 after an export.
                    selectedProtocol.keyVersion = "00";
                }
                // This element is named KeyVersion, while the SCP02 writer uses Key_Version, so a
                // reader of the file has to expect both names.
                textWriter.WriteElementString("KeyVersion", selectedProtocol.keyVersion);

                textWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes the SCP02 keyset as a SelectedSCP02Keyset element with ENC, MAC and KEK, the SCP
        /// mode, the security mode and the key version. It is written only when a keyset with a
        /// non-empty Name is selected, and values must be a LoaderItemSecurityProtocol.
        /// </summary>
        private void ExportSelectedSCP02Keyset(XmlTextWriter textWriter, object values)
        {
            var selectedProtocol = (values as LoaderItemSecurityProtocol).SelectedSCP02Keyset;

            if (selectedProtocol != null && !String.IsNullOrEmpty(selectedProtocol.Name))
            {
                textWriter.WriteStartElement("SelectedSCP02Keyset");

                textWriter.WriteElementString("Name", selectedProtocol.Name);
                textWriter.WriteElementString("ENC", selectedProtocol.ENC);
                textWriter.WriteElementString("MAC", selectedProtocol.MAC);
                textWriter.WriteElementString("KEK", selectedProtocol.KEK);

                // SCP02 is selected
                SCP02_SCPMode scp02_scpMode = selectedProtocol.SCP_Mode;
                textWriter.WriteElementString("SCPMode", scp02_scpMode.ToString());

                SCP02_SecurityMode SCP02_securitymode = selectedProtocol.Security_Mode;
                textWriter.WriteElementString("SCP02_SecurityMode", SCP02_securitymode.ToString());
                // Key_Version is written as stored, without the 00 default the SCP03 writer
                // applies, so an empty value stays empty.
                textWriter.WriteElementString("Key_Version", selectedProtocol.Key_Version);

                textWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes one applet node as a complete Item element that is opened and closed here, which
        /// is why Exportreecontent does not recurse into applets. It covers AIDs, privileges,
        /// memory limits, timer, menu, channel and service limits, the access domain, MSL and TAR
        /// values. When contactless items are present, their tree is written inside the same Item.
        /// subitem must be a LoaderItemApplet.
        /// </summary>
        private void DoExportApplet(XmlTextWriter textWriter, object subitem)
        {
            textWriter.WriteStartElement("Item");
            textWriter.WriteAttributeString("Type", "Applet");
            // Enable is written here as an attribute and again later as an IsItemEnabled child
            // element; both come from the same property.
            textWriter.WriteAttributeString("Enable", (subitem as LoaderItemApplet).IsItemEnabled.ToString());
            textWriter.WriteElementString("Name", (subitem as LoaderItemApplet).Name);
            textWriter.WriteElementString("AccessApplication", (subitem as LoaderItemApplet).AccessApplication);
            textWriter.WriteElementString("AdminAccessApplication", (subitem as LoaderItemApplet).AdminAccessApplication);
            textWriter.WriteElementString("AppletAID", (subitem as LoaderItemApplet).AppletAID);
            textWriter.WriteElementString("PackageAID", (subitem as LoaderItemApplet).PackageAID);
            textWriter.WriteElementString("InstanceAID", (subitem as LoaderItemApplet).InstanceAID);
            textWriter.WriteElementString("ApplicationSpecificParameters", (subitem as LoaderItemApplet).ApplicationSpecificParameters);
            textWriter.WriteElementString("ApplicationPrivileges", (subitem as LoaderItemApplet).ApplicationPrivileges);
            textWriter.WriteElementString("VolatileMemory", (subitem as LoaderItemApplet).VolatileMemory);
            textWriter.WriteElementString("NonVolatileMemory", (subitem as LoaderItemApplet).NonVolatileMemory);
            textWriter.WriteElementString("VolatileReservedMemory", (subitem as LoaderItemApplet).VolatileReservedMemory);
            textWriter.WriteElementString("NonVolatileReservedMemory", (subitem as LoaderItemApplet).NonVolatileReservedMemory);
            // MakeSelectable, the SIM and UICC flags, IsItemEnabled and PriorityLevel go through
            // ToString; the other fields in this run are stored strings.
            textWriter.WriteElementString("MakeSelectable", (subitem as LoaderItemApplet).MakeSelectable.ToString());
            // The SIM and UICC flags are kept as text so the branches below can compare them with
            // True, which is what bool.ToString gives for true.
            var issim = (subitem as LoaderItemApplet).IsSIM_Selected.ToString();
            textWriter.WriteElementString("IsSIM_Selected", (subitem as LoaderItemApplet).IsSIM_Selected.ToString());
            var isuiccselected = (subitem as LoaderItemApplet).IsUICC_Selected.ToString();
            textWriter.WriteElementString("IsUICC_Selected", (subitem as LoaderItemApplet).IsUICC_Selected.ToString());
            textWriter.WriteElementString("MaxNumberOfTimer", (subitem as LoaderItemApplet).MaxNumberOfTimer);
            textWriter.WriteElementString("MaxNumberOfMenuEntries", (subitem as LoaderItemApplet).MaxNumberOfMenuEntries);
            textWriter.WriteElementString("MaxLogicalChannel", (subitem as LoaderItemApplet).MaxLogicalChannel);
            textWriter.WriteElementString("MaxMenuEntryTextLength", (subitem as LoaderItemApplet).MaxMenuEntryTextLength);
            textWriter.WriteElementString("MenuEntriesParameters", (subitem as LoaderItemApplet).MenuEntriesParameters);
            textWriter.WriteElementString("MaxNumberOfServices", (subitem as LoaderItemApplet).MaxNumberOfServices);
            textWriter.WriteElementString("IsItemEnabled", (subitem as LoaderItemApplet).IsItemEnabled.ToString());
            textWriter.WriteElementString("PriorityLevel", (subitem as LoaderItemApplet).PriorityLevel.ToString());

            // The two checks are independent. UICC alone writes an empty AccessDomain, SIM alone
            // writes the selected domain, both true write two AccessDomain elements, and neither
            // writes none.
            if (isuiccselected == "True")
            {
                textWriter.WriteElementString("AccessDomain", "");
            }

            if (issim == "True")
            {
                textWriter.WriteElementString("AccessDomain", (subitem as LoaderItemApplet).SelectedAccessDomain.ToString());
                // AccessCondition is exported only for the APDUMechanism access domain; other
                // domains leave it out.
                if ((subitem as LoaderItemApplet).SelectedAccessDomain.ToString() == "APDUMechanism")
                    textWriter.WriteElementString("AccessCondition", (subitem as LoaderItemApplet).AccessCondition);
            }
            // MSL is always present: a null or empty MSL is written as an empty element rather
            // than left out.
            textWriter.WriteElementString("IsMSL", (subitem as LoaderItemApplet).IsMSL.ToString());
            if (!String.IsNullOrEmpty((subitem as LoaderItemApplet).MSL))
                textWriter.WriteElementString("MSL", (subitem as LoaderItemApplet).MSL.ToString());
            else
                textWriter.WriteElementString("MSL", string.Empty);


            // TAR values are joined with / and the trailing separator is trimmed, so A and B
            // become A/B/ and then A/B, and an empty list gives an empty element. Trim also strips
            // any / at the outer ends of the first or last value, and a null TARValues throws in
            // the foreach.
            var tarvalues = new System.Text.StringBuilder();
            foreach (var tar in (subitem as LoaderItemApplet).TARValues)
            {
                tarvalues.Append(tar + "/");
            }
            textWriter.WriteElementString("TARValues", tarvalues.ToString().Trim('/'));
            textWriter.WriteElementString("IsContactlessConfigurations", (subitem as LoaderItemApplet).IsContactlessConfigurations.ToString());
            // The CG_ elements carry CumulativeGrantedVolatileMemory and
            // CumulativeGrantedNonVolatileMemory under shorter element names.
            textWriter.WriteElementString("CG_VolatileMemory", (subitem as LoaderItemApplet).CumulativeGrantedVolatileMemory);
            textWriter.WriteElementString("CG_NonVolatileMemory", (subitem as LoaderItemApplet).CumulativeGrantedNonVolatileMemory);

            if ((subitem as LoaderItemApplet).ContactlessItems != null)
            {
                // This view model is built only to reach ExportTreeContent. It gets the applet's
                // contactless items and a LoaderAppletViewModel that wraps this applet, with the
                // first two arguments null. It writes through the same writer while the Item is
                // open, so its output nests inside this applet.
                var test = new ContactlessConfigurationsViewModel((subitem as LoaderItemApplet).ContactlessItems, new LoaderAppletViewModel(null, null, subitem as LoaderItemApplet));
                test.ExportTreeContent(textWriter, (subitem as LoaderItemApplet).ContactlessItems);
            }
            // Closes the applet Item, so Exportreecontent writes nothing more for this item.
            textWriter.WriteEndElement();

        }

        /// <summary>
        /// Opens an Item for a package node and writes its file type, name, type-specific build
        /// settings, AIDs, DAP, token and four file lists. The Item is left open so
        /// Exportreecontent can write the package's children into it and then close it. subitem
        /// must be a LoaderItemPackage.
        /// </summary>
        private void DoExportPackage(XmlTextWriter textWriter, object subitem)
        {
            textWriter.WriteStartElement("Item");
            textWriter.WriteAttributeString("Type", "Package");
            textWriter.WriteAttributeString("Enable", (subitem as LoaderItemPackage).IsItemEnabled.ToString());
            var loaderfiletype = (subitem as LoaderItemPackage).LoaderFileType;
            // The file type is written under LoaderFileTypes, and its text then chooses which
            // build fields follow.
            textWriter.WriteElementString("LoaderFileTypes", loaderfiletype.ToString());
            textWriter.WriteElementString("Name", (subitem as LoaderItemPackage).Name);
            //The file type is Java or class file then save below details else not required
            switch (loaderfiletype.ToString())
            {
                // JAVAFiles, ClassFiles and IJC_CAP each add their own fields, matched by enum
                // member name; any other value adds none.
                case "JAVAFiles":
                    textWriter.WriteElementString("JavaFileMajorVersion", (subitem as LoaderItemPackage).JavaFileMajorVersion);
                    textWriter.WriteElementString("JavaFileMinorVersion", (subitem as LoaderItemPackage).JavaFileMinorVersion);
                    // SourceVersion and TargetVersion go through ToString, unlike the string
                    // version fields around them.
                    textWriter.WriteElementString("SourceVersion", (subitem as LoaderItemPackage).SourceVersion.ToString());
                    textWriter.WriteElementString("TargetVersion", (subitem as LoaderItemPackage).TargetVersion.ToString());
                    textWriter.WriteElementString("JavaFileOutputFolder", (subitem as LoaderItemPackage).JavaFileOutputFolder);
                    textWriter.WriteElementString("JavaFileSourceFolder", (subitem as LoaderItemPackage).JavaFileSourceFolder);
                    break;
                case "ClassFiles":
                    textWriter.WriteElementString("ClassFileOutputFolder", (subitem as LoaderItemPackage).ClassFileOutputFolder);
                    textWriter.WriteElementString("ClassFileSourceFolder", (subitem as LoaderItemPackage).ClassFileSourceFolder);
                    textWriter.WriteElementString("ClassFileMajorVersion", (subitem as LoaderItemPackage).ClassFileMajorVersion);
                    textWriter.WriteElementString("ClassFileMinorVersion", (subitem as LoaderItemPackage).ClassFileMinorVersion);
                    break;
                case "IJC_CAP":
                    textWriter.WriteElementString("IJCFileName", (subitem as LoaderItemPackage).IJCFileName);
                    break;
            }

            // PackageAID is always present: null or empty becomes an empty element.
            if (!String.IsNullOrEmpty((subitem as LoaderItemPackage).PackageAID))
            {
                textWriter.WriteElementString("PackageAID", (subitem as LoaderItemPackage).PackageAID);
            }
            else
            {
                textWriter.WriteElementString("PackageAID", "");
            }
            textWriter.WriteElementString("SecurityDomainAID", (subitem as LoaderItemPackage).SecurityDomainAID);
            textWriter.WriteElementString("DAP", (subitem as LoaderItemPackage).DAP);
            textWriter.WriteElementString("Token", (subitem as LoaderItemPackage).Token);

            // Each file list gets its wrapper element even when the list is null or empty, so a
            // reader always finds JarFilesPath, ClassInfo, ExportFilesPath and
            // DependencyFilesPath. Their entries are FilePath children, or ClassDetail children
            // inside ClassInfo.
            textWriter.WriteStartElement("JarFilesPath");
            if ((subitem as LoaderItemPackage).AddJarFile != null)
            {
                foreach (ClsAddJar item in (subitem as LoaderItemPackage).AddJarFile)
                {
                    if ((subitem as LoaderItemPackage).AddJarFile.Count > 0)
                    {
                        textWriter.WriteElementString("FilePath", item.JarFilePath);
                    }
                }
            }
            textWriter.WriteEndElement();

            textWriter.WriteStartElement("ClassInfo");
            if ((subitem as LoaderItemPackage).AddClassFileInformaion != null)
            {
                foreach (ClsAddClassFileInformaion item in (subitem as LoaderItemPackage).AddClassFileInformaion)
                {
                    if ((subitem as LoaderItemPackage).AddClassFileInformaion.Count > 0)
                    {
                        // Each class is stored as NAME/AID in one string; for example name X and
                        // AID Y give X/Y.
                        textWriter.WriteElementString("ClassDetail", item.NAME + "/" + item.AID);
                    }
                }
            }
            textWriter.WriteEndElement();

            textWriter.WriteStartElement("ExportFilesPath");
            if ((subitem as LoaderItemPackage).AddExportFile != null)
            {
                foreach (ClsAddExport item in (subitem as LoaderItemPackage).AddExportFile)
                {
                    if ((subitem as LoaderItemPackage).AddExportFile.Count > 0)
                    {
                        textWriter.WriteElementString("FilePath", item.ExportFilePath);
                    }
                }
            }
            textWriter.WriteEndElement();

            textWriter.WriteStartElement("DependencyFilesPath");
            if ((subitem as LoaderItemPackage).AddDependencyFile != null)
            {
                foreach (ClsAddDependency item in (subitem as LoaderItemPackage).AddDependencyFile)
                {
                    if ((subitem as LoaderItemPackage).AddDependencyFile.Count > 0)
                    {
                        textWriter.WriteElementString("FilePath", item.DependencyFilePath);
                    }
                }
            }
            // Closes DependencyFilesPath only; the package Item itself stays open for the caller.
            textWriter.WriteEndElement();


        }

        /// <summary>
        /// Writes a script node as a self-contained Item with Type Script, its Enable attribute and
        /// its Name; values must be a LoaderItemScript.
        /// </summary>
        private void DoExportScript(XmlTextWriter textWriter, object values)
        {
            textWriter.WriteStartElement("Item");
            textWriter.WriteAttributeString("Type", "Script");
            textWriter.WriteAttributeString("Enable", (values as LoaderItemScript).IsItemEnabled.ToString());
            textWriter.WriteElementString("Name", (values as LoaderItemScript).Name);
            // ScriptFileName is left out entirely when null or empty, rather than written empty as
            // MSL and PackageAID are.
            if (!String.IsNullOrEmpty((values as LoaderItemScript).ScriptFileName))
            {
                textWriter.WriteElementString("ScriptFileName", (values as LoaderItemScript).ScriptFileName);
            }
            textWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes an APDU node as a self-contained Item whose Name, command, expected data and
        /// status word are copied as stored strings; values must be a LoaderItemApdu.
        /// </summary>
        private void DoExportApdu(XmlTextWriter textWriter, object values)
        {
            textWriter.WriteStartElement("Item");
            textWriter.WriteAttributeString("Type", "Apdu");
            textWriter.WriteAttributeString("Enable", (values as LoaderItemApdu).IsItemEnabled.ToString());
            textWriter.WriteElementString("Name", (values as LoaderItemApdu).Name);
            textWriter.WriteElementString("ApduCommand", (values as LoaderItemApdu).ApduCommand);
            textWriter.WriteElementString("ExpectedData", (values as LoaderItemApdu).ExpectedData);
            textWriter.WriteElementString("StatusWord", (values as LoaderItemApdu).StatusWord);
            textWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes a reset node as a self-contained Item that carries only the Enable attribute and
        /// the Name; values must be a LoaderItemReset.
        /// </summary>
        private void DoExportReset(XmlTextWriter textWriter, object values)
        {
            textWriter.WriteStartElement("Item");
            textWriter.WriteAttributeString("Type", "Reset");
            textWriter.WriteAttributeString("Enable", (values as LoaderItemReset).IsItemEnabled.ToString());


            textWriter.WriteElementString("Name", (values as LoaderItemReset).Name);
            textWriter.WriteEndElement();
        }



        #endregion

        #region Public Methods

        /// <summary>
        /// Writes each item through the method for its kind and recurses into container nodes so
        /// their children land inside the parent's element. The method never opens a wrapper for
        /// the collection itself. When a Root item is met, the caller must have a start element
        /// open, because the Root case adds an Enable attribute to it.
        /// </summary>
        public void Exportreecontent(XmlTextWriter textWriter, ObservableCollection<object> m_LoaderItems)
        {
            // Items are written in collection order, so the XML sibling order matches the order of
            // m_LoaderItems.
            foreach (var subitem in m_LoaderItems)
            {
                //Get the type value from subitem and based on that value it will exported to xml.
                switch (GetLoaderItemType(subitem))
                {
                    case LoaderItemType.Root:
                        // A Root item adds no element of its own. Its Enable attribute goes on the
                        // element the caller has open, which must not have content yet, and its
                        // children are written directly into that element.
                        textWriter.WriteAttributeString("Enable", (subitem as LoaderItemRoot).IsItemEnabled.ToString());
                        Exportreecontent(textWriter, (subitem as LoaderItemRoot).Items);
                        break;

                    case LoaderItemType.Reset:

                        DoExportReset(textWriter, subitem);
                        break;

                    case LoaderItemType.APDU:

                        DoExportApdu(textWriter, subitem);
                        break;

                    case LoaderItemType.Script:

                        DoExportScript(textWriter, subitem);
                        break;

                    case LoaderItemType.CommunicationProtocol:

                        // The WriteEndElement after the children closes the element still open at
                        // that point, so the children end up nested inside it.
                        DoExportCommunicationProtocol(textWriter, subitem);
                        Exportreecontent(textWriter, (subitem as LoaderItemCommunicationProtocol).Items);
                        textWriter.WriteEndElement();
                        break;
                    case LoaderItemType.SecurityProtocol:

                        // DoExportSecurityProtocol leaves its Item open, the children are written
                        // into it, and WriteEndElement then closes it; without that call every
                        // later sibling would nest inside this Item.
                        DoExportSecurityProtocol(textWriter, subitem);
                        Exportreecontent(textWriter, (subitem as LoaderItemSecurityProtocol).Items);
                        textWriter.WriteEndElement();
                        break;

                    case LoaderItemType.Package:

                        // Same pattern as the security protocol: the package Item stays open for
                        // its children and is closed here.
                        DoExportPackage(textWriter, subitem);
                        Exportreecontent(textWriter, (subitem as LoaderItemPackage).Items);
                        textWriter.WriteEndElement();
                        break;

                    case LoaderItemType.Applet:
                        // Applets close their own Item and have no child pass, so no
                        // WriteEndElement follows.
                        DoExportApplet(textWriter, subitem);
                        break;

                    // None items are skipped without writing anything.
                    case LoaderItemType.None:
                        break;
                }

            }
        }
        #endregion
    }
}
