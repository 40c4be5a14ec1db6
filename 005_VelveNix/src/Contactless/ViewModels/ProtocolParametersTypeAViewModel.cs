/*
 * Holds the editable Type A contactless protocol parameters and rebuilds from them the hex strings
 * sent to the shared LoaderAppletViewModel. The constructor copies every value from a
 * ContactlessItemProtocolParametersTypeA through the public setters. Most setters raise change
 * notices for themselves and for the fields paired with them, then call
 * CalculateProtocolParameterTypeA. That method builds a data block and a mask block from tagged
 * pieces, stores the blocks and the mask groupings back into output properties, and sets
 * ProtocolParameterTypeA, whose setter copies the result to AppletViewModel. GetValidationError
 * checks each value against its mask partner for presence and even hex length.
 */
using System;
using System.Windows.Controls;
using VelveNix.Common;
using VelveNix.Contactless.Models;
using VelveNix.Enums;
using VelveNix.ViewModel.Base;
using VelveNix.ViewModels;

namespace VelveNix.Contactless.ViewModels
{
    /// <summary>
    /// Each input setter recomputes the whole output from the backing fields, so the outputs always
    /// match the latest combination of inputs and never depend on the order of edits. The exception
    /// is the constructor, where computation runs while later fields still hold defaults.
    /// </summary>
    [Serializable]
    public class ProtocolParametersTypeAViewModel : BaseViewModel
    {
        #region Private Variables

        /// <summary>
        /// Final combined string: outer prefix, length, data block, then mask block. It is
        /// rewritten on every recalculation, and emptied when no piece is produced.
        /// </summary>
        private string m_ProtocolParameterTypeA;
        /// <summary>
        /// Data block starting with "A0", or the fixed "A000" when only mask pieces exist. It is
        /// written by CalculateProtocolParameterTypeA and keeps its previous value when nothing at
        /// all is produced.
        /// </summary>
        private string m_ProtocolParameterDataTypeA;
        private bool m_IsUniqueIdentifier_LV_Enabled;
        private string m_UniqueIdentifier_LV;
        private string m_PreformattedSelectAcknowledge;
        private string m_ATQA_Coding;
        private bool m_IsHistoricalBytes_Enabled;
        private string m_ATS_Historical_Byte_LV_Structure;
        private string m_FWI_SFGI;
        private Card_Identifier_Field_Support m_CardIdentifierFieldSupport;
        private string m_MaximumDataRate_Type_A;
        /// <summary>
        /// Mask block starting with "A1", or the fixed "A100" when only data pieces exist. It keeps
        /// its previous value when nothing is produced.
        /// </summary>
        private string m_ProtocolParameterMandatoryMask_Type_A;
        /// <summary>
        /// Output grouping of the UID, SAK and ATQA mask pieces. It is written by
        /// CalculateProtocolParameterTypeA and is not used as an input.
        /// </summary>
        private string m_MandatoryMask_LV_UID;
        private LV_UID_Length_Mask m_MandatoryMask_LV_UID_Length_Mask;
        private string m_MandatoryMask_LV_UID_Value_Mask;
        private string m_Mandatory_Bits_Mask_SAK;
        private string m_Mandatory_Bits_Mask_ATQA;
        /// <summary>
        /// Output grouping of the ATS historical bytes, FWI/SFGI and CID mask pieces. It is written
        /// by CalculateProtocolParameterTypeA.
        /// </summary>
        private string m_Mandatory_Mask_LV_ATS_Historical_Bytes;
        private LV_ATS_Length_Mask m_Mandatory_Mask_LV_ATS_Historical_Bytes_Length_Mask;
        private string m_Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask;
        private FWI_SFGI_Mask m_Mask_FWI_SFGI;
        private string m_Mandatory_Bits_Mask_CID_Support;
        /// <summary>
        /// The backing field is written directly by CalculateProtocolParameterTypeA with the Bytes
        /// 1 to 3 mask, so a value set through the property survives only while nothing is
        /// produced.
        /// </summary>
        private string m_Mandatory_Bits_Mask_Data_Rate_Max;
        private Type_Byte1 m_Byte1_Type_A;
        private Type_Byte2 m_Byte2_Type_A;
        private Type_Byte3 m_Byte3_Type_A;
        /// <summary>
        /// Receives every recalculated ProtocolParameterTypeA. It must be non-null before any
        /// setter that recalculates runs.
        /// </summary>
        private LoaderAppletViewModel m_AppletViewModel;

        #endregion

        #region Constructor

        /// <summary>
        /// The parameter must be non-null; it is dereferenced for every value. Fields load one at a
        /// time through the setters, so each recalculation along the way sees a partial state, and
        /// the last one (after Byte3_Type_A) sees everything.
        /// </summary>
        public ProtocolParametersTypeAViewModel(ContactlessItemProtocolParametersTypeA contactlessItemProtocolParametersTypeA, LoaderAppletViewModel loaderAppletViewModel)
        {
            // Must come first: the ProtocolParameterTypeA setter, and every recalculation through
            // it, writes into AppletViewModel and would throw on null.
            AppletViewModel = loaderAppletViewModel;
            // The loaded value is only provisional. The very next setter recalculates and replaces
            // it with a string built from the fields, so the model's stored combined string is not
            // kept.
            ProtocolParameterTypeA = contactlessItemProtocolParametersTypeA.ProtocolParameterTypeA;
            ProtocolParameterDataTypeA = contactlessItemProtocolParametersTypeA.ProtocolParameterDataTypeA;
            // If the model's flag is false, this setter clears the UID value and both UID masks.
            // The model's own values are still copied back in by the lines that follow.
            IsUniqueIdentifier_LV_Enabled = contactlessItemProtocolParametersTypeA.IsUniqueIdentifier_LV_Enabled;
            UniqueIdentifier_LV = contactlessItemProtocolParametersTypeA.UniqueIdentifier_LV;
            PreformattedSelectAcknowledge = contactlessItemProtocolParametersTypeA.PreformattedSelectAcknowledge;
            ATQA_Coding = contactlessItemProtocolParametersTypeA.ATQA_Coding;
            // Same as the UID flag: clearing on false happens first, then the model's
            // historical-byte values are loaded over the cleared ones.
            IsHistoricalBytes_Enabled = contactlessItemProtocolParametersTypeA.IsHistoricalBytes_Enabled;
            ATS_Historical_Byte_LV_Structure = contactlessItemProtocolParametersTypeA.ATS_Historical_Byte_LV_Structure;
            FWI_SFGI = contactlessItemProtocolParametersTypeA.FWI_SFGI;
            CardIdentifierFieldSupport = contactlessItemProtocolParametersTypeA.CardIdentifierFieldSupport;
            MaximumDataRate_Type_A = contactlessItemProtocolParametersTypeA.MaximumDataRate_Type_A;
            // Like the data block above, this and the two mask groupings that follow are
            // overwritten by recalculation whenever any piece is produced. They keep the model's
            // values only when every input is empty.
            ProtocolParameterMandatoryMask_Type_A = contactlessItemProtocolParametersTypeA.ProtocolParameterMandatoryMask_Type_A;
            MandatoryMask_LV_UID = contactlessItemProtocolParametersTypeA.MandatoryMask_LV_UID;
            MandatoryMask_LV_UID_Length_Mask = contactlessItemProtocolParametersTypeA.MandatoryMask_LV_UID_Length_Mask;
            MandatoryMask_LV_UID_Value_Mask = contactlessItemProtocolParametersTypeA.MandatoryMask_LV_UID_Value_Mask;
            Mandatory_Bits_Mask_SAK = contactlessItemProtocolParametersTypeA.Mandatory_Bits_Mask_SAK;
            Mandatory_Bits_Mask_ATQA = contactlessItemProtocolParametersTypeA.Mandatory_Bits_Mask_ATQA;
            Mandatory_Mask_LV_ATS_Historical_Bytes = contactlessItemProtocolParametersTypeA.Mandatory_Mask_LV_ATS_Historical_Bytes;
            Mandatory_Mask_LV_ATS_Historical_Bytes_Length_Mask = contactlessItemProtocolParametersTypeA.Mandatory_Mask_LV_ATS_Historical_Bytes_Length_Mask;
            Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask = contactlessItemProtocolParametersTypeA.Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask;
            Mask_FWI_SFGI = contactlessItemProtocolParametersTypeA.Mask_FWI_SFGI;
            Mandatory_Bits_Mask_CID_Support = contactlessItemProtocolParametersTypeA.Mandatory_Bits_Mask_CID_Support;
            // Overwritten with the Bytes 1 to 3 mask by any recalculation that produces output.
            // The Byte setters below run such recalculations.
            Mandatory_Bits_Mask_Data_Rate_Max = contactlessItemProtocolParametersTypeA.Mandatory_Bits_Mask_Data_Rate_Max;
            Byte1_Type_A = contactlessItemProtocolParametersTypeA.Byte1_Type_A;
            Byte2_Type_A = contactlessItemProtocolParametersTypeA.Byte2_Type_A;
            Byte3_Type_A = contactlessItemProtocolParametersTypeA.Byte3_Type_A;
        }

        #endregion

        #region Public Properties

        //This property should be in hexa only
        public string ProtocolParameterTypeA
        {
            get
            {
                return m_ProtocolParameterTypeA;
            }
            set
            {
                m_ProtocolParameterTypeA = value;
                OnPropertyChanged("ProtocolParameterTypeA");
                // Every change, including a change to an empty string, is forwarded to the shared
                // applet view model, which makes this the single path by which results leave this
                // class.
                AppletViewModel.ProtocolParameterTypeA = m_ProtocolParameterTypeA;
            }
        }

        //This property should be in hexa only
        public string ProtocolParameterDataTypeA
        {
            get
            {
                return m_ProtocolParameterDataTypeA;
            }
            set
            {
                m_ProtocolParameterDataTypeA = value;
                // No recalculation here: CalculateProtocolParameterTypeA writes this property
                // itself, and recalculating from the setter would re-enter it without end.
                OnPropertyChanged("ProtocolParameterDataTypeA");
            }
        }

        public bool IsUniqueIdentifier_LV_Enabled
        {
            get
            {
                return m_IsUniqueIdentifier_LV_Enabled;
            }
            set
            {
                // The flag is stored before clearing, so the recalculations triggered by the
                // clearing setters already see the new state.
                m_IsUniqueIdentifier_LV_Enabled = value;
                OnPropertyChanged("IsUniqueIdentifier_LV_Enabled");
                // Disabling empties the UID value and both masks through their setters, each of
                // which recalculates once. Re-enabling later therefore starts from the all-empty
                // state, which yields the fixed UID pair.
                if (!value)
                {
                    UniqueIdentifier_LV = string.Empty;
                    MandatoryMask_LV_UID_Length_Mask = LV_UID_Length_Mask.None;
                    MandatoryMask_LV_UID_Value_Mask = string.Empty;
                }
                // Runs on both enable and disable. Enabling with empty fields immediately adds the
                // fixed UID pair to the output.
                CalculateProtocolParameterTypeA();
            }
        }

        //This property should be in hexa only
        public string UniqueIdentifier_LV
        {
            get
            {
                return m_UniqueIdentifier_LV;
            }
            set
            {
                m_UniqueIdentifier_LV = value;
                OnPropertyChanged("UniqueIdentifier_LV");
                // The validation rules for both UID masks read this field, for example by
                // requiring a value mask once an even-length UID exists, so their change notices
                // are raised too.
                OnPropertyChanged("MandatoryMask_LV_UID_Length_Mask");
                OnPropertyChanged("MandatoryMask_LV_UID_Value_Mask");
                CalculateProtocolParameterTypeA();
            }
        }

        //This property should be in hexa only
        public string PreformattedSelectAcknowledge
        {
            get
            {
                return m_PreformattedSelectAcknowledge;
            }
            set
            {
                m_PreformattedSelectAcknowledge = value;
                OnPropertyChanged("PreformattedSelectAcknowledge");
                // The validation of the SAK mask depends on this value, so the mask is
                // re-announced.
                OnPropertyChanged("Mandatory_Bits_Mask_SAK");
                CalculateProtocolParameterTypeA();
            }
        }

        //This property should be in hexa only
        public string ATQA_Coding
        {
            get
            {
                return m_ATQA_Coding;
            }
            set
            {
                m_ATQA_Coding = value;
                OnPropertyChanged("ATQA_Coding");
                // The validation of the ATQA mask reads this value, so the mask is re-announced.
                OnPropertyChanged("Mandatory_Bits_Mask_ATQA");
                CalculateProtocolParameterTypeA();
            }
        }

        public bool IsHistoricalBytes_Enabled
        {
            get
            {
                return m_IsHistoricalBytes_Enabled;
            }
            set
            {
                // Disabling clears the ATS structure and both of its masks through their setters.
                // This mirrors IsUniqueIdentifier_LV_Enabled.
                m_IsHistoricalBytes_Enabled = value;
                OnPropertyChanged("IsHistoricalBytes_Enabled");
                if (!value)
                {
                    ATS_Historical_Byte_LV_Structure = string.Empty;
                    Mandatory_Mask_LV_ATS_Historical_Bytes_Length_Mask = LV_ATS_Length_Mask.None;
                    Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask = string.Empty;
                }
                CalculateProtocolParameterTypeA();
            }
        }

        //This property should be in hexa only
        public string ATS_Historical_Byte_LV_Structure
        {
            get
            {
                return m_ATS_Historical_Byte_LV_Structure;
            }
            set
            {
                m_ATS_Historical_Byte_LV_Structure = value;
                OnPropertyChanged("ATS_Historical_Byte_LV_Structure");
                // The validation of both ATS masks depends on this structure's presence and
                // length, so both are re-announced.
                OnPropertyChanged("Mandatory_Mask_LV_ATS_Historical_Bytes_Length_Mask");
                OnPropertyChanged("Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask");
                CalculateProtocolParameterTypeA();
            }
        }

        //This property should be in hexa only
        public string FWI_SFGI
        {
            get
            {
                return m_FWI_SFGI;
            }
            set
            {
                m_FWI_SFGI = value;
                OnPropertyChanged("FWI_SFGI");
                // The validation of the FWI/SFGI mask requires a mask once an even-length value
                // exists, so the mask is re-announced.
                OnPropertyChanged("Mask_FWI_SFGI");
                CalculateProtocolParameterTypeA();
            }
        }

        public Card_Identifier_Field_Support CardIdentifierFieldSupport
        {
            get
            {
                return m_CardIdentifierFieldSupport;
            }
            set
            {
                m_CardIdentifierFieldSupport = value;
                OnPropertyChanged("CardIdentifierFieldSupport");
                // The validation of the CID mask reads this choice, so the mask is re-announced.
                OnPropertyChanged("Mandatory_Bits_Mask_CID_Support");
                CalculateProtocolParameterTypeA();
            }
        }

        //This property should be in hexa only
        public string MaximumDataRate_Type_A
        {
            get
            {
                return m_MaximumDataRate_Type_A;
            }
            set
            {
                m_MaximumDataRate_Type_A = value;
                OnPropertyChanged("MaximumDataRate_Type_A");
                // Validation of this value lives only in GetValidationError, and no other
                // property's rule depends on it, so only its own change is raised.
                CalculateProtocolParameterTypeA();
            }
        }

        //This property should be in hexa only
        public string ProtocolParameterMandatoryMask_Type_A
        {
            get
            {
                return m_ProtocolParameterMandatoryMask_Type_A;
            }
            set
            {
                m_ProtocolParameterMandatoryMask_Type_A = value;
                // No recalculation, because CalculateProtocolParameterTypeA is the writer of this
                // property.
                OnPropertyChanged("ProtocolParameterMandatoryMask_Type_A");
            }
        }

        //This property should be in hexa only
        public string MandatoryMask_LV_UID
        {
            get
            {
                return m_MandatoryMask_LV_UID;
            }
            set
            {
                m_MandatoryMask_LV_UID = value;
                // Written by CalculateProtocolParameterTypeA, so it must not recalculate.
                OnPropertyChanged("MandatoryMask_LV_UID");
            }
        }

        public LV_UID_Length_Mask MandatoryMask_LV_UID_Length_Mask
        {
            get
            {
                return m_MandatoryMask_LV_UID_Length_Mask;
            }
            set
            {
                m_MandatoryMask_LV_UID_Length_Mask = value;
                OnPropertyChanged("MandatoryMask_LV_UID_Length_Mask");
                // The UID value and the value mask both have rules that depend on this choice, so
                // both are re-announced before recalculating.
                OnPropertyChanged("UniqueIdentifier_LV");
                OnPropertyChanged("MandatoryMask_LV_UID_Value_Mask");
                CalculateProtocolParameterTypeA();
            }
        }

        //This property should be in hexa only
        public string MandatoryMask_LV_UID_Value_Mask
        {
            get
            {
                return m_MandatoryMask_LV_UID_Value_Mask;
            }
            set
            {
                m_MandatoryMask_LV_UID_Value_Mask = value;
                OnPropertyChanged("MandatoryMask_LV_UID_Value_Mask");
                // The rules for the UID length mask and the UID value both read this mask, so both
                // are re-announced.
                OnPropertyChanged("MandatoryMask_LV_UID_Length_Mask");
                OnPropertyChanged("UniqueIdentifier_LV");
                CalculateProtocolParameterTypeA();
            }
        }

        //This property should be in hexa only
        public string Mandatory_Bits_Mask_SAK
        {
            get
            {
                return m_Mandatory_Bits_Mask_SAK;
            }
            set
            {
                m_Mandatory_Bits_Mask_SAK = value;
                OnPropertyChanged("Mandatory_Bits_Mask_SAK");
                // The SAK value's rule requires it whenever this mask is even-length, so it is
                // re-announced.
                OnPropertyChanged("PreformattedSelectAcknowledge");
                CalculateProtocolParameterTypeA();
            }
        }

        //This property should be in hexa only
        public string Mandatory_Bits_Mask_ATQA
        {
            get
            {
                return m_Mandatory_Bits_Mask_ATQA;
            }
            set
            {
                m_Mandatory_Bits_Mask_ATQA = value;
                OnPropertyChanged("Mandatory_Bits_Mask_ATQA");
                // Re-announces the ATQA value, whose rule depends on this mask being four
                // characters.
                OnPropertyChanged("ATQA_Coding");
                CalculateProtocolParameterTypeA();
            }
        }

        //This property should be in hexa only
        public string Mandatory_Mask_LV_ATS_Historical_Bytes
        {
            get
            {
                return m_Mandatory_Mask_LV_ATS_Historical_Bytes;
            }
            set
            {
                m_Mandatory_Mask_LV_ATS_Historical_Bytes = value;
                // Written by CalculateProtocolParameterTypeA, so, like the other outputs, it must
                // not recalculate.
                OnPropertyChanged("Mandatory_Mask_LV_ATS_Historical_Bytes");
            }
        }

        public LV_ATS_Length_Mask Mandatory_Mask_LV_ATS_Historical_Bytes_Length_Mask
        {
            get
            {
                return m_Mandatory_Mask_LV_ATS_Historical_Bytes_Length_Mask;
            }
            set
            {
                m_Mandatory_Mask_LV_ATS_Historical_Bytes_Length_Mask = value;
                // Both the ATS structure and the ATS value mask have rules that read this choice.
                OnPropertyChanged("Mandatory_Mask_LV_ATS_Historical_Bytes_Length_Mask");
                OnPropertyChanged("ATS_Historical_Byte_LV_Structure");
                OnPropertyChanged("Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask");
                CalculateProtocolParameterTypeA();
            }
        }

        public string Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask
        {
            get
            {
                return m_Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask;
            }
            set
            {
                m_Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask = value;
                // The ATS structure and the ATS length mask have rules that read this mask, so
                // both are re-announced.
                OnPropertyChanged("Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask");
                OnPropertyChanged("ATS_Historical_Byte_LV_Structure");
                OnPropertyChanged("Mandatory_Mask_LV_ATS_Historical_Bytes_Length_Mask");
                CalculateProtocolParameterTypeA();
            }
        }

        public FWI_SFGI_Mask Mask_FWI_SFGI
        {
            get
            {
                return m_Mask_FWI_SFGI;
            }
            set
            {
                m_Mask_FWI_SFGI = value;
                OnPropertyChanged("Mask_FWI_SFGI");
                // The FWI_SFGI value's rule requires it whenever a mask is chosen, so it is
                // re-announced.
                OnPropertyChanged("FWI_SFGI");
                CalculateProtocolParameterTypeA();
            }
        }

        public string Mandatory_Bits_Mask_CID_Support
        {
            get
            {
                return m_Mandatory_Bits_Mask_CID_Support;
            }
            set
            {
                m_Mandatory_Bits_Mask_CID_Support = value;
                OnPropertyChanged("Mandatory_Bits_Mask_CID_Support");
                // Re-announces the CID support choice, whose rule depends on this mask's length.
                OnPropertyChanged("CardIdentifierFieldSupport");
                CalculateProtocolParameterTypeA();
            }
        }

        public string Mandatory_Bits_Mask_Data_Rate_Max
        {
            get
            {
                return m_Mandatory_Bits_Mask_Data_Rate_Max;
            }
            set
            {
                m_Mandatory_Bits_Mask_Data_Rate_Max = value;
                // The recalculation below may replace what was just stored. When any piece is
                // produced, the field becomes the Bytes 1 to 3 mask, and a second change notice
                // follows from there.
                OnPropertyChanged("Mandatory_Bits_Mask_Data_Rate_Max");
                CalculateProtocolParameterTypeA();
            }
        }

        public Type_Byte1 Byte1_Type_A
        {
            get
            {
                return m_Byte1_Type_A;
            }
            set
            {
                m_Byte1_Type_A = value;
                // The three Byte rules require all or none to be set, so each Byte setter
                // re-announces the other two.
                OnPropertyChanged("Byte1_Type_A");
                OnPropertyChanged("Byte2_Type_A");
                OnPropertyChanged("Byte3_Type_A");
                CalculateProtocolParameterTypeA();
            }
        }

        public Type_Byte2 Byte2_Type_A
        {
            get
            {
                return m_Byte2_Type_A;
            }
            set
            {
                m_Byte2_Type_A = value;
                // Same all-or-none re-announcement as Byte1_Type_A.
                OnPropertyChanged("Byte2_Type_A");
                OnPropertyChanged("Byte1_Type_A");
                OnPropertyChanged("Byte3_Type_A");
                CalculateProtocolParameterTypeA();
            }
        }

        public Type_Byte3 Byte3_Type_A
        {
            get
            {
                return m_Byte3_Type_A;
            }
            set
            {
                m_Byte3_Type_A = value;
                // Same all-or-none re-announcement as Byte1_Type_A.
                OnPropertyChanged("Byte3_Type_A");
                OnPropertyChanged("Byte1_Type_A");
                OnPropertyChanged("Byte2_Type_A");
                CalculateProtocolParameterTypeA();
            }
        }

        public LoaderAppletViewModel AppletViewModel
        {
            get
            {
                return m_AppletViewModel;
            }
            set
            {
                // Only stores the reference; it triggers no recalculation. A replaced applet view
                // model sees a value only on the next input change.
                m_AppletViewModel = value;
                OnPropertyChanged("AppletViewModel");
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Rebuilds all outputs from the backing fields in seven sections. Each section either
        /// yields a data piece and a mask piece, or leaves both empty when its inputs are
        /// incomplete. The data pieces and the mask pieces are joined in a fixed order, wrapped
        /// with "A0"/"A1" plus a byte count, and the two blocks are joined under "86" and a second
        /// byte count. Lengths always come from HexStringConverter.DecimalToHexString applied to a
        /// character count halved, so odd-length strings lose their half byte in the count.
        /// </summary>
        private void CalculateProtocolParameterTypeA()
        {
            //Mandatory Mask LV UID
            string MandatoryMask_LV_UID_SequenceHexa = string.Empty;
            // UID section. Only two states emit anything: all three inputs empty gives the fixed
            // "800100" for both the data and the mask, and all three filled gives the built form.
            // A partial entry emits nothing, and GetValidationError reports the missing part.
            string MandatoryMask_LV_UID_MaskHexa = string.Empty;
            if (m_IsUniqueIdentifier_LV_Enabled)
            {
                if (string.IsNullOrEmpty(m_UniqueIdentifier_LV)
                    && m_MandatoryMask_LV_UID_Length_Mask == LV_UID_Length_Mask.None
                    && string.IsNullOrEmpty(m_MandatoryMask_LV_UID_Value_Mask))
                {
                    MandatoryMask_LV_UID_SequenceHexa = "800100";
                    MandatoryMask_LV_UID_MaskHexa = "800100";
                }
                else if (!string.IsNullOrEmpty(m_UniqueIdentifier_LV)
                    && MandatoryMask_LV_UID_Length_Mask != LV_UID_Length_Mask.None
                    && !string.IsNullOrEmpty(MandatoryMask_LV_UID_Value_Mask))
                {
                    // The None case cannot occur here, because the branch condition already
                    // excludes it. The chosen "00" or "FF" takes the mask position matching the
                    // UID's own length prefix in the data.
                    string LengthMask = string.Empty;
                    switch (m_MandatoryMask_LV_UID_Length_Mask)
                    {
                        case LV_UID_Length_Mask.None:
                            break;
                        case LV_UID_Length_Mask.Application_Not_Care_UID_Length:
                            LengthMask = "00";
                            break;
                        case LV_UID_Length_Mask.Application_Care_UID_Length:
                            LengthMask = "FF";
                            break;
                    }
                    // The UID is length-prefixed twice. For UID "04A1B2C3" (8 characters), the
                    // inner count passed is 4. The outer count passed at the next line is half the
                    // inner string's total length, prefix included. Odd-length UIDs are not
                    // rejected here; integer division drops the half byte.
                    string UniqueIdentifier_LV_LV = HexStringConverter.DecimalToHexString(m_UniqueIdentifier_LV.Length / 2) + m_UniqueIdentifier_LV;
                    MandatoryMask_LV_UID_SequenceHexa = "80" + HexStringConverter.DecimalToHexString(UniqueIdentifier_LV_LV.Length / 2) + UniqueIdentifier_LV_LV;
                    // The mask carries only one count: the outer one, over the length mask plus
                    // the value mask. The value mask's length is independent of the UID's length.
                    string MandatoryMask_LV_UID_LV = LengthMask + m_MandatoryMask_LV_UID_Value_Mask;
                    MandatoryMask_LV_UID_MaskHexa = "80" + HexStringConverter.DecimalToHexString(MandatoryMask_LV_UID_LV.Length / 2) + MandatoryMask_LV_UID_LV;
                }
            }

            //Preformatted Select Acknowledge (SAK) , Mask for mandatory bits within SAK
            string PreformattedSelectAcknowledge_SAK_SequenceHexa = string.Empty;
            string Mandatory_Bits_Mask_SAK_MaskHexa = string.Empty;
            // Both SAK strings must be exactly 2 hex characters. For SAK "20" and mask "FF", the
            // data piece is "810120" and the mask piece is "8101FF". Any other length drops both
            // pieces.
            if (!string.IsNullOrEmpty(m_PreformattedSelectAcknowledge) && m_PreformattedSelectAcknowledge.Length == 2
                && !string.IsNullOrEmpty(m_Mandatory_Bits_Mask_SAK) && m_Mandatory_Bits_Mask_SAK.Length == 2)
            {
                PreformattedSelectAcknowledge_SAK_SequenceHexa = "8101" + m_PreformattedSelectAcknowledge;
                Mandatory_Bits_Mask_SAK_MaskHexa = "8101" + m_Mandatory_Bits_Mask_SAK;
            }

            //Coding of the Answer To Request Type A (ATQA) , Mask for mandatory bits within ATQA
            string ATQA_SequenceHexa = string.Empty;
            string Mandatory_Bits_Mask_ATQA_MaskHexa = string.Empty;
            // Both ATQA strings may be 2 or 4 characters each, and the two lengths need not match.
            // For ATQA "0044", the count passed is 2. GetValidationError flags any non-empty ATQA
            // value or mask other than 4 characters.
            if (!string.IsNullOrEmpty(m_ATQA_Coding) && (m_ATQA_Coding.Length == 2 || m_ATQA_Coding.Length == 4))
            {
                if (!string.IsNullOrEmpty(m_Mandatory_Bits_Mask_ATQA) && (m_Mandatory_Bits_Mask_ATQA.Length == 2 || m_Mandatory_Bits_Mask_ATQA.Length == 4))
                {
                    ATQA_SequenceHexa = "82" + HexStringConverter.DecimalToHexString(m_ATQA_Coding.Length / 2) + m_ATQA_Coding;
                    Mandatory_Bits_Mask_ATQA_MaskHexa = "82" + HexStringConverter.DecimalToHexString(m_Mandatory_Bits_Mask_ATQA.Length / 2) + m_Mandatory_Bits_Mask_ATQA;
                }
            }

            //ATS Historical Bytes LV Structure
            string ATS_Historical_Byte_LV_Structure_SequenceHexa = string.Empty;
            string Mandatory_Mask_ATS_Historical_Bytes_LV_MaskHexa = string.Empty;
            // ATS section, identical in shape to the UID section. All empty gives the fixed
            // "830100" pair, all filled gives the doubly length-prefixed data and the singly
            // prefixed mask, and a partial entry gives nothing.
            if (m_IsHistoricalBytes_Enabled)
            {
                if (string.IsNullOrEmpty(m_ATS_Historical_Byte_LV_Structure)
                    && m_Mandatory_Mask_LV_ATS_Historical_Bytes_Length_Mask == LV_ATS_Length_Mask.None
                    && string.IsNullOrEmpty(m_Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask))
                {
                    ATS_Historical_Byte_LV_Structure_SequenceHexa = "830100";
                    Mandatory_Mask_ATS_Historical_Bytes_LV_MaskHexa = "830100";
                }
                else if (!string.IsNullOrEmpty(m_ATS_Historical_Byte_LV_Structure)
                    && m_Mandatory_Mask_LV_ATS_Historical_Bytes_Length_Mask != LV_ATS_Length_Mask.None
                    && !string.IsNullOrEmpty(m_Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask))
                {
                    string LengthMask = string.Empty;
                    switch (m_Mandatory_Mask_LV_ATS_Historical_Bytes_Length_Mask)
                    {
                        case LV_ATS_Length_Mask.None:
                            break;
                        case LV_ATS_Length_Mask.Application_Not_Care_ATS_Length:
                            LengthMask = "00";
                            break;
                        case LV_ATS_Length_Mask.Application_Care_ATS_Maximum:
                            LengthMask = "FF";
                            break;
                    }
                    // As with the UID, structure "AABB" passes count 2 into the inner prefix, and
                    // the outer count covers that prefix plus the data.
                    string ATS_Historical_Byte_LV_Structure_LV = HexStringConverter.DecimalToHexString(m_ATS_Historical_Byte_LV_Structure.Length / 2) + m_ATS_Historical_Byte_LV_Structure;
                    ATS_Historical_Byte_LV_Structure_SequenceHexa = "83" + HexStringConverter.DecimalToHexString(ATS_Historical_Byte_LV_Structure_LV.Length / 2) + ATS_Historical_Byte_LV_Structure_LV;
                    string Mandatory_Mask_ATS_Historical_Bytes_LV_LV = LengthMask + m_Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask;

                    Mandatory_Mask_ATS_Historical_Bytes_LV_MaskHexa = "83" + HexStringConverter.DecimalToHexString(Mandatory_Mask_ATS_Historical_Bytes_LV_LV.Length / 2) + Mandatory_Mask_ATS_Historical_Bytes_LV_LV;
                }
            }

            //Frame Waiting Time (FWI) and Start-up Frame Guard Time (SFGI), Mask for FWI , SFGI
            string FWI_SFGI_SequenceHexa = string.Empty;
            string Mask_FWI_SFGI_MaskHexa = string.Empty;
            // FWI/SFGI must be exactly 2 characters, and a mask choice other than None is
            // required. For value "70" with FWI_Not_Exceed_SFGI_Not_Influent, the data is "840170"
            // and the mask is "8401F0". The mask byte comes from the enum choice, not from any
            // typed string.
            if (!string.IsNullOrEmpty(m_FWI_SFGI) && m_FWI_SFGI.Length == 2 && m_Mask_FWI_SFGI != FWI_SFGI_Mask.None)
            {
                FWI_SFGI_SequenceHexa = "8401" + m_FWI_SFGI;
                Mask_FWI_SFGI_MaskHexa = "8401";

                switch (m_Mask_FWI_SFGI)
                {
                    case FWI_SFGI_Mask.FWI_SFGI_Not_Influent:
                        Mask_FWI_SFGI_MaskHexa += "00";
                        break;
                    case FWI_SFGI_Mask.FWI_Not_Exceed_SFGI_Not_Influent:
                        Mask_FWI_SFGI_MaskHexa += "F0";
                        break;
                    case FWI_SFGI_Mask.SFGI_Not_Exceed_FWI_Not_Influent:
                        Mask_FWI_SFGI_MaskHexa += "0F";
                        break;
                    case FWI_SFGI_Mask.FWI_SFGI_Not_Exceed:
                        Mask_FWI_SFGI_MaskHexa += "FF";
                        break;
                }
            }

            //Support of the Card Identifier Field (CID Support), Mask for Mandatory bits in CID Support
            string CID_Support_PPS_SequenceHexa = string.Empty;
            string CID_Support_Mask_MaskHexa = string.Empty;
            // The CID data byte comes from the enum choice, while the mask byte is the typed
            // 2-character string. For CID_Supported with mask "01", both pieces read "850101".
            if (m_CardIdentifierFieldSupport != Card_Identifier_Field_Support.None
                && !string.IsNullOrEmpty(m_Mandatory_Bits_Mask_CID_Support)
                && m_Mandatory_Bits_Mask_CID_Support.Length == 2)
            {
                switch (m_CardIdentifierFieldSupport)
                {
                    case Card_Identifier_Field_Support.CID_Supported:
                        CID_Support_PPS_SequenceHexa += "850101";
                        break;
                    case Card_Identifier_Field_Support.CID_Not_Supported:
                        CID_Support_PPS_SequenceHexa += "850100";
                        break;
                }
                CID_Support_Mask_MaskHexa = "8501" + m_Mandatory_Bits_Mask_CID_Support;
            }

            //Maximum Data Rate for Type A
            string PPS_Sequence_Maximum_Data_Rate_Type_A = string.Empty;
            // This piece goes only into the data block and has no mask counterpart here. Any even
            // length is accepted, though GetValidationError flags any non-empty value other than 6
            // characters.
            if (!string.IsNullOrEmpty(m_MaximumDataRate_Type_A) && m_MaximumDataRate_Type_A.Length % 2 == 0)
            {
                PPS_Sequence_Maximum_Data_Rate_Type_A = "86" +
                    HexStringConverter.DecimalToHexString(m_MaximumDataRate_Type_A.Length / 2) +
                    m_MaximumDataRate_Type_A;
            }

            //Bytes 1, 2 & 3 for Type A
            string Activation_protocol_parameters_Bytes1to3_Mask = string.Empty;
            // The mask-only counterpart to the data rate. It is emitted only when all three bytes
            // are chosen; for example, Not_Exceed, Not_Influent, Not_Exceed gives "8603FF00FF".
            if (Byte1_Type_A != Type_Byte1.None && Byte2_Type_A != Type_Byte2.None && Byte3_Type_A != Type_Byte3.None)
            {
                Activation_protocol_parameters_Bytes1to3_Mask = "8603";

                switch (Byte1_Type_A)
                {
                    case Type_Byte1.PCD_PICC_Not_Influent:
                        Activation_protocol_parameters_Bytes1to3_Mask += "00";
                        break;
                    case Type_Byte1.PCD_PICC_Not_Exceed:
                        Activation_protocol_parameters_Bytes1to3_Mask += "FF";
                        break;
                }

                switch (Byte2_Type_A)
                {
                    case Type_Byte2.PCD_PICC_Not_Influent:
                        Activation_protocol_parameters_Bytes1to3_Mask += "00";
                        break;
                    case Type_Byte2.PCD_PICC_Not_Exceed:
                        Activation_protocol_parameters_Bytes1to3_Mask += "FF";
                        break;

                }

                switch (Byte3_Type_A)
                {
                    case Type_Byte3.PCD_PICC_Not_Influent:
                        Activation_protocol_parameters_Bytes1to3_Mask += "00";
                        break;
                    case Type_Byte3.PCD_PICC_Not_Exceed:
                        Activation_protocol_parameters_Bytes1to3_Mask += "FF";
                        break;

                }
            }

            // The order of concatenation is fixed, and the data and mask blocks list their pieces
            // in parallel order. The data rate sits last in the data, and Bytes 1 to 3 sit last in
            // the mask.
            string PPS_Data_Sequence = MandatoryMask_LV_UID_SequenceHexa + PreformattedSelectAcknowledge_SAK_SequenceHexa + ATQA_SequenceHexa +
                        ATS_Historical_Byte_LV_Structure_SequenceHexa + FWI_SFGI_SequenceHexa + CID_Support_PPS_SequenceHexa + PPS_Sequence_Maximum_Data_Rate_Type_A;
            string PPS_Data = string.Empty;

            if (!string.IsNullOrEmpty(PPS_Data_Sequence))
            {
                // Wraps the joined data pieces with "A0" and the byte count of the joined data.
                // For a data sequence of only "810120" (6 characters), the count passed is 3.
                PPS_Data = "A0" + HexStringConverter.DecimalToHexString(PPS_Data_Sequence.Length / 2) + PPS_Data_Sequence;
            }

            string PPS_Mask_Sequence = MandatoryMask_LV_UID_MaskHexa + Mandatory_Bits_Mask_SAK_MaskHexa + Mandatory_Bits_Mask_ATQA_MaskHexa +
                    Mandatory_Mask_ATS_Historical_Bytes_LV_MaskHexa + Mask_FWI_SFGI_MaskHexa + CID_Support_Mask_MaskHexa + Activation_protocol_parameters_Bytes1to3_Mask;
            string PPS_Mask = string.Empty;

            if (!string.IsNullOrEmpty(PPS_Mask_Sequence))
            {
                // The mask block is wrapped the same way under "A1" with its own byte count.
                PPS_Mask = "A1" + HexStringConverter.DecimalToHexString(PPS_Mask_Sequence.Length / 2) + PPS_Mask_Sequence;
            }

            string ProtocolParameterTypeA = string.Empty;
            // When neither block exists, none of the outputs below is touched except the final
            // string, which becomes empty. The data block, the mask block and the three groupings
            // then keep their last values.
            if (!string.IsNullOrEmpty(PPS_Data + PPS_Mask))
            {
                // Only one block can be missing here. It is replaced by a fixed empty form, so the
                // combined string always holds both an "A0" block and an "A1" block.
                if (string.IsNullOrEmpty(PPS_Data))
                {
                    PPS_Data = "A000";
                }
                else if (string.IsNullOrEmpty(PPS_Mask))
                {
                    PPS_Mask = "A100";
                }
                // These setters raise notices but do not recalculate, so writing through them here
                // cannot loop back into this method.
                ProtocolParameterDataTypeA = PPS_Data;
                ProtocolParameterMandatoryMask_Type_A = PPS_Mask;
                MandatoryMask_LV_UID = MandatoryMask_LV_UID_MaskHexa + Mandatory_Bits_Mask_SAK_MaskHexa + Mandatory_Bits_Mask_ATQA_MaskHexa;
                Mandatory_Mask_LV_ATS_Historical_Bytes = Mandatory_Mask_ATS_Historical_Bytes_LV_MaskHexa + Mask_FWI_SFGI_MaskHexa + CID_Support_Mask_MaskHexa;
                // Written to the field, not through the property, because the property's setter
                // calls this method again and would recurse without end. The notice is therefore
                // raised by hand.
                m_Mandatory_Bits_Mask_Data_Rate_Max = Activation_protocol_parameters_Bytes1to3_Mask;
                OnPropertyChanged("Mandatory_Bits_Mask_Data_Rate_Max");
                // The outer count is half the character length of both blocks together. For blocks
                // "A0" + count + "810120" and "A1" + count + "8101FF", it counts every character
                // of both.
                ProtocolParameterTypeA = "86" + HexStringConverter.DecimalToHexString((PPS_Data + PPS_Mask).Length / 2) + PPS_Data + PPS_Mask;
            }

            // Always assigned, so the applet view model receives an empty string whenever no piece
            // was produced. The local variable shadows the property, so "this." is required to
            // reach the setter.
            this.ProtocolParameterTypeA = ProtocolParameterTypeA;
        }

        #endregion

        #region Overriden Members

        /// <summary>
        /// Returns the message for the named property, or an empty string when it is valid or not
        /// checked. Most cases pair a value with its mask: each side becomes "required" once the
        /// other holds a usable value. Later checks in a case overwrite earlier ones, but the
        /// "required" checks need an empty value and the format checks need a non-empty one, so at
        /// most one of them applies.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            string error = string.Empty;
            switch (propertyName)
            {
                case "UniqueIdentifier_LV":
                    {
                        // The UID is required if enabled and either a length mask is chosen or an
                        // even-length value mask exists. The second test runs only when the first
                        // fails, and both give the same message.
                        if (m_IsUniqueIdentifier_LV_Enabled
                            && m_MandatoryMask_LV_UID_Length_Mask != LV_UID_Length_Mask.None
                            && string.IsNullOrEmpty(m_UniqueIdentifier_LV))
                        {
                            error = "Unique Identifier LV (UID LV) is required";
                        }
                        else if (m_IsUniqueIdentifier_LV_Enabled
                            && !string.IsNullOrEmpty(m_MandatoryMask_LV_UID_Value_Mask)
                            && (m_MandatoryMask_LV_UID_Value_Mask.Length % 2 == 0)
                            && string.IsNullOrEmpty(m_UniqueIdentifier_LV))
                        {
                            error = "Unique Identifier LV (UID LV) is required";
                        }
                        // An odd number of hex characters is flagged as not a whole number of
                        // bytes. This check applies even when the UID flag is off.
                        if (!string.IsNullOrEmpty(m_UniqueIdentifier_LV) && m_UniqueIdentifier_LV.Length % 2 != 0)
                        {
                            error = "Unique Identifier LV (UID LV) should be in byte format";
                        }
                        break;
                    }
                case "PreformattedSelectAcknowledge":
                    {
                        // The SAK value is required once its mask is a non-empty, even-length
                        // string. Any even length counts here, although the calculation needs
                        // exactly 2 characters.
                        if (!string.IsNullOrEmpty(m_Mandatory_Bits_Mask_SAK)
                            && m_Mandatory_Bits_Mask_SAK.Length % 2 == 0
                            && string.IsNullOrEmpty(m_PreformattedSelectAcknowledge))
                        {
                            error = "Preformatted Select Acknowledge (SAK) is required";
                        }
                        if (!string.IsNullOrEmpty(m_PreformattedSelectAcknowledge) && m_PreformattedSelectAcknowledge.Length % 2 != 0)
                        {
                            error = "Preformatted Select Acknowledge (SAK) should be in byte format";
                        }
                        break;
                    }
                case "ATQA_Coding":
                    {
                        // The ATQA value is required only when its mask is exactly 4 characters.
                        // Any non-empty value of another length is rejected.
                        if (!string.IsNullOrEmpty(m_Mandatory_Bits_Mask_ATQA)
                            && m_Mandatory_Bits_Mask_ATQA.Length == 4
                            && string.IsNullOrEmpty(m_ATQA_Coding))
                        {
                            error = "Coding of the ATQA (ATQA) is required";
                        }
                        if (!string.IsNullOrEmpty(m_ATQA_Coding) && m_ATQA_Coding.Length != 4)
                        {
                            error = "Coding of the ATQA (ATQA) must be of 2 bytes";
                        }
                        break;
                    }
                case "ATS_Historical_Byte_LV_Structure":
                    {
                        // Mirrors the UID rule: the structure is required if historical bytes are
                        // enabled and either a length mask is chosen or an even-length value mask
                        // exists.
                        if (m_IsHistoricalBytes_Enabled
                            && m_Mandatory_Mask_LV_ATS_Historical_Bytes_Length_Mask != LV_ATS_Length_Mask.None
                            && string.IsNullOrEmpty(m_ATS_Historical_Byte_LV_Structure))
                        {
                            error = "ATS Historical Bytes LV Structure is required";
                        }
                        else if (m_IsHistoricalBytes_Enabled
                            && !string.IsNullOrEmpty(m_Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask)
                            && (m_Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask.Length % 2 == 0)
                            && string.IsNullOrEmpty(m_ATS_Historical_Byte_LV_Structure))
                        {
                            error = "ATS Historical Bytes LV Structure is required";
                        }
                        if (!string.IsNullOrEmpty(m_ATS_Historical_Byte_LV_Structure) && m_ATS_Historical_Byte_LV_Structure.Length % 2 != 0)
                        {
                            error = "ATS Historical Byte LV Structure should be in byte format";
                        }
                        break;
                    }
                case "FWI_SFGI":
                    {
                        // Any mask choice other than None makes the value required. Odd lengths
                        // are flagged separately below.
                        if (m_Mask_FWI_SFGI != FWI_SFGI_Mask.None
                            && string.IsNullOrEmpty(m_FWI_SFGI))
                        {
                            error = "Frame Waiting Time (FWI) and Start-up Frame Guard Time (SFGI) is required";
                        }
                        if (!string.IsNullOrEmpty(m_FWI_SFGI) && m_FWI_SFGI.Length % 2 != 0)
                        {
                            error = "Frame Waiting Time (FWI) and Start-up Frame Guard Time (SFGI) should be in byte format";
                        }
                        break;
                    }
                case "CardIdentifierFieldSupport":
                    {
                        // Raised on the support choice when it is None but an even-length CID mask
                        // is present. This is the reverse direction of the
                        // Mandatory_Bits_Mask_CID_Support rule.
                        if (m_CardIdentifierFieldSupport == Card_Identifier_Field_Support.None
                            && !string.IsNullOrEmpty(m_Mandatory_Bits_Mask_CID_Support)
                            && m_Mandatory_Bits_Mask_CID_Support.Length % 2 == 0)
                        {
                            error = "Support of the Card Identifier Field (CID Support) is required";
                        }
                        break;
                    }
                case "MaximumDataRate_Type_A":
                    {
                        // Only the exact length is checked, with 6 characters meaning 3 bytes. An
                        // empty value passes.
                        if (!string.IsNullOrEmpty(m_MaximumDataRate_Type_A) && m_MaximumDataRate_Type_A.Length != 6)
                        {
                            error = "Maximum Data Rate for Type A must be of 3 bytes";
                        }
                        break;
                    }
                case "MandatoryMask_LV_UID_Length_Mask":
                    {
                        // A length mask is required if the UID is enabled and either the value
                        // mask or the UID holds an even-length string. Odd-length entries are left
                        // to their own format checks.
                        if (m_IsUniqueIdentifier_LV_Enabled
                            && m_MandatoryMask_LV_UID_Length_Mask == LV_UID_Length_Mask.None
                            && ((!string.IsNullOrEmpty(m_MandatoryMask_LV_UID_Value_Mask) && m_MandatoryMask_LV_UID_Value_Mask.Length % 2 == 0)
                            || (!string.IsNullOrEmpty(m_UniqueIdentifier_LV) && m_UniqueIdentifier_LV.Length % 2 == 0)))
                        {
                            error = "Mandatory Mask LV UID - Length Mask is required";
                        }
                        break;
                    }
                case "MandatoryMask_LV_UID_Value_Mask":
                    {
                        // The value mask is required if the UID is enabled and either a length
                        // mask is chosen or an even-length UID exists. The format check below can
                        // replace neither message, since it needs a non-empty mask.
                        if (m_IsUniqueIdentifier_LV_Enabled
                            && m_MandatoryMask_LV_UID_Length_Mask != LV_UID_Length_Mask.None
                            && string.IsNullOrEmpty(m_MandatoryMask_LV_UID_Value_Mask))
                        {
                            error = "Mandatory Mask LV UID - Value Mask is required";
                        }
                        else if (m_IsUniqueIdentifier_LV_Enabled
                            && !string.IsNullOrEmpty(m_UniqueIdentifier_LV)
                            && m_UniqueIdentifier_LV.Length % 2 == 0
                            && string.IsNullOrEmpty(m_MandatoryMask_LV_UID_Value_Mask))
                        {
                            error = "Mandatory Mask LV UID - Value Mask is required";
                        }
                        if (!string.IsNullOrEmpty(m_MandatoryMask_LV_UID_Value_Mask) && m_MandatoryMask_LV_UID_Value_Mask.Length % 2 != 0)
                        {
                            error = "Mandatory Mask LV UID - Value Mask should be in byte format";
                        }
                        break;
                    }
                case "Mandatory_Bits_Mask_SAK":
                    {
                        // The mask is required once the SAK value is non-empty and even-length.
                        // Odd-length masks are flagged below.
                        if (!string.IsNullOrEmpty(m_PreformattedSelectAcknowledge)
                            && m_PreformattedSelectAcknowledge.Length % 2 == 0
                            && string.IsNullOrEmpty(m_Mandatory_Bits_Mask_SAK))
                        {
                            error = "Mask for Mandatory bits within SAK is required";
                        }
                        if (!string.IsNullOrEmpty(m_Mandatory_Bits_Mask_SAK) && m_Mandatory_Bits_Mask_SAK.Length % 2 != 0)
                        {
                            error = "Mask for Mandatory bits within SAK should be in byte format";
                        }
                        break;
                    }
                case "Mandatory_Bits_Mask_ATQA":
                    {
                        // The mask is required only when the ATQA value is exactly 4 characters.
                        // Any non-empty mask of another length is rejected.
                        if (!string.IsNullOrEmpty(m_ATQA_Coding)
                            && m_ATQA_Coding.Length == 4
                            && string.IsNullOrEmpty(m_Mandatory_Bits_Mask_ATQA))
                        {
                            error = "Mask for Mandatory bits within ATQA is required";
                        }
                        if (!string.IsNullOrEmpty(m_Mandatory_Bits_Mask_ATQA) && m_Mandatory_Bits_Mask_ATQA.Length != 4)
                        {
                            error = "Mask for Mandatory bits within ATQA must be of 2 bytes";
                        }
                        break;
                    }
                case "Mandatory_Mask_LV_ATS_Historical_Bytes_Length_Mask":
                    {
                        // Mirrors the UID length-mask rule for the ATS historical bytes.
                        if (m_IsHistoricalBytes_Enabled
                            && m_Mandatory_Mask_LV_ATS_Historical_Bytes_Length_Mask == LV_ATS_Length_Mask.None
                            && ((!string.IsNullOrEmpty(m_Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask) && m_Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask.Length % 2 == 0)
                            || (!string.IsNullOrEmpty(m_ATS_Historical_Byte_LV_Structure) && m_ATS_Historical_Byte_LV_Structure.Length % 2 == 0)))
                        {
                            error = "Mandatory Mask of LV ATS Historical Bytes - Length Mask is required";
                        }
                        break;
                    }
                case "Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask":
                    {
                        // Mirrors the UID value-mask rule, with the ATS structure in place of the
                        // UID.
                        if (m_IsHistoricalBytes_Enabled
                            && m_Mandatory_Mask_LV_ATS_Historical_Bytes_Length_Mask != LV_ATS_Length_Mask.None
                            && string.IsNullOrEmpty(m_Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask))
                        {
                            error = "Mandatory Mask of LV ATS Historical Bytes - Value Mask is required";
                        }
                        else if (m_IsHistoricalBytes_Enabled
                            && !string.IsNullOrEmpty(m_ATS_Historical_Byte_LV_Structure)
                            && m_ATS_Historical_Byte_LV_Structure.Length % 2 == 0
                            && string.IsNullOrEmpty(m_Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask))
                        {
                            error = "Mandatory Mask of LV ATS Historical Bytes - Value Mask is required";
                        }
                        if (!string.IsNullOrEmpty(m_Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask) && m_Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask.Length % 2 != 0)
                        {
                            error = "Mandatory Mask of LV ATS Historical Bytes - Value Mask should be in byte format";
                        }
                        break;
                    }
                case "Mask_FWI_SFGI":
                    {
                        // The mask is required once a non-empty, even-length FWI_SFGI value
                        // exists. Together with the FWI_SFGI rule, this makes the value and the
                        // mask required together.
                        if (m_Mask_FWI_SFGI == FWI_SFGI_Mask.None
                            && !string.IsNullOrEmpty(m_FWI_SFGI)
                            && m_FWI_SFGI.Length % 2 == 0)
                        {
                            error = "Mask for FWI, SFGI is required";
                        }
                        break;
                    }
                case "Mandatory_Bits_Mask_CID_Support":
                    {
                        // The mask is required whenever a support choice other than None is made.
                        if (m_CardIdentifierFieldSupport != Card_Identifier_Field_Support.None
                           && string.IsNullOrEmpty(m_Mandatory_Bits_Mask_CID_Support))
                        {
                            error = "Mask for Mandatory bits in CID Support is required";
                        }
                        if (!string.IsNullOrEmpty(m_Mandatory_Bits_Mask_CID_Support) && m_Mandatory_Bits_Mask_CID_Support.Length % 2 != 0)
                        {
                            error = "Mask for Mandatory bits in CID Support should be in byte format";
                        }
                        break;
                    }
                case "Byte1_Type_A":
                    {
                        // Each Byte is required when it is None while either of the other two is
                        // set, so only all-set or all-None passes. This matches the calculation,
                        // which emits the Bytes 1 to 3 mask only when all three are set.
                        if (m_Byte1_Type_A == Type_Byte1.None
                            && ((m_Byte2_Type_A != Type_Byte2.None) || (m_Byte3_Type_A != Type_Byte3.None)))
                        {
                            error = "Byte 1 for Type A is required";
                        }
                        break;
                    }
                case "Byte2_Type_A":
                    {
                        if (m_Byte2_Type_A == Type_Byte2.None
                            && ((m_Byte1_Type_A != Type_Byte1.None) || (m_Byte3_Type_A != Type_Byte3.None)))
                        {
                            error = "Byte 2 for Type A is required";
                        }
                        break;
                    }
                case "Byte3_Type_A":
                    {
                        // Same all-or-none rule as Byte1_Type_A and Byte2_Type_A, written as
                        // nested tests.
                        if (m_Byte3_Type_A == Type_Byte3.None)
                        {
                            if ((m_Byte1_Type_A != Type_Byte1.None) || (m_Byte2_Type_A != Type_Byte2.None))
                            {
                                error = "Byte 3 for Type A is required";
                            }
                        }
                        break;
                    }
            }
            // Unlisted property names fall through the switch and get the empty string.
            return error;
        }

        #endregion
    }
}
