/*
 * Declares a secured session: establish it, transmit commands with or without wrapping, unwrap
 * response text, then close or terminate it, reporting text through an event.
 */
using VelveNix.Common;
using GALVENIX.IO.SmartCard.DataTypes;
using System;

namespace VelveNix.SecurityProtocolManager
{
    interface ISecurityProtocolManager
    {
        event EventHandler<GenericEventArgs<string>> CustomMessageSent;

        bool EstablishSession();

        ApduResponse TransmitCommand(ApduCommand command, bool isWrappingRequired);
        string UnWrappResponseData(string dataToBeUnWrapped);

        bool CloseSession();
        void TerminateSession();
    }
}
