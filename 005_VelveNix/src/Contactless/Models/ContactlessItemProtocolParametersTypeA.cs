/*
 * Stores the editable settings of one Type A protocol-parameter node in the contactless
 * configuration tree, as a serializable model that notifies on property changes. Each value sits
 * in a private field behind a property. Each setter stores the incoming value and then calls
 * OnPropertyChanged, so bound views see the change. No setter validates, formats, compares or
 * cross-links values. Parameter strings are paired with mandatory-mask strings and length-mask
 * enums, and the node reports a fixed Type plus a Name with an empty-string fallback.
 */
using System;



using System.Runtime.CompilerServices;

using VelveNix.Enums;

using VelveNix.Loader;

namespace VelveNix.Contactless.Models
{
    /// <summary>
    /// With [Serializable], field-based runtime serialization stores the private fields below
    /// rather than the properties. Renaming, removing or retyping a field therefore changes the
    /// stored form.
    /// </summary>
    [Serializable]
    public class ContactlessItemProtocolParametersTypeA : LoaderBaseViewModel
    {
        /// <summary>
        /// This is the caption shown for the node. Name substitutes an enum name only when this
        /// field equals string.Empty; a null value is passed through unchanged.
        /// </summary>
        private string m_Name = "Protocol Parameters for Type A";
        /// <summary>
        /// Tree selection state is a plain field, so it is serialized together with the protocol
        /// data rather than kept separately.
        /// </summary>
        private bool m_IsNodeSelected;

        /// <summary>
        /// Both top-level strings are kept exactly as assigned. Nothing in the class derives them
        /// from, or checks them against, the detailed fields that follow.
        /// </summary>
        private string m_ProtocolParameterTypeA;
        private string m_ProtocolParameterDataTypeA;

        /// <summary>
        /// The enable flag and UniqueIdentifier_LV are independent. Setting the flag to false
        /// leaves the stored identifier in place, so any consumer that honours the flag has to test
        /// it itself.
        /// </summary>
        private bool m_IsUniqueIdentifier_LV_Enabled;
        private string m_UniqueIdentifier_LV;

        private string m_PreformattedSelectAcknowledge;

        private string m_ATQA_Coding;

        /// <summary>
        /// The same flag-and-value pairing applies here: turning IsHistoricalBytes_Enabled off does
        /// not clear ATS_Historical_Byte_LV_Structure.
        /// </summary>
        private bool m_IsHistoricalBytes_Enabled;
        private string m_ATS_Historical_Byte_LV_Structure;

        private string m_FWI_SFGI;

        /// <summary>
        /// This enum field holds the enum's zero value until a setter runs, because fields are not
        /// initialised here.
        /// </summary>
        private Card_Identifier_Field_Support m_CardIdentifierFieldSupport;
        private string m_MaximumDataRate_Type_A;

        /// <summary>
        /// Mask fields are stored separately from the parameter values they relate to. No code here
        /// applies a mask to a value or checks that lengths match.
        /// </summary>
        private string m_ProtocolParameterMandatoryMask_Type_A;

        /// <summary>
        /// The UID mask is split into three parts: a raw string, a length-mask enum and a
        /// value-mask string. They are set one at a time, and each set raises its own notification.
        /// </summary>
        private string m_MandatoryMask_LV_UID;
        private LV_UID_Length_Mask m_MandatoryMask_LV_UID_Length_Mask;
        private string m_MandatoryMask_LV_UID_Value_Mask;

        private string m_Mandatory_Bits_Mask_SAK;

        private string m_Mandatory_Bits_Mask_ATQA;

        private string m_Mandatory_Mask_LV_ATS_Historical_Bytes;
        /// <summary>
        /// The ATS historical-byte mask uses the same three-part layout as the UID mask above. The
        /// length part uses its own enum type, LV_ATS_Length_Mask.
        /// </summary>
        private LV_ATS_Length_Mask m_Mandatory_Mask_LV_ATS_Historical_Bytes_Length_Mask;
        private string m_Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask;

        /// <summary>
        /// Unlike the other mandatory masks, which are strings, the FWI/SFGI mask is held as an
        /// enum value.
        /// </summary>
        private FWI_SFGI_Mask m_Mask_FWI_SFGI;

        private string m_Mandatory_Bits_Mask_CID_Support;

        private string m_Mandatory_Bits_Mask_Data_Rate_Max;

        /// <summary>
        /// The three byte fields use the shared Type_Byte1, Type_Byte2 and Type_Byte3 types, which
        /// the Type B model also uses for its own byte fields.
        /// </summary>
        private Type_Byte1 m_Byte1_Type_A;

        private Type_Byte2 m_Byte2_Type_A;

        private Type_Byte3 m_Byte3_Type_A;

        /// <summary>
        /// Type is computed on each read and has no backing field. It is therefore never
        /// serialized, never changes, and never raises a notification.
        /// </summary>
        public ContactlessItemType Type
        {          
            get
            {
                return ContactlessItemType.ProtocolParametersForTypeA;
            }          
        }
       
        public string Name
        {
            get
            {
                // As an example, after Name is set to "" the getter returns
                // ContactlessItemType.ContactlessProtocolParameters.ToString(). That is the name
                // of the ContactlessProtocolParameters member, not the ProtocolParametersForTypeA
                // value that Type reports.
                return m_Name == string.Empty ? ContactlessItemType.ContactlessProtocolParameters.ToString() : m_Name;
            }
            set
            {
                m_Name = value;
                // The notification fires on every assignment, even when the new value equals the
                // old one.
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

        public string ProtocolParameterTypeA
        {
            get { return m_ProtocolParameterTypeA; }
            set
            {
                m_ProtocolParameterTypeA = value;
                OnPropertyChanged();
            }
        }
        public string ProtocolParameterDataTypeA
        {
            get { return m_ProtocolParameterDataTypeA; }
            set
            {
                m_ProtocolParameterDataTypeA = value;
                OnPropertyChanged();
            }
        }

        public bool IsUniqueIdentifier_LV_Enabled
        {
            get { return m_IsUniqueIdentifier_LV_Enabled; }
            set
            {
                m_IsUniqueIdentifier_LV_Enabled = value;
                OnPropertyChanged();

            }
        }
        public string UniqueIdentifier_LV
        {
            get { return m_UniqueIdentifier_LV; }
            set
            {
                m_UniqueIdentifier_LV = value;
                OnPropertyChanged();
            }
        }

        public string PreformattedSelectAcknowledge
        {
            get { return m_PreformattedSelectAcknowledge; }
            set
            {
                m_PreformattedSelectAcknowledge = value;
                OnPropertyChanged();
            }
        }

        public string ATQA_Coding
        {
            get { return m_ATQA_Coding; }
            set
            {
                m_ATQA_Coding = value;
                OnPropertyChanged();
            }
        }
        
        public bool IsHistoricalBytes_Enabled
        {
            get { return m_IsHistoricalBytes_Enabled; }
            set
            {
                m_IsHistoricalBytes_Enabled = value;
                OnPropertyChanged();

            }
        }
       
        public string ATS_Historical_Byte_LV_Structure
        {
            get { return m_ATS_Historical_Byte_LV_Structure; }
            set
            {
                m_ATS_Historical_Byte_LV_Structure = value;
                OnPropertyChanged();
            }
        }
       
        public string FWI_SFGI
        {
            get { return m_FWI_SFGI; }
            set
            {
                m_FWI_SFGI = value;
                OnPropertyChanged();
            }
        }
      
        
        /// <summary>
        /// The enum-typed setting is assigned as given; any value of the enum type, including
        /// undefined numeric values, is accepted.
        /// </summary>
        public Card_Identifier_Field_Support CardIdentifierFieldSupport
        {
            get { return m_CardIdentifierFieldSupport; }
            set
            {
                m_CardIdentifierFieldSupport = value;
                OnPropertyChanged();
            }
        }
        public string MaximumDataRate_Type_A
        {
            get { return m_MaximumDataRate_Type_A; }
            set
            {
                m_MaximumDataRate_Type_A = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// This holds the mask string for the whole parameter set. The class never combines it with
        /// the per-field masks that follow.
        /// </summary>
        public string ProtocolParameterMandatoryMask_Type_A
        {
            get { return m_ProtocolParameterMandatoryMask_Type_A; }
            set
            {
                m_ProtocolParameterMandatoryMask_Type_A = value;
                OnPropertyChanged();
            }
        }

        public string MandatoryMask_LV_UID
        {
            get { return m_MandatoryMask_LV_UID; }
            set
            {
                m_MandatoryMask_LV_UID = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Assigning the length-mask enum leaves MandatoryMask_LV_UID_Value_Mask untouched, so the
        /// two parts can fall out of step.
        /// </summary>
        public LV_UID_Length_Mask MandatoryMask_LV_UID_Length_Mask
        {
            get { return m_MandatoryMask_LV_UID_Length_Mask; }
            set
            {
                m_MandatoryMask_LV_UID_Length_Mask = value;
                OnPropertyChanged();
            }
        }

        public string MandatoryMask_LV_UID_Value_Mask
        {
            get { return m_MandatoryMask_LV_UID_Value_Mask; }
            set
            {
                m_MandatoryMask_LV_UID_Value_Mask = value;
                OnPropertyChanged();
            }
        }

        public string Mandatory_Bits_Mask_SAK
        {
            get { return m_Mandatory_Bits_Mask_SAK; }
            set
            {
                m_Mandatory_Bits_Mask_SAK = value;
                OnPropertyChanged();
            }
        }

        public string Mandatory_Bits_Mask_ATQA
        {
            get { return m_Mandatory_Bits_Mask_ATQA; }
            set
            {
                m_Mandatory_Bits_Mask_ATQA = value;
                OnPropertyChanged();
            }
        }

        public string Mandatory_Mask_LV_ATS_Historical_Bytes
        {
            get { return m_Mandatory_Mask_LV_ATS_Historical_Bytes; }
            set
            {
                m_Mandatory_Mask_LV_ATS_Historical_Bytes = value;
                OnPropertyChanged();
            }
        }

        public LV_ATS_Length_Mask Mandatory_Mask_LV_ATS_Historical_Bytes_Length_Mask
        {
            get { return m_Mandatory_Mask_LV_ATS_Historical_Bytes_Length_Mask; }
            set
            {
                m_Mandatory_Mask_LV_ATS_Historical_Bytes_Length_Mask = value;
                OnPropertyChanged();
            }
        }

        public string Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask
        {
            get { return m_Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask; }
            set
            {
                m_Mandatory_Mask_LV_ATS_Historical_Bytes_Value_Mask = value;
                OnPropertyChanged();
            }
        }

        public FWI_SFGI_Mask Mask_FWI_SFGI
        {
            get { return m_Mask_FWI_SFGI; }
            set
            {
                m_Mask_FWI_SFGI = value;
                OnPropertyChanged();
            }
        }

        public string Mandatory_Bits_Mask_CID_Support
        {
            get { return m_Mandatory_Bits_Mask_CID_Support; }
            set
            {
                m_Mandatory_Bits_Mask_CID_Support = value;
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
        /// Replacing the Byte1_Type_A value raises a notification for this property only. If
        /// Type_Byte1 is a reference type, changes made inside the object are not reported here.
        /// </summary>
        public Type_Byte1 Byte1_Type_A
        {
            get { return m_Byte1_Type_A; }
            set
            {
                m_Byte1_Type_A = value;
                OnPropertyChanged();
            }
        }
       
        public Type_Byte2 Byte2_Type_A
        {
            get { return m_Byte2_Type_A; }
            set
            {
                m_Byte2_Type_A = value;
                OnPropertyChanged();
            }
        }
       
        public Type_Byte3 Byte3_Type_A
        {
            get { return m_Byte3_Type_A; }
            set
            {
                m_Byte3_Type_A = value;
                OnPropertyChanged();
            }
        }
    }
}
