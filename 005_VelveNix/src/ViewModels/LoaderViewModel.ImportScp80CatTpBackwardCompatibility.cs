/*
 * Imports a legacy XML OTA application configuration into a loader item by filling either an SCP80
 * or a CAT-TP keyset with counter, proof-of-receipt, ciphering, integrity, key-index, key and TAR
 * settings. The ACTIVE_TRANSPORT attribute picks the protocol and decides which SEC_0348 and
 * TR_23040 nodes are read. The new keyset is then held in a dynamic variable, so one set of
 * assignments serves both keyset types. Settings are read twice: first from the transport-specific
 * SEC_0348 into the plain properties, then from the top-level SEC_0348 into the OTA_ prefixed
 * ones. For CAT-TP, the filled keyset and the BIP and CAT-TP nodes are finally handed to
 * Set_CAT_TP_Properties_BackwardCompatibility.
 */
using Microsoft.Win32;
using VelveNix.Models;
using System;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Diagnostics;

using VelveNix.ViewModel.Base;
using VelveNix.Models.Configurations;
using VelveNix.Enums;
using VelveNix.Common;
using Prism.Commands;
using System.Collections.Concurrent;
using System.Windows.Threading;
using VelveNix.Loader;
using System.Reflection.Emit;

namespace VelveNix.ViewModels
{
	public partial class LoaderViewModel : BaseViewModel
	{
	    /// <summary>
	    /// Maps the attributes of otaAppCfg onto currentLoaderItem and onto a keyset it creates
	    /// there. Each attribute value is compared as the whole string, code plus description, with
	    /// case-sensitive equality. A value that differs in spelling or spacing therefore falls to
	    /// a default branch, or leaves the property as the new keyset started with it.
	    /// </summary>
	    private void Set_SCP80_And_CAT_TP_Properties_BackwardCompatibility(LoaderItemCommunicationProtocol currentLoaderItem, XmlNode otaAppCfg)
        {
            // All nodes start as null and are filled only by the matching transport case, so nodes
            // a transport does not use (bipCfg, openChannelNode and cattpCfg for SMS) stay null.
            XmlNode otaSec0348 = null;
            XmlNode tr23040 = null;
            XmlNode bipCfg = null;
            XmlNode sec0348 = null;
            XmlNode openChannelNode = null;
            XmlNode cattpCfg = null;
            // Declared dynamic so it can hold either the SCP80 or the CATTP keyset. Every member
            // assignment below is bound at run time, so both types must expose each property
            // written here or the binder throws a RuntimeBinderException.
            dynamic profile = null;
            // otaAppCfg must carry an ACTIVE_TRANSPORT attribute, because the Attributes indexer
            // yields null for a missing one and reading Value from null throws.
            string catTp = otaAppCfg.Attributes["ACTIVE_TRANSPORT"].Value;
            // Only these two exact values are handled. All later steps read sec0348 and profile,
            // so they rely on one of these cases having run.
            switch (catTp)
            {
                case "TRANSPORT_23040 SMS":
                    // For SMS, the per-transport and the OTA security settings both come from this
                    // one top-level SEC_0348 node, so the plain and OTA_ properties end up with
                    // the same inputs.
                    otaSec0348 = otaAppCfg.SelectSingleNode("SEC_0348");
                    sec0348 = otaSec0348;
                    tr23040 = otaAppCfg.SelectSingleNode("TR_23040");
                    currentLoaderItem.Name = "SCP80";
                    currentLoaderItem.SelectedProtocol = CommunicationProtocol.SCP80;
                    currentLoaderItem.SelectedSCP80Keyset = new SCP80();
                    // profile refers to the keyset just stored on the item, so every write through
                    // it lands on currentLoaderItem.SelectedSCP80Keyset.
                    profile = currentLoaderItem.SelectedSCP80Keyset;
                    break;
                case "TRANSPORT_CATTP CAT-TP over BIP":
                    // For CAT-TP, the transport settings sit under BIP_CFG/OPEN_CHANNEL_DATA,
                    // while the OTA_ properties still read the top-level SEC_0348.
                    // SelectSingleNode is called on each result in turn, so BIP_CFG and
                    // OPEN_CHANNEL_DATA must both exist.
                    bipCfg = otaAppCfg.SelectSingleNode("BIP_CFG");
                    openChannelNode = bipCfg.SelectSingleNode("OPEN_CHANNEL_DATA");
                    sec0348 = openChannelNode.SelectSingleNode("SEC_0348");
                    otaSec0348 = otaAppCfg.SelectSingleNode("SEC_0348");
                    tr23040 = openChannelNode.SelectSingleNode("TR_23040");
                    // cattpCfg is not read in this method; it is only passed on in the last step.
                    cattpCfg = otaAppCfg.SelectSingleNode("CATTP_CFG");
                    currentLoaderItem.Name = "CAT_TP";
                    currentLoaderItem.SelectedProtocol = CommunicationProtocol.CAT_TP;
                    currentLoaderItem.SelectedCATTPKeyset = new CATTP();
                    // As in the SMS case, writes through profile land on the CAT-TP keyset just
                    // stored on the item.
                    profile = currentLoaderItem.SelectedCATTPKeyset;
                    break;
            }

            // The counter is stored on the loader item itself, not on the keyset, after passing
            // through VerifyHex with the space separator.
            currentLoaderItem.CurrentCounter = HexStringConverter.VerifyHex(GetAttributeValue(sec0348, "COUNTER"), HexStringConverter.HexSeparator.Space);
            // There is no default branch, so an absent or unrecognised COUNTER_MANAGEMENT value
            // leaves CounterMode at the value the new keyset started with.
            switch (GetAttributeValue(sec0348, "COUNTER_MANAGEMENT"))
            {
                case "COUNT_NO_COUNTER No counter available":
                    profile.CounterMode = CounterMode.NoCounter;
                    break;
                case "COUNT_COUNTER_AVAIBLE Counter available":
                    profile.CounterMode = CounterMode.CounterAvailableNotChecking;
                    break;
                case "COUNT_PROC_IF_GREATER Process if greater":
                    profile.CounterMode = CounterMode.CounterMustBeHigher;
                    break;
                case "COUNT_PROC_IF_SUCC Process if value is one higher":
                    profile.CounterMode = CounterMode.CounterMustBeHigherbyOne;
                    break;

            }

            //POR configurations
            XmlNode secPORNode = sec0348.SelectSingleNode("SEC_0348POR");

            // When SEC_0348POR is absent, PORStatus is not written at all. When it is present, any
            // value other than the two recognised ones gives NoPOR.
            if (secPORNode != null)
            {
                switch (GetAttributeValue(secPORNode, "POR_CONFIG"))
                {
                    case "POR_REPLY_IF_ERROR Required only if an error has occurred":
                        profile.PORStatus = PORStatus.PORRequiredIfError;
                        break;
                    case "POR_ALWAYS_REPLY Required to be sent":
                        profile.PORStatus = PORStatus.PORRequired;
                        break;
                    default:
                        profile.PORStatus = PORStatus.NoPOR;
                        break;
                }
            }

            string integrityType = GetAttributeValue(secPORNode, "POR_INTEGRITY");
            string confidentialityType = GetAttributeValue(secPORNode, "POR_CONFIDENTIALITY");
            if ((integrityType == "INTEG_NONE No integrity") && (confidentialityType == "POR_CONFID_CYPHERING_NO No cyphering"))
                profile.PORSecurity = PORSecurity.NoSecurity;
            else if ((integrityType == "INTEG_NONE No integrity") && (confidentialityType == "POR_CONFID_CYPHERING_YES Cyphering"))
                profile.PORSecurity = PORSecurity.Ciphering;
            else if ((integrityType == "INTEG_REDUNDANCY_CHECK Redundancy checksum") && (confidentialityType == "POR_CONFID_CYPHERING_NO No cyphering"))
                profile.PORSecurity = PORSecurity.RedundancyCheck;
            else if ((integrityType == "INTEG_REDUNDANCY_CHECK Redundancy checksum") && (confidentialityType == "POR_CONFID_CYPHERING_YES Cyphering"))
                profile.PORSecurity = PORSecurity.RedundancyCheckWithCiphering;
            else if ((integrityType == "INTEG_CRYPT_CHECK Cryptographic checksum") && (confidentialityType == "POR_CONFID_CYPHERING_NO No cyphering"))
                profile.PORSecurity = PORSecurity.CryptographicChecksum;
            else if ((integrityType == "INTEG_CRYPT_CHECK Cryptographic checksum") && (confidentialityType == "POR_CONFID_CYPHERING_YES Cyphering"))
                profile.PORSecurity = PORSecurity.CryptographicChecksumWithCiphering;
            else
                profile.PORSecurity = PORSecurity.NoSecurity;

            // Without a SEC_0348CONFIDENTIALITY node, the KIC algorithm and key length are left
            // untouched. The same node variable is read again later for KIC_KEY and
            // ACTIVE_CONFID_KEY.
            XmlNode confidentialitySec0348 = sec0348.SelectSingleNode("SEC_0348CONFIDENTIALITY");
            if (confidentialitySec0348 != null)
            {
                string kicAlgo = GetAttributeValue(confidentialitySec0348, "KIC_ALGO");
                string cipherAlgo = GetAttributeValue(confidentialitySec0348, "CIPHERING_ALGO");

                // Each recognised algorithm sets its mode together with the key length it needs.
                // Two-key triple DES and AES-128 take 16 bytes, three-key triple DES and AES-192
                // take 24, and AES-256 takes 32. An unknown value falls back to two-key triple DES
                // with 16 bytes.
                switch (kicAlgo)
                {
                    case "KIC_DES_CBC2KEYS Triple DES in outer-CBC mode - 2 keys":
                        profile.KICAlgoMode = KICAlgoMode.TDESInOuterCBCMode2keys;
                        profile.KeyLengthKIC = KeyLengthKICMode.SixteenBytes;
                        break;
                    case "KIC_DES_CBC3KEYS Triple DES in outer-CBC mode - 3 keys":
                        profile.KICAlgoMode = KICAlgoMode.TDESInOuterCBCMode3Keys;
                        profile.KeyLengthKIC = KeyLengthKICMode.TwentyFourBytes;
                        break;
                    case "ALGO_AES_RIJNDAEL_128_OUT_CBC AES in outer-CBC mode - 128 bit":
                        profile.KICAlgoMode = KICAlgoMode.AESInCBCMode128Bit;
                        profile.KeyLengthKIC = KeyLengthKICMode.SixteenBytes;
                        break;
                    case "ALGO_AES_RIJNDAEL_192_OUT_CBC AES in outer CBC mode - 192 bit":
                        profile.KICAlgoMode = KICAlgoMode.AESInCBCMode192Bit;
                        profile.KeyLengthKIC = KeyLengthKICMode.TwentyFourBytes;
                        break;
                    case "ALGO_AES_RIJNDAEL_256_OUT_CBC AES in outer CBC mode - 256 bit":
                        profile.KICAlgoMode = KICAlgoMode.AESInCBCMode256Bit;
                        profile.KeyLengthKIC = KeyLengthKICMode.ThirtytwoBytes;
                        break;
                    default:
                        profile.KICAlgoMode = KICAlgoMode.TDESInOuterCBCMode2keys;
                        profile.KeyLengthKIC = KeyLengthKICMode.SixteenBytes;
                        break;
                }
            }

            XmlNode integritySec0348 = sec0348.SelectSingleNode("SEC_0348INTEGRITY");
            string kidAlgo = GetAttributeValue(integritySec0348, "KID_ALGO");
            string integrityAlgo = GetAttributeValue(integritySec0348, "INTEGRITY_ALGO");

            // The integrity (KID) algorithm uses the same table: 16 bytes for two-key triple DES
            // and AES-CMAC-128, 24 for three-key triple DES and AES-CMAC-192, and 32 for
            // AES-CMAC-256. The default branch sets only the mode, so KeyLengthKID keeps its
            // earlier value. The CRC16 and CRC32 values also land in the default and are picked up
            // further down for CRCMode.
            switch (kidAlgo)
            {
                case "KID_CC_DES_CBC2KEYS Triple DES in outer-CBC mode - 2 keys":
                    profile.KIDAlgoMode = KIDAlgoMode.TDESInOuterCBCMode2keys;
                    profile.KeyLengthKID = KeyLengthKIDMode.SixteenBytes;
                    break;
                case "KID_CC_DES_CBC3KEYS Triple DES in outer-CBC mode - 3 keys":
                    profile.KIDAlgoMode = KIDAlgoMode.TDESInOuterCBCMode3keys;
                    profile.KeyLengthKID = KeyLengthKIDMode.TwentyFourBytes;
                    break;
                case "CC_AES_CMAC_128 AES CMac - 128 bit":
                    profile.KIDAlgoMode = KIDAlgoMode.AESInCMACMode128Bit;
                    profile.KeyLengthKID = KeyLengthKIDMode.SixteenBytes;
                    break;
                case "CC_AES_CMAC_192 AES CMac - 192 bit":
                    profile.KIDAlgoMode = KIDAlgoMode.AESInCMACMode192Bit;
                    profile.KeyLengthKID = KeyLengthKIDMode.TwentyFourBytes;
                    break;
                case "CC_AES_CMAC_256 AES CMac - 256 bit":
                    profile.KIDAlgoMode = KIDAlgoMode.AESInCMACMode256Bit;
                    profile.KeyLengthKID = KeyLengthKIDMode.ThirtytwoBytes;
                    break;
                default:
                    profile.KIDAlgoMode = KIDAlgoMode.TDESInOuterCBCMode2keys;
                    break;
            }

            // Holds the command packet's own ciphering and integrity settings; with no SEC_0348CP
            // node, CipherMode and IntegrityMode are not written.
            XmlNode secCPNode = sec0348.SelectSingleNode("SEC_0348CP");

            if (secCPNode != null)
            {
                if (secCPNode != null)
                {
                    // Only the exact ciphering-yes string turns ciphering on; any other value, or
                    // no value, gives NoCiphering.
                    if (GetAttributeValue(secCPNode, "CP_CONFIDENTIALITY") == "CONFID_CYPHERING_YES Cyphering")
                        profile.CipherMode = CipherMode.Ciphering;
                    else
                        profile.CipherMode = CipherMode.NoCiphering;

                    switch (GetAttributeValue(secCPNode, "CP_INTEGRITY"))
                    {
                        case "INTEG_CRYPT_CHECK Cryptographic checksum":
                            profile.IntegrityMode = IntegrityMode.CryptographicChecksum;
                            break;
                        case "INTEG_REDUNDANCY_CHECK Redundancy checksum":
                            profile.IntegrityMode = IntegrityMode.RedundancyCheck;
                            break;
                        default:
                            profile.IntegrityMode = IntegrityMode.NoSecurity;
                            break;
                    }
                }
            }

            // The MAC length is fixed at eight bytes; nothing in the XML is read for it.
            profile.MACLengthMode = MACLengthMode.EightBytes;

            //SPI KIC KID
            string SPIKICKIDFromConfig = GetAttributeValue(sec0348, "SPI_KID_KIC_BYTES");
            // SPI_KID_KIC_BYTES must be exactly eight characters and is read by position: the
            // first four are the SPI, the next two KID and the last two KIC. For example,
            // "AABBCCDD" gives SPI from "AABB" via VerifyHex, KID "CC" and KIC "DD". Any other
            // length leaves all three untouched.
            if (!string.IsNullOrEmpty(SPIKICKIDFromConfig) && SPIKICKIDFromConfig.Length == 8)
            {
                profile.SPI = HexStringConverter.VerifyHex(SPIKICKIDFromConfig.Substring(0, 4), HexStringConverter.HexSeparator.Space);
                profile.KID = SPIKICKIDFromConfig.Substring(4, 2);
                profile.KIC = SPIKICKIDFromConfig.Substring(6, 2);
            }



            //POR response message type
            profile.PORResponseMessageType = PORResponseMessageType.Deliver;
            // Deliver is set first as the fallback, so a missing TR_23040 node or an unrecognised
            // POR_SMS_TYPE keeps the deliver report. The boolean is kept in step with the enum in
            // every branch.
            profile.PORResponseMessageTypeDeliver = true;

            // For SMS this is the top-level TR_23040 node; for CAT-TP it is the one under
            // OPEN_CHANNEL_DATA.
            if (tr23040 != null)
            {
                switch (GetAttributeValue(tr23040, "POR_SMS_TYPE"))
                {
                    case "TP_POR_SMS_DELIVER_REPORT SMS deliver report":
                        profile.PORResponseMessageType = PORResponseMessageType.Deliver;
                        profile.PORResponseMessageTypeDeliver = true;
                        break;
                    case "TP_POR_SMS_SUBMIT SMS submit":

                        profile.PORResponseMessageType = PORResponseMessageType.Submit;
                        profile.PORResponseMessageTypeDeliver = false;
                        break;
                }
            }


            //Key KIC, Key KID and application ks
            string valueKIC = GetAttributeValue(confidentialitySec0348, "KIC_KEY");
            // Only the last two characters of KIC_KEY are used, parsed as a decimal number. The
            // value therefore needs at least two characters ending in decimal digits, or Substring
            // or Convert.ToInt32 throws.
            if (!string.IsNullOrEmpty(valueKIC))
            {
                string KICKeyIndexConverted = HexStringConverter.DecimalToHexString(Convert.ToInt32(valueKIC.Substring(valueKIC.Length - 2)));
                // The number is turned into hex, and a leading '0' becomes '_' to build an enum
                // member name. If DecimalToHexString returns "0A" for 10, this branch gives "_A";
                // if it returns "A", the else branch pads it to "_A". For 16, "10" stays "10",
                // since only a leading zero is replaced.
                if (KICKeyIndexConverted.Length > 1)
                    KICKeyIndexConverted = KICKeyIndexConverted.Substring(0, 1).Replace('0', '_') + KICKeyIndexConverted.Substring(1);
                else
                    KICKeyIndexConverted = KICKeyIndexConverted.Replace('0', '_').PadLeft(2, '_');
                // Enum.Parse throws ArgumentException when no KICkeyIndex member has the built
                // name, so the index must match an existing member.
                profile.KICAlgoKeyIndex = (KICkeyIndex)Enum.Parse(typeof(KICkeyIndex), KICKeyIndexConverted);
            }
            string valueKID = GetAttributeValue(integritySec0348, "KID_KEY");
            // Applies the same decimal-to-hex index conversion as for KIC to the last two
            // characters of KID_KEY, then parses the result into KIDkeyIndex.
            if (!string.IsNullOrEmpty(valueKID))
            {
                string KIDKeyIndexConverted = HexStringConverter.DecimalToHexString(Convert.ToInt32(valueKID.Substring(valueKID.Length - 2)));
                if (KIDKeyIndexConverted.Length > 1)
                    KIDKeyIndexConverted = KIDKeyIndexConverted.Substring(0, 1).Replace('0', '_') + KIDKeyIndexConverted.Substring(1);
                else
                    KIDKeyIndexConverted = KIDKeyIndexConverted.Replace('0', '_').PadLeft(2, '_');
                profile.KIDAlgokeyIndex = (KIDkeyIndex)Enum.Parse(typeof(KIDkeyIndex), KIDKeyIndexConverted);
            }

            // Only the exact compact string selects Compact; an absent or different MODE gives
            // Expanded.
            if (GetAttributeValue(sec0348, "MODE") == "MODE_COMPACT Compact")
                profile.CommandDataFormat = CommandDataFormat.Compact;
            else
                profile.CommandDataFormat = CommandDataFormat.Expanded;

            // CRC modes are taken from KID_ALGO, not from the integrity switch above. When
            // KID_ALGO is neither CRC value, CRCMode is not written.
            if(kidAlgo == "KID_RC_CRC16 CRC16")
                profile.CRCMode = CRCMode.CRC16;
            else if (kidAlgo == "KID_RC_CRC32 CRC32")
                profile.CRCMode = CRCMode.CRC32;

            // Keys and TAR are copied through VerifyHex with the space separator, taken from the
            // confidentiality, integrity and security nodes respectively.
            profile.KeyKIC = HexStringConverter.VerifyHex(GetAttributeValue(confidentialitySec0348, "ACTIVE_CONFID_KEY"),
                HexStringConverter.HexSeparator.Space);
            profile.KeyKID = HexStringConverter.VerifyHex(GetAttributeValue(integritySec0348, "ACTIVE_INTEGRITY_KEY"),
                HexStringConverter.HexSeparator.Space);
            profile.TAR = HexStringConverter.VerifyHex(GetAttributeValue(sec0348, "TAR"),
                HexStringConverter.HexSeparator.Space);

          


            // From here the same mappings run a second time over otaSec0348 and write the OTA_
            // prefixed properties. For SMS, otaSec0348 is the same node as sec0348; for CAT-TP it
            // is the top-level node rather than the one under OPEN_CHANNEL_DATA. As before, an
            // unmatched counter value leaves OTA_CounterMode unchanged.
            switch (GetAttributeValue(otaSec0348, "COUNTER_MANAGEMENT"))
            {
                case "COUNT_NO_COUNTER No counter available":
                    profile.OTA_CounterMode = CounterMode.NoCounter;
                    break;
                case "COUNT_COUNTER_AVAIBLE Counter available":
                    profile.OTA_CounterMode = CounterMode.CounterAvailableNotChecking;
                    break;
                case "COUNT_PROC_IF_GREATER Process if greater":
                    profile.OTA_CounterMode = CounterMode.CounterMustBeHigher;
                    break;
                case "COUNT_PROC_IF_SUCC Process if value is one higher":
                    profile.OTA_CounterMode = CounterMode.CounterMustBeHigherbyOne;
                    break;

            }

            //OTA POR configurations
            XmlNode OTASecPORNode = otaSec0348.SelectSingleNode("SEC_0348POR");

            // Follows the same POR status rule as the first pass: nothing is written without the
            // node, and unrecognised values give NoPOR.
            if (OTASecPORNode != null)
            {
                switch (GetAttributeValue(OTASecPORNode, "POR_CONFIG"))
                {
                    case "POR_REPLY_IF_ERROR Required only if an error has occurred":
                        profile.OTA_PORStatus = PORStatus.PORRequiredIfError;
                        break;
                    case "POR_ALWAYS_REPLY Required to be sent":
                        profile.OTA_PORStatus = PORStatus.PORRequired;
                        break;
                    default:
                        profile.OTA_PORStatus = PORStatus.NoPOR;
                        break;
                }
            }

            integrityType = GetAttributeValue(OTASecPORNode, "POR_INTEGRITY");
            confidentialityType = GetAttributeValue(OTASecPORNode, "POR_CONFIDENTIALITY");
            if ((integrityType == "INTEG_NONE No integrity") && (confidentialityType == "POR_CONFID_CYPHERING_NO No cyphering"))
                profile.OTA_PORSecurity = PORSecurity.NoSecurity;
            else if ((integrityType == "INTEG_NONE No integrity") && (confidentialityType == "POR_CONFID_CYPHERING_YES Cyphering"))
                profile.OTA_PORSecurity = PORSecurity.Ciphering;
            else if ((integrityType == "INTEG_REDUNDANCY_CHECK Redundancy checksum") && (confidentialityType == "POR_CONFID_CYPHERING_NO No cyphering"))
                profile.OTA_PORSecurity = PORSecurity.RedundancyCheck;
            else if ((integrityType == "INTEG_REDUNDANCY_CHECK Redundancy checksum") && (confidentialityType == "POR_CONFID_CYPHERING_YES Cyphering"))
                profile.OTA_PORSecurity = PORSecurity.RedundancyCheckWithCiphering;
            else if ((integrityType == "INTEG_CRYPT_CHECK Cryptographic checksum") && (confidentialityType == "POR_CONFID_CYPHERING_NO No cyphering"))
                profile.OTA_PORSecurity = PORSecurity.CryptographicChecksum;
            else if ((integrityType == "INTEG_CRYPT_CHECK Cryptographic checksum") && (confidentialityType == "POR_CONFID_CYPHERING_YES Cyphering"))
                profile.OTA_PORSecurity = PORSecurity.CryptographicChecksumWithCiphering;
            else
                profile.OTA_PORSecurity = PORSecurity.NoSecurity;

            XmlNode OTAConfidentialitySec0348 = otaSec0348.SelectSingleNode("SEC_0348CONFIDENTIALITY");
            if (OTAConfidentialitySec0348 != null)
            {
                string OTAKicAlgo = GetAttributeValue(OTAConfidentialitySec0348, "KIC_ALGO");
                string OTACipherAlgo = GetAttributeValue(OTAConfidentialitySec0348, "CIPHERING_ALGO");

                // Uses the same algorithm-to-key-length table as the first pass: 16, 24 or 32
                // bytes, defaulting to two-key triple DES with 16.
                switch (OTAKicAlgo)
                {
                    case "KIC_DES_CBC2KEYS Triple DES in outer-CBC mode - 2 keys":
                        profile.OTA_KICAlgoMode = KICAlgoMode.TDESInOuterCBCMode2keys;
                        profile.OTA_KeyLengthKIC = KeyLengthKICMode.SixteenBytes;
                        break;
                    case "KIC_DES_CBC3KEYS Triple DES in outer-CBC mode - 3 keys":
                        profile.OTA_KICAlgoMode = KICAlgoMode.TDESInOuterCBCMode3Keys;
                        profile.OTA_KeyLengthKIC = KeyLengthKICMode.TwentyFourBytes;
                        break;
                    case "ALGO_AES_RIJNDAEL_128_OUT_CBC AES in outer-CBC mode - 128 bit":
                        profile.OTA_KICAlgoMode = KICAlgoMode.AESInCBCMode128Bit;
                        profile.OTA_KeyLengthKIC = KeyLengthKICMode.SixteenBytes;
                        break;
                    case "ALGO_AES_RIJNDAEL_192_OUT_CBC AES in outer CBC mode - 192 bit":
                        profile.OTA_KICAlgoMode = KICAlgoMode.AESInCBCMode192Bit;
                        profile.OTA_KeyLengthKIC = KeyLengthKICMode.TwentyFourBytes;
                        break;
                    case "ALGO_AES_RIJNDAEL_256_OUT_CBC AES in outer CBC mode - 256 bit":
                        profile.OTA_KICAlgoMode = KICAlgoMode.AESInCBCMode256Bit;
                        profile.OTA_KeyLengthKIC = KeyLengthKICMode.ThirtytwoBytes;
                        break;
                    default:
                        profile.OTA_KICAlgoMode = KICAlgoMode.TDESInOuterCBCMode2keys;
                        profile.OTA_KeyLengthKIC = KeyLengthKICMode.SixteenBytes;
                        break;
                }
            }

            XmlNode OTAIntegritySec0348 = otaSec0348.SelectSingleNode("SEC_0348INTEGRITY");
            string OTAKidAlgo = GetAttributeValue(OTAIntegritySec0348, "KID_ALGO");
            string OTAIntegrityAlgo = GetAttributeValue(OTAIntegritySec0348, "INTEGRITY_ALGO");

            // As in the first pass, the default sets only OTA_KIDAlgoMode and leaves
            // OTA_KeyLengthKID unchanged. The CRC values end up here and are handled further down.
            switch (OTAKidAlgo)
            {
                case "KID_CC_DES_CBC2KEYS Triple DES in outer-CBC mode - 2 keys":
                    profile.OTA_KIDAlgoMode = KIDAlgoMode.TDESInOuterCBCMode2keys;
                    profile.OTA_KeyLengthKID = KeyLengthKIDMode.SixteenBytes;
                    break;
                case "KID_CC_DES_CBC3KEYS Triple DES in outer-CBC mode - 3 keys":
                    profile.OTA_KIDAlgoMode = KIDAlgoMode.TDESInOuterCBCMode3keys;
                    profile.OTA_KeyLengthKID = KeyLengthKIDMode.TwentyFourBytes;
                    break;
                case "CC_AES_CMAC_128 AES CMac - 128 bit":
                    profile.OTA_KIDAlgoMode = KIDAlgoMode.AESInCMACMode128Bit;
                    profile.OTA_KeyLengthKID = KeyLengthKIDMode.SixteenBytes;
                    break;
                case "CC_AES_CMAC_192 AES CMac - 192 bit":
                    profile.OTA_KIDAlgoMode = KIDAlgoMode.AESInCMACMode192Bit;
                    profile.OTA_KeyLengthKID = KeyLengthKIDMode.TwentyFourBytes;
                    break;
                case "CC_AES_CMAC_256 AES CMac - 256 bit":
                    profile.OTA_KIDAlgoMode = KIDAlgoMode.AESInCMACMode256Bit;
                    profile.OTA_KeyLengthKID = KeyLengthKIDMode.ThirtytwoBytes;
                    break;
                default:
                    profile.OTA_KIDAlgoMode = KIDAlgoMode.TDESInOuterCBCMode2keys;
                    break;
            }


            // If the top-level security node has no SEC_0348CP child, OTA_CipherMode and
            // OTA_IntegrityMode are not written.
            XmlNode OTASecCPNode = otaSec0348.SelectSingleNode("SEC_0348CP");

            if (OTASecCPNode != null)
            {
                if (OTASecCPNode != null)
                {
                    if (GetAttributeValue(OTASecCPNode, "CP_CONFIDENTIALITY") == "CONFID_CYPHERING_YES Cyphering")
                        profile.OTA_CipherMode = CipherMode.Ciphering;
                    else
                        profile.OTA_CipherMode = CipherMode.NoCiphering;

                    switch (GetAttributeValue(OTASecCPNode, "CP_INTEGRITY"))
                    {
                        case "INTEG_CRYPT_CHECK Cryptographic checksum":
                            profile.OTA_IntegrityMode = IntegrityMode.CryptographicChecksum;
                            break;
                        case "INTEG_REDUNDANCY_CHECK Redundancy checksum":
                            profile.OTA_IntegrityMode = IntegrityMode.RedundancyCheck;
                            break;
                        default:
                            profile.OTA_IntegrityMode = IntegrityMode.NoSecurity;
                            break;
                    }
                }
            }

            // Fixed at eight bytes, as in the first pass.
            profile.OTA_MACLengthMode = MACLengthMode.EightBytes;

            //SPI KIC KID
            string OTASPIKICKIDFromConfig = GetAttributeValue(otaSec0348, "SPI_KID_KIC_BYTES");
            // Splits an eight-character SPI_KID_KIC_BYTES by position into OTA_SPI, OTA_KID and
            // OTA_KIC, the same way as the first pass.
            if (!string.IsNullOrEmpty(OTASPIKICKIDFromConfig) && OTASPIKICKIDFromConfig.Length == 8)
            {
                profile.OTA_SPI = HexStringConverter.VerifyHex(OTASPIKICKIDFromConfig.Substring(0, 4), HexStringConverter.HexSeparator.Space);
                profile.OTA_KID = OTASPIKICKIDFromConfig.Substring(4, 2);
                profile.OTA_KIC = OTASPIKICKIDFromConfig.Substring(6, 2);
            }


            //POR response message type
            profile.OTA_PORResponseMessageType = PORResponseMessageType.Deliver;
            // The same tr23040 node and defaults drive both the plain and the OTA_ response types,
            // so the two always agree.
            profile.OTA_PORResponseMessageTypeDeliver = true;

            if (tr23040 != null)
            {
                switch (GetAttributeValue(tr23040, "POR_SMS_TYPE"))
                {
                    case "TP_POR_SMS_DELIVER_REPORT SMS deliver report":
                        profile.OTA_PORResponseMessageType = PORResponseMessageType.Deliver;
                        profile.OTA_PORResponseMessageTypeDeliver = true;
                        break;
                    case "TP_POR_SMS_SUBMIT SMS submit":

                        profile.OTA_PORResponseMessageType = PORResponseMessageType.Submit;
                        profile.OTA_PORResponseMessageTypeDeliver = false;
                        break;
                }
            }


            //Key KIC, Key KID and application ks
            valueKIC = GetAttributeValue(OTAConfidentialitySec0348, "KIC_KEY");
            // Uses the same key-index conversion as the first pass, now reading the OTA
            // confidentiality node, with the same two-digit and enum-name requirements.
            if (!string.IsNullOrEmpty(valueKIC))
            {
                string KICKeyIndexConverted = HexStringConverter.DecimalToHexString(Convert.ToInt32(valueKIC.Substring(valueKIC.Length - 2)));
                if (KICKeyIndexConverted.Length > 1)
                    KICKeyIndexConverted = KICKeyIndexConverted.Substring(0, 1).Replace('0', '_') + KICKeyIndexConverted.Substring(1);
                else
                    KICKeyIndexConverted = KICKeyIndexConverted.Replace('0', '_').PadLeft(2, '_');
                profile.OTA_KICAlgoKeyIndex = (KICkeyIndex)Enum.Parse(typeof(KICkeyIndex), KICKeyIndexConverted);
            }
            valueKID = GetAttributeValue(OTAIntegritySec0348, "KID_KEY");
            // Performs the same conversion for the OTA KID_KEY, parsed into OTA_KIDAlgokeyIndex.
            if (!string.IsNullOrEmpty(valueKID))
            {
                string KIDKeyIndexConverted = HexStringConverter.DecimalToHexString(Convert.ToInt32(valueKID.Substring(valueKID.Length - 2)));
                if (KIDKeyIndexConverted.Length > 1)
                    KIDKeyIndexConverted = KIDKeyIndexConverted.Substring(0, 1).Replace('0', '_') + KIDKeyIndexConverted.Substring(1);
                else
                    KIDKeyIndexConverted = KIDKeyIndexConverted.Replace('0', '_').PadLeft(2, '_');
                profile.OTA_KIDAlgokeyIndex = (KIDkeyIndex)Enum.Parse(typeof(KIDkeyIndex), KIDKeyIndexConverted);
            }

            // Compact is chosen only on the exact string; anything else gives Expanded.
            if (GetAttributeValue(otaSec0348, "MODE") == "MODE_COMPACT Compact")
                profile.OTA_CommandDataFormat = CommandDataFormat.Compact;
            else
                profile.OTA_CommandDataFormat = CommandDataFormat.Expanded;

            // The CRC mode again comes from the KID algorithm string; any other value leaves
            // OTA_CRCMode unwritten.
            if (OTAKidAlgo == "KID_RC_CRC16 CRC16")
                profile.OTA_CRCMode = CRCMode.CRC16;
            else if (OTAKidAlgo == "KID_RC_CRC32 CRC32")
                profile.OTA_CRCMode = CRCMode.CRC32;

            // The OTA keys and TAR come from the top-level security node and its confidentiality
            // and integrity children.
            profile.OTA_KeyKIC = HexStringConverter.VerifyHex(GetAttributeValue(OTAConfidentialitySec0348, "ACTIVE_CONFID_KEY"),
                HexStringConverter.HexSeparator.Space);
            profile.OTA_KeyKID = HexStringConverter.VerifyHex(GetAttributeValue(OTAIntegritySec0348, "ACTIVE_INTEGRITY_KEY"),
                HexStringConverter.HexSeparator.Space);
            profile.OTA_TAR = HexStringConverter.VerifyHex(GetAttributeValue(otaSec0348, "TAR"),
                HexStringConverter.HexSeparator.Space);

            // A non-null CAT-TP keyset, such as the one the CAT-TP case creates, sends the profile
            // and the BIP_CFG, OPEN_CHANNEL_DATA and CATTP_CFG nodes on to
            // Set_CAT_TP_Properties_BackwardCompatibility for the remaining settings.
            if (currentLoaderItem.SelectedCATTPKeyset != null)
                Set_CAT_TP_Properties_BackwardCompatibility(profile, bipCfg, openChannelNode, cattpCfg);
        }
    }
}
