/*
 * Holds the Type B contactless protocol parameters for editing, copies them in from a
 * ContactlessItemProtocolParametersTypeB model, and turns them into hex TLV strings. Most input
 * setters raise change notices for the fields whose validation depends on them. They then call
 * CalculateProtocolParameterTypeB, which builds a data template under tag A0 and a mask template
 * under tag A1 from tags 80 to 84, and wraps both in tag 87. The result goes into
 * ProtocolParameterTypeB, whose setter also writes it into the shared LoaderAppletViewModel, so
 * that view model must be set before any other property. GetValidationError returns a per-property
 * message that checks each input against the others.
 */
using VelveNix.Common;
using VelveNix.ViewModel.Base;
using System;
using System.ComponentModel;
using VelveNix.ViewModels;
using System.Windows.Controls;
using VelveNix.Contactless.Models;
using VelveNix.Enums;

namespace VelveNix.Contactless.ViewModels
{
    /// <summary>
    /// This class acts as a view model for contactless protocol parameters Type B
    /// </summary>
    [Serializable]    
    public class ProtocolParametersTypeBViewModel : BaseViewModel
    {
        #region "Declarations"

        /// <summary>
        /// Final tag 87 string from the last calculation; it is empty when neither template could
        /// be built.
        /// </summary>
        private string m_ProtocolParameterTypeB;

        /// <summary>
        /// A0 data template string; the calculation writes it only when it builds a tag 87, so it
        /// keeps its last value when the inputs are cleared.
        /// </summary>
        private string m_ProtocolParameterDataTypeB;

        /// <summary>
        /// Checkbox state; when true with all PUPI inputs empty, the calculation still emits a
        /// default tag 80 entry.
        /// </summary>
        private bool m_Is_Pseudo_Unique_PICC_Identifier_Enabled;

        private string m_Pseudo_Unique_PICC_Identifier;

        private string m_ApplicationFamilyIdentifier;

        private string m_ATQB_Coding;

        private string m_HigherLayerResponse;

        private string m_MaximumDataRate_Type_B;

        /// <summary>
        /// A1 mask template string, updated under the same rule as the A0 field.
        /// </summary>
        private string m_ProtocolParameterMandatoryMask_Type_B;

        /// <summary>
        /// Concatenated tag 80, 81 and 82 mask entries from the last calculation that built a tag
        /// 87.
        /// </summary>
        private string m_MandatoryMask_LV_PUPI;

        /// <summary>
        /// Chooses the mask byte placed over the inner PUPI length byte (00 or FF); None blocks the
        /// full tag 80 entry unless all PUPI inputs are empty.
        /// </summary>
        private LV_PUPI_Length_Mask m_MandatoryMask_LV_PUPI_Length_Mask;

        private string m_MandatoryMask_LV_PUPI_Value_Mask;

        private string m_Mandatory_Bits_Mask_AFI;

        private string m_Mandatory_Bits_Mask_ATQB;

        /// <summary>
        /// Tag 83 mask entry from the last calculation that built a tag 87.
        /// </summary>
        private string m_Mandatory_Mask_LV_Higher_Layer_Response;

        /// <summary>
        /// Chooses the 00 or FF mask byte for the inner response length; None blocks tag 83
        /// entirely.
        /// </summary>
        private HigherLayerResponseLengthMask m_Mandatory_Mask_LV_Higher_Layer_Response_Length_Mask;

        private string m_Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask;

        /// <summary>
        /// Tag 84 mask entry: 8403 followed by one mask byte for each of the three byte choices.
        /// </summary>
        private string m_Mandatory_Bits_Mask_Data_Rate_Max;

        /// <summary>
        /// The three byte choices each contribute one mask byte to tag 84, and all three must
        /// differ from None before tag 84 is built.
        /// </summary>
        private Type_Byte1 m_Byte1_Type_B;

        private Type_Byte2 m_Byte2_Type_B;

        private Type_Byte3 m_Byte3_Type_B;

        /// <summary>
        /// Shared view model that receives the tag 87 string each time ProtocolParameterTypeB is
        /// set.
        /// </summary>
        private LoaderAppletViewModel m_AppletViewModel;

        #endregion

        #region "Constructor"
        /// <summary>
        /// Public Constructor
        /// </summary>
        /// <param name="contactlessItemProtocolParametersTypeB">Contactless Item Protocol Parameters Type B item</param>
        /// <param name="loaderAppletViewModel">Loader Applet ViewModel</param>
        public ProtocolParametersTypeBViewModel(ContactlessItemProtocolParametersTypeB contactlessItemProtocolParametersTypeB, LoaderAppletViewModel loaderAppletViewModel)
        {
            // Assigned first because the ProtocolParameterTypeB setter on the next line, and every
            // recalculation, write into AppletViewModel; if it were still null, those writes would
            // throw a NullReferenceException.
            AppletViewModel = loaderAppletViewModel;

            // This copied value lasts only until the first setter below that recalculates, because
            // each calculation overwrites ProtocolParameterTypeB with a freshly built string.
            ProtocolParameterTypeB = contactlessItemProtocolParametersTypeB.ProtocolParameterTypeB;

            ProtocolParameterDataTypeB = contactlessItemProtocolParametersTypeB.ProtocolParameterDataTypeB;

            // When the model flag is false, this setter clears the PUPI, its length mask and its
            // value mask. The later constructor lines reload those three from the model, so the
            // clearing does not persist. This is also the first recalculation.
            Is_Pseudo_Unique_PICC_Identifier_Enabled = contactlessItemProtocolParametersTypeB.Is_Pseudo_Unique_PICC_Identifier_Enabled;

            Pseudo_Unique_PICC_Identifier = contactlessItemProtocolParametersTypeB.Pseudo_Unique_PICC_Identifier;

            ApplicationFamilyIdentifier = contactlessItemProtocolParametersTypeB.ApplicationFamilyIdentifier;

            ATQB_Coding = contactlessItemProtocolParametersTypeB.ATQB_Coding;

            HigherLayerResponse = contactlessItemProtocolParametersTypeB.HigherLayerResponse;

            MaximumDataRate_Type_B = contactlessItemProtocolParametersTypeB.MaximumDataRate_Type_B;

            // The computed fields copied in here and on the neighbouring lines (A0, A1 and the
            // three mask strings) are overwritten by any later recalculation that builds a
            // non-empty tag 87. Otherwise the copied values remain.
            ProtocolParameterMandatoryMask_Type_B = contactlessItemProtocolParametersTypeB.ProtocolParameterMandatoryMask_Type_B;

            MandatoryMask_LV_PUPI = contactlessItemProtocolParametersTypeB.MandatoryMask_LV_PUPI;

            MandatoryMask_LV_PUPI_Length_Mask = contactlessItemProtocolParametersTypeB.MandatoryMask_LV_PUPI_Length_Mask;

            MandatoryMask_LV_PUPI_Value_Mask = contactlessItemProtocolParametersTypeB.MandatoryMask_LV_PUPI_Value_Mask;

            Mandatory_Bits_Mask_AFI = contactlessItemProtocolParametersTypeB.Mandatory_Bits_Mask_AFI;

            Mandatory_Bits_Mask_ATQB = contactlessItemProtocolParametersTypeB.Mandatory_Bits_Mask_ATQB;

            Mandatory_Mask_LV_Higher_Layer_Response = contactlessItemProtocolParametersTypeB.Mandatory_Mask_LV_Higher_Layer_Response;

            Mandatory_Mask_LV_Higher_Layer_Response_Length_Mask = contactlessItemProtocolParametersTypeB.Mandatory_Mask_LV_Higher_Layer_Response_Length_Mask;

            Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask = contactlessItemProtocolParametersTypeB.Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask;

            Mandatory_Bits_Mask_Data_Rate_Max = contactlessItemProtocolParametersTypeB.Mandatory_Bits_Mask_Data_Rate_Max;

            // Byte3 is assigned last, so its recalculation is the first to see the whole model and
            // sets the final ProtocolParameterTypeB.
            Byte1_Type_B = contactlessItemProtocolParametersTypeB.Byte1_Type_B;

            Byte2_Type_B = contactlessItemProtocolParametersTypeB.Byte2_Type_B;

            Byte3_Type_B = contactlessItemProtocolParametersTypeB.Byte3_Type_B;

        }

        #endregion

        #region "Public Properties"

        /// <summary>
        /// Public Property for Protocol Parameter Type B
        /// </summary>
        public string ProtocolParameterTypeB
        {
            get
            {
                return m_ProtocolParameterTypeB;
            }
            set
            {
                // Each set pushes the value onward as well, which keeps the applet view model in
                // step with every recalculation.
                m_ProtocolParameterTypeB = value;
                OnPropertyChanged("ProtocolParameterTypeB");
                AppletViewModel.ProtocolParameterTypeB = m_ProtocolParameterTypeB;
            }
        }

        /// <summary>
        /// Public Property for Protocol Parameter Data Type B
        /// </summary>
        public string ProtocolParameterDataTypeB
        {
            get
            {
                return m_ProtocolParameterDataTypeB;
            }
            set
            {
                // This setter only notifies and does not recalculate, so
                // CalculateProtocolParameterTypeB can assign it without recursing.
                m_ProtocolParameterDataTypeB = value;
                OnPropertyChanged("ProtocolParameterDataTypeB");
            }
        }

        /// <summary>
        /// Public Property for Pseudo Unique PICC check box
        /// </summary>
        public bool Is_Pseudo_Unique_PICC_Identifier_Enabled
        {
            get
            {
                return m_Is_Pseudo_Unique_PICC_Identifier_Enabled;
            }
            set
            {
                // The flag is stored before clearing the dependent fields, so the recalculations
                // triggered by the clearing already see the new state.
                m_Is_Pseudo_Unique_PICC_Identifier_Enabled = value;
                OnPropertyChanged("Is_Pseudo_Unique_PICC_Identifier_Enabled");

                //if the checkbox is unchekced, set the following fields to default values
                if (value == false)
                {
                    // Each of these three setters recalculates on its own, so unchecking rebuilds
                    // the templates three times before the call below. With all PUPI inputs
                    // cleared and the box unchecked, neither template contains tag 80.
                    Pseudo_Unique_PICC_Identifier = string.Empty;                    
                    MandatoryMask_LV_PUPI_Length_Mask = LV_PUPI_Length_Mask.None;
                    MandatoryMask_LV_PUPI_Value_Mask = string.Empty;
                }
                // Checking the box while all three PUPI inputs are empty makes the calculation
                // emit the default 800100 entries, so the flag alone changes the output.
                CalculateProtocolParameterTypeB();
            }
        }

        /// <summary>
        /// Public Property for Pseudo PICC Identifier - PUPI - 80
        /// </summary>
        public string Pseudo_Unique_PICC_Identifier
        {
            get
            {
                return m_Pseudo_Unique_PICC_Identifier;
            }
            set
            {
                // The length mask and value mask are notified too, because their validation
                // messages depend on whether an 8-character PUPI is present.
                m_Pseudo_Unique_PICC_Identifier = value;
                OnPropertyChanged("Pseudo_Unique_PICC_Identifier");
                OnPropertyChanged("MandatoryMask_LV_PUPI_Length_Mask");
                OnPropertyChanged("MandatoryMask_LV_PUPI_Value_Mask");
                CalculateProtocolParameterTypeB();
            }
        }

        /// <summary>
        /// Public Property for Application Family Identifier - AFI - 81
        /// </summary>
        public string ApplicationFamilyIdentifier
        {
            get
            {
                return m_ApplicationFamilyIdentifier;
            }
            set
            {
                // The mask is notified so that its 'required' check reruns. The calculation builds
                // tag 81 only when this value and its mask are both exactly two hex characters.
                m_ApplicationFamilyIdentifier = value;
                OnPropertyChanged("ApplicationFamilyIdentifier");
                OnPropertyChanged("Mandatory_Bits_Mask_AFI");                
                CalculateProtocolParameterTypeB();
            }
        }

        /// <summary>
        /// Public Property for ATQB coding - 82
        /// </summary>
        public string ATQB_Coding
        {
            get
            {
                return m_ATQB_Coding;
            }
            set
            {
                // The calculation builds tag 82 when this value and its mask both have even,
                // non-zero length. Validation separately asks for exactly 8 characters.
                m_ATQB_Coding = value;
                OnPropertyChanged("ATQB_Coding");
                OnPropertyChanged("Mandatory_Bits_Mask_ATQB");
                CalculateProtocolParameterTypeB();
            }
        }

        /// <summary>
        /// Public Property for Higher Layer Response - 83
        /// </summary>
        public string HigherLayerResponse
        {
            get
            {
                return m_HigherLayerResponse;
            }
            set
            {
                // The length mask and value mask are notified because their 'required' checks look
                // at whether an even-length response exists.
                m_HigherLayerResponse = value;
                OnPropertyChanged("HigherLayerResponse");
                OnPropertyChanged("Mandatory_Mask_LV_Higher_Layer_Response_Length_Mask");
                OnPropertyChanged("Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask");
                CalculateProtocolParameterTypeB();
            }
        }

        /// <summary>
        /// Public Property for Maximum Data Rate for Type B - 84
        /// </summary>
        public string MaximumDataRate_Type_B
        {
            get
            {
                return m_MaximumDataRate_Type_B;
            }
            set
            {
                // Byte1 to Byte3 are notified because each of their 'required' checks depends on
                // whether this value holds 6 characters.
                m_MaximumDataRate_Type_B = value;
                OnPropertyChanged("MaximumDataRate_Type_B");
                OnPropertyChanged("Byte1_Type_B");
                OnPropertyChanged("Byte2_Type_B");
                OnPropertyChanged("Byte3_Type_B");
                CalculateProtocolParameterTypeB();
            }
        }        

        /// <summary>
        /// Public Property for Protocol Parameter Mandatory Mask Type B -A1
        /// </summary>
        public string ProtocolParameterMandatoryMask_Type_B
        {
            get
            {
                return m_ProtocolParameterMandatoryMask_Type_B;
            }
            set
            {
                // Only notifies, so the calculation can write the A1 template here without
                // recursing.
                m_ProtocolParameterMandatoryMask_Type_B = value;
                OnPropertyChanged("ProtocolParameterMandatoryMask_Type_B");
            }
        }

        /// <summary>
        /// Public Property for Mandatory Mask of LV PUPI
        /// </summary>
        public string MandatoryMask_LV_PUPI
        {
            get
            {
                return m_MandatoryMask_LV_PUPI;
            }
            set
            {
                // Only notifies; the calculation writes the joined 80, 81 and 82 mask entries
                // here.
                m_MandatoryMask_LV_PUPI = value;
                OnPropertyChanged("MandatoryMask_LV_PUPI");
            }
        }

        /// <summary>
        /// Public Property for Mandatory Mask of LV PUPI - Length Mask
        /// </summary>
        public LV_PUPI_Length_Mask MandatoryMask_LV_PUPI_Length_Mask
        {
            get
            {
                return m_MandatoryMask_LV_PUPI_Length_Mask;
            }
            set
            {
                // This choice decides whether the PUPI mask starts with 00 or FF. None prevents
                // the full tag 80 entry unless the PUPI and value mask are empty too.
                m_MandatoryMask_LV_PUPI_Length_Mask = value;
                OnPropertyChanged("MandatoryMask_LV_PUPI_Length_Mask");
                OnPropertyChanged("ApplicationFamilyIdentifier");
                OnPropertyChanged("MandatoryMask_LV_PUPI_Value_Mask");
                CalculateProtocolParameterTypeB();
            }
        }

        /// <summary>
        /// Public Property for Mandatory Mask of LV PUPI - Value Mask
        /// </summary>
        public string MandatoryMask_LV_PUPI_Value_Mask
        {
            get
            {
                return m_MandatoryMask_LV_PUPI_Value_Mask;
            }
            set
            {
                // The length mask and PUPI are notified because their 'required' checks depend on
                // an 8-character value mask.
                m_MandatoryMask_LV_PUPI_Value_Mask = value;
                OnPropertyChanged("MandatoryMask_LV_PUPI_Value_Mask");
                OnPropertyChanged("MandatoryMask_LV_PUPI_Length_Mask");
                OnPropertyChanged("Pseudo_Unique_PICC_Identifier");
                CalculateProtocolParameterTypeB();
            }
        }

        /// <summary>
        /// Public Property for Mandatory Bits Mask - AFI
        /// </summary>
        public string Mandatory_Bits_Mask_AFI
        {
            get
            {
                return m_Mandatory_Bits_Mask_AFI;
            }
            set
            {
                // Like the AFI itself, this must be exactly two hex characters for tag 81 to be
                // built. Any other length drops tag 81 from both templates.
                m_Mandatory_Bits_Mask_AFI = value;
                OnPropertyChanged("Mandatory_Bits_Mask_AFI");
                OnPropertyChanged("ApplicationFamilyIdentifier");
                CalculateProtocolParameterTypeB();
            }
        }

        /// <summary>
        /// Public Property for Mandatory Bits Mask - ATQB
        /// </summary>
        public string Mandatory_Bits_Mask_ATQB
        {
            get
            {
                return m_Mandatory_Bits_Mask_ATQB;
            }
            set
            {
                // An odd-length or empty mask drops tag 82 from both templates, even when the ATQB
                // coding is valid.
                m_Mandatory_Bits_Mask_ATQB = value;
                OnPropertyChanged("Mandatory_Bits_Mask_ATQB");
                OnPropertyChanged("ATQB_Coding");
                CalculateProtocolParameterTypeB();
            }
        }

        /// <summary>
        /// Public Property for Mandatory Mask of LV - Higher Layer Response
        /// </summary>
        public string Mandatory_Mask_LV_Higher_Layer_Response
        {
            get
            {
                return m_Mandatory_Mask_LV_Higher_Layer_Response;
            }
            set
            {
                // Only notifies; the calculation writes the tag 83 mask entry here.
                m_Mandatory_Mask_LV_Higher_Layer_Response = value;
                OnPropertyChanged("Mandatory_Mask_LV_Higher_Layer_Response");
            }
        }

        /// <summary>
        /// Public Property for Combo box of Higher Layer Response Length Mask
        /// </summary>
        public HigherLayerResponseLengthMask Mandatory_Mask_LV_Higher_Layer_Response_Length_Mask
        {
            get
            {
                return m_Mandatory_Mask_LV_Higher_Layer_Response_Length_Mask;
            }
            set
            {
                // The response and value mask are notified because their 'required' rules depend
                // on a length mask being chosen.
                m_Mandatory_Mask_LV_Higher_Layer_Response_Length_Mask = value;
                OnPropertyChanged("Mandatory_Mask_LV_Higher_Layer_Response_Length_Mask");
                OnPropertyChanged("HigherLayerResponse");
                OnPropertyChanged("Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask");
                CalculateProtocolParameterTypeB();
            }
        }


        /// <summary>
        /// Public Property for Mandatory Mask of LV - Higher Layer Response - Value Mask
        /// </summary>
        public string Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask
        {
            get
            {
                return m_Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask;
            }
            set
            {
                // Changing this value notifies the length mask and response, whose 'required'
                // checks read it, and then rebuilds tag 83.
                m_Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask = value;
                OnPropertyChanged("Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask");
                OnPropertyChanged("Mandatory_Mask_LV_Higher_Layer_Response_Length_Mask");
                OnPropertyChanged("HigherLayerResponse");
                CalculateProtocolParameterTypeB();
            }
        }

        /// <summary>
        /// Public Property for Mandatory Bits Mask for Maximum Data Rate Capability Type_B
        /// </summary>
        public string Mandatory_Bits_Mask_Data_Rate_Max
        {
            get
            {
                return m_Mandatory_Bits_Mask_Data_Rate_Max;
            }
            set
            {
                // Only notifies; the calculation writes the tag 84 mask entry here.
                m_Mandatory_Bits_Mask_Data_Rate_Max = value;
                OnPropertyChanged("Mandatory_Bits_Mask_Data_Rate_Max");
            }
        }

        /// <summary>
        /// Public Property for Byte1_Type_B
        /// </summary>
        public Type_Byte1 Byte1_Type_B
        {
            get
            {
                return m_Byte1_Type_B;
            }
            set
            {
                // Each byte setter notifies the other two and the data rate, because every one of
                // their 'required' rules reads the other choices.
                m_Byte1_Type_B = value;
                OnPropertyChanged("Byte1_Type_B");
                OnPropertyChanged("Byte2_Type_B");
                OnPropertyChanged("Byte3_Type_B");
                OnPropertyChanged("MaximumDataRate_Type_B");
                CalculateProtocolParameterTypeB();
            }
        }

        /// <summary>
        /// Public Property for Byte2_Type_B
        /// </summary>
        public Type_Byte2 Byte2_Type_B
        {
            get
            {
                return m_Byte2_Type_B;
            }
            set
            {
                // Same pattern as Byte1: notify the siblings and the data rate, then rebuild tag
                // 84.
                m_Byte2_Type_B = value;
                OnPropertyChanged("Byte2_Type_B");
                OnPropertyChanged("Byte1_Type_B");
                OnPropertyChanged("Byte3_Type_B");
                OnPropertyChanged("MaximumDataRate_Type_B");
                CalculateProtocolParameterTypeB();
            }
        }

        /// <summary>
        /// Public Property for Byte3_Type_B
        /// </summary>
        public Type_Byte3 Byte3_Type_B
        {
            get
            {
                return m_Byte3_Type_B;
            }
            set
            {
                // Same pattern as Byte1 and Byte2.
                m_Byte3_Type_B = value;
                OnPropertyChanged("Byte3_Type_B");
                OnPropertyChanged("Byte1_Type_B");
                OnPropertyChanged("Byte2_Type_B");
                OnPropertyChanged("MaximumDataRate_Type_B");
                CalculateProtocolParameterTypeB();
            }
        }
        
        /// <summary>
        /// Public Property for Loader Applet View Model
        /// </summary>
        public LoaderAppletViewModel AppletViewModel
        {
            get
            {
                return m_AppletViewModel;
            }
            set
            {
                // Replacing the view model does not copy the current ProtocolParameterTypeB over;
                // the new one receives a value only at the next recalculation.
                m_AppletViewModel = value;
                OnPropertyChanged("AppletViewModel");
            }
        }

        #endregion

        #region "Private Members"
        /// <summary>
        /// Private Method to calculate Protocol Parameter Type B
        /// </summary>
        private void CalculateProtocolParameterTypeB()
        {
            // Collects the tag 80 entry for the A0 data template.
            string ProtocolParameter_Default_LV_PUPI = string.Empty;

            // Collects the tag 80 entry for the A1 mask template. Both this and the data entry
            // stay empty when the box is unchecked or the PUPI inputs are only partly filled.
            string ProtocolParameter_Default_Higher_Layer_Response = string.Empty;

            // With the box checked, either all three PUPI inputs are empty and a zero-length inner
            // PUPI is emitted, or all three are complete with even lengths. Any mix in between
            // emits nothing.
            if (m_Is_Pseudo_Unique_PICC_Identifier_Enabled)
            {
                //80 - PUPI default value if all items are empty
                if (string.IsNullOrEmpty(m_Pseudo_Unique_PICC_Identifier) && m_MandatoryMask_LV_PUPI_Length_Mask == LV_PUPI_Length_Mask.None && string.IsNullOrEmpty(m_MandatoryMask_LV_PUPI_Value_Mask))
                {
                    // 80 01 00 means tag 80, one content byte, and an inner PUPI length of zero;
                    // the identical bytes go into the mask template.
                    ProtocolParameter_Default_LV_PUPI = "800100";
                    ProtocolParameter_Default_Higher_Layer_Response = "800100";
                }
                else if (!string.IsNullOrEmpty(m_Pseudo_Unique_PICC_Identifier) &&
                           m_Pseudo_Unique_PICC_Identifier.Length % 2 == 0 &&
                           m_MandatoryMask_LV_PUPI_Length_Mask != LV_PUPI_Length_Mask.None &&
                           !string.IsNullOrEmpty(m_MandatoryMask_LV_PUPI_Value_Mask) &&
                           m_MandatoryMask_LV_PUPI_Value_Mask.Length % 2 == 0)
                {
                    string LvPUPI_LengthMask = string.Empty;

                    // Mask byte for the inner PUPI length, 00 or FF depending on the enum value;
                    // any other value leaves the string empty.
                    switch (m_MandatoryMask_LV_PUPI_Length_Mask)
                    {
                        case LV_PUPI_Length_Mask.Application_Not_Care_PUPI_Length:
                            LvPUPI_LengthMask = "00";
                            break;
                        case LV_PUPI_Length_Mask.Application_Care_PUPI_Length:
                            LvPUPI_LengthMask = "FF";
                            break;
                    }

                    // Inner LV: the PUPI byte count (hex characters divided by 2) followed by the
                    // PUPI. An 8-character PUPI passes 4 to the converter. The assignment below
                    // wraps this LV in tag 80 with its own byte count, giving tag, outer length,
                    // inner length, PUPI.
                    string LvPUPI_Data = HexStringConverter.DecimalToHexString(m_Pseudo_Unique_PICC_Identifier.Length / 2) + m_Pseudo_Unique_PICC_Identifier;

                    //80 - Pseudo Unique PICC Identifier
                    ProtocolParameter_Default_LV_PUPI = "80" + HexStringConverter.DecimalToHexString(LvPUPI_Data.Length/2) + LvPUPI_Data;

                    
                    // The mask content mirrors the data entry byte for byte: the length-mask byte
                    // sits over the inner length byte, and the value mask follows over the PUPI
                    // bytes.
                    string LvPUPI_Mandatory_Mask = LvPUPI_LengthMask + m_MandatoryMask_LV_PUPI_Value_Mask;

                    string LvPUPI_Mandatory_Mask_Length = string.Empty;

                    // BER-TLV length: up to 254 hex characters (127 bytes) fits in a single length
                    // byte. From 255 to 510 characters (128 to 255 bytes) the 81 prefix is added,
                    // and above 510 the 82 prefix. For example, 300 characters gives prefix 81 and
                    // a count of 150.
                    if (LvPUPI_Mandatory_Mask.Length > 254 && LvPUPI_Mandatory_Mask.Length <= 510)
                    {
                        LvPUPI_Mandatory_Mask_Length = LvPUPI_Mandatory_Mask_Length + "81";
                    }
                    else if (LvPUPI_Mandatory_Mask.Length > 510)
                    {
                        LvPUPI_Mandatory_Mask_Length = LvPUPI_Mandatory_Mask_Length + "82";
                    }

                    // Tag 80 mask entry: tag, optional long-form prefix, mask byte count, then the
                    // mask.
                    ProtocolParameter_Default_Higher_Layer_Response = "80" +
                                                                 LvPUPI_Mandatory_Mask_Length +
                                                                 HexStringConverter.DecimalToHexString(LvPUPI_Mandatory_Mask.Length / 2) +
                                                                 LvPUPI_Mandatory_Mask;
                }
            }

            //81
            string ProtocolParameter_AFI = string.Empty;

            string ProtocolParameter_Default_AFI = string.Empty;

            // Tag 81 holds exactly one byte, so its length 01 is fixed and both inputs must be two
            // hex characters. Otherwise neither template gets tag 81. For example, AFI 01 with
            // mask FF gives 810101 here and 8101FF in the mask.
            if (!string.IsNullOrEmpty(m_ApplicationFamilyIdentifier) && m_ApplicationFamilyIdentifier.Length == 2 && !string.IsNullOrEmpty(m_Mandatory_Bits_Mask_AFI) && m_Mandatory_Bits_Mask_AFI.Length == 2)
            {
                ProtocolParameter_AFI = "8101" + m_ApplicationFamilyIdentifier;

                ProtocolParameter_Default_AFI = "8101" + m_Mandatory_Bits_Mask_AFI;
            }

            //82
            string ProtocolParameter_ATQB = string.Empty;

            string ProtocolParameter_Default_ATQB = string.Empty;

            // The coding and its mask each get their own byte count, and no long-form prefix is
            // added for tag 82.
            if (!string.IsNullOrEmpty(m_ATQB_Coding) && m_ATQB_Coding.Length % 2 == 0
                && !string.IsNullOrEmpty(m_Mandatory_Bits_Mask_ATQB) && m_Mandatory_Bits_Mask_ATQB.Length % 2 == 0)
            {
                ProtocolParameter_ATQB = "82" + HexStringConverter.DecimalToHexString(m_ATQB_Coding.Length / 2) + m_ATQB_Coding;

                ProtocolParameter_Default_ATQB = "82" + HexStringConverter.DecimalToHexString(m_Mandatory_Bits_Mask_ATQB.Length / 2) + m_Mandatory_Bits_Mask_ATQB;
            }

           
            //83
            string ProtocolParameter_Higher_Layer_Response = string.Empty;

            string ProtocolParameter_Default_Mandatory_Higher_Layer_Response = string.Empty;

            // Tag 83 requires an even-length response, a length-mask choice other than None, and
            // an even-length value mask; otherwise neither template gets tag 83.
            if (!string.IsNullOrEmpty(m_HigherLayerResponse) &&
                m_HigherLayerResponse.Length % 2 == 0 &&
                m_Mandatory_Mask_LV_Higher_Layer_Response_Length_Mask != HigherLayerResponseLengthMask.None &&
                !string.IsNullOrEmpty(m_Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask) &&
                m_Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask.Length % 2 == 0)
            {
                string Mandatory_Mask_LengthMask = string.Empty;

                // Same 00 or FF selection as for the PUPI length mask; an unmatched enum value
                // leaves it empty.
                switch (m_Mandatory_Mask_LV_Higher_Layer_Response_Length_Mask)
                {
                    case HigherLayerResponseLengthMask.Application_Not_Care_HigherLayerResponse_Length:
                        Mandatory_Mask_LengthMask = "00";
                        break;
                    case HigherLayerResponseLengthMask.HigherLayerResponse_Not_Exceed:
                        Mandatory_Mask_LengthMask = "FF";
                        break;
                }

                // Inner LV of the response: its byte count followed by the response, mirroring the
                // PUPI layout.
                string Higher_Layer_Response_Data = HexStringConverter.DecimalToHexString(m_HigherLayerResponse.Length / 2) + m_HigherLayerResponse;

                string Mandatory_Mask_LayerResponse_Length = string.Empty;

                // The long-form prefix is chosen from the inner LV length, because that LV is the
                // whole tag 83 content.
                if (Higher_Layer_Response_Data.Length > 254 && Higher_Layer_Response_Data.Length <= 510)
                {
                    Mandatory_Mask_LayerResponse_Length = Mandatory_Mask_LayerResponse_Length + "81";
                }
                else if (Higher_Layer_Response_Data.Length > 510)
                {
                    Mandatory_Mask_LayerResponse_Length = Mandatory_Mask_LayerResponse_Length + "82";
                }

                ProtocolParameter_Higher_Layer_Response = "83" +
                                                          Mandatory_Mask_LayerResponse_Length +
                                                          HexStringConverter.DecimalToHexString(Higher_Layer_Response_Data.Length/2) +
                                                          Higher_Layer_Response_Data;

                string Mandatory_Mask_Higher_Layer_Response = Mandatory_Mask_LengthMask + m_Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask;

                // The prefix variable is reused, so it is reset here. Without the reset, an 81 or
                // 82 chosen for the data entry would carry into the mask entry.
                Mandatory_Mask_LayerResponse_Length = string.Empty;

                if (Mandatory_Mask_Higher_Layer_Response.Length > 254 && Mandatory_Mask_Higher_Layer_Response.Length <= 510)
                {
                    Mandatory_Mask_LayerResponse_Length = Mandatory_Mask_LayerResponse_Length + "81";
                }
                else if (Mandatory_Mask_Higher_Layer_Response.Length > 510)
                {
                    Mandatory_Mask_LayerResponse_Length = Mandatory_Mask_LayerResponse_Length + "82";
                }

                ProtocolParameter_Default_Mandatory_Higher_Layer_Response = "83" +
                                                                             Mandatory_Mask_LayerResponse_Length +
                                                                             HexStringConverter.DecimalToHexString(Mandatory_Mask_Higher_Layer_Response.Length/2) +
                                                                             Mandatory_Mask_Higher_Layer_Response;
            }

            //84
            string ProtocolParameter_Data_Rate_Max = string.Empty;

            string ProtocolParameter_Default_Mandatory_Bits_Max_Data_Rate = string.Empty;

            // Tag 84 needs an even-length data rate and all three byte choices; if any choice is
            // None, neither template gets tag 84.
            if (!string.IsNullOrEmpty(m_MaximumDataRate_Type_B) && m_MaximumDataRate_Type_B.Length % 2 == 0 && m_Byte1_Type_B != Type_Byte1.None && m_Byte2_Type_B != Type_Byte2.None && m_Byte3_Type_B != Type_Byte3.None)
            {
                // The data entry's length follows the data rate's actual byte count.
                ProtocolParameter_Data_Rate_Max = "84" + HexStringConverter.DecimalToHexString(m_MaximumDataRate_Type_B.Length / 2) + m_MaximumDataRate_Type_B;

                // The mask length is fixed at three bytes, one per byte choice, whatever the data
                // rate length. Validation asks for 6 characters, so the two lengths agree on valid
                // input. For example, not-influent, not-exceed, not-exceed yields 840300FFFF.
                ProtocolParameter_Default_Mandatory_Bits_Max_Data_Rate = "8403";

                switch (Byte1_Type_B)
                {
                    case Type_Byte1.PCD_PICC_Not_Influent:
                        ProtocolParameter_Default_Mandatory_Bits_Max_Data_Rate = ProtocolParameter_Default_Mandatory_Bits_Max_Data_Rate + "00";
                        break;

                    case Type_Byte1.PCD_PICC_Not_Exceed:
                        ProtocolParameter_Default_Mandatory_Bits_Max_Data_Rate = ProtocolParameter_Default_Mandatory_Bits_Max_Data_Rate + "FF";
                        break;
                }

                switch (Byte2_Type_B)
                {
                    case Type_Byte2.PCD_PICC_Not_Influent:
                        ProtocolParameter_Default_Mandatory_Bits_Max_Data_Rate = ProtocolParameter_Default_Mandatory_Bits_Max_Data_Rate + "00";
                        break;

                    case Type_Byte2.PCD_PICC_Not_Exceed:
                        ProtocolParameter_Default_Mandatory_Bits_Max_Data_Rate = ProtocolParameter_Default_Mandatory_Bits_Max_Data_Rate + "FF";
                        break;
                }

                switch (Byte3_Type_B)
                {
                    case Type_Byte3.PCD_PICC_Not_Influent:
                        ProtocolParameter_Default_Mandatory_Bits_Max_Data_Rate = ProtocolParameter_Default_Mandatory_Bits_Max_Data_Rate + "00";
                        break;

                    case Type_Byte3.PCD_PICC_Not_Exceed:
                        ProtocolParameter_Default_Mandatory_Bits_Max_Data_Rate = ProtocolParameter_Default_Mandatory_Bits_Max_Data_Rate + "FF";
                        break;
                }

            }

            // Data entries in tag order 80 to 84, the same order as the mask entries below, so
            // each entry lines up with its mask.
            string Protocol_Parameter_A0 = ProtocolParameter_Default_LV_PUPI +
                                           ProtocolParameter_AFI +
                                           ProtocolParameter_ATQB +
                                           ProtocolParameter_Higher_Layer_Response +
                                           ProtocolParameter_Data_Rate_Max;

            string Protocol_Parameter_Type_B = string.Empty;

            // An empty template is not wrapped here; the tag 87 step substitutes A000 when the
            // other template has content.
            if (!string.IsNullOrEmpty(Protocol_Parameter_A0))
            {
                string A0_Length = string.Empty;

                if (Protocol_Parameter_A0.Length > 254 && Protocol_Parameter_A0.Length <= 510)
                {
                    A0_Length = A0_Length + "81";
                }
                else if (Protocol_Parameter_A0.Length > 510)
                {
                    A0_Length = A0_Length + "82";
                }

                // For example, with only AFI 01 and mask FF the content is 810101, 6 characters,
                // so the converter receives 3 and no prefix is added.
                Protocol_Parameter_Type_B = "A0" +
                                            A0_Length +
                                            HexStringConverter.DecimalToHexString(Protocol_Parameter_A0.Length / 2) +
                                            Protocol_Parameter_A0;
            }

            // Mask entries in the same 80 to 84 order as the data template.
            string Protocol_Parameter_A1 = ProtocolParameter_Default_Higher_Layer_Response +
                                            ProtocolParameter_Default_AFI +
                                            ProtocolParameter_Default_ATQB +
                                            ProtocolParameter_Default_Mandatory_Higher_Layer_Response +
                                            ProtocolParameter_Default_Mandatory_Bits_Max_Data_Rate;

            string Protocol_Parameter_Mandatory_Mask_Type_B = string.Empty;

            if (!string.IsNullOrEmpty(Protocol_Parameter_A1))
            {
                string A1_Length = string.Empty;

                if (Protocol_Parameter_A1.Length > 254 && Protocol_Parameter_A1.Length <= 510)
                {
                    A1_Length = A1_Length + "81";
                }
                else if (Protocol_Parameter_A1.Length > 510)
                {
                    A1_Length = A1_Length + "82";
                }

                Protocol_Parameter_Mandatory_Mask_Type_B = "A1" +
                                                          A1_Length +
                                                          HexStringConverter.DecimalToHexString(Protocol_Parameter_A1.Length / 2) +
                                                          Protocol_Parameter_A1;
            }

            string Protocol_Parameter_87 = string.Empty;

            // Tag 87 is built only if at least one template has content. Otherwise
            // ProtocolParameterTypeB becomes empty while the A0, A1 and mask display fields keep
            // their earlier values.
            if (!string.IsNullOrEmpty(Protocol_Parameter_Type_B + Protocol_Parameter_Mandatory_Mask_Type_B))
            {
                // A missing template is written as an empty one (tag plus zero length) so that tag
                // 87 always holds both A0 and A1. Both cannot be empty here, which is why an
                // else-if suffices.
                if (string.IsNullOrEmpty(Protocol_Parameter_Type_B))
                {
                    Protocol_Parameter_Type_B = "A000";
                }
                else if (string.IsNullOrEmpty(Protocol_Parameter_Mandatory_Mask_Type_B))
                {
                    Protocol_Parameter_Mandatory_Mask_Type_B = "A100";
                }

                // These setters only raise notifications, so assigning them inside the calculation
                // does not start another one.
                ProtocolParameterDataTypeB = Protocol_Parameter_Type_B;

                ProtocolParameterMandatoryMask_Type_B = Protocol_Parameter_Mandatory_Mask_Type_B;

                // Display field joining the tag 80, 81 and 82 mask entries; the tag 83 and 84
                // masks go to their own fields.
                MandatoryMask_LV_PUPI = ProtocolParameter_Default_Higher_Layer_Response +
                                        ProtocolParameter_Default_AFI +
                                        ProtocolParameter_Default_ATQB;

                Mandatory_Mask_LV_Higher_Layer_Response = ProtocolParameter_Default_Mandatory_Higher_Layer_Response;

                Mandatory_Bits_Mask_Data_Rate_Max = ProtocolParameter_Default_Mandatory_Bits_Max_Data_Rate;

                string TP_87_Length = string.Empty;

                
                // The same long-form length rule, applied to the combined length of A0 plus A1.
                if ((Protocol_Parameter_Type_B+Protocol_Parameter_Mandatory_Mask_Type_B).Length > 254 && (Protocol_Parameter_Type_B + Protocol_Parameter_Mandatory_Mask_Type_B).Length <= 510)
                {
                    TP_87_Length = TP_87_Length + "81";
                }
                else if ((Protocol_Parameter_Type_B + Protocol_Parameter_Mandatory_Mask_Type_B).Length > 510)
                {
                    TP_87_Length = TP_87_Length + "82";
                }

                // For example, if the converter yields two digits, an A0 string A003810101 and an
                // A1 string A1038101FF are 10 characters each, so the converter here receives 10.
                Protocol_Parameter_87 = "87" +
                                        TP_87_Length +
                                        HexStringConverter.DecimalToHexString((Protocol_Parameter_Type_B+Protocol_Parameter_Mandatory_Mask_Type_B).Length/2) +
                                        Protocol_Parameter_Type_B+
                                        Protocol_Parameter_Mandatory_Mask_Type_B;


            }

            // Runs on every calculation, so the applet view model receives either the current tag
            // 87 string or an empty one.
            ProtocolParameterTypeB = Protocol_Parameter_87;
        }
        #endregion

        #region "IDataErrorInfo Members"
        /// <summary>
        /// Method to get the validation error of a property
        /// </summary>
        /// <param name="propertyName">Property Name</param>
        /// <returns>return error string</returns>
        protected override string GetValidationError(string propertyName)
        {
            // An empty string means no error. Each case reads related backing fields so that
            // cross-field rules apply, and property names not listed return empty.
            string error = string.Empty;

            switch (propertyName)
            {
                case "Pseudo_Unique_PICC_Identifier":

                    // The PUPI is required only when the box is checked and an 8-character value
                    // mask exists. Any non-empty PUPI must be exactly 8 characters, even with the
                    // box unchecked.
                    if (m_Is_Pseudo_Unique_PICC_Identifier_Enabled &&
                        !string.IsNullOrEmpty(m_MandatoryMask_LV_PUPI_Value_Mask) &&
                        m_MandatoryMask_LV_PUPI_Value_Mask.Length == 8 &&
                        string.IsNullOrEmpty(m_Pseudo_Unique_PICC_Identifier))
                    {
                        error = "Pseudo Unique PICC Identifier (PUPI) - 80 is required";
                    }
                    else if (!string.IsNullOrEmpty(m_Pseudo_Unique_PICC_Identifier) && m_Pseudo_Unique_PICC_Identifier.Length != 8)
                    {
                        error = "Pseudo Unique PICC Identifier (PUPI) - 80 should be 0 or 4 bytes";
                    }

                    break;

                case "ApplicationFamilyIdentifier":

                    // The AFI is required once its mask has even length. Only evenness is checked
                    // here, while the calculation further needs exactly two characters.
                    if (!string.IsNullOrEmpty(m_Mandatory_Bits_Mask_AFI)
                        && m_Mandatory_Bits_Mask_AFI.Length % 2 == 0
                        && string.IsNullOrEmpty(m_ApplicationFamilyIdentifier))
                    {
                        error = "Application Family Identifier (AFI) - 81 is required";
                    }
                    else if (!string.IsNullOrEmpty(m_ApplicationFamilyIdentifier) && m_ApplicationFamilyIdentifier.Length % 2 != 0)
                    {
                        error = "Application Family Identifier (AFI) - 81 should be in byte format";
                    }

                    break;

                case "ATQB_Coding":

                    // Mirrors the mask rule: a 4-byte mask makes the coding required, and any
                    // non-empty coding must be exactly 8 characters.
                    if (!string.IsNullOrEmpty(m_Mandatory_Bits_Mask_ATQB)
                        && m_Mandatory_Bits_Mask_ATQB.Length == 8
                        && string.IsNullOrEmpty(m_ATQB_Coding))
                    {
                        error = "Coding of the ATQB (ATQB) - 82 is required";
                    }
                    else if (!string.IsNullOrEmpty(m_ATQB_Coding) && m_ATQB_Coding.Length != 8)
                    {
                        error = "Coding of the ATQB (ATQB) - 82 must be of 4 bytes";
                    }

                    break;
                
                case "HigherLayerResponse":

                    // Three rules in priority order: required when a length mask is chosen,
                    // required when an even-length value mask exists, then byte format.
                    if (m_Mandatory_Mask_LV_Higher_Layer_Response_Length_Mask != HigherLayerResponseLengthMask.None &&
                        string.IsNullOrEmpty(m_HigherLayerResponse))
                    {
                        error = "Higher Layer Response - 83 is required";
                    }
                    else if (!string.IsNullOrEmpty(m_Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask) &&
                             m_Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask.Length % 2 == 0 &&
                             string.IsNullOrEmpty(m_HigherLayerResponse))
                    {
                        error = "Higher Layer Response - 83 is required";
                    }
                    else if (!string.IsNullOrEmpty(m_HigherLayerResponse) && m_HigherLayerResponse.Length % 2 != 0)
                    {
                        error = "Higher Layer Response - 83 should be in byte format";
                    }

                    break;

                case "MaximumDataRate_Type_B":

                    // Choosing any of the three bytes makes the data rate required.
                    if (m_Byte1_Type_B != Type_Byte1.None ||
                        m_Byte2_Type_B != Type_Byte2.None ||
                        m_Byte3_Type_B != Type_Byte3.None)
                    {
                        if (string.IsNullOrEmpty(m_MaximumDataRate_Type_B))
                        {
                            error = "Maximum Data Rate for Type B is required";
                        }
                    }

                    // This check runs separately and would replace the earlier message, but both
                    // cannot apply at once because 'required' needs an empty string.
                    if (!string.IsNullOrEmpty(m_MaximumDataRate_Type_B) && m_MaximumDataRate_Type_B.Length != 6)
                    {
                        error = "Maximum Data Rate for Type B must be of 3 bytes";
                    }

                    break;

                case "MandatoryMask_LV_PUPI_Length_Mask":

                    // The length mask is required when the box is checked, the mask is None, and
                    // either the value mask or the PUPI holds 8 characters.
                    if (m_Is_Pseudo_Unique_PICC_Identifier_Enabled &&
                        m_MandatoryMask_LV_PUPI_Length_Mask == LV_PUPI_Length_Mask.None &&
                        ((!string.IsNullOrEmpty(m_MandatoryMask_LV_PUPI_Value_Mask) && m_MandatoryMask_LV_PUPI_Value_Mask.Length == 8 ) ||
                        (!string.IsNullOrEmpty(m_Pseudo_Unique_PICC_Identifier) && m_Pseudo_Unique_PICC_Identifier.Length == 8 )))
                    {
                        error = "Mandatory Mask of LV PUPI - Length Mask is required";
                    }

                    break;

                case "MandatoryMask_LV_PUPI_Value_Mask":

                    // The value mask is required when a length mask is chosen, or when the box is
                    // checked and an 8-character PUPI exists.
                    if (m_MandatoryMask_LV_PUPI_Length_Mask != LV_PUPI_Length_Mask.None &&
                        string.IsNullOrEmpty(m_MandatoryMask_LV_PUPI_Value_Mask))
                    {
                        error = "Mandatory Mask of LV PUPI - Value Mask is required";
                    }
                    else if (m_Is_Pseudo_Unique_PICC_Identifier_Enabled &&
                        !string.IsNullOrEmpty(m_Pseudo_Unique_PICC_Identifier) &&
                        m_Pseudo_Unique_PICC_Identifier.Length == 8 &&
                        string.IsNullOrEmpty(m_MandatoryMask_LV_PUPI_Value_Mask))
                    {
                        error = "Mandatory Mask of LV PUPI - Value Mask is required";
                    }

                    // A wrong length replaces any earlier message, although the earlier messages
                    // need an empty mask, so they never overlap.
                    if (!string.IsNullOrEmpty(m_MandatoryMask_LV_PUPI_Value_Mask) && m_MandatoryMask_LV_PUPI_Value_Mask.Length != 8)
                    {
                        error = "Mandatory Mask of LV PUPI - Value Mask should be 0 or 4 bytes";
                    }

                    break;

                case "Mandatory_Bits_Mask_AFI":

                    // The mask is required once an even-length AFI exists; only byte format is
                    // checked, not the two-character length the calculation needs.
                    if (!string.IsNullOrEmpty(m_ApplicationFamilyIdentifier) && m_ApplicationFamilyIdentifier.Length % 2 == 0 && string.IsNullOrEmpty(m_Mandatory_Bits_Mask_AFI))
                    {
                        error = "Mask for Mandatory bits within AFI - 81 is required";
                    }
                    else if (!string.IsNullOrEmpty(m_Mandatory_Bits_Mask_AFI) && m_Mandatory_Bits_Mask_AFI.Length % 2 != 0)
                    {
                        error = "Mask for Mandatory bits within AFI - 81 should be in byte format";
                    }

                    break;

                case "Mandatory_Bits_Mask_ATQB":

                    // A valid 8-character ATQB coding makes its mask required, and any non-empty
                    // mask must also be 8 characters.
                    if (!string.IsNullOrEmpty(m_ATQB_Coding) && m_ATQB_Coding.Length == 8 && string.IsNullOrEmpty(m_Mandatory_Bits_Mask_ATQB))
                    {
                        error = "Mask for Mandatory bits within ATQB - 82 is required";
                    }
                    else if (!string.IsNullOrEmpty(m_Mandatory_Bits_Mask_ATQB) && m_Mandatory_Bits_Mask_ATQB.Length != 8)
                    {
                        error = "Mask for Mandatory bits within ATQB - 82 must be of 4 bytes";
                    }

                    break;

                
                case "Mandatory_Mask_LV_Higher_Layer_Response_Length_Mask":

                    // The length mask is required when it is None but an even-length value mask or
                    // response is present.
                    if (m_Mandatory_Mask_LV_Higher_Layer_Response_Length_Mask == HigherLayerResponseLengthMask.None &&
                        ((!string.IsNullOrEmpty(m_Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask) && m_Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask.Length % 2 == 0 ) ||
                        (!string.IsNullOrEmpty(m_HigherLayerResponse) && m_HigherLayerResponse.Length % 2 == 0 )))
                    {
                        error = "Mandatory Mask of Higher Layer Response - Length Mask is required";
                    }

                    break;

                case "Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask":

                    // The value mask is required when a length mask is chosen or an even-length
                    // response exists.
                    if (m_Mandatory_Mask_LV_Higher_Layer_Response_Length_Mask != HigherLayerResponseLengthMask.None &&
                        string.IsNullOrEmpty(m_Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask))
                    {
                        error = "Mandatory Mask of Higher Layer Response - Value Mask is required";
                    }
                    else if (!string.IsNullOrEmpty(m_HigherLayerResponse) &&
                             m_HigherLayerResponse.Length % 2 == 0 &&
                             string.IsNullOrEmpty(m_Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask))
                    {
                        error = "Mandatory Mask of Higher Layer Response - Value Mask is required";
                    }

                    // The byte-format check comes last and would override the 'required' messages,
                    // though those need an empty value.
                    if (!string.IsNullOrEmpty(m_Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask) && m_Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask.Length % 2 != 0)
                    {
                        error = "Mandatory Mask of Higher Layer Response - Value Mask should be in byte format";
                    }

                    break;

                case "Byte1_Type_B":

                    // A byte choice is required when either other byte is chosen or the data rate
                    // holds 6 characters; Byte2 and Byte3 follow the same pattern.
                    if (m_Byte1_Type_B == Type_Byte1.None &&
                        (m_Byte2_Type_B != Type_Byte2.None ||
                        m_Byte3_Type_B != Type_Byte3.None ||
                        (!string.IsNullOrEmpty(m_MaximumDataRate_Type_B) &&
                        m_MaximumDataRate_Type_B.Length == 6)))
                    {
                        error = "Byte 1 for Type B is required";
                    }

                    break;

                case "Byte2_Type_B":

                    // Same rule as Byte1 with the roles swapped.
                    if (m_Byte2_Type_B == Type_Byte2.None &&
                        (m_Byte1_Type_B != Type_Byte1.None ||
                        m_Byte3_Type_B != Type_Byte3.None ||
                        (!string.IsNullOrEmpty(m_MaximumDataRate_Type_B) &&
                        m_MaximumDataRate_Type_B.Length == 6)))
                    {
                        error = "Byte 2 for Type B is required";
                    }

                    break;

                case "Byte3_Type_B":

                    // Same rule as Byte1 with the roles swapped.
                    if (m_Byte3_Type_B == Type_Byte3.None &&
                        (m_Byte1_Type_B != Type_Byte1.None ||
                        m_Byte2_Type_B != Type_Byte2.None ||
                        (!string.IsNullOrEmpty(m_MaximumDataRate_Type_B) &&
                        m_MaximumDataRate_Type_B.Length == 6)))
                    {
                        error = "Byte 3 for Type B is required";
                    }

                    break;
            }

            // Empty unless one of the cases above matched a rule.
            return error;


        }
        #endregion


    }
}
