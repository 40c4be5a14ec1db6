/*
 * Builds a tree of loader items from a saved XML document, in either the current .ldr layout (a
 * Root element with Item children whose Type attribute picks the kind) or the legacy .scl layout
 * (a TARGET element with children named by kind). Each traversal walks element children and
 * creates an item for each recognised node. It attaches the item to the current parent with
 * AddLoaderItem, fills it through the matching DoImport method, and then descends into the node's
 * children when GetItems gives the new item a child collection. The root item reaches the caller
 * through the ref parameter. The importers read values through the null-tolerant readers below,
 * and hand any CP_CONFIG subtree to a ContactlessConfigurationsViewModel.
 */
using System;
using System.Xml;
using VelveNix.Contactless.ViewModels;
using VelveNix.Enums;
using VelveNix.Loader;
using VelveNix.ViewModel.Base;

namespace VelveNix.ViewModels
{
    public partial class LoaderViewModel : BaseViewModel
    {
        #region XML Readers

        /// <summary>
        /// Text of an element; an absent element reads as an empty string.
        /// </summary>
        private string GetElementValue(XmlNode node)
        {
            // InnerText joins the text of all descendants, so an element with child elements reads
            // as their text run together; an element that is present but empty also gives an empty
            // string.
            return node == null ? string.Empty : node.InnerText;
        }

        /// <summary>
        /// Value of an attribute; null when the node or the attribute is absent.
        /// </summary>
        private string GetAttributeValue(XmlNode node, string attributeName)
        {
            // XmlNode.Attributes is null for non-element nodes, and the indexer returns null for a
            // missing name. Attribute names are case-sensitive, so "Enable" and "ENABLE" are
            // different attributes.
            if (node == null || node.Attributes == null || node.Attributes[attributeName] == null)
            {
                return null;
            }
            return node.Attributes[attributeName].Value;
        }

        /// <summary>
        /// An element holding "True" or "False"; an absent or other value gives the default.
        /// </summary>
        private bool GetElementBoolean(XmlNode node, bool defaultValue)
        {
            bool value;
            // bool.TryParse ignores case and surrounding whitespace, so " true " parses as true.
            // An absent element arrives as an empty string, which fails to parse and yields
            // defaultValue, as does text such as "1".
            return bool.TryParse(GetElementValue(node), out value) ? value : defaultValue;
        }

        /// <summary>
        /// The Enable attribute of a .ldr Item or Root, written as "True" or "False". An item
        /// without it is enabled.
        /// </summary>
        private bool IsItemEnable(XmlNode node)
        {
            bool value;
            // Absent or unparsable values both enable the item, so only a parsable "False" in any
            // case disables it.
            return bool.TryParse(GetAttributeValue(node, "Enable"), out value) ? value : true;
        }

        /// <summary>
        /// The ENABLE attribute of a legacy .scl node ("0"/"1" or "FALSE"/"TRUE"). A node without
        /// it is enabled.
        /// </summary>
        private bool IsItemEnable_BackwardCompatibility(XmlNode node)
        {
            string value = GetAttributeValue(node, "ENABLE");
            // Whitespace is trimmed before comparing, so " 0 " and "false" disable the node. Any
            // other text, such as "1" or "TRUE", leaves it enabled.
            return value == null || !(value.Trim() == "0" || value.Trim().Equals("FALSE", StringComparison.OrdinalIgnoreCase));
        }

        #endregion

        #region Traversal

        /// <summary>
        /// Builds the tree from a .ldr document: the Root element becomes the root item, and each
        /// Item element becomes an item of its Type attribute under the item of the enclosing
        /// element. Items are added to their parent before they are filled, so an applet under a
        /// package takes the file's Package AID over the package's.
        /// </summary>
        private void TraverseNodes(ref object loaderItem, XmlNodeList nodes)
        {
            foreach (XmlNode node in nodes)
            {
                // Comments, whitespace and text nodes in ChildNodes are skipped here, before any
                // name check.
                if (node.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                if (node.Name == "Root")
                {
                    // The new root replaces whatever loaderItem held, and the ref parameter passes
                    // it back to the caller. A second Root element would replace the first.
                    loaderItem = GetNewLoaderItem(LoaderItemType.Root);
                    ((LoaderItemRoot)loaderItem).IsItemEnabled = IsItemEnable(node);
                    // Root's children are walked with the root as parent. The continue skips the
                    // GetItems check below, which applies only to Item elements.
                    TraverseNodes(ref loaderItem, node.ChildNodes);
                    continue;
                }
                // Child elements of an Item that carry its values, such as Name or ApduCommand,
                // are skipped by this check when the recursion below reaches them, so they never
                // become items.
                if (node.Name != "Item")
                {
                    continue;
                }

                object childItem = null;
                // The match is ordinal and case-sensitive. A missing Type reads as null, and an
                // unmatched Type leaves childItem null before the GetItems check.
                switch (GetAttributeValue(node, "Type"))
                {
                    case "Reset":
                        childItem = GetNewLoaderItem(LoaderItemType.Reset);
                        AddLoaderItem(childItem, loaderItem);
                        DoImportReset(childItem, node);
                        break;
                    case "Apdu":
                        childItem = GetNewLoaderItem(LoaderItemType.APDU);
                        AddLoaderItem(childItem, loaderItem);
                        DoImportApdu(childItem, node);
                        break;
                    case "Script":
                        childItem = GetNewLoaderItem(LoaderItemType.Script);
                        AddLoaderItem(childItem, loaderItem);
                        DoImportScript(childItem, node);
                        break;
                    case "CommunicationProtocol":
                        childItem = GetNewLoaderItem(LoaderItemType.CommunicationProtocol);
                        AddLoaderItem(childItem, loaderItem);
                        DoImportCommunicationProtocol(childItem, node);
                        break;
                    case "SecurityProtocol":
                        childItem = GetNewLoaderItem(LoaderItemType.SecurityProtocol);
                        AddLoaderItem(childItem, loaderItem);
                        // Only the security protocol importer receives the node's children
                        // separately from the node itself.
                        DoImportSecurityProtocol(childItem, node.ChildNodes, node);
                        break;
                    case "Package":
                        childItem = GetNewLoaderItem(LoaderItemType.Package);
                        AddLoaderItem(childItem, loaderItem);
                        DoImportPackage(childItem, node);
                        break;
                    case "Applet":
                        childItem = GetNewLoaderItem(LoaderItemType.Applet);
                        AddLoaderItem(childItem, loaderItem);
                        DoImportApplet(childItem, node);
                        break;
                }
                // Recursion only happens for item kinds that GetItems reports a child collection
                // for. Passing ref childItem means a Root met in this subtree would rebind only
                // this local variable, not the tree above.
                if (GetItems(childItem) != null)
                {
                    TraverseNodes(ref childItem, node.ChildNodes);
                }
            }
        }

        /// <summary>
        /// Builds the tree from a legacy .scl document: TARGET is the root, and its nodes RESET,
        /// APDU, SCRIPT, OTA (communication protocol, with its OTA_APP_CFG), SCP (security
        /// protocol), PACKAGE and APPLET become items, nested as in the file. Other elements are
        /// skipped.
        /// </summary>
        private void TraverseNodes_BackwardCompatibility(ref object loaderItem, XmlNodeList nodes)
        {
            foreach (XmlNode node in nodes)
            {
                if (node.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                object childItem = null;
                // Legacy element names are matched exactly, in upper case.
                switch (node.Name)
                {
                    case "TARGET":
                        loaderItem = GetNewLoaderItem(LoaderItemType.Root);
                        ((LoaderItemRoot)loaderItem).IsItemEnabled = IsItemEnable_BackwardCompatibility(node);
                        TraverseNodes_BackwardCompatibility(ref loaderItem, node.ChildNodes);
                        // This continue leaves the foreach, not just the switch, so the GetItems
                        // check is skipped for TARGET.
                        continue;
                    case "RESET":
                        childItem = GetNewLoaderItem(LoaderItemType.Reset);
                        AddLoaderItem(childItem, loaderItem);
                        DoImportReset_BackwardCompatibility(childItem, node);
                        break;
                    case "APDU":
                        childItem = GetNewLoaderItem(LoaderItemType.APDU);
                        AddLoaderItem(childItem, loaderItem);
                        DoImportApdu_BackwardCompatibility(childItem, node);
                        break;
                    case "SCRIPT":
                        childItem = GetNewLoaderItem(LoaderItemType.Script);
                        AddLoaderItem(childItem, loaderItem);
                        DoImportScript_BackwardCompatibility(childItem, node);
                        break;
                    case "OTA":
                        childItem = GetNewLoaderItem(LoaderItemType.CommunicationProtocol);
                        AddLoaderItem(childItem, loaderItem);
                        // OTA_APP_CFG must be a direct child of the OTA node; when it is absent,
                        // SelectSingleNode gives null. The result stays in the ota_App_Cfg field
                        // after this iteration ends.
                        ota_App_Cfg = node.SelectSingleNode("OTA_APP_CFG");
                        DoImportCommunicationProtocol_BackwardCompatibility(childItem, node, ota_App_Cfg);
                        break;
                    case "SCP":
                        childItem = GetNewLoaderItem(LoaderItemType.SecurityProtocol);
                        AddLoaderItem(childItem, loaderItem);
                        DoImportSecurityProtocol_BackwardCompatibility(childItem, node);
                        break;
                    case "PACKAGE":
                        childItem = GetNewLoaderItem(LoaderItemType.Package);
                        AddLoaderItem(childItem, loaderItem);
                        DoImportPackage_BackwardCompatibility(childItem, node);
                        break;
                    case "APPLET":
                        childItem = GetNewLoaderItem(LoaderItemType.Applet);
                        AddLoaderItem(childItem, loaderItem);
                        DoImportApplet_BackwardCompatibility(childItem, node);
                        break;
                    default:
                        // Unrecognised legacy elements are dropped together with their whole
                        // subtree, because no recursion happens for them.
                        continue;
                }
                if (GetItems(childItem) != null)
                {
                    TraverseNodes_BackwardCompatibility(ref childItem, node.ChildNodes);
                }
            }
        }

        #endregion

        #region Importers

        /// <summary>
        /// DoImportReset
        /// </summary>
        private void DoImportReset(object loaderItem, XmlNode node)
        {
            // If the cast fails, the item is left unfilled and no error is raised. The other
            // importers follow the same pattern.
            LoaderItemReset loaderNode = loaderItem as LoaderItemReset;
            if (loaderNode != null)
            {
                loaderNode.Name = GetElementValue(node["Name"]);
                loaderNode.IsItemEnabled = IsItemEnable(node);
            }
        }

        /// <summary>
        /// DoImportApdu
        /// </summary>
        private void DoImportApdu(object loaderItem, XmlNode node)
        {
            LoaderItemApdu loaderNode = loaderItem as LoaderItemApdu;
            if (loaderNode != null)
            {
                loaderNode.Name = GetElementValue(node["Name"]);
                loaderNode.ApduCommand = GetElementValue(node["ApduCommand"]);
                loaderNode.ExpectedData = GetElementValue(node["ExpectedData"]);
                loaderNode.StatusWord = GetElementValue(node["StatusWord"]);
                loaderNode.IsItemEnabled = IsItemEnable(node);
            }
        }

        /// <summary>
        /// DoImportCommunicationProtocol: the keyset is read by the importer of the saved
        /// SelectedProtocol.
        /// </summary>
        private void DoImportCommunicationProtocol(object loaderItem, XmlNode node)
        {
            LoaderItemCommunicationProtocol loaderNode = loaderItem as LoaderItemCommunicationProtocol;
            if (loaderNode != null)
            {
                loaderNode.IsItemEnabled = IsItemEnable(node);
                // An absent or unrecognised SelectedProtocol sets only IsItemEnabled. Each
                // protocol importer receives the same object twice, once untyped and once as a
                // LoaderItemCommunicationProtocol.
                switch (GetElementValue(node["SelectedProtocol"]))
                {
                    case "SCP80":
                        DoImportScp80(loaderItem, node, loaderNode);
                        break;
                    case "SCP81":
                        DoImportScp81(loaderItem, node, loaderNode);
                        break;
                    case "CAT_TP":
                        DoImportCat_Tp(loaderItem, node, loaderNode);
                        break;
                }
            }
        }

        /// <summary>
        /// DoImportApplet: the fields written by DoExportApplet, and the contactless tree of its
        /// CP_CONFIG element read by the contactless configuration's own traversal.
        /// </summary>
        private void DoImportApplet(object loaderItem, XmlNode node)
        {
            LoaderItemApplet loaderNode = loaderItem as LoaderItemApplet;
            if (loaderNode == null)
            {
                return;
            }
            loaderNode.Name = GetElementValue(node["Name"]);
            loaderNode.IsItemEnabled = IsItemEnable(node);
            loaderNode.AccessApplication = GetElementValue(node["AccessApplication"]);
            loaderNode.AdminAccessApplication = GetElementValue(node["AdminAccessApplication"]);
            loaderNode.AppletAID = GetElementValue(node["AppletAID"]);
            loaderNode.PackageAID = GetElementValue(node["PackageAID"]);
            loaderNode.InstanceAID = GetElementValue(node["InstanceAID"]);
            loaderNode.ApplicationSpecificParameters = GetElementValue(node["ApplicationSpecificParameters"]);
            loaderNode.ApplicationPrivileges = GetElementValue(node["ApplicationPrivileges"]);
            loaderNode.VolatileMemory = GetElementValue(node["VolatileMemory"]);
            loaderNode.NonVolatileMemory = GetElementValue(node["NonVolatileMemory"]);
            loaderNode.VolatileReservedMemory = GetElementValue(node["VolatileReservedMemory"]);
            loaderNode.NonVolatileReservedMemory = GetElementValue(node["NonVolatileReservedMemory"]);
            // The default is the item's current value, so an absent or unparsable element keeps
            // whatever the new item already held. IsMSL and IsContactlessConfigurations below fall
            // back to false instead.
            loaderNode.MakeSelectable = GetElementBoolean(node["MakeSelectable"], loaderNode.MakeSelectable);
            loaderNode.IsSIM_Selected = GetElementBoolean(node["IsSIM_Selected"], loaderNode.IsSIM_Selected);
            loaderNode.IsUICC_Selected = GetElementBoolean(node["IsUICC_Selected"], loaderNode.IsUICC_Selected);
            loaderNode.MaxNumberOfTimer = GetElementValue(node["MaxNumberOfTimer"]);
            loaderNode.MaxNumberOfMenuEntries = GetElementValue(node["MaxNumberOfMenuEntries"]);
            loaderNode.MaxLogicalChannel = GetElementValue(node["MaxLogicalChannel"]);
            loaderNode.MaxMenuEntryTextLength = GetElementValue(node["MaxMenuEntryTextLength"]);
            loaderNode.MenuEntriesParameters = GetElementValue(node["MenuEntriesParameters"]);
            loaderNode.MaxNumberOfServices = GetElementValue(node["MaxNumberOfServices"]);
            loaderNode.PriorityLevel = GetElementValue(node["PriorityLevel"]);
            // An absent or empty AccessDomain leaves SelectedAccessDomain unchanged. Enum.Parse is
            // case-sensitive and accepts member names or numbers; any other text throws
            // ArgumentException and aborts the import.
            if (!string.IsNullOrEmpty(GetElementValue(node["AccessDomain"])))
            {
                loaderNode.SelectedAccessDomain = (SIMAccessDomains)Enum.Parse(typeof(SIMAccessDomains), GetElementValue(node["AccessDomain"]));
            }
            loaderNode.AccessCondition = GetElementValue(node["AccessCondition"]);
            loaderNode.IsMSL = GetElementBoolean(node["IsMSL"], false);
            loaderNode.MSL = GetElementValue(node["MSL"]);
            // The list is cleared first so that the file replaces any entries instead of adding to
            // them. Splitting on '/' and dropping empty entries turns "X/Y//Z/" into X, Y, Z, and
            // an absent element into an empty list.
            loaderNode.TARValues.Clear();
            foreach (string tar in GetElementValue(node["TARValues"]).Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                loaderNode.TARValues.Add(tar);
            }
            loaderNode.IsContactlessConfigurations = GetElementBoolean(node["IsContactlessConfigurations"], false);
            loaderNode.CumulativeGrantedVolatileMemory = GetElementValue(node["CG_VolatileMemory"]);
            loaderNode.CumulativeGrantedNonVolatileMemory = GetElementValue(node["CG_NonVolatileMemory"]);
            // false selects the contactless traversal for the .ldr layout; the legacy importer
            // passes true.
            ImportContactlessItems(loaderNode, node, false);
        }

        /// <summary>
        /// Reads the CP_CONFIG child of an applet node into the applet's contactless tree and its
        /// encoded strings, through a contactless configuration view model like the one export
        /// uses.
        /// </summary>
        private void ImportContactlessItems(LoaderItemApplet loaderNode, XmlNode node, bool isBackwardTraverse)
        {
            // Only a direct CP_CONFIG child counts. Without one, the applet's contactless fields
            // keep their current values.
            if (node.SelectSingleNode("CP_CONFIG") == null)
            {
                return;
            }
            // The applet view model is built around this applet with null for its other two
            // arguments. It acts as the collector whose parameter properties are copied back into
            // the applet below.
            LoaderAppletViewModel loaderAppletViewModel = new LoaderAppletViewModel(null, null, loaderNode);
            ContactlessConfigurationsViewModel contactlessConfigurationsViewModel = new ContactlessConfigurationsViewModel(null, loaderAppletViewModel);
            // All of the applet node's children are passed to the traversal, not just the
            // CP_CONFIG element.
            contactlessConfigurationsViewModel.TraverseNodes(node.ChildNodes, isBackwardTraverse);
            loaderNode.ContactlessItems = contactlessConfigurationsViewModel.ContactlessItems;
            loaderNode.ContactlessProtocolParameters = loaderAppletViewModel.ContactlessProtocolParameters;
            loaderNode.UserInteractionPatameters = loaderAppletViewModel.UserInteractionParameters;
            loaderNode.ReaderModeParameters = loaderAppletViewModel.ReaderModeParameters;
            loaderNode.ContactlessProtocolParametersData = loaderAppletViewModel.ContactlessProtocolParametersData;
            loaderNode.ContactlessProtocolParametersProfileStructure = loaderAppletViewModel.ContactlessProtocolParametersProfileStructure;
            loaderNode.ProtocolParameterTypeA = loaderAppletViewModel.ProtocolParameterTypeA;
            loaderNode.ProtocolParameterTypeB = loaderAppletViewModel.ProtocolParameterTypeB;
            loaderNode.UserInteractionParametersData = loaderAppletViewModel.UserInteractionParametersData;
            loaderNode.Group_Authorization_List = loaderAppletViewModel.Group_Authorization_List;
            loaderNode.CREL_List = loaderAppletViewModel.CREL_List;
            loaderNode.Policy_Restricted_Application = loaderAppletViewModel.Policy_Restricted_Application;
        }

        /// <summary>
        /// DoImportReset_BackwardCompatibility
        /// </summary>
        private void DoImportReset_BackwardCompatibility(object loaderItem, XmlNode node)
        {
            LoaderItemReset loaderNode = loaderItem as LoaderItemReset;
            if (loaderNode != null)
            {
                // The legacy NOTES attribute becomes the item's name, and an absent attribute
                // gives an empty name.
                loaderNode.Name = GetAttributeValue(node, "NOTES") ?? string.Empty;
                loaderNode.IsItemEnabled = IsItemEnable_BackwardCompatibility(node);
            }
            // IsUiChange is set even when the cast fails and nothing was imported.
            mainWindowViewModel.IsUiChange = true;
        }

        /// <summary>
        /// DoImportApplet_BackwardCompatibility: AIDs, privileges, install parameters and memory
        /// quotas from the node's attributes, and the legacy contactless CP_CONFIG.
        /// </summary>
        private void DoImportApplet_BackwardCompatibility(object loaderItem, XmlNode node)
        {
            LoaderItemApplet loaderNode = loaderItem as LoaderItemApplet;
            if (loaderNode != null)
            {
                loaderNode.Name = GetAttributeValue(node, "NOTES") ?? string.Empty;
                // If the attribute is absent, the applet keeps its existing PackageAID, which can
                // already hold a value when the item is filled. AppletAID and InstanceAID, by
                // contrast, fall back to empty.
                loaderNode.PackageAID = GetAttributeValue(node, "OTA_PACKAGEAID.H5-16") ?? loaderNode.PackageAID;
                loaderNode.AppletAID = GetAttributeValue(node, "OTA_APPLETAID.H5-16") ?? string.Empty;
                loaderNode.InstanceAID = GetAttributeValue(node, "OTA_AID.H5-16") ?? string.Empty;
                // Privileges likewise keep the item's existing value when the attribute is
                // missing, while install parameters and memory sizes become empty.
                loaderNode.ApplicationPrivileges = GetAttributeValue(node, "OTA_PRIVILEGES.H") ?? loaderNode.ApplicationPrivileges;
                loaderNode.ApplicationSpecificParameters = GetAttributeValue(node, "OTA_INSTALLPARAMS.H") ?? string.Empty;
                loaderNode.VolatileMemory = GetAttributeValue(node, "OTA_VOLATILEMEMORY.H") ?? string.Empty;
                loaderNode.NonVolatileMemory = GetAttributeValue(node, "OTA_NONVOLATILEMEMORY.H") ?? string.Empty;
                loaderNode.IsItemEnabled = IsItemEnable_BackwardCompatibility(node);
                // In the legacy layout there is no flag element, so the presence of a CP_CONFIG
                // child alone decides whether contactless configuration is on.
                loaderNode.IsContactlessConfigurations = node.SelectSingleNode("CP_CONFIG") != null;
                ImportContactlessItems(loaderNode, node, true);
            }
            mainWindowViewModel.IsUiChange = true;
        }

        #endregion
    }
}
