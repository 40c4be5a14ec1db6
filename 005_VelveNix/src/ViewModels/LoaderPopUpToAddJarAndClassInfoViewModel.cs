/*
 * Backs a pop-up dialog where the user edits four lists for a loader item: jar files, class-file
 * NAME/AID rows, folders holding export files and folders holding dependency sources. The
 * constructor takes over the caller's collections whenever they are non-null, so each add or
 * remove made here changes the very lists the caller holds. Each add command opens a Windows file
 * or folder picker, checks the choice and skips entries already present. Each remove command needs
 * a grid selection and a Yes answer first. A successful add or remove sets the main window view
 * model's IsUiChange flag, and OK only closes the owning form.
 */
using VelveNix.ViewModel;
using VelveNix.ViewModel.Base;
using Microsoft.WindowsAPICodePack.Dialogs;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Xml.Serialization;
using VelveNix.Service;
using VelveNix.Views;

namespace VelveNix.ViewModels
{
    /// <summary>
    /// Binds the pop-up view's tabs, grids and buttons, and keeps a reference to that view so it
    /// can close it and use it as owner of the export folder picker.
    /// </summary>
    class LoaderPopUpToAddJarAndClassInfoViewModel : BaseViewModel
    {
        public DelegateCommand OK { get; set; }
        public DelegateCommand unloadWindow { get; set; }

        public DelegateCommand AddJarFiles { get; set; }
        public DelegateCommand RemoveJarFiles { get; set; }

        public DelegateCommand AddExportFiles { get; set; }
        public DelegateCommand RemoveExportFiles { get; set; }

        public DelegateCommand AddDependencyFiles { get; set; }
        public DelegateCommand RemoveDependencyFiles { get; set; }

        /// <summary>
        /// Backing field for TabIndex, whose setter raises a change notification so the bound tab
        /// control follows the value given to the constructor.
        /// </summary>
        private int m_TabIndex = 0;
        /// <summary>
        /// Shared with the main window; every successful add or remove sets its IsUiChange flag, so
        /// it must be non-null before any command runs.
        /// </summary>
        MainWindowViewModel mainWindowViewModel;

        /// <summary>
        /// A null argument leaves a new empty collection in place, which the caller does not hold.
        /// A non-null one is used as is, so edits appear at once in the caller's list. For example,
        /// after a jar is removed here, it is already gone from the passed-in jar list while the
        /// dialog is still open.
        /// </summary>
        public LoaderPopUpToAddJarAndClassInfoViewModel(int tabIndex, LoaderPopUpToAddJarAndClassInfoView frm, ObservableCollection<ClsAddJar> addJarFile, ObservableCollection<ClsAddClassFileInformaion> addClassFileInformaion,
            ObservableCollection<ClsAddExport> addExportFolder, ObservableCollection<ClsAddDependency> addDependencyFolder, MainWindowViewModel mainWindowViewModelobj)
        {
            this.AddJarForm = frm;
            this.TabIndex = tabIndex;
            this.mainWindowViewModel = mainWindowViewModelobj;

            this.OK = new DelegateCommand(this.DoOK);

            this.AddJarFiles = new DelegateCommand(this.DoAddJarFiles);
            this.RemoveJarFiles = new DelegateCommand(this.DoRemoveJarFiles);

            this.AddExportFiles = new DelegateCommand(this.DoAddExportFiles);
            this.RemoveExportFiles = new DelegateCommand(this.DoRemoveExportFiles);

            this.AddDependencyFiles = new DelegateCommand(this.DoAddDependencyFiles);
            this.RemoveDependencyFiles = new DelegateCommand(this.DoRemoveDependencyFiles);

            this.AddJarFile = new ObservableCollection<ClsAddJar>();
            this.AddClassFileInformaion = new ObservableCollection<ClsAddClassFileInformaion>();

            if (addJarFile != null)
            {
                this.AddJarFile = addJarFile;
            }
            if (addClassFileInformaion != null)
            {
                this.AddClassFileInformaion = addClassFileInformaion;
            }

            this.AddExportFile = new ObservableCollection<ClsAddExport>();
            if (addExportFolder != null)
            {
                this.AddExportFile = addExportFolder;
            }

            this.AddDependencyFile = new ObservableCollection<ClsAddDependency>();
            if (addDependencyFolder != null)
            {
                this.AddDependencyFile = addDependencyFolder;
            }

        }
                
        /// <summary>
        /// Bound to the jar grid's selection; DoRemoveJarFiles treats null as nothing chosen.
        /// </summary>
        public ClsAddJar AddJarDataGridSelectedItem
        {
            get;
            set;
        }
        public ObservableCollection<ClsAddJar> AddJarFile
        {
            get;
            set;
        }

        public ObservableCollection<ClsAddClassFileInformaion> AddClassFileInformaion
        {
            get;
            set;
        }

        /// <summary>
        /// Bound to the export grid's selection; null makes DoRemoveExportFiles prompt and return.
        /// </summary>
        public ClsAddExport AddExportDataGridSelectedItem
        {
            get;
            set;
        }
        public ObservableCollection<ClsAddExport> AddExportFile
        {
            get;
            set;
        }

        /// <summary>
        /// Bound to the dependency grid's selection; null makes DoRemoveDependencyFiles prompt and
        /// return.
        /// </summary>
        public ClsAddDependency AddDependencyDataGridSelectedItem
        {
            get;
            set;
        }
        public ObservableCollection<ClsAddDependency> AddDependencyFile
        {
            get;
            set;
        }
        public int TabIndex
        {
            get
            {
                return m_TabIndex;
            }
            set
            {
                m_TabIndex = value;
                OnPropertyChanged("TabIndex");
            }
        }

        /// <summary>
        /// The dialog window itself: DoOK closes it, and DoAddExportFiles passes it as the owner of
        /// the folder picker.
        /// </summary>
        public LoaderPopUpToAddJarAndClassInfoView AddJarForm { get; set; }

        public object MainWindowViewModel { get; }


        /// <summary>
        /// To Remove selected Jar
        /// </summary>
        private void DoRemoveJarFiles()
        {
            try
            {
                // With nothing selected the user gets a prompt and the list stays as it is.
                if (AddJarDataGridSelectedItem == null)
                {
                    ServiceLocator.ShowMessage("Plase Select a Jar file first.");
                    return;
                }
                // Only a Yes answer removes the row. Remove finds the selected ClsAddJar by
                // reference, because the type does not override Equals.
                if (ServiceLocator.ShowQuestion("Do want to remove the File " + AddJarDataGridSelectedItem.JarFilePath + "?")
                    == System.Windows.Forms.DialogResult.Yes)
                {
                    this.AddJarFile.Remove(AddJarDataGridSelectedItem);
                    mainWindowViewModel.IsUiChange = true;
                }
            }
            catch (Exception ee)
            {
                // The change flag is raised even when the removal throws, so the main window still
                // counts the item as modified.
                mainWindowViewModel.IsUiChange = true;
                ServiceLocator.ShowError(ee.Message);
            }
        }

        /// <summary>
        /// To Add a jar file
        /// </summary>
        private void DoAddJarFiles()
        {
            using (OpenFileDialog objOpenFileDialogue = new OpenFileDialog())
            {
                objOpenFileDialogue.Title = "Select a Jar File";
                objOpenFileDialogue.Filter = "Jar File|*.JAR";
                // Several jars may be picked at once, and each one is checked for duplicates on
                // its own.
                objOpenFileDialogue.Multiselect = true;
                if (objOpenFileDialogue.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string[] selectedFilenames = objOpenFileDialogue.FileNames;
                    foreach (string selectedfile in selectedFilenames)
                    {
                        // Duplicates are found by comparing upper-cased paths, so "C:\Lib\A.jar"
                        // and "c:\lib\a.JAR" count as one file and the second is skipped.
                        if (AddJarFile.Where(x => x.JarFilePath.ToUpper() == selectedfile.ToUpper()).Count() <= 0)
                        {
                            AddJarFile.Add(new ClsAddJar { JarFilePath = selectedfile });
                            // The flag is raised only when a new path is actually added; picking
                            // only jars already in the list leaves it untouched.
                            mainWindowViewModel.IsUiChange = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// To Remove Export Files
        /// </summary>
        private void DoRemoveExportFiles()
        {
            try
            {
                if (AddExportDataGridSelectedItem == null)
                {
                    ServiceLocator.ShowMessage("Plase Select a Export file first.");
                    return;
                }
                // Only a Yes answer removes the selected row object from the export list and
                // raises the change flag.
                if (ServiceLocator.ShowQuestion("Do want to remove the Folder " + AddExportDataGridSelectedItem.ExportFilePath + "?")
                    == System.Windows.Forms.DialogResult.Yes)
                {
                    this.AddExportFile.Remove(AddExportDataGridSelectedItem);
                    mainWindowViewModel.IsUiChange = true;
                }
            }
            catch (Exception ee)
            {
                ServiceLocator.ShowError(ee.Message);
            }
        }

        /// <summary>
        /// To Add a Export file
        /// </summary>
        private void DoAddExportFiles()
        {
            using (CommonOpenFileDialog objOpenFileDialogue = new CommonOpenFileDialog())
            {
                // A folder picker: the stored entry is the folder's path, not any single file.
                objOpenFileDialogue.IsFolderPicker = true;
                objOpenFileDialogue.Title = "Select a Export File Folder";

                // The pop-up form is passed as owner so the picker opens over it.
                if (objOpenFileDialogue.ShowDialog(AddJarForm) == CommonFileDialogResult.Ok)
                {
                    // The folder is accepted only if at least one .exp file lies in it or in any
                    // subfolder, however deep.
                    if (Directory.GetFiles(objOpenFileDialogue.FileName, "*.exp", SearchOption.AllDirectories).Length != 0)
                    {
                        if (this.AddExportFile.Count > 0)
                        {
                            foreach (ClsAddExport eachAdd in this.AddExportFile)
                            {
                                // Paths must match exactly to count as already added; a match
                                // warns and returns before anything is added.
                                if (eachAdd.ExportFilePath == objOpenFileDialogue.FileName)
                                {
                                    ServiceLocator.ShowWarning("This folder is already added");
                                    return;
                                }
                            }
                        }
                        AddExportFile.Add(new ClsAddExport { ExportFilePath = objOpenFileDialogue.FileName });
                        mainWindowViewModel.IsUiChange = true;
                    }
                    else
                    {
                        ServiceLocator.ShowWarning("This folder contains no Export files");
                    }
                }
            }
                
        }

        /// <summary>
        /// To Remove Dependency Files
        /// </summary>
        private void DoRemoveDependencyFiles()
        {
            try
            {
                if (AddDependencyDataGridSelectedItem == null)
                {
                    ServiceLocator.ShowMessage("Plase Select a Dependency Directive first.");
                    return;
                }
                if (ServiceLocator.ShowQuestion("Do want to remove the Folder " + AddDependencyDataGridSelectedItem.DependencyFilePath + "?")
                    == System.Windows.Forms.DialogResult.Yes)
                {
                    this.AddDependencyFile.Remove(AddDependencyDataGridSelectedItem);
                    mainWindowViewModel.IsUiChange = true;
                }
            }
            catch (Exception ee)
            {
                ServiceLocator.ShowError(ee.Message);
            }
        }

        /// <summary>
        /// To Add a Dependency file
        /// </summary>
        private void DoAddDependencyFiles()
        {
            using (CommonOpenFileDialog objOpenFileDialogue = new CommonOpenFileDialog())
            {
                objOpenFileDialogue.IsFolderPicker = true;
                objOpenFileDialogue.Title = "Select a Dependency Directive";

                if (objOpenFileDialogue.ShowDialog() == CommonFileDialogResult.Ok)
                {
                    string directoryPath = objOpenFileDialogue.FileName;
                    // Any .java, .class or .cap file anywhere below the folder qualifies it. The
                    // || operator stops at the first pattern that finds a file, so a folder with
                    // .java sources is never scanned for .class or .cap files.
                    if (Directory.GetFiles(directoryPath, "*.java", SearchOption.AllDirectories).Length != 0
                        || Directory.GetFiles(directoryPath, "*.class", SearchOption.AllDirectories).Length != 0
                        || Directory.GetFiles(directoryPath, "*.cap", SearchOption.AllDirectories).Length != 0)
                    {
                        if (this.AddDependencyFile.Count > 0)
                        {
                            foreach (ClsAddDependency eachAdd in this.AddDependencyFile)
                            {
                                // Same exact-path check as the export list; a match warns and
                                // returns before the add.
                                if (eachAdd.DependencyFilePath == objOpenFileDialogue.FileName)
                                {
                                    ServiceLocator.ShowWarning("This folder is already added");
                                    return;
                                }
                            }
                        }
                        AddDependencyFile.Add(new ClsAddDependency { DependencyFilePath = objOpenFileDialogue.FileName });
                        mainWindowViewModel.IsUiChange = true;
                    }
                    else
                    {
                        ServiceLocator.ShowWarning("This folder contains no Dependency files");
                    }
                }
            }
        }

        /// <summary>
        /// The lists were edited in place while the dialog was open, so closing the form is all
        /// this step does.
        /// </summary>
        private void DoOK()
        {
            this.AddJarForm.Close();
        }
        
    }

     /// <summary>
     /// Row types for the dialog's grids. Each holds plain strings, and [Serializable] marks the
     /// type for .NET runtime serialization.
     /// </summary>
     [Serializable]
    public class ClsAddJar
    {
        public string JarFilePath { get; set; }        
    }

    [Serializable]
    public class ClsAddClassFileInformaion
    {
        /// <summary>
        /// NAME and AID hold whatever text the user enters; nothing in this view model checks them.
        /// </summary>
        public string NAME { get; set; }
        public string AID { get; set; }
    }

    [Serializable]
    public class ClsAddExport
    {
        public string ExportFilePath { get; set; }
    }

    [Serializable]
    public class ClsAddDependency
    {
        public string DependencyFilePath { get; set; }
    }

}
