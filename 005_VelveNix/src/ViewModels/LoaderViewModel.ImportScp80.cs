/*
 * Imports an SCP80 loader item from an XML node into a LoaderItemCommunicationProtocol, filling
 * its keyset from the node's child elements. DoImportScp80 sets the protocol and name. When the
 * item qualifies, it creates a new SCP80 keyset and calls SetSCP80AndSCP81CommonProperties, which
 * picks the keyset and XML element by the item's name and copies each present child element into a
 * keyset property. It then stores a range-checked counter on the item and in a static field on
 * MainWindowViewModel.
 */
using System;
using System.Windows;
using VelveNix.Loader;
using VelveNix.Enums;
using VelveNix.Views;
using VelveNix.Common;
using Microsoft.Win32;
using VelveNix.ViewModel;
using VelveNix.ViewModel.Base;
using System.Windows.Controls;
using VelveNix.Exceptions;
using System.Linq;
using VelveNix.Models;
using VelveNix.Models.Configurations;
using System.Xml;
using Common = VelveNix.Common;
namespace VelveNix.ViewModels
{
    public partial class LoaderViewModel : BaseViewModel
    {
        /// <summary>
        /// Method to import of SCP 80
        /// </summary>
        /// <param name="loaderItem"></param>
        /// <param name="node"></param>
        private void DoImportScp80(object loaderItem, XmlNode node, LoaderItemCommunicationProtocol currentLoaderItem)
        {
            currentLoaderItem.SelectedProtocol = CommunicationProtocol.SCP80;
            currentLoaderItem.Name = GetElementValue(node["Name"]);
            // Both checks must pass; otherwise only the protocol and name are set, and the keyset,
            // counter and retained static value are left as they were.
            if (currentLoaderItem.Name.Contains("SCP80") && node["SelectedSCP80Keyset"] != null)
            {
                // The keyset must be assigned before the helper runs, because the helper reads
                // SelectedSCP80Keyset back from the item and writes its properties into that
                // object.
                currentLoaderItem.SelectedSCP80Keyset = new SCP80();
                SetSCP80AndSCP81CommonProperties(currentLoaderItem, node);
                currentLoaderItem.CurrentCounter = GetElementValue(node["CurrentCounter"]);
                // The counter text is read as hex. A value above Constants.COUNTER_MAXIMUM_VALUE
                // is replaced by "FFFFFFFFFF" on both the item and the static retained value, so
                // the two always end up holding the same string.
                if (Common.HexStringConverter.HexStringToLong(currentLoaderItem.CurrentCounter) <= Constants.COUNTER_MAXIMUM_VALUE)
                {
                    MainWindowViewModel.retainedValueOfScp80Counter = currentLoaderItem.CurrentCounter;
                }
                else
                {
                    currentLoaderItem.CurrentCounter = "FFFFFFFFFF";
                    MainWindowViewModel.retainedValueOfScp80Counter = "FFFFFFFFFF";
                }

                // The name is read after the common properties. The SelectedSCP80Keyset element is
                // known to exist here because the check at the top required it.
                currentLoaderItem.SelectedSCP80Keyset.Name = GetElementValue(node["SelectedSCP80Keyset"]["Name"]);
            }


        }

        /// <summary>
        /// Set the common property of SCP80  and SCP81
        /// </summary>
        /// <param name="selectedScp"></param>
        /// <param name="node"></param>
        private void SetSCP80AndSCP81CommonProperties(LoaderItemCommunicationProtocol currentLoaderItem, XmlNode node)
        {
            // Declared dynamic so the same property assignments below work for either the SCP80 or
            // the SCP81 keyset object, with members resolved at run time.
            dynamic selectedScp = null;
            XmlElement selectedSCPNode = null;
            if (currentLoaderItem.Name.Contains("SCP80"))
            {
                selectedScp = currentLoaderItem.SelectedSCP80Keyset;
                selectedSCPNode = node["SelectedSCP80Keyset"];
            }

            // This check runs after the SCP80 one. A name containing both markers therefore ends
            // up using the SCP81 keyset and element.
            if (currentLoaderItem.Name.Contains("SCP81"))
            {
                selectedScp = currentLoaderItem.SelectedSCP81Keyset;
                selectedSCPNode = node["SelectedSCP81Keyset"];
            }
            // Each enum element is optional, and an absent one leaves the property unchanged.
            // Enum.Parse matches the element text to an enum member name and throws
            // ArgumentException for text that matches no member.
            if (selectedSCPNode["CounterMode"] != null)
                selectedScp.CounterMode = (CounterMode)Enum.Parse(typeof(CounterMode), selectedSCPNode["CounterMode"].InnerText);
            if (selectedSCPNode["PORStatus"] != null)
                selectedScp.PORStatus = (PORStatus)Enum.Parse(typeof(PORStatus), selectedSCPNode["PORStatus"].InnerText);
            if (selectedSCPNode["PORSecurity"] != null)
                selectedScp.PORSecurity = (PORSecurity)Enum.Parse(typeof(PORSecurity), selectedSCPNode["PORSecurity"].InnerText);
            if (selectedSCPNode["CipherMode"] != null)
                selectedScp.CipherMode = (CipherMode)Enum.Parse(typeof(CipherMode), selectedSCPNode["CipherMode"].InnerText);
            if (selectedSCPNode["KICAlgoMode"] != null)
                selectedScp.KICAlgoMode = (KICAlgoMode)Enum.Parse(typeof(KICAlgoMode), selectedSCPNode["KICAlgoMode"].InnerText);
            if (selectedSCPNode["IntegrityMode"] != null)
                selectedScp.IntegrityMode = (IntegrityMode)Enum.Parse(typeof(IntegrityMode), selectedSCPNode["IntegrityMode"].InnerText);
            if (selectedSCPNode["KIDAlgoMode"] != null)
                selectedScp.KIDAlgoMode = (KIDAlgoMode)Enum.Parse(typeof(KIDAlgoMode), selectedSCPNode["KIDAlgoMode"].InnerText);
            if (selectedSCPNode["MACLengthMode"] != null)
                selectedScp.MACLengthMode = (MACLengthMode)Enum.Parse(typeof(MACLengthMode), selectedSCPNode["MACLengthMode"].InnerText);
            // SPI, KIC and KID are assigned whether or not their elements exist, so whatever
            // GetElementValue yields for a missing element replaces the current value.
            selectedScp.SPI = GetElementValue(selectedSCPNode["SPI"]);
            selectedScp.KIC = GetElementValue(selectedSCPNode["KIC"]);
            selectedScp.KID = GetElementValue(selectedSCPNode["KID"]);
            if (selectedSCPNode["PORResponseMessageType"] != null)
                selectedScp.PORResponseMessageType = (PORResponseMessageType)Enum.Parse(typeof(PORResponseMessageType), selectedSCPNode["PORResponseMessageType"].InnerText);
            // The first character of the text is swapped for an underscore before parsing. For
            // example, "A5" is looked up as member "_5". Empty text makes Substring(1) throw.
            if (selectedSCPNode["KICkeyIndex"] != null)
                selectedScp.KICAlgoKeyIndex = (KICkeyIndex)Enum.Parse(typeof(KICkeyIndex), "_" + selectedSCPNode["KICkeyIndex"].InnerText.Substring(1));
            // KID key index uses the same underscore rewrite as the KIC index above.
            if (selectedSCPNode["KIDkeyIndex"] != null)
                selectedScp.KIDAlgokeyIndex = (KIDkeyIndex)Enum.Parse(typeof(KIDkeyIndex), "_" + selectedSCPNode["KIDkeyIndex"].InnerText.Substring(1));
            if (selectedSCPNode["CommandDataFormat"] != null)
                selectedScp.CommandDataFormat = (CommandDataFormat)Enum.Parse(typeof(CommandDataFormat), selectedSCPNode["CommandDataFormat"].InnerText);
            if (selectedSCPNode["CRCMode"] != null)
                selectedScp.CRCMode = (CRCMode)Enum.Parse(typeof(CRCMode), selectedSCPNode["CRCMode"].InnerText);
            if (selectedSCPNode["KeyLengthKIC"] != null)
                selectedScp.KeyLengthKIC = (KeyLengthKICMode)Enum.Parse(typeof(KeyLengthKICMode), selectedSCPNode["KeyLengthKIC"].InnerText);
            if (selectedSCPNode["KeyLengthKID"] != null)
                selectedScp.KeyLengthKID = (KeyLengthKIDMode)Enum.Parse(typeof(KeyLengthKIDMode), selectedSCPNode["KeyLengthKID"].InnerText);
            // Keys and TAR are copied as plain strings, like SPI, KIC and KID, with no enum
            // parsing.
            selectedScp.KeyKIC = GetElementValue(selectedSCPNode["KeyKIC"]);
            selectedScp.KeyKID = GetElementValue(selectedSCPNode["KeyKID"]);
            selectedScp.TAR = GetElementValue(selectedSCPNode["TAR"]);

        }
    }
}
