using System;
using System.Collections.Generic;

using GALVENIX.IO.SmartCard.DataTypes;
using GALVENIX.IO.SmartCard.EnumTypes;
using GALVENIX.IO.SmartCard.EventArgsType;
using GALVENIX.IO.SmartCard.Facades;
using GALVENIX.IO.SmartCard.Utilities;

namespace GALVENIX.IO.SmartCard
{
    /// <summary>
    /// This class is used for the IOs to SmartCardService
    /// </summary>
    public class ServiceAwareSmartCardIo : ISmartCardIO
    {
        /// <summary>
        /// The PC/SC implementation that every call is delegated to, after the service check.
        /// </summary>
        private readonly ISmartCardIO cardIo;
        private readonly string cardReaderName;

        /// <summary>
        /// This class is used for the PC/SC IOs to SmartCardService.
        /// </summary>
        /// <param name="readerName">This name of card reader connected.</param>
        /// <param name="protocol"> This the card protocol APDUs will be send and received
        /// and should be same as card protocol in smart card service.</param>
        public ServiceAwareSmartCardIo(string readerName, Protocols protocol)
        {
            // Always wraps SmartCardIO, never the simulator.
            cardIo = new SmartCardIO(readerName, protocol);
            // The reader name is kept here, so CardReaderName never queries the wrapped instance.
            cardReaderName = readerName;
        }

        /// <summary>
        /// The service is started even while disposing, because disconnecting and releasing the
        /// context go through it.
        /// </summary>
        public void Dispose()
        {
            RunServiceIfNotRunning();
            cardIo.Dispose();
        }

        /// <summary>
        /// ConnectCard Gets/Sets card protocol.
        /// </summary>
        public Protocols CardProtocol
        {
            get
            {
                return cardIo.CardProtocol;
            }
            set
            {
                cardIo.CardProtocol = value;
            }
        }
        /// <summary>
        /// Get reader name to which this object is bound
        /// </summary>
        public string CardReaderName
        {
            get { return cardReaderName; }
        }

        /// <summary>
        /// Event fires when Card has been connected.
        /// </summary>
        public event EventHandler<GenericEventArgs<Atr>> CardConnected
        {
            // Handlers are attached directly to the wrapped instance, so the sender seen by
            // subscribers is that instance, not this wrapper.
            add { cardIo.CardConnected += value; }
            remove { cardIo.CardConnected -= value; }
        }
        /// <summary>
        /// Event fires when Card has been disconnected.
        /// </summary>
        public event EventHandler<EventArgs> CardDisconnected
        {
            add { cardIo.CardDisconnected += value; }
            remove { cardIo.CardDisconnected -= value; }
        }
        /// <summary>
        /// Event fires when Card has been reconnected.
        /// </summary>
        public event EventHandler<GenericEventArgs<Atr>> CardReconnected
        {
            add { cardIo.CardReconnected += value; }
            remove { cardIo.CardReconnected -= value; }
        }
        /// <summary>
        /// Event fires when Card has been inserted.
        /// </summary>
        public event EventHandler<EventArgs> CardInserted
        {
            add { cardIo.CardInserted += value; }
            remove { cardIo.CardInserted -= value; }
        }
        /// <summary>
        /// Event fires when Card has been removed.
        /// </summary>
        public event EventHandler<EventArgs> CardRemoved
        {
            add { cardIo.CardRemoved += value; }
            remove { cardIo.CardRemoved -= value; }
        }
        /// <summary>
        /// Event fires when card drive removed.
        /// </summary>
        public event EventHandler<EventArgs> CardDriveRemoved
        {
            add { cardIo.CardDriveRemoved += value; }
            remove { cardIo.CardDriveRemoved -= value; }
        }
        /// <summary>
        /// event fires when card drive added.
        /// </summary>
        public event EventHandler<EventArgs> CardDriveAdded
        {
            add { cardIo.CardDriveAdded += value; }
            remove { cardIo.CardDriveAdded -= value; }
        }
        /// <summary>
        /// Event fires when APDU command has been sent.
        /// </summary>
        public event EventHandler<GenericEventArgs<ApduCommand>> ApduCommandSent
        {
            add { cardIo.ApduCommandSent += value; }
            remove { cardIo.ApduCommandSent -= value; }
        }
        /// <summary>
        /// Event fires when response has been received.
        /// </summary>
        public event EventHandler<GenericEventArgs<ApduResponse>> ApduResponseReceived
        {
            add { cardIo.ApduResponseReceived += value; }
            remove { cardIo.ApduResponseReceived -= value; }
        }

        /// <summary>
        /// The connect function establishes a connection (using a specific resource manager context) between the calling application and a smart card contained by a specific reader. If no card exists in the specified reader, an error is returned according to the error provided by the server itself. If a smart card resource is available, it is assigned to the calling application, and the initialization type is performed. Once a connection is made, the handle hCard can continue to be used until the calling application terminates or calls  SCardDisconnect(). The handle may be used to start a transaction and has no time-out for completing a transaction. 
        /// </summary>
        public void ConnectCard()
        {
            RunServiceIfNotRunning();
            cardIo.ConnectCard();
        }

        /// <summary>
        /// Reconnect with card without reset.
        /// </summary>
        public void ReconnectCard()
        {
            RunServiceIfNotRunning();
            cardIo.ReconnectCard();
        }

        /// <summary>
        /// This function marks the card to be reset for next use. Reconnect only marks the card for reset, the actual response with new ATR should be acquired using GetAtr() or GetCardStatus() function. For this to get updated, the transmit should be done within some time (recommended is 1 Second). Any API calls within this time may return back the last response readied. So a minimum of 1 second delay should be introduced before GetAtr() or GetCardStatus() calls.
        /// SpecialCase:If the card is already in use by another thread, This function STILL returns success even though the command is pending and not being executed.
        /// </summary>
        public void ReconnectCard(Disposition disposition)
        {
            RunServiceIfNotRunning();
            cardIo.ReconnectCard(disposition);
        }


        /// <summary>
        /// Disconnect with card with default disposition i.e. Power down. If card has not been connected to the reader then nothing is done.
        /// </summary>
        public void DisconnectCard()
        {
            RunServiceIfNotRunning();
            cardIo.DisconnectCard();
        }

        public void DisconnectCard(Disposition disposition)
        {
            RunServiceIfNotRunning();
            cardIo.DisconnectCard(disposition);
        }


        /// <summary>
        /// The GetATR function returns information about the attached card. GetATR is a predefined attribute and is automatically maintained by the server. GetATR can be called by simple applications when there is a single connected card. However, when multiple cards are connected, an application may direct GetAttrib() to a specific card by using the Connect() function and specifying the appropriate connection. 
        /// </summary>
        /// <returns>ATR value that has been received from card.</returns>
        public byte[] GetAtr()
        {
            RunServiceIfNotRunning();
            return cardIo.GetAtr();
        }

        /// <summary>
        /// GetCardStatus returns the current status of the named reader. If a card is in the reader, its ATR is also returned.
        /// </summary>
        /// <returns>CardStatus</returns>
        public CardStatus GetCardStatus()
        {
            RunServiceIfNotRunning();
            return cardIo.GetCardStatus();
        }

        /// <summary>
        /// Send APDU command to connected reader using the current transmit function.
        /// </summary>
        /// <param name="apduCommand">APDU command</param>
        public ApduResponse SendApdu(ApduCommand apduCommand)
        {
            RunServiceIfNotRunning();
            return cardIo.SendApdu(apduCommand);
        }

        [Obsolete(" Use GetReaderStatus method in place of this method")]
        public bool IsCardConnected()
        {
            RunServiceIfNotRunning();
            return cardIo.IsCardConnected();
        }

        [Obsolete(" Use GetReaderStatus method in place of this method")]
        public bool IsCardSeated()
        {
            RunServiceIfNotRunning();
            // The service is started before the call even though the simulator variant of this
            // method throws NotSupportedException.
            return cardIo.IsCardSeated();
        }

        /// <summary>
        /// Get reader status i.e.  Checks whether the card is seated into the reader and it is connected using PC/SC APIs.
        /// </summary>
        /// <param name="isCardSeated">Tells whether card is seated to the reader i.e. Present</param>
        /// <param name="isCardConnected">Tells whether card has been connected.</param>
        public void GetReaderStatus(out bool isCardSeated, out bool isCardConnected)
        {
            RunServiceIfNotRunning();
            cardIo.GetReaderStatus(out isCardSeated, out isCardConnected);
        }
        
        /// <summary>
        /// It disconnect, connect with the card, i.e. ATR is changed
        /// </summary>
        public byte[] ColdReset()
        {
            RunServiceIfNotRunning();
            return cardIo.ColdReset();
        }
        
        /// <summary>
        /// It reconnect with the card, i.e. ATR is changed.
        /// </summary>
        public byte[] WarmReset()
        {
            RunServiceIfNotRunning();
            return cardIo.WarmReset();
        }
        
        /// <summary>
        /// This method is used to get card readers attached to the Machine.
        /// </summary>
        /// <returns> Static list of Card reader names</returns>
        public static IList<String> GetReaderList()
        {
            // Static members check the service as well, because they open their own PC/SC
            // contexts.
            RunServiceIfNotRunning();
            return SmartCardIO.GetReaderList();
        }

        public static Dictionary<String, KeyValuePair<byte[], uint>> GetCardReadersAndCardATR()
        {
            RunServiceIfNotRunning();
            return SmartCardIO.GetCardReadersAndCardATR();
        }

        /// <summary>
        /// Method to find all readers connected to the machine and their associated card atr.
        /// </summary>
        /// <param name="atrbytes"></param>
        public static List<String> GetCardReaderNamefromATR(byte[] atrbytes)
        {
            RunServiceIfNotRunning();
            return SmartCardIO.GetCardReaderNamefromATR(atrbytes);
        }
        
        /// <summary>
        /// Checks and starts the service on every call. Nothing guards against two threads both
        /// seeing it stopped and both calling Start.
        /// </summary>
        public static void RunServiceIfNotRunning()
        {
            if (!SmartCardService.Status)
                SmartCardService.Start();
        }
    }
}
