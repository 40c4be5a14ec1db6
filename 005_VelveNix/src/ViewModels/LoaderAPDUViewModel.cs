/*
 * Holds one APDU test entry of a name, command bytes, expected response data and a status word, as
 * bindable strings. Each hex setter cleans what is typed before storing it, so the getters return
 * normalized text, and GetValidationError then checks the stored values by length and parity. The
 * status word goes through VerifyHexAndQuestionMark so that '?' survives the cleaning, while
 * command and expected data use HexStringConverter.VerifyHex.
 */
using System.Text;
using System.Text.RegularExpressions;
using VelveNix.Common;
using VelveNix.ViewModel.Base;

namespace VelveNix.ViewModels
{
    public class LoaderAPDUViewModel : BaseViewModel
    {
        #region Fields

        private string m_Name = string.Empty;
        private string m_ApduCommand = string.Empty;
        private string m_ExpectedData = string.Empty;
        private string m_StatusWord = string.Empty;

        #endregion

        #region Contructors

        /// <summary>
        /// Assigns through the properties, not the fields, so the initial values get the same hex
        /// cleaning as typed input.
        /// </summary>
        public LoaderAPDUViewModel(string name, string APDUcommand, string expectedData, string statusWord)
        {
            ApduCommand = APDUcommand;
            Name = name;
            ExpectedData = expectedData;
            StatusWord = statusWord;
        }

        #endregion

        #region Validations

        /// <summary>
        /// Uppercases and strips spaces, keeps only hex digits and the extra allowed character,
        /// then regroups the kept characters in pairs joined by the separator. For example "9a 0?"
        /// with Space and "?" becomes "9A 0?", and "abc" becomes "AB C" because an odd count leaves
        /// a lone last character. Null or empty input gives an empty string; any other character,
        /// such as G, is dropped.
        /// </summary>
        public static string VerifyHexAndQuestionMark(string input, HexStringConverter.HexSeparator separator, string omittedCharater)
        {
            if (string.IsNullOrEmpty(input))
            {
                return string.Empty;
            }

            StringBuilder verifiedHexString = new StringBuilder();
            Regex regex = new Regex("[" + omittedCharater + "0-9A-F]"); //!Check that it only HEX Chars are typed here
            input = input.Replace(" ", string.Empty).ToUpper();
            MatchCollection matches = regex.Matches(input);
            object[] buffer = new object[matches.Count];
            matches.CopyTo(buffer, 0);
            string separatorString = string.Empty;
            // Separators other than Space and Dollar, including None, leave the separator empty so
            // the pairs run together.
            switch (separator)
            {
                case HexStringConverter.HexSeparator.Space:
                    separatorString = " ";
                    break;
                case HexStringConverter.HexSeparator.Dollar:
                    separatorString = "$";
                    break;
            }

            for (int i = 0; i < buffer.Length; i = i + 2)
            {
                if (i != 0)
                {
                    verifiedHexString.Append(separatorString);
                }

                verifiedHexString.Append(buffer[i]);
                // Only true for the last index of an odd-length buffer; skipping the second append
                // there avoids reading past the end.
                if (buffer.Length - i != 1)
                {
                    verifiedHexString.Append(buffer[i + 1]);
                }
            }
            return verifiedHexString.ToString();
        }


        protected override string GetValidationError(string propertyName)
        {
            var error = "";
            switch (propertyName)
            {
                case "Name":
                    if (string.IsNullOrEmpty(m_Name.Trim()))
                    {
                        error = "Name is required"; break;
                    }
                    break;
                case "ApduCommand":
                    if (string.IsNullOrEmpty(m_ApduCommand.Trim()))
                    {
                        error = "APDU Command is required"; break;
                    }
                    else if (m_ApduCommand.Trim().Length % 2 == 1)
                    {
                        error = "APDU should be in byte format"; break;
                    }
                    else if (m_ApduCommand.Trim().Length < 10)
                    {
                        error = "APDU Command should be of at least 5 bytes"; break;
                    }
                    break;
                // Expected data may be empty; only an odd number of hex characters is rejected.
                case "ExpectedData":
                    if (m_ExpectedData.Trim().Length % 2 == 1)
                    {
                        error = "APDU should be in byte format"; break;
                    }
                    break;
                case "StatusWord":
                    if (string.IsNullOrEmpty(m_StatusWord.Trim()))
                    {
                        error = "Status Word is required"; break;
                    }
                    else if (m_StatusWord.Trim().Length % 2 == 1 || m_StatusWord.Trim().Length < 4)
                    {
                        error = "Status Word must be of 2 bytes"; break;
                    }
                    break;
            }
            return error;
        }

        #endregion

        #region Public Properties

        public string Name
        {
            get { return m_Name; }
            set
            {
                m_Name = value;
                OnPropertyChanged("Name");
            }
        }

        public string ApduCommand
        {
            get
            {
                return m_ApduCommand;
            }

            set
            {
                SetProperty(ref m_ApduCommand, HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None), "ApduCommand");
                OnPropertyChanged("ApduCommand");
            }

        }

        public string StatusWord
        {
            get
            {
                return m_StatusWord;
            }

            set
            {
                
                // Uses the local method with '?' as the extra allowed character and no separator,
                // so "90 0?" is stored as "900?".
                m_StatusWord = VerifyHexAndQuestionMark(value, HexStringConverter.HexSeparator.None, "?");
                OnPropertyChanged("StatusWord");
            }

        }

        public string ExpectedData
        {
            get
            {
                return m_ExpectedData;
            }

            set
            {
                SetProperty(ref m_ExpectedData, HexStringConverter.VerifyHex(value, HexStringConverter.HexSeparator.None), "ExpectedData");
                OnPropertyChanged("ExpectedData");
            }

        }

        #endregion
    }
}
