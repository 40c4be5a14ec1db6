/*
 * Declares card session handling over ISmartCardIO. It connects, checks and disconnects the card,
 * and runs a secured session through establish, transmit, unwrap, close and terminate calls.
 * Events report sent commands, received responses and other messages.
 */
using VelveNix.Common;
using GALVENIX.IO.SmartCard.DataTypes;
using GALVENIX.IO.SmartCard.Facades;
using System;

namespace VelveNix.SessionManager
{
	interface ISessionManager
	{
		event EventHandler<GenericEventArgs<string>> ApduCommandSent;
		event EventHandler<GenericEventArgs<string>> ApduResponseReceived;
		event EventHandler<GenericEventArgs<string>> CustomMessageSent;

		ISmartCardIO ConnectCard();
        bool IsCardConnected();
		void DisconnectCard();
        bool EstablishSession();
        /// <summary>
        /// isWrappingRequired defaults to false here. ISecurityProtocolManager.TransmitCommand has
        /// no default, so callers of that interface must always pass it.
        /// </summary>
        ApduResponse TransmitCommand(ApduCommand command, bool isWrappingRequired = false);
        string UnWrapResponseData(string dataToBeUnWrapped);

        bool CloseSession();
        void TerminateSession();

        string AID {get;set;}

        object Configuration { get; set; }
        object OverConfiguration { get; set; }
    }
}
