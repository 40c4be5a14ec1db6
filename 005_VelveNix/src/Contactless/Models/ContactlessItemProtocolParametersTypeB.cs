/*
 * Stores the editable settings of one Type B protocol-parameter node, mirroring the Type A model
 * in structure. Each private field is exposed through a property. Each setter stores the value
 * unchanged and then calls OnPropertyChanged, so bound views update. No validation, masking or
 * linking between values happens here. A fixed Type and a Name with an empty-string fallback
 * identify the node in the tree.
 */
using System;



using System.Runtime.CompilerServices;

using VelveNix.Enums;

using VelveNix.Loader;

namespace VelveNix.Contactless.Models
{
    [Serializable]
    public class ContactlessItemProtocolParametersTypeB : LoaderBaseViewModel
    {
        /// <summary>
        /// This is the node caption. The Name getter replaces it only when it is exactly
        /// string.Empty; null is returned as null.
        /// </summary>
        private string m_Name = "Protocol Parameters for Type B";
        private bool m_IsNodeSelected;

        private string m_ProtocolParameterTypeB;
        private string m_ProtocolParameterDataTypeB;

        /// <summary>
        /// The PUPI enable flag does not gate Pseudo_Unique_PICC_Identifier inside this class.
        /// Turning the flag off keeps the identifier value, so callers have to combine the two
        /// themselves.
        /// </summary>
        private bool m_Is_Pseudo_Unique_PICC_Identifier_Enabled;
        private string m_Pseudo_Unique_PICC_Identifier;

        private string m_ApplicationFamilyIdentifier;

        /// <summary>
        /// Single strings such as the ATQB coding and the higher-layer response are stored as
        /// given; nothing checks their length or content.
        /// </summary>
        private string m_ATQB_Coding;

        private string m_HigherLayerResponse;

        private string m_MaximumDataRate_Type_B;

        private string m_ProtocolParameterMandatoryMask_Type_B;

        /// <summary>
        /// The PUPI mask is split into a raw string, a length-mask enum and a value-mask string.
        /// Each is assigned and notified separately, and nothing keeps them consistent.
        /// </summary>
        private string m_MandatoryMask_LV_PUPI;
        private LV_PUPI_Length_Mask m_MandatoryMask_LV_PUPI_Length_Mask;
        private string m_MandatoryMask_LV_PUPI_Value_Mask;

        private string m_Mandatory_Bits_Mask_AFI;
        private string m_Mandatory_Bits_Mask_ATQB;

        private string m_Mandatory_Mask_LV_Higher_Layer_Response;
        /// <summary>
        /// The higher-layer-response mask has the same three-part layout, with its own length enum,
        /// HigherLayerResponseLengthMask.
        /// </summary>
        private HigherLayerResponseLengthMask m_Mandatory_Mask_LV_Higher_Layer_Response_Length_Mask;
        private string m_Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask;

        private string m_Mandatory_Bits_Mask_Data_Rate_Max;

        /// <summary>
        /// These reuse the byte types from the Type A model, so a change to Type_Byte1, Type_Byte2
        /// or Type_Byte3 affects both classes.
        /// </summary>
        private Type_Byte1 m_Byte1_Type_B;

        private Type_Byte2 m_Byte2_Type_B;

        private Type_Byte3 m_Byte3_Type_B;

        /// <summary>
        /// Type is a constant getter with no backing field. It is not part of the serialized data
        /// and never raises a change notification.
        /// </summary>
        public ContactlessItemType Type
        {
            get
            {
                return ContactlessItemType.ProtocolParametersForTypeB;
            }
        }

        public string Name
        {
            get
            {
                // For example, setting Name to "" makes this return
                // ContactlessItemType.ContactlessProtocolParameters.ToString(), not the name of
                // ProtocolParametersForTypeB, which Type reports.
                return m_Name == string.Empty ? ContactlessItemType.ContactlessProtocolParameters.ToString() : m_Name;
            }
            set
            {
                m_Name = value;
                // The notification fires on every assignment, including one that repeats the
                // current value.
                OnPropertyChanged();
            }
        }

        public bool IsNodeSelected
        {
            get { return m_IsNodeSelected; }
            set
            {
                m_IsNodeSelected = value;
                OnPropertyChanged();
            }
        }

        public string ProtocolParameterTypeB
        {
            get { return m_ProtocolParameterTypeB; }
            set
            {
                m_ProtocolParameterTypeB = value;
                OnPropertyChanged();
            }
        }

        public string ProtocolParameterDataTypeB
        {
            get { return m_ProtocolParameterDataTypeB; }
            set
            {
                m_ProtocolParameterDataTypeB = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A bool field starts as false, so the PUPI flag is off until it is set.
        /// </summary>
        public bool Is_Pseudo_Unique_PICC_Identifier_Enabled
        {
            get { return m_Is_Pseudo_Unique_PICC_Identifier_Enabled; }
            set
            {
                m_Is_Pseudo_Unique_PICC_Identifier_Enabled = value;
                OnPropertyChanged();

            }
        }

        public string Pseudo_Unique_PICC_Identifier
        {
            get { return m_Pseudo_Unique_PICC_Identifier; }
            set
            {
                m_Pseudo_Unique_PICC_Identifier = value;
                OnPropertyChanged();
            }
        }

        public string ApplicationFamilyIdentifier
        {
            get { return m_ApplicationFamilyIdentifier; }
            set
            {
                m_ApplicationFamilyIdentifier = value;
                OnPropertyChanged();
            }
        }

        public string ATQB_Coding
        {
            get { return m_ATQB_Coding; }
            set
            {
                m_ATQB_Coding = value;
                OnPropertyChanged();
            }
        }

        public string HigherLayerResponse
        {
            get { return m_HigherLayerResponse; }
            set
            {
                m_HigherLayerResponse = value;
                OnPropertyChanged();
            }
        }

        public string MaximumDataRate_Type_B
        {
            get { return m_MaximumDataRate_Type_B; }
            set
            {
                m_MaximumDataRate_Type_B = value;
                OnPropertyChanged();
            }
        }

        public string ProtocolParameterMandatoryMask_Type_B
        {
            get { return m_ProtocolParameterMandatoryMask_Type_B; }
            set
            {
                m_ProtocolParameterMandatoryMask_Type_B = value;
                OnPropertyChanged();
            }
        }

        public string MandatoryMask_LV_PUPI
        {
            get { return m_MandatoryMask_LV_PUPI; }
            set
            {
                m_MandatoryMask_LV_PUPI = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// An enum-typed setter accepts any value of its type, including numbers with no named
        /// member.
        /// </summary>
        public LV_PUPI_Length_Mask MandatoryMask_LV_PUPI_Length_Mask
        {
            get { return m_MandatoryMask_LV_PUPI_Length_Mask; }
            set
            {
                m_MandatoryMask_LV_PUPI_Length_Mask = value;
                OnPropertyChanged();
            }
        }

        public string MandatoryMask_LV_PUPI_Value_Mask
        {
            get { return m_MandatoryMask_LV_PUPI_Value_Mask; }
            set
            {
                m_MandatoryMask_LV_PUPI_Value_Mask = value;
                OnPropertyChanged();
            }
        }

        public string Mandatory_Bits_Mask_AFI
        {
            get { return m_Mandatory_Bits_Mask_AFI; }
            set
            {
                m_Mandatory_Bits_Mask_AFI = value;
                OnPropertyChanged();
            }
        }

        public string Mandatory_Bits_Mask_ATQB
        {
            get { return m_Mandatory_Bits_Mask_ATQB; }
            set
            {
                m_Mandatory_Bits_Mask_ATQB = value;
                OnPropertyChanged();
            }
        }

        public string Mandatory_Mask_LV_Higher_Layer_Response
        {
            get { return m_Mandatory_Mask_LV_Higher_Layer_Response; }
            set
            {
                m_Mandatory_Mask_LV_Higher_Layer_Response = value;
                OnPropertyChanged();
            }
        }
        public HigherLayerResponseLengthMask Mandatory_Mask_LV_Higher_Layer_Response_Length_Mask
        {
            get { return m_Mandatory_Mask_LV_Higher_Layer_Response_Length_Mask; }
            set
            {
                m_Mandatory_Mask_LV_Higher_Layer_Response_Length_Mask = value;
                OnPropertyChanged();
            }
        }

        public string Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask
        {
            get { return m_Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask; }
            set
            {
                m_Mandatory_Mask_LV_Higher_Layer_Response_Value_Mask = value;
                OnPropertyChanged();
            }
        }

        public string Mandatory_Bits_Mask_Data_Rate_Max
        {
            get { return m_Mandatory_Bits_Mask_Data_Rate_Max; }
            set
            {
                m_Mandatory_Bits_Mask_Data_Rate_Max = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Replacing the byte object notifies only for Byte1_Type_B. If Type_Byte1 is a reference
        /// type, changes inside the object are not reported through this class.
        /// </summary>
        public Type_Byte1 Byte1_Type_B
        {
            get { return m_Byte1_Type_B; }
            set
            {
                m_Byte1_Type_B = value;
                OnPropertyChanged();
            }
        }

        public Type_Byte2 Byte2_Type_B
        {
            get { return m_Byte2_Type_B; }
            set
            {
                m_Byte2_Type_B = value;
                OnPropertyChanged();
            }
        }

        public Type_Byte3 Byte3_Type_B
        {
            get { return m_Byte3_Type_B; }
            set
            {
                m_Byte3_Type_B = value;
                OnPropertyChanged();
            }
        }
    }
}
