using VelveNix.Common;
using VelveNix.Exceptions;
using VelveNix.Models.Configurations;
using VelveNix.Service;
using GALVENIX.IO.SmartCard;
using GALVENIX.IO.SmartCard.ExceptionTypes;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections;
using System.Collections.Generic;

namespace VelveNix.ViewModels
{
    /// <summary>
    /// Reader picker. It lists the connected readers and preselects one. On OK it stores the choice
    /// in memory and, when IsDefaultReader is set, in the configuration.
    /// </summary>
    public class CardReadersViewModel : BindableBase
    {
        #region Event

        public event EventHandler<GenericEventArgs<string>> CardReaderSelectionChanged;

        private void RaiseCardReaderSelectionChanged(GenericEventArgs<string> e)
        {
            if (CardReaderSelectionChanged != null)
            {
                CardReaderSelectionChanged(this, new GenericEventArgs<string>(e.Argument.ToString()));
            }
        }

        #endregion

        #region Fields
        private int selectedReaderIndex = 0;
        private IList<string> readerList = null;
        #endregion

        #region Properties
        public DelegateCommand OKCommand { get; set; }
        public DelegateCommand RefreshCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }

        #endregion

        #region Constructors
        public CardReadersViewModel()
        {
            OKCommand = new DelegateCommand(DoOK);
            RefreshCommand = new DelegateCommand(DoRefresh);
            CancelCommand = new DelegateCommand(DoCancel);

            // The list must be loaded first, because the index lookup reads the list field.
            ReaderList = GetReaderList();
            SelectedReaderIndex = GetSelectedReaderIndex();
        }
        #endregion

        #region Public Methods


        /// <summary>
        /// Gets or sets the list of readers.       
        /// </summary>
        public IList<string> ReaderList
        {
            get { return readerList; }
            set { SetProperty(ref readerList, value, "ReaderList"); }
        }

        public bool IsDefaultReader { get; set; }

        /// <summary>
        /// Gets or sets the index of selected card reader.
        /// </summary>

        public int SelectedReaderIndex
        {
            get { return selectedReaderIndex; }
            set { SetProperty(ref selectedReaderIndex, value, "SelectedReaderIndex"); }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Gets the list of readers.
        /// </summary>
        private IList<string> GetReaderList()
        {
            try
            {
                // On a reader error the message is shown and null is returned, which the index
                // lookup treats as no reader (-1).
                return SmartCardIO.GetReaderList();
            }
            catch (SmartcardException scex)
            {
                ServiceLocator.ShowError(scex.Message, null);
                return null;
            }
        }

        /// <summary>
        /// Gets the index of the reader to select.
        /// </summary>
        /// <returns></returns>
        private int GetSelectedReaderIndex()
        {

            // if readerlist is null return the default item '-1' (No card reader selected)
            if (readerList != null)
            {
                // if the 'SelectedReader' in memory is not null or empty, look up the previously selected reader,
                // which returns '-1' if it is no longer available;
                // else, use the reader saved in the configuration
                if (!string.IsNullOrEmpty(ResourceManager.SelectedReader))
                {
                    return readerList.IndexOf(ResourceManager.SelectedReader);
                }
                else
                {
                    Configuration config = ConfigurationManager.GetConfiguration("Design", "ReaderName");

                    if (config != null && !string.IsNullOrEmpty(config.Value))
                    {
                        // A saved name that is no longer in the list gives -1. It does not fall
                        // back to the first reader.
                        return readerList.IndexOf(config.Value);
                    }
                    // if no reader is configured, select the first element
                    else if (readerList.Count > 0)
                    {
                        return 0;
                    }
                }
            }
            // otherwise return the default item '-1' (No card reader selected) 
            return -1;
        }

        /// <summary>
        /// Confirms the selected reader.
        /// </summary>

        private void DoOK()
        {

            try
            {
                // With no reader chosen, the dialog still closes after a warning, and the earlier
                // selection is kept.
                if (selectedReaderIndex < 0)
                {
                    ServiceLocator.ShowWarning("Please select/connect the reader", null);
                    ServiceLocator.CloseDialog(this);
                    return;
                }

                string selecteCardReader = ReaderList[selectedReaderIndex];
                if (IsDefaultReader)
                {
                    // Saved before the in-memory update. If saving throws, the selection is not
                    // applied, no event is raised, and the dialog stays open.
                    ConfigurationManager.SaveConfiguration("Design", "ReaderName", selecteCardReader);
                }
                // The in-memory name wins over the saved one the next time the index is looked up.
                ResourceManager.SelectedReader = selecteCardReader;
                RaiseCardReaderSelectionChanged(new GenericEventArgs<string>(selecteCardReader));
                ServiceLocator.CloseDialog(this);
            }
            catch (ConfigurationNotFoundException confex)
            {
                ServiceLocator.ShowError(confex.Message, null);
            }
            catch (ArgumentNullException nullEx)
            {
                ServiceLocator.ShowError(nullEx.Message, null);
            }
        }

        /// <summary>
        /// Do refresh
        /// </summary>
        private void DoRefresh()
        {
            // The index is looked up by name again, since a refreshed list can reorder readers. A
            // pick made in this dialog but not yet confirmed is reset.
            ReaderList = GetReaderList();
            SelectedReaderIndex = GetSelectedReaderIndex();
        }
        /// <summary>
        /// Cancel the dialog.
        /// </summary>
        private void DoCancel()
        {
            ServiceLocator.CloseDialog(this);
        }
        #endregion  
    }
}
