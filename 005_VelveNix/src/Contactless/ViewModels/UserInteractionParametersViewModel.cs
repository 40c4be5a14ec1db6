/*
 * Edits the contactless user-interaction settings as hex strings and rebuilds from them one
 * combined UserInteractionParametersData string, which is copied into the shared
 * LoaderAppletViewModel. The data setters store their value, passing hex fields through
 * HexStringConverter.VerifyHex, and then call CalculateUserInteractionProtocol. That method wraps
 * each filled field in a tag and length and groups the URL, image and message objects inside a
 * 7F20 template. It then appends the head application, discretionary data, family and
 * display-indicator objects after it. The recalculation also overwrites ApplicationImageTemplate
 * and DisplayControlTemplate and clears UserInteractionProtocol, so those three end up holding
 * derived values rather than input. Because each recalculation writes to the applet view model,
 * that view model has to be assigned before any data property.
 */
using VelveNix.Common;
using VelveNix.Contactless.Models;
using VelveNix.Enums;
using VelveNix.ViewModel.Base;
using VelveNix.ViewModels;
using System;


namespace VelveNix.Contactless.ViewModels
{
    /// <summary>
    /// Contactless User Interaction Parameters View Model
    /// </summary>
    [Serializable]
    public class UserInteractionParametersViewModel : BaseViewModel
    {
        #region Private Implementations

        /// <summary>
        /// Cleared to empty at the start of every recalculation, so a value loaded by the
        /// constructor does not survive the first recalculation.
        /// </summary>
        private String m_UserInteractionProtocol;

        /// <summary>
        /// Computed 7F20 template that every recalculation rewrites.
        /// </summary>
        private String m_DisplayControlTemplate;
        private String m_UniformResourceLocator;

        /// <summary>
        /// Computed 6D template holding the image and encoding objects; every recalculation
        /// rewrites it.
        /// </summary>
        private String m_ApplicationImageTemplate;
        private String m_ApplicationImage;
        private String m_ImageEncodingFormat;

        /// <summary>
        /// None suppresses the message object and disables the content field.
        /// </summary>
        private DisplayMessageType m_DisplayMessage;
        private String m_DisplayMessageContent;
        /// <summary>
        /// Controls whether the content field is editable; the DisplayMessage setter updates it.
        /// </summary>
        private Boolean m_IsDisplayMessageContentEnabled;

        private String m_HeadApplication;
        private String m_ApplicationDiscretionaryData;
        private String m_ApplicationFamily;
        private String m_DisplayRequiredIndicator;
        /// <summary>
        /// Final output of the recalculation, also copied into the applet view model.
        /// </summary>
        private String m_UserInteractionParametersData;

        /// <summary>
        /// Every recalculation dereferences this to deliver UserInteractionParametersData.
        /// </summary>
        private LoaderAppletViewModel m_AppletViewModel;

        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="contactlessItemUserInteractionParameters">ContactlessItemUserInteractionParameters</param>
        /// <param name="loaderAppletViewModel">LoaderAppletViewModel</param>
        public UserInteractionParametersViewModel(ContactlessItemUserInteractionParameters contactlessItemUserInteractionParameters, LoaderAppletViewModel loaderAppletViewModel)
        {
            // Assigned first because the UniformResourceLocator setter a few lines down already
            // runs a recalculation that writes into this view model.
            AppletViewModel = loaderAppletViewModel;
            // These two stored values are provisional: the recalculation triggered by
            // UniformResourceLocator clears UserInteractionProtocol and replaces
            // DisplayControlTemplate.
            UserInteractionProtocol = contactlessItemUserInteractionParameters.UserInteractionProtocol;
            DisplayControlTemplate = contactlessItemUserInteractionParameters.DisplayControlTemplate;

            // First recalculation: the image, message content and trailing fields are not loaded
            // yet, so the output holds at most the URL object inside a 7F20 template.
            UniformResourceLocator = contactlessItemUserInteractionParameters.UniformResourceLocator;

            // The ApplicationImage setter on the next line recalculates and replaces this value.
            ApplicationImageTemplate = contactlessItemUserInteractionParameters.ApplicationImageTemplate;
            ApplicationImage = contactlessItemUserInteractionParameters.ApplicationImage;
            ImageEncodingFormat = contactlessItemUserInteractionParameters.ImageEncodingFormat;

            // This must come before DisplayMessageContent. Setting None clears the
            // content, which would wipe a stored message assigned earlier.
            DisplayMessage = contactlessItemUserInteractionParameters.DisplayMessage;
            DisplayMessageContent = contactlessItemUserInteractionParameters.DisplayMessageContent;

            // Each of these four assignments recalculates, so once DisplayRequiredIndicator is set
            // the output reflects every loaded field.
            HeadApplication = contactlessItemUserInteractionParameters.HeadApplication;
            ApplicationDiscretionaryData = contactlessItemUserInteractionParameters.ApplicationDiscretionaryData;
            ApplicationFamily = contactlessItemUserInteractionParameters.ApplicationFamily;
            DisplayRequiredIndicator = contactlessItemUserInteractionParameters.DisplayRequiredIndicator;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the UserInteractionProtocol
        /// </summary>
        public String UserInteractionProtocol
        {
            get
            {
                return m_UserInteractionProtocol;
            }
            set
            {
                m_UserInteractionProtocol = value;
                OnPropertyChanged("UserInteractionProtocol");
            }
        }

        /// <summary>
        /// Gets or sets the DisplayControlTemplate
        /// </summary>
        public String DisplayControlTemplate
        {
            get
            {
                return m_DisplayControlTemplate;
            }
            set
            {
                m_DisplayControlTemplate = value;
                OnPropertyChanged("DisplayControlTemplate");
            }
        }

        /// <summary>
        /// Gets or sets the UniformResourceLocator
        /// </summary>
        public String UniformResourceLocator
        {
            get
            {
                return m_UniformResourceLocator;
            }
            set
            {
                SetProperty(ref m_UniformResourceLocator, HexStringConverter.VerifyHex(value));
                OnPropertyChanged("UniformResourceLocator");
                // Recalculates after storing, so the output uses the value as returned by
                // VerifyHex.
                CalculateUserInteractionProtocol();
            }
        }

        /// <summary>
        /// Gets or sets the ApplicationImageTemplate
        /// </summary>
        public String ApplicationImageTemplate
        {
            get
            {
                return m_ApplicationImageTemplate;
            }
            set
            {
                m_ApplicationImageTemplate = value;
                OnPropertyChanged("ApplicationImageTemplate");
            }
        }

        /// <summary>
        /// Gets or sets the ApplicationImage
        /// </summary>
        public String ApplicationImage
        {
            get
            {
                return m_ApplicationImage;
            }
            set
            {
                SetProperty(ref m_ApplicationImage, HexStringConverter.VerifyHex(value));
                OnPropertyChanged("ApplicationImage");
                CalculateUserInteractionProtocol();
            }
        }

        /// <summary>
        /// Gets or sets the ImageEncodingFormat
        /// </summary>
        public String ImageEncodingFormat
        {
            get
            {
                return m_ImageEncodingFormat;
            }
            set
            {
                SetProperty(ref m_ImageEncodingFormat, HexStringConverter.VerifyHex(value));
                OnPropertyChanged("ImageEncodingFormat");
                CalculateUserInteractionProtocol();
            }
        }

        /// <summary>
        /// Gets or sets the DisplayMessage
        /// </summary>
        public DisplayMessageType DisplayMessage
        {
            get
            {
                return m_DisplayMessage;
            }
            set
            {
                m_DisplayMessage = value;
                OnPropertyChanged("DisplayMessage");
                // Any real message type enables the content field. None clears it, so
                // a hidden message can never reach the output.
                if (m_DisplayMessage != DisplayMessageType.None)
                {
                    IsDisplayMessageContentEnabled = true;
                }
                else
                {
                    // The message type is already stored at this point, so the recalculation this
                    // setter triggers sees None and leaves out the "5F45" object.
                    DisplayMessageContent = string.Empty;
                    IsDisplayMessageContentEnabled = false;
                }

                // Raised after the branch so the view rereads both the enabled state and the
                // possibly cleared content, whose validation also depends on DisplayMessage.
                OnPropertyChanged("IsDisplayMessageContentEnabled");
                OnPropertyChanged("DisplayMessageContent");
                // Needed even though the None branch already recalculated through the content
                // setter, because a switch between two real message types changes only the type
                // value in the output and touches no other setter.
                CalculateUserInteractionProtocol();
            }
        }

        /// <summary>
        /// Gets or sets the DisplayMessageContent
        /// </summary>
        public String DisplayMessageContent
        {
            get
            {
                return m_DisplayMessageContent;
            }
            set
            {
                SetProperty(ref m_DisplayMessageContent, HexStringConverter.VerifyHex(value));
                OnPropertyChanged("DisplayMessageContent");
                CalculateUserInteractionProtocol();
            }
        }

        /// <summary>
        /// Gets or sets the IsDisplayMessageContentEnabled
        /// </summary>
        public Boolean IsDisplayMessageContentEnabled
        {
            get
            {
                return m_IsDisplayMessageContentEnabled;
            }
            set
            {
                m_IsDisplayMessageContentEnabled = value;
                OnPropertyChanged("IsDisplayMessageContentEnabled");
            }
        }

        /// <summary>
        /// Gets or sets the HeadApplication
        /// </summary>
        public String HeadApplication
        {
            get
            {
                return m_HeadApplication;
            }
            set
            {
                SetProperty(ref m_HeadApplication, HexStringConverter.VerifyHex(value));
                OnPropertyChanged("HeadApplication");
                CalculateUserInteractionProtocol();
            }
        }

        /// <summary>
        /// Gets or sets the ApplicationDiscretionaryData
        /// </summary>
        public String ApplicationDiscretionaryData
        {
            get
            {
                return m_ApplicationDiscretionaryData;
            }
            set
            {
                SetProperty(ref m_ApplicationDiscretionaryData, HexStringConverter.VerifyHex(value));
                OnPropertyChanged("ApplicationDiscretionaryData");
                CalculateUserInteractionProtocol();
            }
        }

        /// <summary>
        /// Gets or sets the ApplicationFamily
        /// </summary>
        public String ApplicationFamily
        {
            get
            {
                return m_ApplicationFamily;
            }
            set
            {
                SetProperty(ref m_ApplicationFamily, HexStringConverter.VerifyHex(value));
                OnPropertyChanged("ApplicationFamily");
                CalculateUserInteractionProtocol();
            }
        }

        /// <summary>
        /// Gets or sets the DisplayRequiredIndicator
        /// </summary>
        public String DisplayRequiredIndicator
        {
            get
            {
                return m_DisplayRequiredIndicator;
            }
            set
            {
                SetProperty(ref m_DisplayRequiredIndicator, HexStringConverter.VerifyHex(value));
                OnPropertyChanged("DisplayRequiredIndicator");
                CalculateUserInteractionProtocol();
            }
        }

        /// <summary>
        /// Gets or sets the UserInteractionParametersData
        /// </summary>
        public String UserInteractionParametersData
        {
            get
            {
                return m_UserInteractionParametersData;
            }
            set
            {
                m_UserInteractionParametersData = value;
                OnPropertyChanged("UserInteractionParametersData");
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
        /// This function calculate the UserInteractionParametersData property
        /// </summary>
        private void CalculateUserInteractionProtocol()
        {
            // Reset on every call; this method never gives it any other value.
            UserInteractionProtocol = "";

            String UserInteractionIndicatorsData = "";
            // The URL object appears only for non-empty, even-length hex, so an odd-length value
            // is left out of the output while validation reports it.
            if (!(String.IsNullOrEmpty(m_UniformResourceLocator)) && m_UniformResourceLocator.Length % 2 == 0)
            {
                String Tag = "5F50";
                // Byte count; for example, 300 hex characters give 150, which also takes the 81
                // branch below.
                String ExtendedLenghtTemp = HexStringConverter.DecimalToHexString(m_UniformResourceLocator.Length / 2);
                // The long-form marker is appended to the two-byte tag, so it sits directly before
                // the length: more than 254 characters (127 bytes) gives 81, and more than 510
                // characters (255 bytes) gives 82.
                if (m_UniformResourceLocator.Length > 254 && m_UniformResourceLocator.Length <= 510)
                    Tag += "81";
                else if (m_UniformResourceLocator.Length > 510)
                    Tag += "82";
                UserInteractionIndicatorsData = Tag + ExtendedLenghtTemp + m_UniformResourceLocator;
            }

            String ApplicationImageAndImageEncInDO = "";
            String ApplicationImageInDO = "";
            if (!(String.IsNullOrEmpty(m_ApplicationImage)) && m_ApplicationImage.Length % 2 == 0)
            {
                String Tag = "5F44";
                String ExtendedLenghtTemp = HexStringConverter.DecimalToHexString(m_ApplicationImage.Length / 2);
                if (m_ApplicationImage.Length > 254 && m_ApplicationImage.Length <= 510)
                    Tag += "81";
                else if (m_ApplicationImage.Length > 510)
                    Tag += "82";
                // Same construction as the URL object, under tag 5F44.
                ApplicationImageInDO = Tag + ExtendedLenghtTemp + m_ApplicationImage;
            }
            String ImageEncodingFormatInDO = "";
            // The encoding object needs a non-empty, even-length image as well as a one-byte
            // format, so a format without an image is dropped; the fixed prefix 67035301 precedes
            // the format byte.
            if (!(String.IsNullOrEmpty(m_ApplicationImage)) && m_ApplicationImage.Length % 2 == 0 && m_ImageEncodingFormat != null && m_ImageEncodingFormat.Length == 2)
            {
                ImageEncodingFormatInDO = "67035301" + m_ImageEncodingFormat;
            }
            // The 6D wrapper is emitted when at least one inner object exists, and its length
            // covers both inner objects including their own tags and lengths.
            if (!String.IsNullOrEmpty(ApplicationImageInDO + ImageEncodingFormatInDO))
            {
                // Example: a 300-character image object plus the 10-character encoding object give
                // 310 characters, or 155 bytes, so the wrapper takes the 81 marker.
                String ValueLengthTemp = HexStringConverter.DecimalToHexString((ApplicationImageInDO + ImageEncodingFormatInDO).Length / 2);
                String ExtensionTemp = "";
                if ((ApplicationImageInDO + ImageEncodingFormatInDO).Length > 254 && (ApplicationImageInDO + ImageEncodingFormatInDO).Length <= 510)
                    ExtensionTemp += "81";
                else if ((ApplicationImageInDO + ImageEncodingFormatInDO).Length > 510)
                    ExtensionTemp += "82";
                ApplicationImageAndImageEncInDO = "6D" + ExtensionTemp + ValueLengthTemp + ApplicationImageInDO + ImageEncodingFormatInDO;
            }
            // Overwrites the loaded template and leaves it empty when no usable image is set.
            ApplicationImageTemplate = ApplicationImageAndImageEncInDO;

            String DisplayMessageInDO = "";
            // The message object needs a type other than None and non-null, even-length content;
            // empty content still yields an object that carries only the type value.
            if (m_DisplayMessage != DisplayMessageType.None && m_DisplayMessageContent != null && m_DisplayMessageContent.Length % 2 == 0)
            {         
                // The enum's integer value goes through DecimalToHexString and is placed ahead of
                // the content bytes.
                String ValueTemp = HexStringConverter.DecimalToHexString(((int)DisplayMessage)).ToString() + DisplayMessageContent;

                String ExtendendLenghtTemp = "";
                if (ValueTemp.Length > 254 && ValueTemp.Length <= 510)
                    ExtendendLenghtTemp += "81";
                else if (ValueTemp.Length > 510)
                    ExtendendLenghtTemp += "82";

                // Layout is 5F45, the optional marker, the byte count of type plus content, then
                // that combined value.
                DisplayMessageInDO = "5F45" + ExtendendLenghtTemp + HexStringConverter.DecimalToHexString(ValueTemp.Length / 2) + ValueTemp;
            }

            String HeadApplicationInDO = "";
            // The head application is nested: a 4F object carrying the bytes, wrapped in an A0
            // object whose length covers the whole 4F object; neither length here gets a long-form
            // marker.
            if (!(String.IsNullOrEmpty(m_HeadApplication)) && m_HeadApplication.Length % 2 == 0)
            {
                String TemHeadApp = "4F" + HexStringConverter.DecimalToHexString(m_HeadApplication.Length / 2) + m_HeadApplication;
                HeadApplicationInDO = "A0" + HexStringConverter.DecimalToHexString(TemHeadApp.Length / 2) + TemHeadApp;
            }

            String ApplicationDiscretionaryInDO = "";
            // Discretionary data becomes an A6 object and uses the same marker thresholds as the
            // URL, based on its own character count.
            if (!(String.IsNullOrEmpty(m_ApplicationDiscretionaryData)) && m_ApplicationDiscretionaryData.Length % 2 == 0)
            {
                String ExtensionTemp = "";
                if (m_ApplicationDiscretionaryData.Length > 254 && m_ApplicationDiscretionaryData.Length <= 510)
                    ExtensionTemp += "81";
                else if (m_ApplicationDiscretionaryData.Length > 510)
                    ExtensionTemp += "82";
                ApplicationDiscretionaryInDO = "A6" + ExtensionTemp + HexStringConverter.DecimalToHexString(m_ApplicationDiscretionaryData.Length / 2) + m_ApplicationDiscretionaryData;
            }

            String ApplicationFamilyDSIInDO = "";
            // The family and display-indicator objects are emitted only for exactly one byte,
            // behind the fixed prefixes 8701 and 8801; any other length omits them.
            if (!(String.IsNullOrEmpty(m_ApplicationFamily)) && m_ApplicationFamily.Length == 2)
            {
                ApplicationFamilyDSIInDO = "8701" + m_ApplicationFamily;
            }

            String DisplayRequiredIndicatorInDO = "";
            if (!(String.IsNullOrEmpty(m_DisplayRequiredIndicator)) && m_DisplayRequiredIndicator.Length == 2)
            {
                DisplayRequiredIndicatorInDO = "8801" + m_DisplayRequiredIndicator;
            }

            // This order fixes the layout inside 7F20: URL, then image template, then message.
            String DisplayControlValue = UserInteractionIndicatorsData + ApplicationImageAndImageEncInDO + DisplayMessageInDO;

            // When none of the three objects is present, no 7F20 wrapper is produced and the
            // trailing objects alone form the output.
            if (DisplayControlValue != "")
            {
                String ExtensionTemp = "";
                if (DisplayControlValue.Length > 254 && DisplayControlValue.Length <= 510)
                    ExtensionTemp += "81";
                else if (DisplayControlValue.Length > 510)
                    ExtensionTemp += "82";

                DisplayControlTemplate = "7F20" + ExtensionTemp + HexStringConverter.DecimalToHexString(DisplayControlValue.Length / 2) + DisplayControlValue;
                // Reads the field set on the line above; the trailing objects always follow in the
                // order head application, discretionary data, family, display indicator.
                UserInteractionParametersData = m_DisplayControlTemplate + HeadApplicationInDO + ApplicationDiscretionaryInDO
                                                 + ApplicationFamilyDSIInDO + DisplayRequiredIndicatorInDO;
            }
            else
            {
                DisplayControlTemplate = "";
                UserInteractionParametersData = HeadApplicationInDO + ApplicationDiscretionaryInDO
                                                    + ApplicationFamilyDSIInDO + DisplayRequiredIndicatorInDO;
            }

            // Every recalculation delivers its result here, so the applet view model must already
            // be set.
            AppletViewModel.UserInteractionParametersData = UserInteractionParametersData;
        }

        /// <summary>
        /// Get the error message for requested property
        /// </summary>
        /// <param name="propertyName">property name to validate</param>
        /// <returns>error message for the property</returns>
        protected override string GetValidationError(String propertyName)
        {
            // Empty means valid, and property names not listed here never report an error.
            string error = String.Empty;
            switch (propertyName)
            {
                case "UniformResourceLocator":
                    // Only odd lengths are reported; an empty URL is valid and is simply left out
                    // of the output.
                    if (m_UniformResourceLocator.Length % 2 != 0)
                        error = ("Uniform Resource Locator should be in byte format");
                    break;
                case "ApplicationImage":
                    if (m_ApplicationImage.Length % 2 != 0)
                        error = ("Application Image should be in byte format");
                    break;
                case "ImageEncodingFormat":
                    if (m_ImageEncodingFormat.Length % 2 != 0)
                        error = ("Image Encoding Format should be in byte format");
                    break;
                case "DisplayMessageContent":
                    // Content is required only when a message type other than None is
                    // selected.
                    if (DisplayMessage != DisplayMessageType.None && string.IsNullOrEmpty(m_DisplayMessageContent))
                        error = ("Display Message Content is required");
                    else if (DisplayMessage != DisplayMessageType.None && m_DisplayMessageContent.Length % 2 != 0)
                        error = ("Display Message Contant should be in byte format");
                    break;
                case "HeadApplication":
                    // The size rule is checked first, so an odd value shorter than 10 characters,
                    // such as 7, gets the minimum-size message, and the byte-format message
                    // appears only for odd lengths of 11 or more; an empty value passes both
                    // checks.
                    if (!(String.IsNullOrEmpty(m_HeadApplication)) && m_HeadApplication.Length < 10)
                        error = ("Head Application should not be less than 5 bytes");
                    else if (!(String.IsNullOrEmpty(m_HeadApplication)) && m_HeadApplication.Length % 2 != 0)
                        error = ("Head Application should be in byte format");
                    break;
                case "ApplicationDiscretionaryData":
                    if (m_ApplicationDiscretionaryData.Length % 2 != 0)
                        error = ("Application Discretionary Data should be in byte format");
                    break;
                case "ApplicationFamily":
                    // Any even length passes here, but the recalculation emits the family object
                    // only for exactly two characters, so a four-character value is accepted yet
                    // left out of the output; the display indicator below behaves the same way.
                    if (m_ApplicationFamily.Length % 2 != 0)
                        error = ("Application Family should be in byte format");
                    break;
                case "DisplayRequiredIndicator":
                    if (m_DisplayRequiredIndicator.Length % 2 != 0)
                        error = ("Display Required Indicator should be in byte format");
                    break;
                default:
                    break;
            }

            return error;
        }
        #endregion
    }
}
