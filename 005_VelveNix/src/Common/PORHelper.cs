using System;
using System.Collections.Generic;
using GALVENIX.IO.SmartCard.DataTypes;
using VelveNix.AlgoManager;
using VelveNix.CommandsManager;
using VelveNix.Enums;
using VelveNix.Exceptions;
using VelveNix.Models.Configurations;
using VelveNix.SecurityProtocolManager.SCP81SupportedClasses;
using VelveNix.SessionManager;

namespace VelveNix.Common
{
    /// <summary>
    /// Reads the card's answer to a command sent over the air: the proof of receipt (POR) of an
    /// SCP80 short message, or the HTTP POST of an SCP81 session. It gives the response data and
    /// the status word of the last command the card ran.
    /// </summary>
    internal static class PORHelper
    {
        #region Fields

        /// <summary>
        /// True when the last command answered 6310 (more data available).
        /// </summary>
        public static bool isMoreDataAvailable;

        /// <summary>
        /// The command whose answer is being read.
        /// </summary>
        public static ApduCommand lastCommandRun;

        /// <summary>
        /// True while the packages are being linked to their applets; a failed POR is then
        /// reported in <see cref="linkPackageErrorMessage"/> instead of being thrown.
        /// </summary>
        public static bool isLinkPackage;

        /// <summary>
        /// The failure of the POR read while linking packages, empty when there was none.
        /// </summary>
        public static string linkPackageErrorMessage = string.Empty;

        /// <summary>
        /// The status word of the last command the card ran, e.g. "9000"; null when the card gave none.
        /// </summary>
        public static string StatusWord_LastExecutedCommand;

        #endregion

        #region SCP80

        /// <summary>
        /// Reads the POR that answers an SCP80 envelope: from the envelope's response data
        /// (SMS-DELIVER-REPORT, status 61xx/9Fxx) or from the SEND SHORT MESSAGE the card asks
        /// to send (SMS-SUBMIT, status 91xx).
        /// </summary>
        /// <param name="sessionManager">The session the envelope was sent on.</param>
        /// <param name="response">The card's response to the envelope.</param>
        /// <param name="finalResponse">The response of the last command: its data and status word.</param>
        /// <returns>The response data: in compact format that of the last command; in expanded format the R-APDU list.</returns>
        public static string FetchedDataFromSmsDeliverOrSubmit(ISessionManager sessionManager, ApduResponse response, out ApduResponse finalResponse)
        {
            finalResponse = null;
            StatusWord_LastExecutedCommand = null;
            if (response == null)
            {
                return string.Empty;
            }

            string responsePacket = null;
            if (response.Sw1 == 0x61 || response.Sw1 == 0x9F)
            {
                ApduResponse reportResponse = sessionManager.TransmitCommand(CommandBuilder.GetResponseCommand(response.Sw2), false);
                responsePacket = reportResponse == null ? null : reportResponse.ResponseData;
            }
            else if (response.Sw1 == 0x91)
            {
                responsePacket = GetUserDataOfSmsSubmit(sessionManager, response);
            }

            if (string.IsNullOrEmpty(responsePacket))
            {
                // No POR: the envelope's own status is the answer.
                finalResponse = response;
                StatusWord_LastExecutedCommand = response.Sw1Sw2;
                return string.Empty;
            }

            // The user data header (UDHL 02, IEI 71, IEIDL 00) precedes the response packet.
            if (responsePacket.StartsWith("027100", StringComparison.Ordinal))
            {
                responsePacket = responsePacket.Substring(6);
            }

            // RPL (2 bytes), RHL (1) and TAR (3) stay clear; the rest starts with the counter.
            string porData = sessionManager.UnWrapResponseData(responsePacket.Substring(12));
            if (string.IsNullOrEmpty(porData) || porData.Length < 14)
            {
                throw new VelveNixException("Invalid POR: " + responsePacket);
            }

            string statusCode = porData.Substring(12, 2);
            if (statusCode != "00")
            {
                string message = "POR Response Status : " + CardManager.CardManager.GetPorResponseStatusDescription(statusCode);
                if (isLinkPackage)
                {
                    linkPackageErrorMessage = ";" + message;
                    return string.Empty;
                }

                throw new VelveNixException(message);
            }

            string additionalData = porData.Substring(14);
            string data;
            string lastResponse;
            if (IsExpandedFormat(sessionManager))
            {
                // The R-APDU list: the last R-APDU ends with its status word; an indefinite list
                // ends with 0000.
                data = additionalData;
                string list = additionalData.StartsWith("AF", StringComparison.Ordinal) && additionalData.EndsWith("0000", StringComparison.Ordinal)
                    ? additionalData.Substring(0, additionalData.Length - 4) : additionalData;
                lastResponse = list.Length >= 4 ? list.Substring(list.Length - 4) : "9000";
            }
            else
            {
                // Number of commands run (1 byte), status word of the last one, its response data.
                data = additionalData.Length > 6 ? additionalData.Substring(6) : string.Empty;
                lastResponse = data + (additionalData.Length >= 6 ? additionalData.Substring(2, 4) : "9000");
            }

            finalResponse = new ApduResponse(lastResponse);
            StatusWord_LastExecutedCommand = finalResponse.Sw1Sw2;
            isMoreDataAvailable = StatusWord_LastExecutedCommand == StatusWord.MoreDataAvailable;
            return data;
        }

        #endregion

        #region SCP81

        /// <summary>
        /// Reads the card's answer in an SCP81 session: fetches the proactive commands the card
        /// has pending, collects the channel data of its SEND DATA commands (its HTTP POST as
        /// TLS records), deciphers the records and takes the response out of the HTTP body.
        /// </summary>
        /// <param name="sessionManager">The session the command was sent on.</param>
        /// <param name="response">The card's last response, 91xx.</param>
        /// <param name="finalResponse">The response of the last command: its data and status word; null when the card sent none.</param>
        /// <returns>The response data of the last command.</returns>
        public static string FetchedDataFromHttpResponse(ISessionManager sessionManager, ApduResponse response, out ApduResponse finalResponse)
        {
            finalResponse = null;
            StatusWord_LastExecutedCommand = null;
            string channelData = string.Empty;
            while (response != null && response.Sw1 == 0x91)
            {
                ApduResponse proactiveCommand = sessionManager.TransmitCommand(CommandBuilder.GetFetchCommand(response.Sw2), false);
                if (proactiveCommand == null)
                {
                    break;
                }

                bool isSendData = false;
                foreach (string tlv in CommonUtility.ProactiveCommand_Parser(proactiveCommand.ResponseData))
                {
                    string tag = tlv.Substring(0, 2);
                    if ((tag == "01" || tag == "81") && tlv.Substring(6, 2) == "43")
                    {
                        isSendData = true;
                    }
                    else if (tag == "36" || tag == "B6")
                    {
                        channelData += tlv.Substring(tlv.Substring(2, 2) == "81" ? 6 : 4);
                    }
                }

                // SEND DATA is answered with the free buffer (37 01 FF); other commands plainly.
                response = sessionManager.TransmitCommand(CommandBuilder.GetTerminalResponse(HexStringConverter.ToByteArray(proactiveCommand.ResponseData), isSendData ? Constants.CHANNEL_DATA_FULL_TLV : string.Empty), false);
            }

            string httpMessage = GetApplicationData(channelData);
            if (string.IsNullOrEmpty(httpMessage))
            {
                return string.Empty;
            }

            // Data of the last command followed by its status word.
            string lastResponse = sessionManager.UnWrapResponseData(httpMessage);
            if (string.IsNullOrEmpty(lastResponse) || lastResponse.Length < 4)
            {
                return string.Empty;
            }

            finalResponse = new ApduResponse(lastResponse);
            StatusWord_LastExecutedCommand = finalResponse.Sw1Sw2;
            isMoreDataAvailable = StatusWord_LastExecutedCommand == StatusWord.MoreDataAvailable;
            return finalResponse.ResponseData;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Gets a value indicating whether the SCP80 configuration of the session sends its
        /// commands in expanded format.
        /// </summary>
        private static bool IsExpandedFormat(ISessionManager sessionManager)
        {
            SCP80 configuration = (sessionManager.Configuration as SCP80) ?? (sessionManager.OverConfiguration as SCP80);
            return configuration != null
                && (configuration.CommandDataFormat == CommandDataFormat.Expanded || configuration.CommandDataFormat == CommandDataFormat.Expanded_Indefinite);
        }

        /// <summary>
        /// Fetches the SEND SHORT MESSAGE the card has pending, answers it, and gives the user
        /// data of its SMS-SUBMIT.
        /// </summary>
        private static string GetUserDataOfSmsSubmit(ISessionManager sessionManager, ApduResponse response)
        {
            string userData = null;
            while (response != null && response.Sw1 == 0x91)
            {
                ApduResponse proactiveCommand = sessionManager.TransmitCommand(CommandBuilder.GetFetchCommand(response.Sw2), false);
                if (proactiveCommand == null)
                {
                    return userData;
                }

                foreach (string tlv in CommonUtility.ProactiveCommand_Parser(proactiveCommand.ResponseData))
                {
                    string tag = tlv.Substring(0, 2);
                    if (tag == Constants.SMS_TPDU_TAG || tag == Constants.SMS_TPDU_TAG_CR)
                    {
                        userData = GetUserData(tlv.Substring(tlv.Substring(2, 2) == "81" ? 6 : 4));
                    }
                }

                response = sessionManager.TransmitCommand(CommandBuilder.GetTerminalResponse(HexStringConverter.ToByteArray(proactiveCommand.ResponseData)), false);
                if (userData != null)
                {
                    break;
                }
            }

            return userData;
        }

        /// <summary>
        /// Gives the user data of an SMS-SUBMIT TPDU (3GPP TS 23.040): first octet, message
        /// reference, destination address, PID, DCS, validity period, user data length, user data.
        /// </summary>
        private static string GetUserData(string tpdu)
        {
            int firstOctet = HexStringConverter.HexStringToDecimal(tpdu.Substring(0, 2));
            int addressDigits = HexStringConverter.HexStringToDecimal(tpdu.Substring(4, 2));
            int index = 8 + ((addressDigits + 1) / 2 * 2);
            index += 4;
            switch ((firstOctet >> 3) & 0x03)
            {
                case 2:
                    index += 2;
                    break;
                case 1:
                case 3:
                    index += 14;
                    break;
            }

            int userDataLength = HexStringConverter.HexStringToDecimal(tpdu.Substring(index, 2));
            string userData = tpdu.Substring(index + 2);
            return userData.Length > userDataLength * 2 ? userData.Substring(0, userDataLength * 2) : userData;
        }

        /// <summary>
        /// Gives the content of the application data records among TLS records sent by the card:
        /// deciphered with the client keys when a cipher is in use, without MAC and padding.
        /// </summary>
        private static string GetApplicationData(string records)
        {
            string applicationData = string.Empty;
            int macLength = new Utility().GetCipherSuiteMACLength();
            while (records.Length >= 10)
            {
                string contentType = records.Substring(0, 2);
                int length = HexStringConverter.HexStringToDecimal(records.Substring(6, 4)) * 2;
                string fragment = records.Substring(10, Math.Min(length, records.Length - 10));
                records = records.Substring(10 + fragment.Length);
                if (contentType != Constants.APPLICATION_DATA_PROTOCOL)
                {
                    continue;
                }

                if (!string.IsNullOrEmpty(Constants.algoToBeApply))
                {
                    byte[] key = HexStringConverter.ToByteArray(ApplicationData.clientWriteKey);
                    byte[] iv = HexStringConverter.ToByteArray(ApplicationData.current_ClientIv);
                    byte[] cipherText = HexStringConverter.ToByteArray(fragment);
                    byte[] plainText = Constants.algoToBeApply == Constants.ALGO_AES
                        ? AES.Decrypt(key, iv, cipherText, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None)
                        : TrippleDES.Decrypt(key, iv, cipherText, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);
                    ApplicationData.current_ClientIv = fragment.Substring(fragment.Length - (Constants.blockLength * 2));
                    fragment = HexStringConverter.FromByteArray(plainText);

                    // TLS 1.1 and 1.2 put an explicit IV block in front; the padding length is the last byte.
                    if (Constants.TlsVersionString != Constants.TLS_1_0)
                    {
                        fragment = fragment.Substring(Constants.blockLength * 2);
                    }

                    int padding = (HexStringConverter.HexStringToDecimal(fragment.Substring(fragment.Length - 2)) + 1) * 2;
                    fragment = fragment.Substring(0, fragment.Length - padding);
                }

                applicationData += fragment.Substring(0, Math.Max(0, fragment.Length - macLength));
            }

            return applicationData;
        }

        #endregion
    }
}
