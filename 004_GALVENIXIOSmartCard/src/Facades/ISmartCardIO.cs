using System;
using GALVENIX.IO.SmartCard.DataTypes;
using GALVENIX.IO.SmartCard.EnumTypes;
using GALVENIX.IO.SmartCard.EventArgsType;

namespace GALVENIX.IO.SmartCard.Facades
{
    /// <summary>
    /// Facade over one card reader; call ConnectCard before sending commands or reading card
    /// status.
    /// </summary>
    public interface ISmartCardIO : IDisposable
    {
        Protocols CardProtocol { get; set; }

        string CardReaderName { get; }

        event EventHandler<GenericEventArgs<Atr>> CardConnected;
        event EventHandler<EventArgs> CardDisconnected;
        event EventHandler<GenericEventArgs<Atr>> CardReconnected;
        event EventHandler<EventArgs> CardInserted;
        event EventHandler<EventArgs> CardRemoved;
        /// <summary>
        /// Raised when the reader device itself goes away, not the card.
        /// </summary>
        event EventHandler<EventArgs> CardDriveRemoved;
        event EventHandler<EventArgs> CardDriveAdded;
        /// <summary>
        /// Raised around SendApdu so that traffic can be logged or watched.
        /// </summary>
        event EventHandler<GenericEventArgs<ApduCommand>> ApduCommandSent;
        event EventHandler<GenericEventArgs<ApduResponse>> ApduResponseReceived;

        void ConnectCard();

        void ReconnectCard();

        /// <summary>
        /// The disposition says what happens to the card before the session is set up again.
        /// </summary>
        void ReconnectCard(Disposition disposition);

        void DisconnectCard();

        /// <summary>
        /// The disposition says whether the card is left, reset, unpowered or ejected.
        /// </summary>
        void DisconnectCard(Disposition disposition);

        /// <summary>
        /// Gets Atr from the card.
        /// </summary>
        /// <returns></returns>
        byte[] GetAtr();

        /// <summary>
        /// To be used only to get the card state
        /// </summary>
        /// <returns>Card status in byte</returns>
        CardStatus GetCardStatus();

        /// <summary>
        /// Transmit the apdu command.
        /// </summary>
        /// <param name="apduCommand">Apdu command to be sent to the card.</param>
        /// <returns>ApduResponse received after transmitting the apdu Command to the card</returns>
        ApduResponse SendApdu(ApduCommand apduCommand);

        /// <summary>
        /// To be used only to get the card state
        /// </summary>
        /// <returns></returns>
        [Obsolete]
        bool IsCardConnected();

        /// <summary>
        /// To be used only to get the card state
        /// </summary>
        /// <returns></returns>
        [Obsolete]
        bool IsCardSeated();

        /// <summary>
        /// To be used only to get the card state
        /// </summary>
        /// <param name="isCardSeated"></param>
        /// <param name="isCardConnected"></param>
        void GetReaderStatus(out bool isCardSeated, out bool isCardConnected);

        /// <summary>
        /// Cold reset the ICC card
        /// </summary>
        byte[] ColdReset();

        /// <summary>
        /// Warm reset the ICC card
        /// </summary>
        byte[] WarmReset();
    }
}
