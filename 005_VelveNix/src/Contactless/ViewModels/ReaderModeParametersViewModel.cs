/*
 * Edits the contactless reader-mode data as hex strings and keeps a combined ReaderModeParameters
 * string in step with them. Setting ReaderModeProtocolDataTypeA, ApplicationFamilyID or
 * HigherLayerData first passes the text through HexStringConverter.VerifyHex and then calls
 * CalculateReaderModeParameters. That method rebuilds a type A part and a type B part, writes the
 * type B part back into ReaderModeProtocolDataTypeB, and stores the joined result in
 * ReaderModeParameters. The ReaderModeParameters setter copies the value into the shared
 * LoaderAppletViewModel, so the applet view model must be assigned before any other property.
 * GetValidationError supplies the per-field messages, and some of them depend on two fields at
 * once.
 */
using VelveNix.Common;
using VelveNix.Contactless.Models;
using VelveNix.ViewModel.Base;
using VelveNix.ViewModels;
using System;

namespace VelveNix.Contactless.ViewModels
{
    /// <summary>
    /// Contactless Reader Mode Parameters
    /// </summary>
    [Serializable]
    public class ReaderModeParametersViewModel : BaseViewModel
    {
        #region Private Implementations

        /// <summary>
        /// Derived value that every recalculation overwrites and that is mirrored into the applet
        /// view model.
        /// </summary>
        private String m_ReaderModeParameters;
        private String m_ReaderModeProtocolDataTypeA;
        /// <summary>
        /// Holds the computed type B data after each recalculation rather than free input.
        /// </summary>
        private String m_ReaderModeProtocolDataTypeB;
        private String m_ApplicationFamilyID;
        private String m_HigherLayerData;

        /// <summary>
        /// Must be set before the setters below run, because the ReaderModeParameters setter writes
        /// into it.
        /// </summary>
        private LoaderAppletViewModel m_AppletViewModel;

        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="contactlessItemReaderModeParameters">ContactlessItemReaderModeParameters</param>
        /// <param name="loaderAppletViewModel">LoaderAppletViewModel</param>
        public ReaderModeParametersViewModel(ContactlessItemReaderModeParameters contactlessItemReaderModeParameters, LoaderAppletViewModel loaderAppletViewModel)
        {
            // Assigned first because the following setters, all but the type B one, end in the
            // ReaderModeParameters setter, which writes to this view model.
            AppletViewModel = loaderAppletViewModel;
            // The stored combined value is provisional: the next setter recalculates it from the
            // individual fields and replaces it.
            ReaderModeParameters = contactlessItemReaderModeParameters.ReaderModeParameters;
            // ApplicationFamilyID and HigherLayerData are still unset at this point, so this first
            // recalculation yields only the type A part and clears type B; the assignments below
            // rebuild the full value.
            ReaderModeProtocolDataTypeA = contactlessItemReaderModeParameters.ReaderModeProtocolDataTypeA;
            // The stored type B value lasts only until the next line recalculates and overwrites
            // it.
            ReaderModeProtocolDataTypeB = contactlessItemReaderModeParameters.ReaderModeProtocolDataTypeB;
            ApplicationFamilyID = contactlessItemReaderModeParameters.ApplicationFamilyID;
            HigherLayerData = contactlessItemReaderModeParameters.HigherLayerData;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the ReaderModeParameters
        /// </summary>
        public String ReaderModeParameters
        {
            get
            {
                return m_ReaderModeParameters;
            }
            set
            {
                m_ReaderModeParameters = value;
                OnPropertyChanged("ReaderModeParameters");
                // Pushes the combined value to the applet view model on every change, including
                // each recalculation.
                AppletViewModel.ReaderModeParameters = ReaderModeParameters;
            }
        }

        /// <summary>
        /// Gets or sets the ReaderModeProtocolDataTypeA
        /// </summary>
        public String ReaderModeProtocolDataTypeA
        {
            get
            {
                return m_ReaderModeProtocolDataTypeA;
            }
            set
            {
                // VerifyHex runs on the input before it is stored, and the recalculation then
                // reads the stored value.
                SetProperty(ref m_ReaderModeProtocolDataTypeA, HexStringConverter.VerifyHex(value));
                OnPropertyChanged("ReaderModeProtocolDataTypeA");
                CalculateReaderModeParameters();
            }
        }

        /// <summary>
        /// Gets or sets the ReaderModeProtocolDataTypeB
        /// </summary>
        public String ReaderModeProtocolDataTypeB
        {
            get
            {
                return m_ReaderModeProtocolDataTypeB;
            }
            set
            {
                // Plain assignment without a recalculation, so the write from
                // CalculateReaderModeParameters does not recurse.
                m_ReaderModeProtocolDataTypeB = value;
                OnPropertyChanged("ReaderModeProtocolDataTypeB");
            }
        }

        /// <summary>
        /// Gets or sets the ApplicationFamilyID
        /// </summary>
        public String ApplicationFamilyID
        {
            get
            {
                return m_ApplicationFamilyID;
            }
            set
            {
                SetProperty(ref m_ApplicationFamilyID, HexStringConverter.VerifyHex(value));
                OnPropertyChanged("ApplicationFamilyID");
                // HigherLayerData is also notified because its validation message depends on
                // ApplicationFamilyID; the HigherLayerData setter does the reverse.
                OnPropertyChanged("HigherLayerData");
                CalculateReaderModeParameters();
            }
        }

        /// <summary>
        /// Gets or sets the HigherLayerData
        /// </summary>
        public String HigherLayerData
        {
            get
            {
                return m_HigherLayerData;
            }
            set
            {
                SetProperty(ref m_HigherLayerData, HexStringConverter.VerifyHex(value));
                OnPropertyChanged("HigherLayerData");
                OnPropertyChanged("ApplicationFamilyID");
                CalculateReaderModeParameters();
            }
        }

        /// <summary>
        /// Loader Applet Parameters ViewModel
        /// </summary>
        public LoaderAppletViewModel AppletViewModel
        {
            get
            {
                return m_AppletViewModel;
            }
            set
            {
                m_AppletViewModel = value;
                OnPropertyChanged("AppletViewModel");
            }
        }
        #endregion

        #region Functions

        /// <summary>
        /// This function calculate the ReaderModeParameters property
        /// </summary>
        private void CalculateReaderModeParameters()
        {

            String ReaderModeProtocolDataTypeAData = "";
            // The type A part is built only from exactly two hex characters (one byte), preceded
            // by the fixed prefix 8601; any other length, including empty, leaves it out.
            if (!(String.IsNullOrEmpty(ReaderModeProtocolDataTypeA)) && ReaderModeProtocolDataTypeA.Length == 2)
            {
                ReaderModeProtocolDataTypeAData = "8601" + ReaderModeProtocolDataTypeA;
            }
            else
            {
                ReaderModeProtocolDataTypeAData = "";
            }

            String ReaderModeProtocolDataTypeBData = "";
            // The type B part needs a one-byte ApplicationFamilyID and a non-empty, even-length
            // HigherLayerData; otherwise it is empty and ReaderModeProtocolDataTypeB is cleared.
            if (!(String.IsNullOrEmpty(ApplicationFamilyID)) && ApplicationFamilyID.Length == 2 && !(String.IsNullOrEmpty(HigherLayerData)) && HigherLayerData.Length % 2 == 0)
            {
                String Tag = "87";
                // The value is the family byte, then the byte count of HigherLayerData (for
                // "AABBCC", 6 / 2 = 3 is passed to DecimalToHexString), then the data itself.
                String ValueTemp = ApplicationFamilyID + HexStringConverter.DecimalToHexString(HigherLayerData.Length / 2) + HigherLayerData;
                // Length of the whole value in bytes, counted as hex characters halved.
                String ValueLength = HexStringConverter.DecimalToHexString(ValueTemp.Length / 2);
                String Extension = "";
                // Values over 127 bytes get a long-form length marker before the length: 254
                // characters (127 bytes) get none, 256 characters (128 bytes) get 81, and more
                // than 510 characters (255 bytes) get 82.
                if (ValueTemp.Length > 254 && ValueTemp.Length <= 510)
                    Extension += "81";
                else if (ValueTemp.Length > 510)
                    Extension += "82";
                // Layout is tag 87, the optional marker, the length, then the value.
                ReaderModeProtocolDataTypeBData = Tag + Extension + ValueLength + ValueTemp;
            }
            else
            {
                ReaderModeProtocolDataTypeBData = "";
            }
            ReaderModeProtocolDataTypeB = ReaderModeProtocolDataTypeBData;

            // Type A comes first; if both parts are empty, ReaderModeParameters becomes the empty
            // string.
            ReaderModeParameters = ReaderModeProtocolDataTypeAData + ReaderModeProtocolDataTypeBData;
        }

        /// <summary>
        /// Get the error message for requested property
        /// </summary>
        /// <param name="propertyName">property name to validate</param>
        /// <returns>error message for the property</returns>
        protected override string GetValidationError(String propertyName)
        {
            // An empty string means no error, and property names not listed here never report one.
            string error = String.Empty;
            switch (propertyName)
            {
                case "ReaderModeProtocolDataTypeA":
                    if (m_ReaderModeProtocolDataTypeA.Length % 2 != 0)
                        error = ("Reader Mode Protocol Data Type A should be in byte format");
                    break;
                case "ApplicationFamilyID":
                    // ApplicationFamilyID is required only when HigherLayerData is a non-empty,
                    // even-length hex string; otherwise only an odd-length family ID is reported.
                    if (!(String.IsNullOrEmpty(m_HigherLayerData)) && m_HigherLayerData.Length % 2 == 0 && String.IsNullOrEmpty(m_ApplicationFamilyID))
                        error = ("Application Family ID is required");
                    else if(m_ApplicationFamilyID.Length % 2 != 0)
                        error = ("Application Family ID should be in byte format");
                    break;
                case "HigherLayerData":
                    // Mirror of the rule above: the data is required once an even-length family ID
                    // is present.
                    if (!(String.IsNullOrEmpty(m_ApplicationFamilyID)) && m_ApplicationFamilyID.Length % 2 == 0 && String.IsNullOrEmpty(m_HigherLayerData))
                        error = ("Higher Layer Data is required");
                    else if (m_HigherLayerData.Length % 2 != 0)
                        error = ("Higher Layer Data should be in byte format");
                    break;
                default:
                    break;
            }

            return error;
        }
        #endregion
    }
}
