/*
 * Tree node for one package step that holds everything needed to build or pick its load file and
 * install it, with child nodes kept in Items. Each setter stores the value and raises
 * PropertyChanged under its own name without comparing it to the old value, so assigning an equal
 * value still notifies. Only IsItemEnabled raises a second notification, because ImagePath is
 * computed from it. The class is [Serializable], so all these fields, the child collection
 * included, go into a serialized copy, while the event declared in the base does not.
 */
using VelveNix.Enums;
using System;
using System.Collections.ObjectModel;
using VelveNix.ViewModels;

namespace VelveNix.Loader
{
    /// <summary>
    /// One package step: the load file (an IJC/CAP file, or Java or class files compiled into a
    /// CAP file), its AIDs and load parameters; its applets sit below it.
    /// </summary>
    [Serializable]
    public class LoaderItemPackage : LoaderBaseViewModel
    {
        #region Fields

        /// <summary>
        /// Items start enabled; a disabled item switches to the gray icon through ImagePath.
        /// </summary>
        bool m_IsItemEnabled = true;
        /// <summary>
        /// Empty means no custom name, and Name then reports the type name instead.
        /// </summary>
        string m_Name = string.Empty;
        /// <summary>
        /// Children are stored as plain objects, so nodes of any item class can sit here; the
        /// collection starts empty rather than null so it can be bound and added to at once.
        /// </summary>
        ObservableCollection<object> m_items = new ObservableCollection<object>();
        /// <summary>
        /// New packages start as IJC_CAP.
        /// </summary>
        LoaderFileType m_LoaderFileType = LoaderFileType.IJC_CAP;
        /// <summary>
        /// The AIDs, DAP and token are kept as the user typed them; this class does no format check
        /// or parsing.
        /// </summary>
        string m_PackageAID = string.Empty;
        string m_AppletAID = string.Empty;
        string m_SecurityDomainAID = string.Empty;
        string m_DAP = string.Empty;
        string m_Token = string.Empty;
        string m_IJCFileName = string.Empty;
        string m_SourceFolderToCompile = string.Empty;
        string m_SourceFolderFullPath = string.Empty;
        string m_OutputFolderFullPath = string.Empty;
        string m_JavaFileSourceFolder = string.Empty;
        string m_JavaFileOutputFolder = string.Empty;
        string m_JavaFileMajorVersion = string.Empty;
        string m_JavaFileMinorVersion = string.Empty;
        /// <summary>
        /// Without an initializer, both versions hold the zero value of CompilationSourceTarget
        /// until they are set.
        /// </summary>
        CompilationSourceTarget m_SourceVersion;
        CompilationSourceTarget m_TargetVersion;
        string m_ClassFileSourceFolder = string.Empty;
        string m_ClassFileOutputFolder = string.Empty;
        string m_ClassFileMajorVersion = string.Empty;
        string m_ClassFileMinorVersion = string.Empty;
        /// <summary>
        /// The four lists start empty so a new package can be bound and added to directly; a setter
        /// can still replace them with null.
        /// </summary>
        ObservableCollection<ClsAddJar> m_AddJarFile = new ObservableCollection<ClsAddJar>();
        ObservableCollection<ClsAddClassFileInformaion> m_AddClassFileInformaion = new ObservableCollection<ClsAddClassFileInformaion>();
        ObservableCollection<ClsAddExport> m_AddExportFile = new ObservableCollection<ClsAddExport>();
        ObservableCollection<ClsAddDependency> m_AddDependencyFile = new ObservableCollection<ClsAddDependency>();
        /// <summary>
        /// NodeID stays 0 and IsNodeSelected false until other code assigns them.
        /// </summary>
        int m_NodeID;
        bool m_IsNodeSelected;
        #endregion

        #region Properties

        public LoaderItemType Type
        {
            // Constant for every instance: it depends on no field and never raises a notification.
            get { return LoaderItemType.Package; }
        }

        public bool IsItemEnabled
        {
            get { return m_IsItemEnabled; }
            // ImagePath has no field of its own, so it is notified here; without the second call a
            // bound icon would keep showing the old state.
            set { m_IsItemEnabled = value; OnPropertyChanged("IsItemEnabled"); OnPropertyChanged("ImagePath"); }
        }

        public string ImagePath
        {
            // The icon's resource path, e.g. enabled gives
            // "/VelveNix;component/Resources/Images/Package.ico" and disabled gives
            // ".../Package_Gray.ico".
            get { return "/VelveNix;component/Resources/Images/" + (m_IsItemEnabled ? "Package.ico" : "Package_Gray.ico"); }
        }

        public ObservableCollection<object> Items
        {
            get { return m_items; }
            // Replacing the collection raises Items so bindings pick up the new instance; adds and
            // removes on the current one notify through the collection itself.
            set { m_items = value; OnPropertyChanged("Items"); }
        }

        public string Name
        {
            // Only an empty string falls back: a new item shows "Package", setting the name back
            // to "" restores that, and a null name is returned as null.
            get { return (m_Name == string.Empty ? LoaderItemType.Package.ToString() : m_Name); }
            set { m_Name = value; OnPropertyChanged("Name"); }
        }

        /// <summary>
        /// What the load file is made from; it decides which of the file fields below are used.
        /// </summary>
        public LoaderFileType LoaderFileType
        {
            get { return m_LoaderFileType; }
            // Changing the type does not clear the fields used by the other types; their values
            // stay and go along with the item.
            set { m_LoaderFileType = value; OnPropertyChanged("LoaderFileType"); }
        }

        public string PackageAID
        {
            get { return m_PackageAID; }
            set { m_PackageAID = value; OnPropertyChanged("PackageAID"); }
        }

        public string AppletAID
        {
            get { return m_AppletAID; }
            set { m_AppletAID = value; OnPropertyChanged("AppletAID"); }
        }

        public string SecurityDomainAID
        {
            get { return m_SecurityDomainAID; }
            set { m_SecurityDomainAID = value; OnPropertyChanged("SecurityDomainAID"); }
        }

        public string DAP
        {
            get { return m_DAP; }
            set { m_DAP = value; OnPropertyChanged("DAP"); }
        }

        public string Token
        {
            get { return m_Token; }
            set { m_Token = value; OnPropertyChanged("Token"); }
        }

        /// <summary>
        /// The IJC or CAP file, relative to the input/output folder of the settings.
        /// </summary>
        public string IJCFileName
        {
            get { return m_IJCFileName; }
            // Stored exactly as given; nothing here joins it with a folder or checks that the file
            // exists.
            set { m_IJCFileName = value; OnPropertyChanged("IJCFileName"); }
        }

        public string SourceFolderToCompile
        {
            get { return m_SourceFolderToCompile; }
            set { m_SourceFolderToCompile = value; OnPropertyChanged("SourceFolderToCompile"); }
        }

        /// <summary>
        /// The full-path fields are plain strings; this class neither derives them from
        /// SourceFolderToCompile nor keeps them in step with it.
        /// </summary>
        public string SourceFolderFullPath
        {
            get { return m_SourceFolderFullPath; }
            set { m_SourceFolderFullPath = value; OnPropertyChanged("SourceFolderFullPath"); }
        }

        public string OutputFolderFullPath
        {
            get { return m_OutputFolderFullPath; }
            set { m_OutputFolderFullPath = value; OnPropertyChanged("OutputFolderFullPath"); }
        }

        public string JavaFileSourceFolder
        {
            get { return m_JavaFileSourceFolder; }
            set { m_JavaFileSourceFolder = value; OnPropertyChanged("JavaFileSourceFolder"); }
        }

        public string JavaFileOutputFolder
        {
            get { return m_JavaFileOutputFolder; }
            set { m_JavaFileOutputFolder = value; OnPropertyChanged("JavaFileOutputFolder"); }
        }

        /// <summary>
        /// Version numbers are kept as text, so an empty string is a valid stored value and no
        /// numeric range is enforced here.
        /// </summary>
        public string JavaFileMajorVersion
        {
            get { return m_JavaFileMajorVersion; }
            set { m_JavaFileMajorVersion = value; OnPropertyChanged("JavaFileMajorVersion"); }
        }

        public string JavaFileMinorVersion
        {
            get { return m_JavaFileMinorVersion; }
            set { m_JavaFileMinorVersion = value; OnPropertyChanged("JavaFileMinorVersion"); }
        }

        public CompilationSourceTarget SourceVersion
        {
            get { return m_SourceVersion; }
            set { m_SourceVersion = value; OnPropertyChanged("SourceVersion"); }
        }

        public CompilationSourceTarget TargetVersion
        {
            get { return m_TargetVersion; }
            set { m_TargetVersion = value; OnPropertyChanged("TargetVersion"); }
        }

        public string ClassFileSourceFolder
        {
            get { return m_ClassFileSourceFolder; }
            set { m_ClassFileSourceFolder = value; OnPropertyChanged("ClassFileSourceFolder"); }
        }

        public string ClassFileOutputFolder
        {
            get { return m_ClassFileOutputFolder; }
            set { m_ClassFileOutputFolder = value; OnPropertyChanged("ClassFileOutputFolder"); }
        }

        public string ClassFileMajorVersion
        {
            get { return m_ClassFileMajorVersion; }
            set { m_ClassFileMajorVersion = value; OnPropertyChanged("ClassFileMajorVersion"); }
        }

        public string ClassFileMinorVersion
        {
            get { return m_ClassFileMinorVersion; }
            set { m_ClassFileMinorVersion = value; OnPropertyChanged("ClassFileMinorVersion"); }
        }

        public ObservableCollection<ClsAddJar> AddJarFile
        {
            get { return m_AddJarFile; }
            // Like Items, replacing this list raises its name, while edits to the list notify
            // through ObservableCollection.
            set { m_AddJarFile = value; OnPropertyChanged("AddJarFile"); }
        }

        public ObservableCollection<ClsAddClassFileInformaion> AddClassFileInformaion
        {
            get { return m_AddClassFileInformaion; }
            set { m_AddClassFileInformaion = value; OnPropertyChanged("AddClassFileInformaion"); }
        }

        public ObservableCollection<ClsAddExport> AddExportFile
        {
            get { return m_AddExportFile; }
            set { m_AddExportFile = value; OnPropertyChanged("AddExportFile"); }
        }

        public ObservableCollection<ClsAddDependency> AddDependencyFile
        {
            get { return m_AddDependencyFile; }
            set { m_AddDependencyFile = value; OnPropertyChanged("AddDependencyFile"); }
        }

        public int NodeID
        {
            get { return m_NodeID; }
            // No check for duplicate IDs among nodes happens here; uniqueness is up to whoever
            // assigns them.
            set { m_NodeID = value; OnPropertyChanged("NodeID"); }
        }

        public bool IsNodeSelected
        {
            get { return m_IsNodeSelected; }
            // Setting the same value again still raises IsNodeSelected, since the setter makes no
            // comparison with the stored value.
            set { m_IsNodeSelected = value; OnPropertyChanged("IsNodeSelected"); }
        }
        #endregion
    }
}
