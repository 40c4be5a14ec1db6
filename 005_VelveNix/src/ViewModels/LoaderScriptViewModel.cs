/*
 * Holds the name and file path of one loader script entry, and lets the user pick the path with a
 * file dialog limited to .apdu, .clr, .ldr and .scr files. Both properties raise change
 * notifications, and the validation override reports an error while either of them is blank.
 */
using VelveNix.ViewModel.Base;
using Prism.Commands;
using System;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Forms;

namespace VelveNix.ViewModels
{
    public class LoaderScriptViewModel : BaseViewModel
    {
        #region Constructors and methods
        /// <summary>
        /// The arguments go through the property setters, so change notifications are raised for
        /// the initial values too.
        /// </summary>
        public LoaderScriptViewModel(string name, string filepath)
        {
            Name = name;
            ScriptFilePath = filepath;
            this.BrowseButtonCmd = new DelegateCommand(this.DoBrowseButtonCmd);
        }

        public DelegateCommand BrowseButtonCmd { get; set; }
        private void DoBrowseButtonCmd()
        {
            using (OpenFileDialog objOpenFileDialog = new OpenFileDialog())
            {
                objOpenFileDialog.Filter = "Script File (*.apdu;*.clr;*.ldr;*.scr)|*.apdu;*.clr;*.ldr;*.scr";
                objOpenFileDialog.Title = "Select a Script File";
                // Cancel keeps the current path; OK replaces it through the setter so bound
                // controls refresh.
                if (objOpenFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Get required file from selected path                   
                    ScriptFilePath = objOpenFileDialog.FileName;
                }
            }
        }

        /// <summary>
        /// Returns an empty string when the property passes or is neither of the two checked names.
        /// Values are trimmed first, so "   " as a name yields "Name is required".
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            string error = "";
            switch (propertyName)
            {
                case "Name":
                    if (string.IsNullOrEmpty(m_Name.Trim()))
                    {
                        error = "Name is required";
                        break;
                    }
                    break;
                case "ScriptFilePath":
                    if (string.IsNullOrEmpty(m_ScriptFilePath.Trim()))
                    {
                        error = "Script File Path is required";
                    }
                    break;
            }
            return error;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Starts as an empty string rather than null because GetValidationError calls Trim on it.
        /// </summary>
        private string m_Name = string.Empty;
        public string Name
        {
            get { return m_Name; }
            set
            {
                m_Name = value;
                OnPropertyChanged("Name");
            }
        }

        private string m_ScriptFilePath = string.Empty;
        public string ScriptFilePath
        {
            get { return m_ScriptFilePath; }
            set
            {
                m_ScriptFilePath = value;
                OnPropertyChanged("ScriptFilePath");
            }
        }
        #endregion
    }

}
