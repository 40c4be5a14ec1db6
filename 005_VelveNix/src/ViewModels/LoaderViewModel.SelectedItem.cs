/*
 * Responds to selection changes in the loader tree. It stores the selected item and refreshes the
 * menu flags, then builds a detail view and view model that matches the item's type. It subscribes
 * to PropertyChanged so that edits made in that view model are copied back onto the tree item. It
 * also sets which child item types each parent type may hold, searches the tree recursively for an
 * item or its parent, and validates XML against a schema file. It enables or disables items along
 * with all their descendants. These methods share the fields selectedLoaderItem,
 * ContentControlView, m_LoaderItems and LoaderItemTypesMappedDictionary.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Schema;
using VelveNix.Enums;
using VelveNix.Loader;
using VelveNix.ViewModel.Base;
using VelveNix.Views;

namespace VelveNix.ViewModels
{
    public partial class LoaderViewModel : BaseViewModel
    {
        /// <summary>
        /// Executes As the Selected Tree Item Changes.
        /// </summary>
        /// <param name="item">The item List Box.</param>
        private void DoSelectedItemChanged(object item)
        {
            // The selection is stored before the menu refresh because SetMenuItemsVisibility reads
            // selectedLoaderItem rather than the parameter. A null item turns every visibility
            // flag off, since each `is` test fails on null.
            selectedLoaderItem = item;
            EnableDisableMenuItems();
            SetMenuItemsVisibility();
            // On a null selection the menus are refreshed, but the detail view and the Execute
            // visibility keep whatever the previous selection left.
            if (item == null)
            {
                return;
            }
            // Execute is hidden first and shown again only in the Root case, so every other item
            // type leaves it collapsed.
            IsExecuteVisible = Visibility.Collapsed;
            // The switch is keyed on this type value. A value with no matching case leaves
            // ContentControlView showing the previous item's editor.
            LoaderItemType selectedLoaderItemType = GetLoaderItemType(item);


            switch (selectedLoaderItemType)
            {
                case LoaderItemType.Root:
                    // Root has no editor, so the previous item's view is cleared. Root is the only
                    // case that shows Execute.
                    ContentControlView = null;
                    IsExecuteVisible = Visibility.Visible;
                    break;

                case LoaderItemType.APDU:
                    ContentControlView = new LoaderAPDUView();
                    // The view model is seeded with the item's current Name, command, expected
                    // data and status word. The handler below ignores which property changed and
                    // copies all four values back on every notification. It captures this item, so
                    // edits always land on the item that was selected when the view was built.
                    ContentControlView.DataContext = new LoaderAPDUViewModel(((LoaderItemApdu)item).Name, ((LoaderItemApdu)item).ApduCommand, ((LoaderItemApdu)item).ExpectedData, ((LoaderItemApdu)item).StatusWord);
                    ((INotifyPropertyChanged)ContentControlView.DataContext).PropertyChanged += delegate (object sender, PropertyChangedEventArgs args)
                    {
                        ((LoaderItemApdu)item).Name = ((LoaderAPDUViewModel)sender).Name;
                        ((LoaderItemApdu)item).ApduCommand = ((LoaderAPDUViewModel)sender).ApduCommand;
                        ((LoaderItemApdu)item).ExpectedData = ((LoaderAPDUViewModel)sender).ExpectedData;
                        ((LoaderItemApdu)item).StatusWord = ((LoaderAPDUViewModel)sender).StatusWord;
                    };
                    // Each selection builds a new view and view model. Earlier view models stay
                    // subscribed only to their own captured item.
                    break;

                case LoaderItemType.Script:
                    // The script editor works on a name and a path.
                    ContentControlView = new LoaderScriptView();
                    // The view model exposes ScriptFilePath, and the handler writes it into the
                    // item's ScriptFileName. The two properties carry the same value under
                    // different names.
                    ContentControlView.DataContext = new LoaderScriptViewModel(((LoaderItemScript)item).Name, ((LoaderItemScript)item).ScriptFileName);
                    ((INotifyPropertyChanged)ContentControlView.DataContext).PropertyChanged += delegate (object sender, PropertyChangedEventArgs args)
                    {
                        ((LoaderItemScript)item).Name = ((LoaderScriptViewModel)sender).Name;
                        ((LoaderItemScript)item).ScriptFileName = ((LoaderScriptViewModel)sender).ScriptFilePath;
                    };
                    // After any change in the script view model, both fields are written back
                    // together.
                    break;

                case LoaderItemType.Reset:
                    // Reset has no editable fields, so the content area is simply cleared.
                    ContentControlView = null;
                    break;

                case LoaderItemType.Package:
                    ContentControlView = new LoaderPackageView();
                    // Unlike the APDU and Script cases, the package view model receives the item
                    // object itself and mainWindowViewModel instead of copies of individual
                    // fields.
                    ContentControlView.DataContext = new LoaderPackageViewModel((LoaderItemPackage)item, mainWindowViewModel);
                    // The same DataContext is kept as INotifyPropertyChanged so the copy-back
                    // handler can be attached after the display flags below are set.
                    INotifyPropertyChanged PackageViewModel = (INotifyPropertyChanged)ContentControlView.DataContext;
                    ((LoaderPackageViewModel)ContentControlView.DataContext).IsRadioButtonVisible = true;
                    ((LoaderPackageViewModel)ContentControlView.DataContext).IsRowVisible = true;
                    ((LoaderPackageViewModel)ContentControlView.DataContext).IsButtonVisible = false;
                    ((LoaderPackageViewModel)ContentControlView.DataContext).IsButtonEnabled = true;
                    ((LoaderPackageViewModel)ContentControlView.DataContext).IsCloseButtonEnabled = false;
                    ((LoaderPackageViewModel)ContentControlView.DataContext).TitleHeading = "Add Package";
                    ((LoaderPackageViewModel)ContentControlView.DataContext).IjcWidthSet = "*";
                    // The handler is attached only after the radio button, row, button, title and
                    // width settings are assigned, so any change notifications those assignments
                    // raise do not copy onto the item. After this point every notification copies
                    // the full package setup back onto the item: AIDs, DAP, token, IJC file,
                    // source and output folders, Java and class file versions, file flags, loader
                    // file type and applet AID.
                    PackageViewModel.PropertyChanged += delegate (object sender, PropertyChangedEventArgs args)
                    {
                        ((LoaderItemPackage)item).Name = ((LoaderPackageViewModel)sender).PackageName;
                        ((LoaderItemPackage)item).Name = ((LoaderPackageViewModel)sender).PackageName;
                        ((LoaderItemPackage)item).PackageAID = ((LoaderPackageViewModel)sender).PackageAID;
                        ((LoaderItemPackage)item).SecurityDomainAID = ((LoaderPackageViewModel)sender).SecurityDomainAID;
                        ((LoaderItemPackage)item).DAP = ((LoaderPackageViewModel)sender).DAP;
                        ((LoaderItemPackage)item).Token = ((LoaderPackageViewModel)sender).Token;
                        ((LoaderItemPackage)item).IJCFileName = ((LoaderPackageViewModel)sender).IJCFileName;
                        ((LoaderItemPackage)item).SourceFolderToCompile = ((LoaderPackageViewModel)sender).SourceFolderToCompile;
                        ((LoaderItemPackage)item).SourceFolderFullPath = ((LoaderPackageViewModel)sender).SourceFolderFullPath;
                        ((LoaderItemPackage)item).OutputFolderFullPath = ((LoaderPackageViewModel)sender).OutputFolderFullPath;
                        ((LoaderItemPackage)item).JavaFileSourceFolder = ((LoaderPackageViewModel)sender).JavaFileSourceFolder;
                        ((LoaderItemPackage)item).JavaFileOutputFolder = ((LoaderPackageViewModel)sender).JavaFileOutputFolder;
                        ((LoaderItemPackage)item).JavaFileMajorVersion = ((LoaderPackageViewModel)sender).JavaFileMajorVersion;
                        ((LoaderItemPackage)item).JavaFileMinorVersion = ((LoaderPackageViewModel)sender).JavaFileMinorVersion;
                        ((LoaderItemPackage)item).SourceVersion = ((LoaderPackageViewModel)sender).SourceVersion;
                        ((LoaderItemPackage)item).TargetVersion = ((LoaderPackageViewModel)sender).TargetVersion;
                        ((LoaderItemPackage)item).ClassFileSourceFolder = ((LoaderPackageViewModel)sender).ClassFileSourceFolder;
                        ((LoaderItemPackage)item).ClassFileOutputFolder = ((LoaderPackageViewModel)sender).ClassFileOutputFolder;
                        ((LoaderItemPackage)item).ClassFileMajorVersion = ((LoaderPackageViewModel)sender).ClassFileMajorVersion;
                        ((LoaderItemPackage)item).ClassFileMinorVersion = ((LoaderPackageViewModel)sender).ClassFileMinorVersion;
                        ((LoaderItemPackage)item).AddClassFileInformaion = ((LoaderPackageViewModel)sender).AddClassFileInformaion;
                        ((LoaderItemPackage)item).AddJarFile = ((LoaderPackageViewModel)sender).AddJarFile;
                        ((LoaderItemPackage)item).AddExportFile = ((LoaderPackageViewModel)sender).AddExportFile;
                        ((LoaderItemPackage)item).AddDependencyFile = ((LoaderPackageViewModel)sender).AddDependencyFile;
                        ((LoaderItemPackage)item).LoaderFileType = ((LoaderPackageViewModel)sender).LoaderFileType;
                        ((LoaderItemPackage)item).AppletAID = ((LoaderPackageViewModel)sender).AppletAID;
                    };
                    // Package settings are held on the item, so they survive after the view is
                    // replaced on the next selection.
                    break;

                case LoaderItemType.SecurityProtocol:
                    // The security protocol editor is given more context than the simpler editors.
                    ContentControlView = new LoaderSecurityProtocolView();
                    // The second argument is a new two-element collection. It holds the whole tree
                    // collection m_LoaderItems first and the selected item second. Here
                    // selectedLoaderItem is the same object as item, because it was assigned at
                    // the start of this method.
                    ContentControlView.DataContext = new LoaderSecurityProtocolViewModel(mainWindowViewModel, new ObservableCollection<object>() { m_LoaderItems, selectedLoaderItem }, (LoaderItemSecurityProtocol)item);
                    ((INotifyPropertyChanged)ContentControlView.DataContext).PropertyChanged += delegate (object sender, PropertyChangedEventArgs args)
                    {
                        ((LoaderItemSecurityProtocol)item).Name = ((LoaderSecurityProtocolViewModel)sender).Name;
                        ((LoaderItemSecurityProtocol)item).SD_AID = ((LoaderSecurityProtocolViewModel)sender).SD_AID;
                        ((LoaderItemSecurityProtocol)item).Seq_counter = ((LoaderSecurityProtocolViewModel)sender).Seq_counter;
                        ((LoaderItemSecurityProtocol)item).SelectedProtocol = ((LoaderSecurityProtocolViewModel)sender).SelectedProtocol;
                        ((LoaderItemSecurityProtocol)item).SelectedSCP02Keyset = ((LoaderSecurityProtocolViewModel)sender).SelectedSCP02Keyset;
                        ((LoaderItemSecurityProtocol)item).SelectedSCP03Keyset = ((LoaderSecurityProtocolViewModel)sender).SelectedSCP03Keyset;
                    };
                    // Name, SD_AID, sequence counter, protocol and both keyset selections are
                    // copied back on every change.
                    break;

                case LoaderItemType.CommunicationProtocol:
                    // The communication protocol case mirrors the security protocol case.
                    ContentControlView = new LoaderComunicationProtocolView();
                    // It passes the same two-element collection of tree and selection, plus the
                    // item cast to its own type.
                    ContentControlView.DataContext = new LoaderComunicationProtocolViewModel(mainWindowViewModel, new ObservableCollection<object>() { m_LoaderItems, selectedLoaderItem }, (LoaderItemCommunicationProtocol)item);
                    ((INotifyPropertyChanged)ContentControlView.DataContext).PropertyChanged += delegate (object sender, PropertyChangedEventArgs args)
                    {
                        ((LoaderItemCommunicationProtocol)item).Name = ((LoaderComunicationProtocolViewModel)sender).Name;
                        ((LoaderItemCommunicationProtocol)item).CurrentCounter = ((LoaderComunicationProtocolViewModel)sender).CurrentCounter;
                        ((LoaderItemCommunicationProtocol)item).SelectedProtocol = ((LoaderComunicationProtocolViewModel)sender).SelectedProtocol;
                        ((LoaderItemCommunicationProtocol)item).SelectedCATTPKeyset = ((LoaderComunicationProtocolViewModel)sender).SelectedCATTPKeyset;
                        ((LoaderItemCommunicationProtocol)item).SelectedSCP80Keyset = ((LoaderComunicationProtocolViewModel)sender).SelectedSCP80Keyset;
                        ((LoaderItemCommunicationProtocol)item).SelectedSCP81Keyset = ((LoaderComunicationProtocolViewModel)sender).SelectedSCP81Keyset;
                    };
                    // The counter, protocol and CAT_TP, SCP80 and SCP81 keyset selections are
                    // copied back on every change.
                    break;

                case LoaderItemType.Applet:
                    // The applet editor has the largest set of copied properties.
                    ContentControlView = new LoaderAppletView();
                    // The applet view model receives m_LoaderItems directly rather than wrapped in
                    // a two-element collection. The handler copies memory limits, toolkit
                    // parameters, access settings, MSL, TAR values and contactless data. It writes
                    // the view model's UserInteractionParameters into the item's
                    // UserInteractionPatameters, so the two names differ but carry the same value.
                    ContentControlView.DataContext = new LoaderAppletViewModel(mainWindowViewModel, m_LoaderItems, (LoaderItemApplet)item);
                    ((INotifyPropertyChanged)ContentControlView.DataContext).PropertyChanged += delegate (object sender, PropertyChangedEventArgs args)
                    {
                        ((LoaderItemApplet)item).Name = ((LoaderAppletViewModel)sender).Name;
                        ((LoaderItemApplet)item).AppletAID = ((LoaderAppletViewModel)sender).AppletAID;
                        ((LoaderItemApplet)item).PackageAID = ((LoaderAppletViewModel)sender).PackageAID;
                        ((LoaderItemApplet)item).InstanceAID = ((LoaderAppletViewModel)sender).InstanceAID;
                        ((LoaderItemApplet)item).ApplicationSpecificParameters = ((LoaderAppletViewModel)sender).ApplicationSpecificParameters;
                        ((LoaderItemApplet)item).ApplicationPrivileges = ((LoaderAppletViewModel)sender).ApplicationPrivileges;
                        ((LoaderItemApplet)item).VolatileMemory = ((LoaderAppletViewModel)sender).VolatileMemory;
                        ((LoaderItemApplet)item).NonVolatileMemory = ((LoaderAppletViewModel)sender).NonVolatileMemory;
                        ((LoaderItemApplet)item).VolatileReservedMemory = ((LoaderAppletViewModel)sender).VolatileReservedMemory;
                        ((LoaderItemApplet)item).NonVolatileReservedMemory = ((LoaderAppletViewModel)sender).NonVolatileReservedMemory;
                        ((LoaderItemApplet)item).MakeSelectable = ((LoaderAppletViewModel)sender).MakeSelectable;
                        ((LoaderItemApplet)item).IsSIM_Selected = ((LoaderAppletViewModel)sender).IsSIM_Selected;
                        ((LoaderItemApplet)item).IsUICC_Selected = ((LoaderAppletViewModel)sender).IsUICC_Selected;
                        ((LoaderItemApplet)item).SelectedAccessDomain = ((LoaderAppletViewModel)sender).SelectedAccessDomain;
                        ((LoaderItemApplet)item).AccessCondition = ((LoaderAppletViewModel)sender).AccessCondition;
                        ((LoaderItemApplet)item).PriorityLevel = ((LoaderAppletViewModel)sender).PriorityLevel;
                        ((LoaderItemApplet)item).MaxNumberOfTimer = ((LoaderAppletViewModel)sender).MaxNumberOfTimer;
                        ((LoaderItemApplet)item).MaxNumberOfMenuEntries = ((LoaderAppletViewModel)sender).MaxNumberOfMenuEntries;
                        ((LoaderItemApplet)item).MaxLogicalChannel = ((LoaderAppletViewModel)sender).MaxLogicalChannel;
                        ((LoaderItemApplet)item).MaxMenuEntryTextLength = ((LoaderAppletViewModel)sender).MaxMenuEntryTextLength;
                        ((LoaderItemApplet)item).MenuEntriesParameters = ((LoaderAppletViewModel)sender).MenuEntriesParameters;
                        ((LoaderItemApplet)item).MaxNumberOfServices = ((LoaderAppletViewModel)sender).MaxNumberOfServices;
                        ((LoaderItemApplet)item).AccessApplication = ((LoaderAppletViewModel)sender).AccessApplication;
                        ((LoaderItemApplet)item).AdminAccessApplication = ((LoaderAppletViewModel)sender).AdminAccessApplication;
                        ((LoaderItemApplet)item).IsMSL = ((LoaderAppletViewModel)sender).IsMSL;
                        ((LoaderItemApplet)item).MSL = ((LoaderAppletViewModel)sender).MSL;
                        ((LoaderItemApplet)item).TARValues = ((LoaderAppletViewModel)sender).TARValues;
                        ((LoaderItemApplet)item).IsContactlessConfigurations = ((LoaderAppletViewModel)sender).IsContactlessConfigurations;
                        ((LoaderItemApplet)item).CumulativeGrantedVolatileMemory = ((LoaderAppletViewModel)sender).CumulativeGrantedVolatileMemory;
                        ((LoaderItemApplet)item).CumulativeGrantedNonVolatileMemory = ((LoaderAppletViewModel)sender).CumulativeGrantedNonVolatileMemory;
                        ((LoaderItemApplet)item).ContactlessProtocolParameters = ((LoaderAppletViewModel)sender).ContactlessProtocolParameters;
                        ((LoaderItemApplet)item).UserInteractionPatameters = ((LoaderAppletViewModel)sender).UserInteractionParameters;
                        ((LoaderItemApplet)item).ReaderModeParameters = ((LoaderAppletViewModel)sender).ReaderModeParameters;
                        ((LoaderItemApplet)item).ContactlessProtocolParametersData = ((LoaderAppletViewModel)sender).ContactlessProtocolParametersData;
                        ((LoaderItemApplet)item).ContactlessProtocolParametersProfileStructure = ((LoaderAppletViewModel)sender).ContactlessProtocolParametersProfileStructure;
                        ((LoaderItemApplet)item).ProtocolParameterTypeA = ((LoaderAppletViewModel)sender).ProtocolParameterTypeA;
                        ((LoaderItemApplet)item).ProtocolParameterTypeB = ((LoaderAppletViewModel)sender).ProtocolParameterTypeB;
                        ((LoaderItemApplet)item).UserInteractionParametersData = ((LoaderAppletViewModel)sender).UserInteractionParametersData;
                        ((LoaderItemApplet)item).Group_Authorization_List = ((LoaderAppletViewModel)sender).Group_Authorization_List;
                        ((LoaderItemApplet)item).CREL_List = ((LoaderAppletViewModel)sender).CREL_List;
                        ((LoaderItemApplet)item).Policy_Restricted_Application = ((LoaderAppletViewModel)sender).Policy_Restricted_Application;
                        ((LoaderItemApplet)item).ContactlessItems = ((LoaderAppletViewModel)sender).ContactlessItems;
                    };
                    // For every case except Root and Reset, the content view is a new view bound
                    // to a new view model.
                    break;

            }
        }

        /// <summary>
        /// Fills the map from each parent item type to the child types it may contain. Reset, APDU,
        /// Script and Applet get no entry, so they have no children. For example, Package may
        /// contain only Applet, and SecurityProtocol may contain APDU, Script, Package and Applet.
        /// SetMenuItemsVisibility encodes the same rules separately, so a change here must be
        /// matched there or the menus will disagree with this map.
        /// </summary>
        private void DoLoaderItemTypesMapped()
        {
            /// Loader Item types and their Menu Items Mappings
            /// Add mappings in correct order: Parents first and Childs in as per LoaderItemType Enum ordering
            LoaderItemTypesMappedDictionary.Add(LoaderItemType.Root, new List<LoaderItemType>() { LoaderItemType.Reset, LoaderItemType.APDU, LoaderItemType.Script, LoaderItemType.CommunicationProtocol, LoaderItemType.SecurityProtocol });
            // A communication protocol may nest a security protocol, but not the other way round.
            // Security protocol's own list below omits both protocol types.
            LoaderItemTypesMappedDictionary.Add(LoaderItemType.CommunicationProtocol, new List<LoaderItemType>() { LoaderItemType.APDU, LoaderItemType.Script, LoaderItemType.Package, LoaderItemType.Applet, LoaderItemType.SecurityProtocol });
            // The security protocol list is the communication protocol list without
            // SecurityProtocol, which stops protocols from nesting more than one level.
            LoaderItemTypesMappedDictionary.Add(LoaderItemType.SecurityProtocol, new List<LoaderItemType>() { LoaderItemType.APDU, LoaderItemType.Script, LoaderItemType.Package, LoaderItemType.Applet });
            // Only applets may sit under a package.
            LoaderItemTypesMappedDictionary.Add(LoaderItemType.Package, new List<LoaderItemType>() { LoaderItemType.Applet });
        }

        /// <summary>
        /// Set visibility of Menu Items.
        /// </summary>
        private void SetMenuItemsVisibility()
        {
            // Each flag says whether that child type may be added under the current selection,
            // matching the mapping table. For example, selecting a SecurityProtocol shows APDU,
            // Script, Package and Applet, and hides Reset, CommunicationProtocol and
            // SecurityProtocol.
            IsResetVisible = selectedLoaderItem is LoaderItemRoot ? true : false;
            // APDU and Script can be added under Root or under either protocol item, but not under
            // Package.
            IsApduVisible = selectedLoaderItem is LoaderItemRoot || selectedLoaderItem is LoaderItemCommunicationProtocol || selectedLoaderItem is LoaderItemSecurityProtocol;
            IsScriptVisible = selectedLoaderItem is LoaderItemRoot || selectedLoaderItem is LoaderItemCommunicationProtocol || selectedLoaderItem is LoaderItemSecurityProtocol;
            // A communication protocol can be added only directly under Root.
            IsCommunicationProtocolVisible = selectedLoaderItem is LoaderItemRoot ? true : false;
            // The `||` binds tighter than `?:`, so the whole disjunction is tested. Security
            // protocol is allowed under Root or under a communication protocol.
            IsSecurityProtocolVisible = selectedLoaderItem is LoaderItemRoot || selectedLoaderItem is LoaderItemCommunicationProtocol ? true : false;
            // Packages are allowed only inside a protocol item, never directly under Root.
            IsPackageVisible = selectedLoaderItem is LoaderItemCommunicationProtocol || selectedLoaderItem is LoaderItemSecurityProtocol ? true : false;
            // Applets are allowed inside either protocol item or inside a package.
            IsAppletVisible = selectedLoaderItem is LoaderItemCommunicationProtocol || selectedLoaderItem is LoaderItemSecurityProtocol || selectedLoaderItem is LoaderItemPackage ? true : false;
        }

        /// <summary>
        /// Recursive function through which we can get loader Item from an Observable Collection and Item.
        /// </summary>
        /// <param name="sourceItems">The source Items of Observable Collection.</param>
        /// <param name="item">The Item for which we want to get the Loader Item.</param>
        /// <returns>Object.</returns>
        private object GetLoaderItem(ObservableCollection<object> sourceItems, object item)
        {
            // This stays null unless a recursive call finds a match, and any match returns at
            // once. Reaching the final return therefore always yields null.
            object tempLoaderItem = null;
            // The search is depth-first and pre-order. Each element is compared before its
            // children are searched. Only Root, CommunicationProtocol, SecurityProtocol and
            // Package are descended into.
            foreach (object loaderItem in sourceItems)
            {
                // Matching uses Equals, and the element stored in the tree is what gets returned,
                // not the probe argument. A null element in the collection would throw here.
                if (loaderItem.Equals(item))
                {
                    return loaderItem;
                }
                if (loaderItem is LoaderItemRoot)
                {
                    LoaderItemRoot loaderItemRoot = loaderItem as LoaderItemRoot;
                    // For example, with a tree Root > CommunicationProtocol > Package > Applet,
                    // looking up the applet fails at the top level, then recurses through Root,
                    // the protocol and the package, and returns the applet from the package's
                    // Items.
                    tempLoaderItem = GetLoaderItem(loaderItemRoot.Items, item);
                    if (tempLoaderItem != null)
                    {
                        return tempLoaderItem;
                    }
                    // A container that does not hold the item moves the loop on to its next
                    // sibling without the later type tests.
                    continue;
                }

                if (loaderItem is LoaderItemCommunicationProtocol)
                {
                    LoaderItemCommunicationProtocol loaderItemCommunicationProtocol = loaderItem as LoaderItemCommunicationProtocol;
                    tempLoaderItem = GetLoaderItem(loaderItemCommunicationProtocol.Items, item);
                    if (tempLoaderItem != null)
                    {
                        return tempLoaderItem;
                    }
                    continue;
                }

                if (loaderItem is LoaderItemSecurityProtocol)
                {
                    LoaderItemSecurityProtocol loaderItemSecurityProtocol = loaderItem as LoaderItemSecurityProtocol;
                    tempLoaderItem = GetLoaderItem(loaderItemSecurityProtocol.Items, item);
                    if (tempLoaderItem != null)
                    {
                        return tempLoaderItem;
                    }
                    continue;
                }

                if (loaderItem is LoaderItemPackage)
                {
                    LoaderItemPackage loaderItemPackage = loaderItem as LoaderItemPackage;
                    // Package is the last container type tested, so it needs no continue. Leaves
                    // simply fall through to the next element.
                    tempLoaderItem = GetLoaderItem(loaderItemPackage.Items, item);
                    if (tempLoaderItem != null)
                    {
                        return tempLoaderItem;
                    }
                }
            }
            // Null means the item is not in this collection or anywhere below it.
            return tempLoaderItem;
        }

        /// <summary>
        /// Validate the passed XML file against the XML Schema File.
        /// </summary>
        /// <param name="documentToValidate">File to Validate.</param>
        /// <param name="schemaPath">Xml Schema File Path.</param>
        public void ValidateXmlDocument(XmlReader documentToValidate, string schemaPath)
        {
            //Create the schema.
            XmlSchema xmlSchema;
            // The schema is loaded from the file at schemaPath. Problems while reading the schema
            // go to the same handler, so a schema error throws before any document is validated.
            using (XmlReader reader = XmlReader.Create(schemaPath))
            {
                xmlSchema = XmlSchema.Read(reader, ValidationEventHandler);
            }
            //Add the schema to a new schema set.
            XmlSchemaSet xmlSchemaSet = new XmlSchemaSet();
            // The set holds this single schema, so the document is validated only against it.
            xmlSchemaSet.Add(xmlSchema);

            //Set up the validation settings.
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.ValidationType = ValidationType.Schema;
            settings.Schemas = xmlSchemaSet;
            // Warnings are reported as well as errors. They reach the handler, which shows each
            // one instead of throwing.
            settings.ValidationFlags = XmlSchemaValidationFlags.ReportValidationWarnings;
            // This also checks identity constraints such as key, keyref and unique declared in the
            // schema.
            settings.ValidationFlags |= XmlSchemaValidationFlags.ProcessIdentityConstraints;
            settings.ValidationEventHandler += ValidationEventHandler;

            // The caller's reader is wrapped in a validating reader. Reading it to the end
            // consumes the caller's reader, which cannot be reread afterwards.
            using (XmlReader XmlDoc = XmlReader.Create(documentToValidate, settings))
            {
                // The loop exists only to drive validation, and no content is kept. The first
                // error throws out of Read, so validation stops at that error and later problems
                // are not reported.
                while (XmlDoc.Read()) { }
            }
        }

        /// <summary>
        /// Static handler shared by schema loading and document validation.
        /// </summary>
        private static void ValidationEventHandler(object sender, ValidationEventArgs args)
        {
            // Error severity is rethrown to the caller of ValidateXmlDocument. Any other severity
            // is a warning and is shown in a blocking message box, one per warning, while reading
            // continues.
            if (args.Severity == XmlSeverityType.Error)
            {
                throw (args.Exception);
            }
            else
            {
                //Give the validation warning to the user.
                MessageBox.Show(args.Message);
            }
        }

        /// <summary>
        /// Recursive function through which we can get Parent Loader Item from an Observable Collection and Item.
        /// </summary>
        /// <param name="sourceItems">The source Items of Observable Collection.</param>
        /// <param name="parentObject">The parent object for the current Item.</param>
        /// <param name="item">The Item for which we want to get the Loader Item.</param>
        /// <returns>Object.</returns>
        private object GetParentLoaderItem(ObservableCollection<object> sourceItems, object parentObject, object item)
        {
            // Returns the object whose Items collection holds the item. A top-level item, found
            // with parentObject null, returns the item itself. Null sourceItems returns null.
            object tempLoaderItem = null;
            if (sourceItems != null)
            {
                foreach (object loaderItem in sourceItems)
                {
                    // For example, calling this with m_LoaderItems, null and a
                    // CommunicationProtocol that lies inside Root makes no match at the top level.
                    // The call then recurses into Root's Items with Root as parentObject, finds
                    // the match and returns Root. Called for Root itself, it returns Root.
                    if (loaderItem.Equals(item))
                    {
                        if (parentObject == null)
                        {
                            tempLoaderItem = item;
                            // Breaking lands at the final return with the parent, or the item
                            // itself, already stored.
                            break;
                        }
                        tempLoaderItem = parentObject;
                        break;
                    }
                    if (loaderItem is LoaderItemRoot)
                    {
                        LoaderItemRoot loaderItemRoot = loaderItem as LoaderItemRoot;
                        // The container being descended into becomes the parent candidate for its
                        // own children.
                        tempLoaderItem = GetParentLoaderItem(loaderItemRoot.Items, loaderItem, item);
                        if (tempLoaderItem != null)
                        {
                            return tempLoaderItem;
                        }
                        // A null result means the item is not under this container, so the search
                        // moves to the next sibling.
                        continue;
                    }

                    if (loaderItem is LoaderItemCommunicationProtocol)
                    {
                        LoaderItemCommunicationProtocol loaderItemCommunicationProtocol = loaderItem as LoaderItemCommunicationProtocol;
                        tempLoaderItem = GetParentLoaderItem(loaderItemCommunicationProtocol.Items, loaderItem, item);
                        if (tempLoaderItem != null)
                        {
                            return tempLoaderItem;
                        }
                        continue;
                    }

                    if (loaderItem is LoaderItemSecurityProtocol)
                    {
                        LoaderItemSecurityProtocol loaderItemSecurityProtocol = loaderItem as LoaderItemSecurityProtocol;
                        tempLoaderItem = GetParentLoaderItem(loaderItemSecurityProtocol.Items, loaderItem, item);
                        if (tempLoaderItem != null)
                        {
                            return tempLoaderItem;
                        }
                        continue;
                    }

                    if (loaderItem is LoaderItemPackage)
                    {
                        LoaderItemPackage loaderItemPackage = loaderItem as LoaderItemPackage;
                        // Package is the deepest container searched. Its children are applets,
                        // which are not searched further.
                        tempLoaderItem = GetParentLoaderItem(loaderItemPackage.Items, loaderItem, item);
                        if (tempLoaderItem != null)
                        {
                            return tempLoaderItem;
                        }
                    }
                }
            }
            // This holds the parent found by a break, or null when there is no match in this
            // collection.
            return tempLoaderItem;
        }

        /// <summary>
        /// Enable or Disable Loader Item.
        /// </summary>
        /// <param name="item">LoaderItem.</param>
        /// <param name="value">True or False.</param>
        /// <param name="includingChilds">True or False. If we want to disable Child Items too.</param>
        private void EnableDisableLoaderItem(object item, bool value, bool includingChilds = true)
        {
            // A null item is ignored, so callers can pass a lookup result without checking it
            // first.
            if (item == null)
            {
                return;
            }
            // The switch is keyed on this type. An item whose type has no case is left unchanged.
            LoaderItemType loaderItemType = GetLoaderItemType(item);

            switch (loaderItemType)
            {
                case LoaderItemType.Root:
                    LoaderItemRoot loaderItemRoot = (LoaderItemRoot)item;
                    loaderItemRoot.IsItemEnabled = value;
                    // With includingChilds false only the item's own flag changes, and its
                    // descendants keep their current state.
                    if (includingChilds)
                    {
                        // All descendants of Root, at every depth, get the same value.
                        EnableDisableChildItems(loaderItemRoot.Items, value);
                    }
                    break;

                case LoaderItemType.Reset:
                    LoaderItemReset loaderItemReset = (LoaderItemReset)item;
                    // Reset, APDU, Script and Applet are leaves, so only their own flag is set.
                    loaderItemReset.IsItemEnabled = value;
                    break;

                case LoaderItemType.APDU:
                    LoaderItemApdu loaderItemAPDU = (LoaderItemApdu)item;
                    loaderItemAPDU.IsItemEnabled = value;
                    break;

                case LoaderItemType.Script:
                    LoaderItemScript loaderItemScript = (LoaderItemScript)item;
                    loaderItemScript.IsItemEnabled = value;
                    break;

                case LoaderItemType.CommunicationProtocol:
                    LoaderItemCommunicationProtocol loaderItemCommunicationProtocol = (LoaderItemCommunicationProtocol)item;
                    loaderItemCommunicationProtocol.IsItemEnabled = value;
                    if (includingChilds)
                    {
                        // A communication protocol cascades the value to its nested security
                        // protocols, packages, applets, APDUs and scripts.
                        EnableDisableChildItems(loaderItemCommunicationProtocol.Items, value);
                    }
                    break;

                case LoaderItemType.SecurityProtocol:
                    LoaderItemSecurityProtocol loaderItemSecurityProtocol = (LoaderItemSecurityProtocol)item;
                    loaderItemSecurityProtocol.IsItemEnabled = value;
                    if (includingChilds)
                    {
                        // A security protocol cascades the value to its packages, applets, APDUs
                        // and scripts.
                        EnableDisableChildItems(loaderItemSecurityProtocol.Items, value);
                    }
                    break;

                case LoaderItemType.Package:
                    LoaderItemPackage loaderItemPackage = (LoaderItemPackage)item;
                    loaderItemPackage.IsItemEnabled = value;
                    if (includingChilds)
                    {
                        // A package cascades the value to its applets.
                        EnableDisableChildItems(loaderItemPackage.Items, value);
                    }
                    break;

                case LoaderItemType.Applet:
                    LoaderItemApplet loaderItemApplet = (LoaderItemApplet)item;
                    loaderItemApplet.IsItemEnabled = value;
                    break;
            }
        }

        /// <summary>
        /// Enable or Disable Child Loader Item.
        /// </summary>
        /// <param name="items"> ObservableCollection of Loader Items.</param>
        /// <param name="value">True or False.</param>
        private void EnableDisableChildItems(ObservableCollection<object> items, bool value)
        {
            // Every item at every depth is given the same value. Container types are handled
            // inline and recursed into. All other types are passed to EnableDisableLoaderItem,
            // which only sets their own flag, so that round trip does not recurse again. A null
            // collection or a container with null Items would throw here or at a Count check.
            foreach (var item in items)
            {
                LoaderItemType loaderItemType = GetLoaderItemType(item);

                switch (loaderItemType)
                {
                    case LoaderItemType.Root:
                        LoaderItemRoot loaderItemRoot = (LoaderItemRoot)item;
                        loaderItemRoot.IsItemEnabled = value;
                        // Empty containers skip the recursive call. The flag itself is still set
                        // above.
                        if (loaderItemRoot.Items.Count > 0)
                        {
                            EnableDisableChildItems(loaderItemRoot.Items, value);
                        }
                        break;

                    case LoaderItemType.CommunicationProtocol:
                        LoaderItemCommunicationProtocol loaderItemCommunicationProtocol = (LoaderItemCommunicationProtocol)item;
                        loaderItemCommunicationProtocol.IsItemEnabled = value;
                        if (loaderItemCommunicationProtocol.Items.Count > 0)
                        {
                            EnableDisableChildItems(loaderItemCommunicationProtocol.Items, value);
                        }
                        break;

                    case LoaderItemType.SecurityProtocol:
                        LoaderItemSecurityProtocol loaderItemSecurityProtocol = (LoaderItemSecurityProtocol)item;
                        loaderItemSecurityProtocol.IsItemEnabled = value;
                        if (loaderItemSecurityProtocol.Items.Count > 0)
                        {
                            EnableDisableChildItems(loaderItemSecurityProtocol.Items, value);
                        }
                        break;

                    case LoaderItemType.Package:
                        LoaderItemPackage loaderItemPackage = (LoaderItemPackage)item;
                        loaderItemPackage.IsItemEnabled = value;
                        if (loaderItemPackage.Items.Count > 0)
                        {
                            EnableDisableChildItems(loaderItemPackage.Items, value);
                        }
                        break;

                    default:
                        // Leaf types are delegated here, and EnableDisableLoaderItem sets only
                        // their own flag. A type with no case in that method is left unchanged.
                        EnableDisableLoaderItem(item, value);
                        break;
                }
            }
        }
    }
}
