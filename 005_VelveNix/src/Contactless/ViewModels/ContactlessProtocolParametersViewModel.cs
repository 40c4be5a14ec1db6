/*
 * Encodes the edited contactless protocol parameter fields into one hex string of tag-length-value
 * items and pushes it to LoaderAppletViewModel.ContactlessProtocolParametersData. Each input
 * setter calls CalculateContactlessProtocolParameters: the type flags, activation state, algorithm
 * identifier and parameter, continuous processing, interface access byte and profile structure.
 * That method rebuilds every derived piece, writes the pieces back into the output string
 * properties and concatenates them. Hex inputs pass through HexStringConverter.VerifyHex first.
 * GetValidationError reports cross-field problems between the algorithm identifier and parameter,
 * and odd-length hex input. AppletViewModel must be set before any recalculating setter runs.
 */
using System;
using VelveNix.Enums;
using VelveNix.Common;
using VelveNix.Contactless.Models;
using VelveNix.ViewModel.Base;
using VelveNix.ViewModels;

namespace VelveNix.Contactless.ViewModels
{
    [Serializable()]
    public class ContactlessProtocolParametersViewModel : BaseViewModel
    {

        #region private
        /// <summary>
        /// Holds the value loaded from the model. The recalculation writes the applet data directly
        /// and never updates this field.
        /// </summary>
        private string m_ContactlessProtocolParameters;
        private string m_ImplicitProtocolsSelection;
        private bool m_TypeA;
        private bool m_TypeB;
        private bool m_TypeF;
        private ActivationState m_ContactlessActivationState;
        private string m_RecognitionAlgorithm;
        private AlgoIdentifier m_AlgorithmIdentifier;
        private string m_AlgorithmParameter;
        private string m_ContinuousProcessingSelected;
        private Continuous_Processing m_ContinuousProcessing;
        private string m_CommunicationInterfaceAccessParameters;
        private string m_CommunicationInterfaceAccess;
        private string m_ContactlessProtocolParametersProfileStructure;
        private string m_ProtocolParametersTypeA;
        private string m_ProtocolParametersTypeB;
        private LoaderAppletViewModel m_AppletViewModel;

        #endregion

        #region public
        
        /// <summary>
        /// Order matters here. AppletViewModel comes first because the setters write through it.
        /// Each input setter re-runs the encoding using whatever fields are already loaded, so
        /// earlier results come from partly filled state and only the last call reflects all
        /// inputs.
        /// </summary>
        public ContactlessProtocolParametersViewModel(ContactlessItemProtocolParameters contactlessItemProtocolParameters, LoaderAppletViewModel loaderAppletViewModel)
        {
            AppletViewModel = loaderAppletViewModel;
            ContactlessProtocolParameters = contactlessItemProtocolParameters.ContactlessProtocolParameters;
            // The derived strings loaded here and below are overwritten by recalculations
            // triggered from later setters, so what survives is the re-encoded form. These are the
            // implicit protocols, recognition algorithm, continuous processing and interface
            // access parameters.
            ImplicitProtocolsSelection = contactlessItemProtocolParameters.ImplicitProtocolsSelection;
            IsTypeA = contactlessItemProtocolParameters.IsTypeA;
            IsTypeB = contactlessItemProtocolParameters.IsTypeB;
            IsTypeF = contactlessItemProtocolParameters.IsTypeF;
            ContactlessActivationState = contactlessItemProtocolParameters.ContactlessActivationState;
            RecognitionAlgorithm = contactlessItemProtocolParameters.RecognitionAlgorithm;
            // At this point m_AlgorithmParameter is still null, so this recalculation leaves
            // RecognitionAlgorithm empty until the next line supplies the parameter.
            AlgorithmIdentifier = contactlessItemProtocolParameters.AlgorithmIdentifier;
            AlgorithmParameter = contactlessItemProtocolParameters.AlgorithmParameter;
            ContinuousProcessingSelected = contactlessItemProtocolParameters.ContinuousProcessingSelected;
            ContinuousProcessing = contactlessItemProtocolParameters.ContinuousProcessing;
            CommunicationInterfaceAccessParameters = contactlessItemProtocolParameters.CommunicationInterfaceAccessParameters;
            CommunicationInterfaceAccess = contactlessItemProtocolParameters.CommunicationInterfaceAccess;
            ContactlessProtocolParametersProfileStructure = contactlessItemProtocolParameters.ContactlessProtocolParametersProfileStructure;
            ProtocolParametersTypeA = contactlessItemProtocolParameters.ProtocolParametersTypeA;
            ProtocolParametersTypeB = contactlessItemProtocolParameters.ProtocolParametersTypeB;
        }

        public string ContactlessProtocolParameters
        {
            get
            {
                return m_ContactlessProtocolParameters;
            }
            set
            {
                m_ContactlessProtocolParameters = value;
                OnPropertyChanged("ContactlessProtocolParameters");
                AppletViewModel.ContactlessProtocolParametersData = ContactlessProtocolParameters;
            }
        }

        /// <summary>
        /// Output of the encoding. A value assigned here is replaced on the next recalculation.
        /// </summary>
        public string ImplicitProtocolsSelection
        {
            get
            {
                return m_ImplicitProtocolsSelection;
            }
            set
            {
                m_ImplicitProtocolsSelection = value;
                OnPropertyChanged("ImplicitProtocolsSelection");
            }
        }

        /// <summary>
        /// Each type flag contributes one value byte to the implicit protocols item, so toggling
        /// any of them re-encodes.
        /// </summary>
        public bool IsTypeA
        {
            get
            {
                return m_TypeA;
            }
            set
            {
                m_TypeA = value;
                OnPropertyChanged("IsTypeA");
                CalculateContactlessProtocolParameters();
            }
        }

        public bool IsTypeB
        {
            get
            {
                return m_TypeB;
            }
            set
            {
                m_TypeB = value;
                OnPropertyChanged("IsTypeB");
                CalculateContactlessProtocolParameters();
            }
        }

        public bool IsTypeF
        {
            get
            {
                return m_TypeF;
            }
            set
            {
                m_TypeF = value;
                OnPropertyChanged("IsTypeF");
                CalculateContactlessProtocolParameters();
            }
        }

        public ActivationState ContactlessActivationState
        {
            get
            {
                return m_ContactlessActivationState;
            }
            set
            {
                m_ContactlessActivationState = value;
                OnPropertyChanged("ContactlessActivationState");
                CalculateContactlessProtocolParameters();
            }
        }

        /// <summary>
        /// Output holding the encoded 83 item. It is empty when the identifier is None or the
        /// parameter is empty or of odd length.
        /// </summary>
        public string RecognitionAlgorithm
        {
            get
            {
                return m_RecognitionAlgorithm;
            }
            set
            {
                m_RecognitionAlgorithm = value;
                OnPropertyChanged("RecognitionAlgorithm");
            }
        }

        public AlgoIdentifier AlgorithmIdentifier
        {
            get
            {
                return m_AlgorithmIdentifier;
            }
            set
            {
                m_AlgorithmIdentifier = value;
                OnPropertyChanged("AlgorithmIdentifier");
                CalculateContactlessProtocolParameters();
                //Ensures Algorithm parameter is also checked for validation when Algorithm Identifier is changed,
                //so that it will not be required to change focus to Algorithm Parameter
                OnPropertyChanged("AlgorithmParameter");
            }
        }

        public string AlgorithmParameter
        {
            get
            {
                return m_AlgorithmParameter;
            }
            set
            {
                SetProperty(ref m_AlgorithmParameter, HexStringConverter.VerifyHex(value), "AlgorithmParameter");
                OnPropertyChanged("AlgorithmParameter");
                // Raised so the identifier's validation re-runs after the parameter changes,
                // because that validation depends on whether a usable parameter exists.
                OnPropertyChanged("AlgorithmIdentifier");
                CalculateContactlessProtocolParameters();
            }
        }

        public string ContinuousProcessingSelected
        {
            get
            {
                return m_ContinuousProcessingSelected;
            }
            set
            {
                m_ContinuousProcessingSelected = value;
                OnPropertyChanged("ContinuousProcessingSelected");
            }
        }

        public Continuous_Processing ContinuousProcessing
        {
            get
            {
                return m_ContinuousProcessing;
            }
            set
            {
                m_ContinuousProcessing = value;
                OnPropertyChanged("ContinuousProcessing");
                CalculateContactlessProtocolParameters();
            }
        }

        /// <summary>
        /// Output built from CommunicationInterfaceAccess. Direct assignments are replaced by the
        /// next recalculation.
        /// </summary>
        public string CommunicationInterfaceAccessParameters
        {
            get
            {
                return m_CommunicationInterfaceAccessParameters;
            }
            set
            {
                m_CommunicationInterfaceAccessParameters = value;
                OnPropertyChanged("CommunicationInterfaceAccessParameters");
            }
        }

        public string CommunicationInterfaceAccess
        {
            get
            {
                return m_CommunicationInterfaceAccess;
            }
            set
            {
                SetProperty(ref m_CommunicationInterfaceAccess, HexStringConverter.VerifyHex(value), "CommunicationInterfaceAccess");
                OnPropertyChanged("CommunicationInterfaceAccess");
                CalculateContactlessProtocolParameters();
            }
        }

        public string ContactlessProtocolParametersProfileStructure
        {
            get
            {
                return m_ContactlessProtocolParametersProfileStructure;
            }
            set
            {
                m_ContactlessProtocolParametersProfileStructure = value;
                OnPropertyChanged("ContactlessProtocolParametersProfileStructure");
                // The encoding does not read the profile structure, but setting it still refreshes
                // the applet data.
                CalculateContactlessProtocolParameters();
            }
        }

        public string ProtocolParametersTypeA
        {
            get { return m_ProtocolParametersTypeA; }
            set 
            { 
                m_ProtocolParametersTypeA = value;
                OnPropertyChanged("ProtocolParametersTypeA");
            }
        }

        public string ProtocolParametersTypeB
        {
            get
            {
                return m_ProtocolParametersTypeB;
            }
            set
            {
                m_ProtocolParametersTypeB = value;
                OnPropertyChanged("ProtocolParametersTypeB");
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
                m_AppletViewModel = value;
                OnPropertyChanged("AppletViewModel");
            }
        }
      #endregion

        #region private function
        /// <summary>
        /// Rebuilds the whole string from the current fields each time instead of patching the
        /// previous result. Once all inputs are set, the order in which setters ran does not affect
        /// the outcome.
        /// </summary>
        private void CalculateContactlessProtocolParameters()
        {
             string ImplicitProtocolProtocolSelection = "";
             string ContactlessActivationStateData = "";
             string RecognitionAlgorithmData = "";
             string ContinuousProcessingSelectedData = "";

            // The implicit protocols item (tag 80) is emitted only when at least one type is
            // selected. Otherwise it stays empty.
            if ((IsTypeA || IsTypeB || IsTypeF))
            {
                string TagLength = "";
                string TagValue = "";
                string ImplicitProtocolTagNumber = "80";
                if (IsTypeA)
                {
                    // Type A assigns while B and F append, so value bytes always appear in the
                    // order 81, 82, 84. For example, A and F give TagValue 8184, a byte count of
                    // 2, and the item 80 + converted length + 8184.
                    TagValue = "81";
                }
                if (IsTypeB)
                {
                    TagValue += "82";
                }
                if (IsTypeF)
                {
                    TagValue += "84";
                }
                TagLength = HexStringConverter.DecimalToHexString(TagValue.Length / 2);
                ImplicitProtocolProtocolSelection = ImplicitProtocolTagNumber + TagLength + TagValue;
            }
            ImplicitProtocolsSelection = ImplicitProtocolProtocolSelection;

           // The activation state becomes the fixed item 810100 or 810101. Any other enum value
           // contributes nothing.
           if (ContactlessActivationState == ActivationState.Deactivated)
           {
               ContactlessActivationStateData = "810100";
           }
           else if (ContactlessActivationState == ActivationState.Activated)
           {
               ContactlessActivationStateData = "810101";
           }
               
           // The recognition item is built only when the identifier is not None and the parameter
           // is non-empty and of even length.
           if (AlgorithmIdentifier!=AlgoIdentifier.None && !string.IsNullOrEmpty(m_AlgorithmParameter) && m_AlgorithmParameter.Length % 2 == 0)
           {
               string RecognitionAlgorithmTagNumber = "83";
               string TagLength = "";
               string TagValue = "";
               if (AlgorithmIdentifier == AlgoIdentifier.StringRecognition)
               {
                   // For example, StringRecognition with parameter ABCD gives TagValue 01ABCD, a
                   // length of 3 bytes, and the item 83 + converted length + 01ABCD. For an
                   // identifier other than the two handled here, TagValue stays empty and the
                   // length is computed from 0.
                   TagValue = "01" + m_AlgorithmParameter;
               }
               else if (AlgorithmIdentifier == AlgoIdentifier.BitmapRecognition)
               {
                   TagValue = "02" + m_AlgorithmParameter;
               }

               TagLength = HexStringConverter.DecimalToHexString(TagValue.Length / 2);

               // The thresholds test the parameter alone, counted in hex characters. More than 254
               // (127 bytes) inserts 81 between the tag and the converted length, and more than
               // 510 (255 bytes) inserts 82. For example, a 256-character parameter is 128 bytes,
               // TagValue is 129 bytes, and the item starts 8381.
               if ((m_AlgorithmParameter.Length > 254) && (m_AlgorithmParameter.Length <= 510))
               {
                   RecognitionAlgorithmTagNumber = RecognitionAlgorithmTagNumber + "81";
               }
               else if (m_AlgorithmParameter.Length > 510)
               {
                   RecognitionAlgorithmTagNumber = RecognitionAlgorithmTagNumber + "82";
               }
               RecognitionAlgorithmData = RecognitionAlgorithmTagNumber + TagLength + TagValue;
           }
           RecognitionAlgorithm = RecognitionAlgorithmData;

           if (ContinuousProcessing == Continuous_Processing.ContinuousProcessingDisabled)
           {
               ContinuousProcessingSelectedData = "840101";
           }
           else if(ContinuousProcessing == Continuous_Processing.ContinuousProcessingEnabled)
           {
               ContinuousProcessingSelectedData = "840102";
           }
           ContinuousProcessingSelected = ContinuousProcessingSelectedData;

           // Only a single byte, exactly two hex characters, is wrapped as A5038201 followed by
           // that byte. Any other length, including empty, clears the parameters.
           if (!string.IsNullOrEmpty(m_CommunicationInterfaceAccess) && m_CommunicationInterfaceAccess.Length == 2)
           {
               CommunicationInterfaceAccessParameters = "A5038201" + m_CommunicationInterfaceAccess;
           }
           else
           {
               CommunicationInterfaceAccessParameters = "";
           }

           // Items are joined in the fixed order 80, 81, 83, 84, A5, and empty parts simply drop
           // out. The two fields read here were just assigned through their setters and equal the
           // local results.
           AppletViewModel.ContactlessProtocolParametersData = ImplicitProtocolProtocolSelection + ContactlessActivationStateData + m_RecognitionAlgorithm + m_ContinuousProcessingSelected + CommunicationInterfaceAccessParameters;
        }

        /// <summary>
        /// Returns an empty string when the named property has no error. Properties not listed are
        /// never flagged.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            string validationerror = "";

            switch (propertyName)
            {
                case "AlgorithmIdentifier":
                    // The identifier becomes required only once the parameter holds whole bytes.
                    // An odd-length parameter is reported on the parameter itself instead.
                    if (!string.IsNullOrEmpty(m_AlgorithmParameter) && m_AlgorithmParameter.Length % 2 == 0)
                    {
                        if (AlgorithmIdentifier == AlgoIdentifier.None)
                        {
                            validationerror = "Algorithm Identifier is required";
                        }
                    }
                    break;
                case "AlgorithmParameter":
                    // An empty parameter is an error only when an identifier is chosen. A
                    // non-empty parameter must have even length whatever the identifier is.
                    if (AlgorithmIdentifier != AlgoIdentifier.None && string.IsNullOrEmpty(m_AlgorithmParameter))
                        validationerror = "Algorithm Parameter is required";
                    else if (!string.IsNullOrEmpty(m_AlgorithmParameter) && m_AlgorithmParameter.Length % 2 != 0)
                        validationerror = "Algorithm Parameter should be in byte format";
                    break;
                case "CommunicationInterfaceAccess":
                    // Only odd length is reported here. An empty value is allowed and simply
                    // yields no interface access item.
                    if (!string.IsNullOrEmpty(m_CommunicationInterfaceAccess))
                        if (m_CommunicationInterfaceAccess.Length % 2 != 0)
                            validationerror = "Communication Interface Access should be in byte format";
                    break;
            }
            
            return validationerror;
        }
        #endregion
    }
}
