using System;
using GALVENIX.IO.SmartCard.DataTypes;

namespace VelveNix.SecurityProtocolManager
{
    /// <summary>
    /// Interface will be used as contract for Security Protocol Modules supported 
    /// </summary>
    internal interface ISecurityProtocolManager
    {
        /// <summary>
        /// Opens the session will contain the logic to develop the session
        /// </summary>
        /// <returns>TRUE if session is established</returns>
        bool EstablishSession();

        /// <summary>
        /// Transmits the command
        /// </summary>
        /// <param name="command">The APDU command</param>
        /// <param name="isWrappingRequired">Indicates whether the command must be wrapped</param>
        /// <returns>Response of the card</returns>
        ApduResponse TransmitCommand(ApduCommand command, bool isWrappingRequired = false);

        /// <summary>
        /// Unwraps the response data of the card
        /// </summary>
        /// <param name="dataToBeUnWrapped">The response data as hex</param>
        /// <returns>The clear response data</returns>
        string UnWrappResponseData(string dataToBeUnWrapped);

        /// <summary>
        /// Closes the session
        /// </summary>
        /// <returns>TRUE if session is closed</returns>
        bool CloseSession();

        /// <summary>
        /// Terminates the session forcefully
        /// </summary>
        void TerminateSession();

        /// <summary>
        /// Events raised by Security Protocol layer to capture and print the request/response in the Auditlogging
        /// </summary>
        event EventHandler<Common.GenericEventArgs<string>> CustomMessageSent;
    }
}
