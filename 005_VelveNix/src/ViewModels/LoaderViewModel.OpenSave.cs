/*
 * Loads, saves and converts the loader tree for LoaderViewModel, moving it between the on-screen
 * LoaderItems collection and XML files. Opening an .ldr file checks it against Loader.xsd and then
 * walks a document whose root is "Root" into a new root item. An .scl file takes a separate path
 * for documents rooted at "TARGET", and m_IsLoaderError is set when it meets content it cannot
 * take. The DoImport methods each fill one typed loader item from a node: the new-format ones read
 * child elements and the _BackwardCompatibility ones read attributes. Each casts with "as", so a
 * node of another type is left untouched. Saving writes a "Root" element and hands the tree to
 * Exportreecontent; for communication protocol items, export writes back the counter kept in
 * MainWindowViewModel during import. FileName and ImportFileName are shared by open and save, so
 * the header label and the target of a plain save follow the last file handled.
 */
#region USING_DIRECTIVES

using System;
using System.Xml;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.IO;

using Prism.Commands;
using VelveNix.Enums;
using VelveNix.Common;
using VelveNix.Service;
using VelveNix.Loader;
using VelveNix.ViewModel.Base;
using VelveNix.ViewModel;
using VelveNix.Views;
using System.Xml.Schema;
using VelveNix.Models.Configurations;
using System.Configuration;
using VelveNix.SecurityProtocolManager.SCP81SupportedClasses;
using VelveNix.Exceptions;
using VelveNix.SecurityProtocolManager;
#endregion

namespace VelveNix.ViewModels
{
    /// <summary>
    /// Loaders view model class.
    /// </summary>
    public partial class LoaderViewModel : BaseViewModel
    {
        #region PUBLIC METHODS

        /// <summary>
        /// DoImportCommunicationProtocol_BackwardCompatibility (Xml Node). 
        /// </summary>
        /// <param name="loaderItem">LoaderItem object.</param>
        /// <param name="node">Xml Node.</param>
        /// <param name="otaAppCfg">OTA Configuration file</param>
        public void DoImportCommunicationProtocol_BackwardCompatibility(object loaderItem, XmlNode node, XmlNode otaAppCfg)
        {
            // Casting with as means a loaderItem of any other type turns the whole method into a
            // no-op rather than throwing.
            LoaderItemCommunicationProtocol loaderNode = loaderItem as LoaderItemCommunicationProtocol;

            if (loaderNode != null)
            {

                loaderNode.IsItemEnabled = IsItemEnable_BackwardCompatibility(node);
                // The counter check below reads CurrentCounter only after this call has applied
                // the settings taken from otaAppCfg.
                Set_SCP80_And_CAT_TP_Properties_BackwardCompatibility(loaderNode, otaAppCfg);
                // The counter is held as a hex string, and HexStringToLong turns it into a number
                // for comparison with Constants.COUNTER_MAXIMUM_VALUE. For example, "00000000FF"
                // becomes 255 and, being within range, is kept unchanged.
                if (HexStringConverter.HexStringToLong(loaderNode.CurrentCounter) <= Constants.COUNTER_MAXIMUM_VALUE)
                {
                    // The accepted counter is also stored in the static
                    // MainWindowViewModel.retainedValueOfScp80Counter.
                    // DoExportCommunicationProtocol writes that field out as CurrentCounter, so
                    // the value read here survives into the next save.
                    MainWindowViewModel.retainedValueOfScp80Counter = loaderNode.CurrentCounter;
                }
                else
                {
                    // A counter above the maximum is clamped to the fixed all-F string on both the
                    // item and the retained copy, so the two never disagree.
                    loaderNode.CurrentCounter = "FFFFFFFFFF";
                    MainWindowViewModel.retainedValueOfScp80Counter = "FFFFFFFFFF";
                }
            }

        }

        /// <summary>
        /// DoImportSecurityProtocol
        /// </summary>
        /// <param name="loaderItem">Loader Item</param>
        /// <param name="childItems">List of Xml Nodes</param>
        /// <param name="node">XmlNode</param>
        private void DoImportSecurityProtocol(object loaderItem, XmlNodeList childItems, XmlNode node)
        {
            // Same as-cast guard as the other imports: only a LoaderItemSecurityProtocol is
            // filled, and any other object is ignored.
            LoaderItemSecurityProtocol loaderNode = loaderItem as LoaderItemSecurityProtocol;

            if (loaderNode != null)
            {

                loaderNode.Name = GetElementValue(node["Name"]);
                loaderNode.SD_AID = GetElementValue(node["SD_AID"]);
                loaderNode.Seq_counter = GetElementValue(node["Sequence_Counter"]);
                loaderNode.Init_HostChallenege = GetElementValue(node["Initialize_Host_Challenge"]);
                loaderNode.IsItemEnabled = IsItemEnable(node);
                // Without a SelectedProtocol element, the item keeps whatever protocol and keysets
                // it already had. Only the texts "SCP02" and "SCP03" are acted on; any other value
                // is skipped because the switch has no default.
                if (node["SelectedProtocol"] != null)
                {
                    string selectedItem = node["SelectedProtocol"].InnerText;
                    switch (selectedItem)
                    {
                        case "SCP02":
                            loaderNode.SelectedProtocol = SecurityProtocol.SCP02;
                            // The keyset is built only when its element has content and a
                            // non-empty Name child. The && chain short-circuits, so the Name child
                            // is read only after the first two checks pass.
                            if((GetElementValue(node["SelectedSCP02Keyset"]) != null) && (GetElementValue(node["SelectedSCP02Keyset"]) != "")
                                && !String.IsNullOrEmpty((GetElementValue(node["SelectedSCP02Keyset"]["Name"]))))
                            {
                                // A fresh SCP02 object replaces any earlier keyset, so fields
                                // absent from the file end up at the new object's defaults rather
                                // than keeping old values.
                                loaderNode.SelectedSCP02Keyset = new SCP02();
                                loaderNode.SelectedSCP02Keyset.Name = GetElementValue(node["SelectedSCP02Keyset"]["Name"]);
                                loaderNode.SelectedSCP02Keyset.ENC = GetElementValue(node["SelectedSCP02Keyset"]["ENC"]);
                                loaderNode.SelectedSCP02Keyset.MAC = GetElementValue(node["SelectedSCP02Keyset"]["MAC"]);
                                loaderNode.SelectedSCP02Keyset.KEK = GetElementValue(node["SelectedSCP02Keyset"]["KEK"]);
                                // SCPMode and SCP02_SecurityMode are optional. When present, their
                                // text must match an enum member name exactly, because Enum.Parse
                                // throws on anything else and the exception leaves this method.
                                if (node["SelectedSCP02Keyset"]["SCPMode"] != null)
                                {
                                    loaderNode.SelectedSCP02Keyset.SCP_Mode = (SCP02_SCPMode)Enum.Parse(typeof(SCP02_SCPMode), node["SelectedSCP02Keyset"]["SCPMode"].InnerText);
                                }
                                if (node["SelectedSCP02Keyset"]["SCP02_SecurityMode"] != null)
                                {
                                    loaderNode.SelectedSCP02Keyset.Security_Mode = (SCP02_SecurityMode)Enum.Parse(typeof(SCP02_SecurityMode), node["SelectedSCP02Keyset"]["SCP02_SecurityMode"].InnerText);
                                }
                                loaderNode.SelectedSCP02Keyset.Key_Version = GetElementValue(node["SelectedSCP02Keyset"]["Key_Version"]);
                            }
                            break;

                        case "SCP03":
                            loaderNode.SelectedProtocol = SecurityProtocol.SCP03;
                            if((GetElementValue(node["SelectedSCP03Keyset"]) != null) && GetElementValue(node["SelectedSCP03Keyset"]) != ""
                                && !String.IsNullOrEmpty((GetElementValue(node["SelectedSCP03Keyset"]["Name"]))))
                            {
                                // As with SCP02, a new SCP03 object is built, so no earlier keyset
                                // values carry over into the imported one.
                                loaderNode.SelectedSCP03Keyset = new SCP03();
                                loaderNode.SelectedSCP03Keyset.Name = GetElementValue(node["SelectedSCP03Keyset"]["Name"]);
                                loaderNode.SelectedSCP03Keyset.ENC = GetElementValue(node["SelectedSCP03Keyset"]["ENC"]);
                                loaderNode.SelectedSCP03Keyset.MAC = GetElementValue(node["SelectedSCP03Keyset"]["MAC"]);
                                loaderNode.SelectedSCP03Keyset.DEK = GetElementValue(node["SelectedSCP03Keyset"]["DEK"]);
                                if (node["SelectedSCP03Keyset"]["SCP03_SecurityLevel"] != null)
                                {
                                    loaderNode.SelectedSCP03Keyset.SecurityLevel = (SCP03_SecurityLevel)Enum.Parse(typeof(SCP03_SecurityLevel), node["SelectedSCP03Keyset"]["SCP03_SecurityLevel"].InnerText);
                                }
                                // A missing or empty KeyVersion falls back to "00", so keyVersion
                                // is never null or empty once a keyset is imported.
                                loaderNode.SelectedSCP03Keyset.keyVersion = (string.IsNullOrEmpty(GetElementValue(node["SelectedSCP03Keyset"]["KeyVersion"])))? "00" : GetElementValue(node["SelectedSCP03Keyset"]["KeyVersion"]);
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// DoImportSecurityProtocol_BackwardCompatibility (Xml Node). 
        /// </summary>
        /// <param name="loaderItem">LoaderItem object.</param>
        /// <param name="node">Xml Node.</param>
        private void DoImportSecurityProtocol_BackwardCompatibility(object loaderItem, XmlNode node)
        {
            // Legacy import for a security protocol item, where values come from attributes of the
            // old node instead of from child elements.
            LoaderItemSecurityProtocol loaderNode = loaderItem as LoaderItemSecurityProtocol;

            if (loaderNode != null)
            {
                // The legacy node supplies no name, so the item is always labelled "SCP02", even
                // when the unsupported branch below is taken.
                loaderNode.Name = "SCP02";
                loaderNode.SD_AID = GetAttributeValue(node, "OTA_AID.H5-16");
                loaderNode.IsItemEnabled = IsItemEnable_BackwardCompatibility(node);
                string isProtocol = GetAttributeValue(node, "SCP_SCPALGO");
                // Only the exact attribute text "02 02" is accepted as SCP02. A missing attribute
                // or any other text goes to the error branch.
                if ((isProtocol != null) && (isProtocol == "02 02"))
                {
                    //This is SCP02
                    loaderNode.SelectedProtocol = SecurityProtocol.SCP02;
                    loaderNode.SelectedSCP02Keyset = new SCP02();
                    loaderNode.SelectedSCP02Keyset.ENC = GetAttributeValue(node, "SCP_KEYSETENC");
                    loaderNode.SelectedSCP02Keyset.MAC = GetAttributeValue(node, "SCP_KEYSETMAC");
                    loaderNode.SelectedSCP02Keyset.KEK = GetAttributeValue(node, "SCP_KEYSETDEK");
                    //To Retrieve SCPMode from .scl file
                    string scpMode = GetAttributeValue(node, "SCP_IMPLOPT");

                    // Only the texts "15 15" and "55 55" map to an SCP mode. Any other text, or a
                    // missing attribute, leaves SCP_Mode at the new keyset's default.
                    if (scpMode != null)
                    {
                        if (scpMode == "15 15")
                        {
                            loaderNode.SelectedSCP02Keyset.SCP_Mode = SCP02_SCPMode.SCP_Mode_15;
                        }
                        else if (scpMode == "55 55")
                        {
                            loaderNode.SelectedSCP02Keyset.SCP_Mode = SCP02_SCPMode.SCP_Mode_55;
                        }
                    }
                    //to retireve SC02_SecurityMode from .scl file
                    string securityMode = GetAttributeValue(node, "TOOL_SCPPROTOPTIONS");
                    // Unlike the SCP mode, any present but unrecognised text here maps to
                    // SCP02_SecurityMode.None. Only a missing attribute leaves the default.
                    if (securityMode != null)
                    {
                        if (securityMode == "ScpCiphered Open Channel (ENC and MAC)")
                        {
                            loaderNode.SelectedSCP02Keyset.Security_Mode = SCP02_SecurityMode.CencMac;
                        }
                        else if (securityMode == "ScpMAC Open Channel (MAC)")
                        {
                            loaderNode.SelectedSCP02Keyset.Security_Mode = SCP02_SecurityMode.MAC;
                        }
                        else
                        {
                            loaderNode.SelectedSCP02Keyset.Security_Mode = SCP02_SecurityMode.None;
                        }
                    }
                    loaderNode.SelectedSCP02Keyset.Key_Version = GetAttributeValue(node, "SCP_KEYVERSIONNUMBER");
                }
                else
                {
                    // Besides showing the error, this sets m_IsLoaderError.
                    // OpenLoaderContent_BackwardCompatibility clears that flag before its walk and
                    // checks it afterwards, and a set flag stops it from installing the partly
                    // built tree.
                    ServiceLocator.ShowError(Convert.ToString("This security protocol (01) not supported."), null);
                    m_IsLoaderError = true;
                }
            }
        }

        /// <summary>
        /// DoImportScript
        /// </summary>
        /// <param name="loaderItem">Loader Item</param>
        /// <param name="node">XmlNode</param>
        public void DoImportScript(object loaderItem, XmlNode node)
        {
            // Fills a script item from its Name and ScriptFileName child elements plus the enabled
            // state. Other item types are ignored by the as-cast.
            LoaderItemScript loaderNode = loaderItem as LoaderItemScript;

            if (loaderNode != null)
            {
                loaderNode.Name = GetElementValue(node["Name"]);
                loaderNode.ScriptFileName = GetElementValue(node["ScriptFileName"]);
                loaderNode.IsItemEnabled = IsItemEnable(node);
            }
        }

        /// <summary>
        /// DoImportPackage
        /// </summary>
        /// <param name="loaderItem">Scp80 IJC packages importing from Loader</param>
        /// <param name="node">Xml Node</param>
        public void DoImportPackage(object loaderItem, XmlNode node)
        {
            // Fills a package item in two stages: first the scalar fields and the settings
            // specific to the file type, then the repeating lists of jar, class, export and
            // dependency entries.
            LoaderItemPackage loaderNode = loaderItem as LoaderItemPackage;
            if (loaderNode != null)
            {
                loaderNode.Name = GetElementValue(node["Name"]);
                loaderNode.PackageAID = GetElementValue(node["PackageAID"]);
                loaderNode.DAP = GetElementValue(node["DAP"]);
                loaderNode.SecurityDomainAID = GetElementValue(node["SecurityDomainAID"]);
                loaderNode.Token = GetElementValue(node["Token"]);
                loaderNode.IsItemEnabled = IsItemEnable(node);
                //Receives LoaderType from Loader Package
                if (node["LoaderFileTypes"] != null)
                {
                    // LoaderFileTypes decides which group of file settings is read, and without it
                    // none of the three groups is touched. Enum.Parse throws when the text is not
                    // an exact LoaderFileType member name.
                    loaderNode.LoaderFileType = (LoaderFileType)Enum.Parse(typeof(LoaderFileType), node["LoaderFileTypes"].InnerText);

                    switch (loaderNode.LoaderFileType)
                    {
                        //Gets attributes of IJC/Cap with its FileLocation
                        case LoaderFileType.IJC_CAP:
                            loaderNode.IJCFileName = GetElementValue(node["IJCFileName"]);
                            break;

                        //Gets attributes of JAVA Files with its FileLocation
                        case LoaderFileType.JAVAFiles:
                            loaderNode.JavaFileMajorVersion = GetElementValue(node["JavaFileMajorVersion"]);
                            loaderNode.JavaFileMinorVersion = GetElementValue(node["JavaFileMinorVersion"]);

                            // Source and target versions are optional, and each is parsed only
                            // when its element exists. Otherwise the item keeps its current value.
                            if (node["SourceVersion"] != null)
                            {
                                loaderNode.SourceVersion = (CompilationSourceTarget)Enum.Parse(typeof(CompilationSourceTarget), node["SourceVersion"].InnerText);
                            }


                            if (node["TargetVersion"] != null)
                            {
                                loaderNode.TargetVersion = (CompilationSourceTarget)Enum.Parse(typeof(CompilationSourceTarget), node["TargetVersion"].InnerText);
                            }

                            loaderNode.JavaFileOutputFolder = GetElementValue(node["JavaFileOutputFolder"]);
                            loaderNode.JavaFileSourceFolder = GetElementValue(node["JavaFileSourceFolder"]);
                            break;

                        //Gets attributes of Class Files with its FileLocation
                        case LoaderFileType.ClassFiles:
                            {
                                loaderNode.ClassFileOutputFolder = GetElementValue(node["ClassFileOutputFolder"]);
                                loaderNode.ClassFileSourceFolder = GetElementValue(node["ClassFileSourceFolder"]);
                                loaderNode.ClassFileMajorVersion = GetElementValue(node["ClassFileMajorVersion"]);
                                loaderNode.ClassFileMinorVersion = GetElementValue(node["ClassFileMinorVersion"]);
                            }
                            break;

                        // Any other file type reads no extra settings beyond the common fields
                        // above.
                        default:
                            break;
                    }
                }
                //Gets attributes of Jar files information with its FileLocation from Loader file
                XmlNode jarFilesPath = node.SelectSingleNode("JarFilesPath");
                // Each list collection is created only when it is still null, so entries read here
                // are appended to any the item already holds rather than replacing them.
                if (jarFilesPath != null)
                {
                    if (loaderNode.AddJarFile == null)
                        loaderNode.AddJarFile = new System.Collections.ObjectModel.ObservableCollection<ClsAddJar>();

                    // Each FilePath child becomes one ClsAddJar, in document order. An empty
                    // JarFilesPath container adds nothing.
                    foreach (XmlNode nextNode in jarFilesPath.SelectNodes("FilePath"))
                    {
                        ClsAddJar clsAddJar = new ClsAddJar();
                        clsAddJar.JarFilePath = nextNode.InnerText;
                        loaderNode.AddJarFile.Add(clsAddJar);
                    }

                }

                //Gets attributes of Class files information from Loader file
                XmlNode classInfo = node.SelectSingleNode("ClassInfo");
                if (classInfo != null)
                {
                    if (loaderNode.AddClassFileInformaion == null)
                        loaderNode.AddClassFileInformaion = new System.Collections.ObjectModel.ObservableCollection<ClsAddClassFileInformaion>();

                    foreach (XmlNode nextNode in classInfo.SelectNodes("ClassDetail"))
                    {
                        ClsAddClassFileInformaion clsAddClassFileInformaion = new ClsAddClassFileInformaion();
                        // Each ClassDetail holds a name and an AID joined by a slash; for example,
                        // "MyApplet/A0000000" gives NAME "MyApplet" and AID "A0000000". Text after
                        // a second slash is dropped, and entries without a slash are skipped
                        // entirely.
                        if (!string.IsNullOrEmpty(nextNode.InnerText) && nextNode.InnerText.Contains("/"))
                        {
                            string[] classCollection = nextNode.InnerText.Split('/');
                            clsAddClassFileInformaion.NAME = classCollection[0];
                            clsAddClassFileInformaion.AID = classCollection[1];
                            loaderNode.AddClassFileInformaion.Add(clsAddClassFileInformaion);
                        }
                    }

                }


                //Gets attributes of Export file information from Loader file
                XmlNode exportFilesPath = node.SelectSingleNode("ExportFilesPath");
                // Export paths are read the same way as jar paths: one ClsAddExport per FilePath
                // child, appended to the existing list.
                if (exportFilesPath != null)
                {
                    if (loaderNode.AddExportFile == null)
                        loaderNode.AddExportFile = new System.Collections.ObjectModel.ObservableCollection<ClsAddExport>();

                    foreach (XmlNode nextNode in exportFilesPath.SelectNodes("FilePath"))
                    {
                        ClsAddExport clsAddExport = new ClsAddExport();
                        clsAddExport.ExportFilePath = nextNode.InnerText;
                        loaderNode.AddExportFile.Add(clsAddExport);
                    }
                }

                //Gets attributes of Dependent file information from Loader file
                XmlNode dependentFilesPath = node.SelectSingleNode("DependencyFilesPath");
                // Dependency paths follow the same pattern, with one ClsAddDependency per FilePath
                // child under DependencyFilesPath.
                if (dependentFilesPath != null)
                {
                    if (loaderNode.AddDependencyFile == null)
                        loaderNode.AddDependencyFile = new System.Collections.ObjectModel.ObservableCollection<ClsAddDependency>();

                    foreach (XmlNode nextNode in dependentFilesPath.SelectNodes("FilePath"))
                    {
                        ClsAddDependency clsAddDependency = new ClsAddDependency();
                        clsAddDependency.DependencyFilePath = nextNode.InnerText;
                        loaderNode.AddDependencyFile.Add(clsAddDependency);
                    }
                    
                }

            }
          
        }

        /// <summary>
        /// DoImportPackage_BackwardCompatibility (Xml Node). 
        /// </summary>
        /// <param name="loaderItem">LoaderItem object.</param>
        /// <param name="node">Xml Node.</param>
        public void DoImportPackage_BackwardCompatibility(object loaderItem, XmlNode node)
        {
            // Legacy package import turns every package into an IJC_CAP item, so the Java and
            // class file settings are never set on this path.
            LoaderItemPackage loaderNode = loaderItem as LoaderItemPackage;

            if (loaderNode != null)
            {

                loaderNode.Name = GetAttributeValue(node, "NOTES");
                loaderNode.PackageAID = GetAttributeValue(node, "OTA_AID.H5-16");
                loaderNode.DAP = GetAttributeValue(node, "OTA_DAP.H");
                loaderNode.SecurityDomainAID = GetAttributeValue(node, "OTA_SECURITYDOMAINAID.h5-16");
                loaderNode.Token = GetAttributeValue(node, "OTA_TOKEN");
                loaderNode.IsItemEnabled = IsItemEnable_BackwardCompatibility(node);
                loaderNode.LoaderFileType = LoaderFileType.IJC_CAP;
                // The file path and file name attributes are joined by plain concatenation with no
                // separator inserted. The result is exactly the two attribute texts placed side by
                // side.
                loaderNode.IJCFileName = GetAttributeValue(node, "OTA_FILEPATH") + GetAttributeValue(node, "OTA_FILENAME");

            }

        }


        #endregion

        #region PRIVATE METHODS

        /// <summary>
        /// Do Open LoaderContent.
        /// </summary>
        private void DoOpenLoaderContent()
        {
            // The confirmation dialog appears only when the current tree has a root with at least
            // one child and the user has not chosen to stop being prompted.
            if (LoaderItems != null && LoaderItems[0] is LoaderItemRoot)
            {
                if ((LoaderItems[0] as LoaderItemRoot).Items.Count > 0 && !ResourceManager.IsDoNotPromptAgain)
                {
                    ConfirmCloseView confirmCloseView = new ConfirmCloseView();
                    bool? result = confirmCloseView.ShowDialog();
                    // The answer comes from the static ConfirmCloseViewModel.ConfirmClose.
                    // Declining resets the header label and returns before any file dialog opens.
                    if (!ConfirmCloseViewModel.ConfirmClose)
                    {
                        ImportFileName = "Loader";
                        return;
                    }
                }
            }

            XmlDocument doc = new XmlDocument();
            // With no resolver, the document loader does not fetch external resources, such as
            // DTDs, that the file refers to.
            doc.XmlResolver = null;
            // The current name is kept so that every failure path below can restore FileName,
            // which leaves the target of a plain save as it was.
            string oldFileName = FileName;

            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "Loader File (*.ldr;*.scl)|*.ldr;*.scl";
                openFileDialog.FilterIndex = 0;
                openFileDialog.DefaultExt = "ldr";

                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The extension test ignores case, so ".SCL" also goes to the legacy reader,
                    // which performs no schema check.
                    if (openFileDialog.FileName.ToLower().EndsWith(".scl"))
                    {
                        OpenLoaderContent_BackwardCompatibility(openFileDialog.FileName);
                    }
                    else
                    {
                        try
                        {
                            ImportFileName = "Loader";
                            // FileName and the main window's LoaderFileName are set before
                            // validation. A validation failure restores FileName from oldFileName.
                            FileName = openFileDialog.FileName;
                            mainWindowViewModel.LoaderFileName = FileName;
                            // The file is read twice: once into doc to build the tree, and once
                            // through the validating reader below, which only checks it.
                            doc.Load(openFileDialog.FileName);

                            XmlReaderSettings settings = new XmlReaderSettings();
                            // The schema is loaded from Loader.xsd in the application's base
                            // directory with an empty target namespace, which matches loader files
                            // whose elements carry no namespace.
                            settings.Schemas.Add("", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Loader.xsd"));
                            settings.ValidationType = ValidationType.Schema;
                            XmlReader reader = XmlReader.Create(openFileDialog.FileName, settings);

                            try
                            {
                                // Reading to the end is what drives schema validation. No
                                // validation handler is attached to the settings, so the first
                                // violation throws XmlSchemaValidationException.
                                while (reader.Read())
                                    ;
                            }
                            catch (XmlSchemaValidationException ex)
                            {

                                FileName = oldFileName;
                                ServiceLocator.ShowError(ex.Message, null);
                                return;
                            }
                            finally
                            {
                                // Closing the reader in finally releases the file whether
                                // validation passed or failed.
                                if (reader != null)
                                {
                                    reader.Close();
                                    reader = null;
                                }
                            }
                        }
                        catch (XmlException exc)
                        {
                            // Malformed XML found by doc.Load or by the reader ends the open with
                            // an error message, and the previous FileName is restored.
                            FileName = oldFileName;
                            ServiceLocator.ShowError(exc.Message, null);
                            return;
                        }
                        catch (XmlSchemaException exc)
                        {
                            // XmlSchemaException, raised for instance when the schema file itself
                            // cannot be compiled, is handled the same way.
                            FileName = oldFileName;
                            ServiceLocator.ShowError(exc.Message, null);
                            return;
                        }

                        // A file that passes validation but has some other root element leaves
                        // LoaderItems unchanged.
                        if (doc.DocumentElement.Name == "Root")
                        {
                            ObservableCollection<object> node = new ObservableCollection<object>();

                            object root = null;
                            // TraverseNodes builds the item tree from the document's top-level
                            // nodes and hands back its root through the ref parameter. That root
                            // then becomes the only element of a new LoaderItems collection.
                            TraverseNodes(ref root, doc.ChildNodes);

                            LoaderItems = new ObservableCollection<object> { root };
                            // ResetNodeNumber runs only after the new collection is installed, so
                            // the numbering covers the freshly loaded tree.
                            ResetNodeNumber();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other exception, for example from the file dialog or from building the tree,
                // restores the old FileName and is shown as a plain message.
                FileName = oldFileName;
                ServiceLocator.ShowMessage(ex.Message ?? "", null);
            }
            finally
            {
                doc = null;
                mainWindowViewModel.IsUiChange = true;
                // The finally block runs on every exit from the try, including the early returns.
                // The header therefore always ends as "Loader", two spaces and the current file
                // name, or just the prefix when FileName is empty.
                ImportFileName = "Loader" + "  " + Path.GetFileName(FileName);
            }
             mainWindowViewModel.IsUiChange = true;
        }

        /// <summary>
        /// Turns a schema validation event into an error message, with a text that includes the
        /// event's message for warnings and a fixed text for every other severity.
        /// </summary>
        private void ValidationCallback(object sender, ValidationEventArgs e)
        {
            if (e.Severity == XmlSeverityType.Warning)
            {
                ServiceLocator.ShowError("\tWarning: Matching schema not found.  No validation occurred." + e.Message,null);
            }
            else
            {
                ServiceLocator.ShowError("Matching schema not found",null);
            }
        }

        /// <summary>
        /// OpenLoaderContent_BackwardCompatibility (file name). 
        /// </summary>
        /// <param name="fileName">file name.</param>
        private void OpenLoaderContent_BackwardCompatibility(string fileName)
        {
            // Legacy .scl import, which follows the same build-and-install flow as the .ldr path
            // but without a schema check.
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;

            try
            {
                doc.Load(fileName);

                // Only a document rooted at "TARGET" is converted, and any other root loads
                // nothing. FileName is still cleared below in either case.
                if (doc.DocumentElement.Name == "TARGET")
                {
                    // The flag is cleared first because import methods such as
                    // DoImportSecurityProtocol_BackwardCompatibility set it during the walk when
                    // they meet unsupported content.
                    m_IsLoaderError = false;
                    object root = null;
                    TraverseNodes_BackwardCompatibility(ref root, doc.ChildNodes);

                    // On success, the new tree replaces LoaderItems. On error, the existing root's
                    // children are cleared instead, so the user is left with an empty tree rather
                    // than a partial import.
                    if (!m_IsLoaderError)
                    {
                        LoaderItems = new ObservableCollection<object> { root };
                        ResetNodeNumber();
                    }
                    else
                    {
                        ((LoaderItemRoot)(LoaderItems[0])).Items.Clear();
                    }

                }
                // FileName is emptied after a legacy load, so a later plain save asks for a new
                // path instead of writing over the .scl file.
                FileName = string.Empty;
            }
            catch (Exception ex)
            {
                // On failure the method returns without touching FileName, and the finally block
                // still refreshes the header label.
                mainWindowViewModel.IsUiChange = true;
                ServiceLocator.ShowMessage(ex.Message ?? "", null);
                return;
            }
            finally
            {
                doc = null;
                ImportFileName =  "Loader" + "  " + Path.GetFileName(FileName);
            }
        }

        /// <summary>
        /// SaveLoaderContent.
        /// </summary>
        private void DoSaveLoaderContent(bool isSaveAs)
        {

            // The target path is chosen in one of three ways: Save As always asks, a plain save
            // asks only when FileName is empty, and otherwise the current FileName is reused.
            string saveFileName = string.Empty;
            SaveFileDialog saveFileDialog = new SaveFileDialog();

            saveFileDialog.Title = "Export Tree ";
            // The dialog's filter offers only .ldr files, the format that DoOpenLoaderContent
            // validates against Loader.xsd.
            saveFileDialog.Filter = "Loader File | *.ldr";

            if (isSaveAs)
            {
                if (saveFileDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                else
                {
                    // If the chosen path raises PathTooLongException while being stored, the error
                    // is shown and the method returns before any file is created.
                    try
                    {
                        FileName = saveFileDialog.FileName;
                        saveFileName = FileName;
                    }
                    catch (PathTooLongException pl)
                    {
                        ServiceLocator.ShowError(pl.Message, null);
                        return;
                    }
                }
            }
            else if (String.IsNullOrEmpty(FileName))
            {
                if (saveFileDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                else
                {
                    // The chosen path becomes the new FileName, so later plain saves reuse it
                    // without asking.
                    FileName = saveFileDialog.FileName;
                    saveFileName = FileName;
                }
            }
            else
            {
                saveFileName = FileName;
            }

            XmlTextWriter textWriter = null;
            try
            {
                // An empty path stops the save before any file is created.
                if (saveFileName == "")
                {
                    return;
                }

                // A null encoding makes XmlTextWriter write UTF-8. The target file is created or
                // overwritten at this point.
                textWriter = new XmlTextWriter(saveFileName, null);

                textWriter.WriteStartDocument();
                textWriter.Formatting = Formatting.Indented;

                // The root element is named "Root", which matches the name DoOpenLoaderContent
                // requires before it builds a tree from a file.
                textWriter.WriteStartElement("Root");
                Exportreecontent(textWriter, LoaderItems);
                // WriteEndDocument closes every element still open, including Root, so no explicit
                // end element is needed after Exportreecontent.
                textWriter.WriteEndDocument();
                textWriter.Close();
                // Setting textWriter to null after closing it keeps the finally block from closing
                // it a second time.
                textWriter = null;

                // The main window's LoaderFileName is updated only after the write has completed.
                mainWindowViewModel.LoaderFileName = FileName;

                ServiceLocator.ShowMessage("File Saved Successfully.", null);
            }
            catch (VelveNixException dapassert)
            {
                // VelveNixException is caught ahead of the general handler; both show the
                // exception message as an error, and the finally block still closes the writer.
                ServiceLocator.ShowError(dapassert.Message, null);
            }

            catch (Exception ex)
            {
                ServiceLocator.ShowError(ex.Message, null);

            }
            finally
            {
                // A writer left open by an exception is closed here, which releases the file.
                if (textWriter != null)
                {
                    textWriter.Close();
                }

                ImportFileName = "Loader";
                // The label is refreshed on every path that reached the try block, success or
                // failure, and shows the file name now held in FileName.
                ImportFileName = "Loader" + "  " + Path.GetFileName(FileName);
            }

        }

        /// <summary>
        /// This method is used to Import Apdu_BackwardCompatibility
        /// </summary>
        /// <param name="loaderItem">Loader Item</param>
        /// <param name="node">Xml Node</param>
        public void DoImportApdu_BackwardCompatibility(object loaderItem, XmlNode node)
        {
            // Legacy APDU import reads the name, status word, command and expected data from
            // attributes of the old node.
            LoaderItemApdu loaderNode = loaderItem as LoaderItemApdu;

            if (loaderNode != null)
            {

                loaderNode.Name = GetAttributeValue(node, "NAME");
                loaderNode.StatusWord = GetAttributeValue(node, "OTA_SW.H2");
                loaderNode.ApduCommand = GetAttributeValue(node, "RAWDATA");
                loaderNode.ExpectedData = GetAttributeValue(node, "EXPDATA.H");
                loaderNode.IsItemEnabled = IsItemEnable_BackwardCompatibility(node);
            }
            // The UI-change flag is raised even when the item is not an APDU item, because the
            // assignment sits outside the type check.
            mainWindowViewModel.IsUiChange = true;
        }

        /// <summary>
        /// This method is used to Import Script_BackwardCompatibility
        /// </summary>
        /// <param name="loaderItem">Loader Item</param>
        /// <param name="node">Xml Node</param>
        public void DoImportScript_BackwardCompatibility(object loaderItem, XmlNode node)
        {
            // Legacy script import builds ScriptFileName by concatenating the folder and file name
            // attributes, the same join used for legacy packages.
            LoaderItemScript loaderNode = loaderItem as LoaderItemScript;

            if (loaderNode != null)
            {

                loaderNode.Name = GetAttributeValue(node, "NOTES");
                loaderNode.ScriptFileName = GetAttributeValue(node, "OTA_FILEPATH") + GetAttributeValue(node, "OTA_FILENAME");
                loaderNode.IsItemEnabled = IsItemEnable_BackwardCompatibility(node);
            }

            // As in the APDU import, the flag is set whatever the item type.
            mainWindowViewModel.IsUiChange = true;
        }
        #endregion

        #region Export

        /// <summary>
        /// DoExportCommunicationProtocol
        /// </summary>
        /// <param name="textWriter">Xml text writer</param>
        /// <param name="values">Data to be exported</param>
        private void DoExportCommunicationProtocol(XmlTextWriter textWriter, object values)
        {
            // Writes one communication protocol item as an Item element with Type and Enable
            // attributes. The Item element is not closed in this method, so whoever calls it must
            // end it.
            textWriter.WriteStartElement("Item");
            textWriter.WriteAttributeString("Type", "CommunicationProtocol");
            // The cast to LoaderItemCommunicationProtocol throws InvalidCastException for any
            // other object, so only items of that type may be passed in.
            textWriter.WriteAttributeString("Enable", (((LoaderItemCommunicationProtocol)(values)).IsItemEnabled).ToString());
            textWriter.WriteElementString("Name", ((LoaderItemCommunicationProtocol)(values)).Name);
            VelveNix.Enums.CommunicationProtocol selectedProtocol = ((LoaderItemCommunicationProtocol)(values)).SelectedProtocol;
            textWriter.WriteElementString("SelectedProtocol", ((LoaderItemCommunicationProtocol)(values)).SelectedProtocol.ToString());
            // CurrentCounter comes from the static retained counter rather than from the item.
            // Every communication protocol item written in one save therefore carries the value
            // last stored there, for example by
            // DoImportCommunicationProtocol_BackwardCompatibility.
            textWriter.WriteElementString("CurrentCounter", MainWindowViewModel.retainedValueOfScp80Counter);
            // The switch matches on the enum's name text. A protocol whose name matches none of
            // the cases falls to the default and is written with the CAT-TP keyset writer.
            switch (selectedProtocol.ToString())
            {
                case "SCP80":
                    var scp80Protocols = ((LoaderItemCommunicationProtocol)(values)).SelectedSCP80Keyset;
                    DoExportScp80Keyset(textWriter, values);
                    break;
                case "CAT-TP":
                    DoExportCATTPKeyset(textWriter, values);
                    break;
                case "SCP81":
                    DoExportSCP81Keyset(textWriter, values);
                    break;
                default:
                    DoExportCATTPKeyset(textWriter, values);
                    break;
            }
        }

        /// <summary>
        /// Writes the selected SCP81 keyset as a SelectedSCP81Keyset element with one child per
        /// setting, in a fixed order. Enum settings are written by their member names.
        /// </summary>
        private void DoExportSCP81Keyset(XmlTextWriter textWriter, object values)
        {
            SCP81 SCP81Protocol = ((LoaderItemCommunicationProtocol)(values)).SelectedSCP81Keyset;
            // Nothing is written when no SCP81 keyset is selected or its Name is empty, so an
            // unnamed keyset is dropped from the saved file.
            if (SCP81Protocol != null)
            {
                if (!string.IsNullOrEmpty(SCP81Protocol.Name))
                {
                    textWriter.WriteStartElement("SelectedSCP81Keyset");
                    textWriter.WriteAttributeString("SelectedKeyset", "SelectedSCP81Keyset");
                    textWriter.WriteElementString("Name", (SCP81Protocol.Name));
                    CounterMode selectedCounterMode = SCP81Protocol.CounterMode;
                    textWriter.WriteElementString("CounterMode", (SCP81Protocol.CounterMode).ToString());
                    PORStatus porStatusMode = SCP81Protocol.PORStatus;
                    textWriter.WriteElementString("PORStatus", (SCP81Protocol.PORStatus).ToString());
                    PORSecurity porSecurityMode = SCP81Protocol.PORSecurity;
                    textWriter.WriteElementString("PORSecurity", (SCP81Protocol.PORSecurity).ToString());
                    CipherMode cipherMode = SCP81Protocol.CipherMode;
                    textWriter.WriteElementString("CipherMode", (SCP81Protocol.CipherMode).ToString());
                    KICAlgoMode kicAlgoMode = SCP81Protocol.KICAlgoMode;
                    textWriter.WriteElementString("KICAlgoMode", (SCP81Protocol.KICAlgoMode).ToString());
                    IntegrityMode integrityMode = SCP81Protocol.IntegrityMode;
                    textWriter.WriteElementString("IntegrityMode", (SCP81Protocol.IntegrityMode).ToString());
                    KIDAlgoMode kidAlgoMode = SCP81Protocol.KIDAlgoMode;
                    textWriter.WriteElementString("KIDAlgoMode", (SCP81Protocol.KIDAlgoMode).ToString());
                    MACLengthMode macLengthMode = SCP81Protocol.MACLengthMode;
                    textWriter.WriteElementString("MACLengthMode", (SCP81Protocol.MACLengthMode).ToString());
                    textWriter.WriteElementString("SPI", (SCP81Protocol.SPI));
                    textWriter.WriteElementString("KIC", (SCP81Protocol.KIC));
                    textWriter.WriteElementString("KID", (SCP81Protocol.KID));
                    PORResponseMessageType porResponseMessageType = SCP81Protocol.PORResponseMessageType;
                    textWriter.WriteElementString("PORResponseMessageType", (SCP81Protocol.PORResponseMessageType).ToString());
                    KICkeyIndex kicIndex = SCP81Protocol.KICAlgoKeyIndex;
                    // Key index enum names are turned into text by removing underscores and then
                    // prefixing a zero, because Replace on the whole string swaps it for "0" plus
                    // itself. A member named _3 would therefore be written as 03.
                    var kicIndex1 = kicIndex.ToString().Replace("_", "");
                    var kicIndex2 = kicIndex1.Replace(kicIndex1, "0" + kicIndex1);
                    textWriter.WriteElementString("KICkeyIndex", kicIndex2);
                    KIDkeyIndex kidIndex = SCP81Protocol.KIDAlgokeyIndex;
                    var kidIndex1 = kidIndex.ToString().Replace("_", "");
                    var kidIndex2 = kidIndex1.Replace(kidIndex1, "0" + kidIndex1);
                    textWriter.WriteElementString("KIDkeyIndex", kidIndex2.ToString());
                    CommandDataFormat commandDataFormat = SCP81Protocol.CommandDataFormat;
                    textWriter.WriteElementString("CommandDataFormat", SCP81Protocol.CommandDataFormat.ToString());
                    CRCMode crcMode = SCP81Protocol.CRCMode;
                    textWriter.WriteElementString("CRCMode", (SCP81Protocol.CRCMode).ToString());
                    KeyLengthKICMode keyLengthOfMode = SCP81Protocol.KeyLengthKIC;
                    textWriter.WriteElementString("KeyLengthKIC", (SCP81Protocol.KeyLengthKIC).ToString());
                    KeyLengthKIDMode kidMode = SCP81Protocol.KeyLengthKID;
                    textWriter.WriteElementString("KeyLengthKID", (SCP81Protocol.KeyLengthKID).ToString());
                    textWriter.WriteElementString("KeyKIC", (SCP81Protocol.KeyKIC));
                    textWriter.WriteElementString("KeyKID", (SCP81Protocol.KeyKID));
                    textWriter.WriteElementString("TAR", (SCP81Protocol.TAR));

                    BearerDescriptionType bearerDescription = SCP81Protocol.BearerDescriptionType;
                    textWriter.WriteElementString("BearerDescriptionType", (SCP81Protocol.BearerDescriptionType).ToString());
                    textWriter.WriteElementString("BearerDescriptionParameter", SCP81Protocol.BearerDescriptionParameter);
                    textWriter.WriteElementString("BufferSize", SCP81Protocol.BufferSize.ToString());
                    textWriter.WriteElementString("NetworkAccessName", SCP81Protocol.NetworkAccessName.ToString());
                    TransportProtocolType transportProtocolType = SCP81Protocol.TransportProtocolType;
                    textWriter.WriteElementString("TransportProtocolType", (SCP81Protocol.TransportProtocolType).ToString());
                    textWriter.WriteElementString("PortNumber", SCP81Protocol.PortNumber);
                    IPType ipType = SCP81Protocol.IPType;
                    textWriter.WriteElementString("IPType", (SCP81Protocol.IPType).ToString());
                    textWriter.WriteElementString("IpAddress", SCP81Protocol.IpAddress.ToString());
                    textWriter.WriteElementString("UserLogin", SCP81Protocol.UserLogin);
                    textWriter.WriteElementString("Password", SCP81Protocol.Password);

                    textWriter.WriteElementString("PSKIdentity", SCP81Protocol.PSKIdentity);
                    textWriter.WriteElementString("PSKTLSKey", SCP81Protocol.PSKTLSKey);
                    textWriter.WriteElementString("KeyVersion", SCP81Protocol.KeyVersion);
                    textWriter.WriteElementString("AdminHost", SCP81Protocol.AdminHost);
                    textWriter.WriteElementString("AdminURI", SCP81Protocol.AdminURI);
                    textWriter.WriteElementString("AgentID", SCP81Protocol.AgentID);

                    // Only cipher suites with Check_Status set are written, joined by slashes, and
                    // the trailing slash is trimmed. Checked suites A and C give "A/C/" and then
                    // "A/C"; with none checked, the element is empty.
                    string cipherSuitesLst = "";
                    foreach (CipherSuite cipherSuite in SCP81Protocol.CipherSuites)
                    {
                        if (cipherSuite.Check_Status)
                            cipherSuitesLst = cipherSuitesLst + cipherSuite.CipherSuite_Name + "/";
                    }
                    cipherSuitesLst = cipherSuitesLst.TrimEnd('/');
                    textWriter.WriteElementString("CipherSuites", cipherSuitesLst);
                    ChannelID channelID = SCP81Protocol.ChannelID;
                    textWriter.WriteElementString("ChannelID", (SCP81Protocol.ChannelID).ToString());
                    textWriter.WriteElementString("TargetApplicationAID", SCP81Protocol.TargetApplicationAID);
                    // This closes SelectedSCP81Keyset only; the enclosing Item element stays open
                    // for the caller.
                    textWriter.WriteEndElement();
                }
            }
        }
        #endregion
    }
}
