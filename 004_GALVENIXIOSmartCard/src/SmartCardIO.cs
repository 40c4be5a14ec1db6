namespace GALVENIX.IO.SmartCard
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using GALVENIX.IO.SmartCard.DataTypes;
    using GALVENIX.IO.SmartCard.EnumTypes;
    using GALVENIX.IO.SmartCard.EventArgsType;
    using GALVENIX.IO.SmartCard.ExceptionTypes;
    using GALVENIX.IO.SmartCard.Facades;
    using GALVENIX.IO.SmartCard.ManagedTypes;
    using GALVENIX.IO.SmartCard.Utilities;

    /// <summary>
    /// The "SmartCardIO" provides apis to connect smart card, reconnect smart card, disconnect smart card and send/receive APDU from smart card.
    /// </summary>
    public class SmartCardIO : ISmartCardIO, IDisposable
    {
        #region Fields

        /// <summary>
        /// Return code of a successful smart card call.
        /// </summary>
        private const int ScardSuccess = 0;

        /// <summary>
        /// Return code when no card reader is available.
        /// </summary>
        private const long ScardNoReadersAvailable = 0x8010002E;

        /// <summary>
        /// System scope of the resource manager context.
        /// </summary>
        private const uint ScardScopeSystem = 2;

        /// <summary>
        /// Timeout of a status change request that returns immediately.
        /// </summary>
        private const uint ImmediateTimeout = 0;

        /// <summary>
        /// Timeout of the waiting status change requests in milliseconds.
        /// </summary>
        private const uint StatusChangeTimeout = 2500000000;

        /// <summary>
        /// Reader state: current state is unknown.
        /// </summary>
        private const uint ScardStateUnaware = 0x0;

        /// <summary>
        /// Reader state: state has changed.
        /// </summary>
        private const uint ScardStateChanged = 0x2;

        /// <summary>
        /// Reader state: no card in the reader.
        /// </summary>
        private const uint ScardStateEmpty = 0x10;

        /// <summary>
        /// Reader state: card present in the reader.
        /// </summary>
        private const uint ScardStatePresent = 0x20;

        /// <summary>
        /// Reader state: card atr matches.
        /// </summary>
        private const uint ScardStateAtrMatch = 0x40;

        /// <summary>
        /// Holds the pci for raw protocol.
        /// </summary>
        private static readonly IntPtr SCARD_PCI_RAW;

        /// <summary>
        /// Holds the pci for t0 protocol.
        /// </summary>
        private static readonly IntPtr SCARD_PCI_T0;

        /// <summary>
        /// Holds the pci for t1 protocol.
        /// </summary>
        private static readonly IntPtr SCARD_PCI_T1;

        /// <summary>
        /// Resource manager context of this instance.
        /// </summary>
        private UInt32 _cardContext;

        /// <summary>
        /// Card scope.
        /// </summary>
        private static CardScope _scope;

        /// <summary>
        /// used to support cancellation.
        /// </summary>
        private static readonly System.Threading.AutoResetEvent Waiter = new System.Threading.AutoResetEvent(false);

        /// <summary>
        /// Delegate which helps to run card detection in seperate thread.
        /// </summary>
        private delegate void CheckRunCardDetection();

        /// <summary>
        /// Name of the card reader.
        /// </summary>
        private readonly string cardReaderName;

        /// <summary>
        /// Native methods wrapper instace, which actually invokes the underlying native methods.
        /// </summary>
        private readonly NativeMethodsWrapperBase nativeMethodWrapper;

        /// <summary>
        /// Card share modes.
        /// </summary>
        private readonly CardShareMode shareMode;

        /// <summary>
        /// Holds the status whether card detection thread is alive.
        /// </summary>
        private volatile bool isAlive;

        /// <summary>
        /// Active protocol.
        /// </summary>
        private int activeProtocol;

        /// <summary>
        /// Card handler.
        /// </summary>
        private UInt32 cardHandler;

        /// <summary>
        /// Card protocol T0 or T1, or Raw Transfer
        /// </summary>
        private Protocols protocol;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SmartCardIO" /> class.
        /// </summary>
        /// <param name="cardReaderName">
        /// The card reader name.
        /// </param>
        /// <param name="protocol">
        /// The protocol.
        /// </param>
        public SmartCardIO(string cardReaderName, Protocols protocol)
            : this(cardReaderName, protocol, new NativeMethodWrapper())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SmartCardIO" /> class.
        /// </summary>
        /// <param name="cardReaderName">
        /// The card reader name.
        /// </param>
        /// <param name="protocol">
        /// The protocol.
        /// </param>
        /// <param name="nativeMethodWrapper">
        /// The native methods wrapper.
        /// </param>
        public SmartCardIO(string cardReaderName, Protocols protocol, NativeMethodsWrapperBase nativeMethodWrapper)
        {
            // The wrapper is stored before the argument checks and is not itself checked; a null
            // wrapper only fails later, when EstablishContext calls it.
            this.nativeMethodWrapper = nativeMethodWrapper;
            if (string.IsNullOrEmpty(cardReaderName))
            {
                // Empty names are rejected the same way as null, so a caller sees
                // ArgumentNullException for both.
                throw new ArgumentNullException("cardReaderName");
            }

            if (protocol == Protocols.None)
            {
                throw new ArgumentException("Please provide a valid protocol to make connection with specified card reader.");
            }

            this.cardReaderName = cardReaderName;
            // Goes through the property, so CardProtocol and the backing field always agree from
            // construction on.
            this.CardProtocol = protocol;
            // The scope is static, so every instance shares it; each instance holds its own context.
            _scope = CardScope.System;
            this.shareMode = CardShareMode.Exclusive;

            // Must be set before detection starts, because the detection loop exits at once while
            // this flag is false.
            this.isAlive = true;

            //// Establish a context.
            this.EstablishContext();

            //// Start card detection.
            this.StartCardDetection();
        }

        /// <summary>
        /// Initializes static members of the <see cref="SmartCardIO"/> class.
        /// </summary>
        static SmartCardIO()
        {
            // Get library
            var library = NativeMethods.LoadLibrary("Winscard.dll");
            // These are addresses of the exported protocol control blocks inside Winscard.dll; the
            // library is never freed, so the addresses stay valid for the life of the process.
            SCARD_PCI_T0 = NativeMethods.GetProcAddress(library, "g_rgSCardT0Pci");
            SCARD_PCI_T1 = NativeMethods.GetProcAddress(library, "g_rgSCardT1Pci");
            SCARD_PCI_RAW = NativeMethods.GetProcAddress(library, "g_rgSCardRawPci");
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when [card connected].
        /// </summary>
        public event EventHandler<GenericEventArgs<Atr>> CardConnected;

        /// <summary>
        /// Occurs when [card disconnected].
        /// </summary>
        public event EventHandler<EventArgs> CardDisconnected;

        /// <summary>
        /// Occurs when [card reconnected].
        /// </summary>
        public event EventHandler<GenericEventArgs<Atr>> CardReconnected;

        /// <summary>
        /// Occurs when [card inserted].
        /// </summary>
        public event EventHandler<EventArgs> CardInserted;

        /// <summary>
        /// Occurs when [card removed].
        /// </summary>
        public event EventHandler<EventArgs> CardRemoved;

        /// <summary>
        /// Occurs when [card drive removed].
        /// </summary>
        public event EventHandler<EventArgs> CardDriveRemoved;

        /// <summary>
        /// Occurs when [card drive added].
        /// </summary>
        public event EventHandler<EventArgs> CardDriveAdded;

        /// <summary>
        /// Occurs when [apdu command sent].
        /// </summary>
        public event EventHandler<GenericEventArgs<ApduCommand>> ApduCommandSent;

        /// <summary>
        /// Occurs when [apdu response received].
        /// </summary>
        public event EventHandler<GenericEventArgs<ApduResponse>> ApduResponseReceived;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the card protocol.
        /// </summary>
        public Protocols CardProtocol
        {
            get
            {
                return this.protocol;
            }

            set
            {
                this.protocol = value;
            }
        }

        /// <summary>
        /// Gets the card reader name.
        /// </summary>
        public string CardReaderName
        {
            get
            {
                return this.cardReaderName;
            }
        }

        #endregion

        #region Public methods and operators

        /// <summary>
        /// Connects smart card.
        /// </summary>
        /// <exception cref="SmartcardException">
        /// If connect card fails, throws SmartcardException.
        /// </exception>
        public void ConnectCard()
        {
            UInt32 cardHandle;
            int localActiveProtocol;

            // Call native method to connect card.
            var error = this.nativeMethodWrapper.SCardConnect(
                _cardContext, 
                this.cardReaderName, 
                (int)this.shareMode, 
                (int)this.CardProtocol, 
                out cardHandle, 
                out localActiveProtocol);

            // Any nonzero return leaves the old handle and protocol untouched, so a failed connect
            // keeps the previous state.
            if (error != ScardSuccess)
            {
                throw new SmartcardException(CardErrorCode.GetErrorCodeDetails(error), error);
            }

            this.cardHandler = cardHandle;
            this.activeProtocol = localActiveProtocol;

            // The ATR is read through a fresh reader enumeration after the handle is stored; if
            // that lookup throws, the card remains connected but CardConnected is not raised.
            this.InvokeCardConnected(new GenericEventArgs<Atr>(new Atr(this.GetAtr())));
        }

        /// <summary>
        /// Performs warm reset on smart card.
        /// </summary>
        public void ReconnectCard()
        {
            // A warm reset keeps the card powered and resets it; see the overload for the other
            // dispositions.
            this.ReconnectCard(Disposition.Reset);
        }

        /// <summary>
        /// Performs warm reset on smart card with disposition.
        /// </summary>
        /// <param name="disposition">
        /// The disposition value.
        /// </param>
        public void ReconnectCard(Disposition disposition)
        {
            // Get active protocol
            var inActiveProtocol = (uint)this.activeProtocol;
            // The protocol negotiated on connect is offered back as the preferred protocol for the
            // reconnect.
            int localActiveProtocol;

            // Call native method to reconnect card.
            var error = this.nativeMethodWrapper.SCardReconnect(
                this.cardHandler, (uint)this.shareMode, inActiveProtocol, (uint)disposition, out localActiveProtocol);

            if (error != ScardSuccess)
            {
                throw new SmartcardException(CardErrorCode.GetErrorCodeDetails(error), error);
            }

            // The card may negotiate a different protocol after a reset, so the stored value is
            // replaced with the one returned.
            this.activeProtocol = localActiveProtocol;
            this.InvokeCardReconnected(new GenericEventArgs<Atr>(new Atr(this.GetAtr())));
        }

        /// <summary>
        /// Disconnects smart card.
        /// </summary>
        public void DisconnectCard()
        {
            // Unpower cuts card power, so the next connect performs a cold reset.
            this.DisconnectCard(Disposition.Unpower);
        }

        /// <summary>
        /// Performs cold reset on smart card with disposition value.
        /// </summary>
        /// <param name="disposition">The disposition value.</param>
        /// <exception cref="SmartcardException">Throws SmartcardException.</exception>
        public void DisconnectCard(Disposition disposition)
        {
            // A zero handle means not connected, so disconnecting twice is a no-op and raises no
            // event.
            if (this.cardHandler == 0)
            {
                return;
            }

            // Call native method to disconnect card.
            var error = this.nativeMethodWrapper.SCardDisconnect(this.cardHandler, (int)disposition);
            // Cleared before the error check, so even a failed disconnect leaves the instance in
            // the not-connected state.
            this.cardHandler = 0;

            if (error != ScardSuccess)
            {
                throw new SmartcardException(CardErrorCode.GetErrorCodeDetails(error), error);
            }

            this.InvokeCardDisconnected(new EventArgs());
        }

        /// <summary>
        /// Gets current card status.
        /// </summary>
        /// <returns> Card status. </returns>
        public CardStatus GetCardStatus()
        {
            // InOut parameter
            uint readers = 0;
            // An ATR is at most 32 bytes, so this buffer is always large enough for the native
            // call.
            const int MaxAtrSize = 32;    // Atr can have 32 bytes atr.
            byte[] cardAtr;

            uint localState;
            uint localProtocol;

            // Init array
            var attrLength = (uint)MaxAtrSize;
            cardAtr = new byte[MaxAtrSize];

            // Checked after the buffers are allocated; the error code 0 here is not a native
            // return code.
            if (this.cardHandler == 0)
            {
                throw new SmartcardException("Please connect card to get card status.", 0);
            }

            // Call native method to check whether card is connected or not.
            var error = this.nativeMethodWrapper.SCardStatus(
                this.cardHandler, null, ref readers, out localState, out localProtocol, cardAtr, ref attrLength);

            if (error != ScardSuccess)
            {
                throw new SmartcardException(CardErrorCode.GetErrorCodeDetails(error), error);
            }

            // The native state bits are cast straight to CardStatus, so the enum values must match
            // the native state values.
            return (CardStatus)(int)localState;
        }

        /// <summary>
        /// Sends apdu command to smart card and returns the apdu response.
        /// </summary>
        /// <param name="apduCommand">
        /// The apdu command.
        /// </param>
        /// <returns>
        /// The apdu response.
        /// </returns>
        public ApduResponse SendApdu(ApduCommand apduCommand)
        {
            if (apduCommand == null)
            {
                throw new ArgumentNullException("apduCommand");
            }

            // The event fires before transmission, so listeners see commands even when the
            // transmit fails.
            this.InvokeApduCommandSent(new GenericEventArgs<ApduCommand>(apduCommand));

            // 258 bytes is a 256-byte response body plus the two status bytes; this is both the
            // buffer size and the in/out length passed to the native call.
            var responseApduLength = 258u;
            var txApdu = apduCommand.Serialize();
            var scardPci = IntPtr.Zero;
            switch ((Protocols)this.activeProtocol)
            {
                case Protocols.T0:
                    scardPci = SCARD_PCI_T0;
                    break;

                case Protocols.T1:
                    scardPci = SCARD_PCI_T1;
                    break;

                case Protocols.Raw:
                    scardPci = SCARD_PCI_RAW;
                    break;

                // Any other protocol value falls back to the T0 control block.
                default:
                    scardPci = SCARD_PCI_T0;
                    break;
            }

            var rxApdu = new byte[258];

            // Call native method to transmit apdu command.
            var error = this.nativeMethodWrapper.SCardTransmit(
                this.cardHandler,
                scardPci,
                txApdu,
                (uint)txApdu.Length, 
                null, 
                rxApdu, 
                ref responseApduLength);

            if (error != ScardSuccess)
            {
                throw new SmartcardException(CardErrorCode.GetErrorCodeDetails(error), error);
            }

            // Only the bytes the card actually returned are copied; for example, a reply of 2
            // status bytes gives a 2-byte response.
            var responseApdu = new ApduResponse(Arrays.SubArray(rxApdu, 0, (int)responseApduLength));
            
            this.InvokeApduResponseRecieved(new GenericEventArgs<ApduResponse>(responseApdu));

            return responseApdu;
        }

        /// <summary>
        /// Is Card connected.
        /// </summary>
        /// <returns> The is card connected. </returns>
        [Obsolete(" Use GetReaderStatus method in place of this method")]
        public bool IsCardConnected()
        {
            return this.cardHandler != 0;
        }

        /// <summary>
        /// Is Card inserted.
        /// </summary>
        /// <returns> The is card seated. </returns>
        [Obsolete(" Use GetReaderStatus method in place of this method")]
        public bool IsCardSeated()
        {
            if (this.cardReaderName == null)
            {
                return false;
            }

            var currentState = new CardReaderState[1];
            // Unaware makes the call report the current state instead of waiting for a change, and
            // the zero timeout makes it return at once.
            currentState[0].CurrentState = ScardStateUnaware;
            currentState[0].Reader = this.cardReaderName;

            var error = this.nativeMethodWrapper.SCardGetStatusChange(_cardContext, ImmediateTimeout, currentState, 1);
            
            if (error == ScardSuccess)
            {
                var eventState = currentState[0].EventState;
                var previousState = currentState[0].CurrentState;

                // Because the starting state is Unaware, the previous-state test always passes, so
                // this effectively checks only that a card is present.
                if ((eventState & ScardStatePresent) == ScardStatePresent
                    && (eventState & ScardStatePresent) != (previousState & ScardStatePresent))
                {
                    return true;
                }

                return false;
            }

            //// If there is no card reader available, then the card is not seated.
            if (CardErrorCode.GetErrorCodeDetails(error)
                == CardErrorCode.GetErrorCodeDetails(ScardNoReadersAvailable))
            {
                return false;
            }

            throw new SmartcardException(CardErrorCode.GetErrorCodeDetails(error), error);
        }

        /// <summary>
        /// Is Card inserted.
        /// </summary>
        /// <param name="isCardSeated">The is card seated.</param>
        /// <param name="isCardConnected">The is card connected.</param>
        public void GetReaderStatus(out bool isCardSeated, out bool isCardConnected)
        {
            // Connected only means a handle is held; it is not checked against the card.
            isCardConnected = this.cardHandler != 0;

            if (this.cardReaderName == null)
            {
                isCardSeated = false;
            }

            // The reader name is used here whether or not the null check above matched.
            var currentState = new CardReaderState[1];
            currentState[0].CurrentState = ScardStateUnaware;
            currentState[0].Reader = this.cardReaderName;

            var error = this.nativeMethodWrapper.SCardGetStatusChange(_cardContext, ImmediateTimeout, currentState, 1);

            if (error == ScardSuccess)
            {
                var eventState = currentState[0].EventState;
                var previousState = currentState[0].CurrentState;

                if ((eventState & ScardStatePresent) == ScardStatePresent
                    && (eventState & ScardStatePresent) != (previousState & ScardStatePresent))
                {
                    isCardSeated = true;
                }
                else
                {
                    isCardSeated = false;
                }
            }
            else
            //// If there is no card reader available, then the card is not seated.
            if (CardErrorCode.GetErrorCodeDetails(error)
                == CardErrorCode.GetErrorCodeDetails(ScardNoReadersAvailable))
            {
                isCardSeated = false;
            }
            else
            {
                throw new SmartcardException(CardErrorCode.GetErrorCodeDetails(error), error);
            }
        }

        /// <summary>
        /// Gets atr of the smart card in the card reader.
        /// </summary>
        /// <returns>
        /// The atr.
        /// </returns>
        /// <exception cref="SmartcardException">Throws SmartcardException if the card reader is not found.</exception>
        public byte[] GetAtr()
        {
            // This enumerates every reader and waits on each of them, so it is far more expensive
            // than a single status call.
            var readersAndAtr = GetCardReadersAndCardATR();

            if (!readersAndAtr.ContainsKey(this.cardReaderName))
            {
                throw new SmartcardException("Card is not connected.", 0);
            }

            // The stored length is what the native call reported, so only that many bytes of the
            // fixed buffer are returned.
            var atrLength = readersAndAtr[this.cardReaderName].Value;
            var atr = new byte[atrLength];
            Array.Copy(readersAndAtr[this.cardReaderName].Key, atr, atrLength);
            return atr;
        }

        /// <summary>
        /// Performs cold reset on smart card with proper disposition value as unpower and returns atr of smart card.
        /// </summary>
        /// <returns>
        /// The cold reset.
        /// </returns>
        public byte[] ColdReset()
        {
            // Disconnecting first, with unpower, makes the following connect a cold reset; if no
            // card was connected, the disconnect is a no-op.
            this.DisconnectCard();
            this.ConnectCard();
            return this.GetAtr();
        }

        /// <summary>
        /// Performs warm reset on smart card with proper disposition value as reset and returns atr of smart card.
        /// </summary>
        /// <returns>
        /// The warm reset.
        /// </returns>
        public byte[] WarmReset()
        {
            this.ReconnectCard();
            return this.GetAtr();
        }

        /// <summary>
        /// Gets card reader list.
        /// </summary>
        /// <returns> Card reader list. </returns>
        public static IList<string> GetReaderList()
        {
            var offSet = 0;
            uint bufferSize;
            var readerList = new List<string>();
            var toAscii = new System.Text.ASCIIEncoding();

            //// Establish a WinSCard context
            uint readerHandle;
            // This context is local to the enumeration and is released once the list is read.
            var error = NativeMethods.SCardEstablishContext((uint)_scope, null, null, out readerHandle);

            if (error != ScardSuccess)
            {
                throw new SmartcardException(CardErrorCode.GetErrorCodeDetails(error), error);
            }

            //// Initial call to get buffer size.
            error = NativeMethods.SCardListReaders(readerHandle, null, null, out bufferSize);

            if (error != ScardSuccess)
            {
                NativeMethods.SCardReleaseContext(readerHandle);
                throw new SmartcardException(CardErrorCode.GetErrorCodeDetails(error), error);
            }

            var deviceList = new byte[bufferSize];

            //// Get list of readers.
            error = NativeMethods.SCardListReaders(readerHandle, null, deviceList, out bufferSize);
            NativeMethods.SCardReleaseContext(readerHandle);

            if (error != ScardSuccess)
            {
                throw new Exception(CardErrorCode.GetErrorCodeDetails(error));
            }

            //// For each string in the list, convert to ASCII and move the offset to point after the Null char.
            for (var i = 0; i < bufferSize; i++)
            {
                if (deviceList[i] != 0)
                {
                    continue;
                }

                var reader = toAscii.GetString(deviceList, offSet, i - offSet);
                if (reader != string.Empty)
                {
                    readerList.Add(reader);
                }

                // The next name starts just after this NUL.
                offSet = i + 1;
            }

            return readerList;
        }

        /// <summary>
        /// Get card readers and the card atr.
        /// </summary>
        /// <returns>Returns the list of all card readers and card atr wrap in a KeyValuePair.</returns>
        public static Dictionary<string, KeyValuePair<byte[], uint>> GetCardReadersAndCardATR()
        {
            var keyValuePair = new Dictionary<string, KeyValuePair<byte[], uint>>();

            uint readers;

            //// Get the current reader state.
            var readerState = GetReaderState(out readers);

            // With no readers, no context is opened and an empty map is returned.
            if (readerState.Length == 0)
            {
                return keyValuePair;
            }

            //// Establish a context of reader.
            uint readerContext;
            var error = NativeMethods.SCardEstablishContext(ScardScopeSystem, null, null, out readerContext);

            if (error != ScardSuccess)
            {
                throw new SmartcardException(CardErrorCode.GetErrorCodeDetails(error), error);
            }

            //// Wait for the reader states, then retrieve the ATR of each reader.
            error = NativeMethods.SCardGetStatusChange(readerContext, StatusChangeTimeout, readerState, readers);

            if (error == ScardSuccess)
            {
                // On failure the map stays empty, and the caller sees that as "card not
                // connected".
                foreach (CardReaderState deviceState in readerState)
                {
                    var deviceInformation = new KeyValuePair<byte[], uint>(deviceState.atrByte, deviceState.Atr);
                    // A duplicate reader name would throw here, because Add does not overwrite.
                    keyValuePair.Add(deviceState.Reader, deviceInformation);
                }
            }

            NativeMethods.SCardReleaseContext(readerContext);

            return keyValuePair;
        }

        /// <summary>
        ///  Get card reader name using atr.
        /// </summary>
        /// <param name="atrbytes">Atr byte array.</param>
        /// <exception cref="SmartcardException">Throws smartcard exception.</exception>
        /// <exception cref="ArgumentNullException">Throws argument null exception.</exception>
        /// <returns> List of card reader names.</returns>
        public static List<string> GetCardReaderNamefromATR(byte[] atrbytes)
        {
            // Empty arrays are rejected with the same exception type as null.
            if (atrbytes == null || atrbytes.Length == 0)
            {
                throw new ArgumentNullException("atrbytes");
            }

            var readername = new List<string>();

            uint readers;

            //// Get the current reader state.
            var readerState = GetReaderState(out readers);

            if (readerState.Length == 0)
            {
                return readername;
            }

            GetReaderName(readerState, readers, readername, atrbytes);

            return readername;
        }

        /// <summary>
        /// Gets reader state.
        /// </summary>
        /// <param name="readers">
        /// Number of card readers connected in PC.
        /// </param>
        /// <returns>
        /// Card reader state.
        /// </returns>
        private static CardReaderState[] GetReaderState(out uint readers)
        {
            var readerist = GetReaderList();

            //// Store the pointers to the allocated memory for winscard use
            var combinedReaderSts = new CardReaderState[readerist.Count];

            var i = 0;

            //// Create a state request structures
            foreach (var reader in readerist)
            {
                // Unaware asks for the current state without waiting for a change.
                combinedReaderSts[i].CurrentState = ScardStateUnaware;
                combinedReaderSts[i].Reader = reader;
                i++;
            }

            readers = (uint)readerist.Count;

            return combinedReaderSts;
        }

        /// <summary>
        /// Gets reader name using atr.
        /// </summary>
        /// <param name="readerState">The reader state.</param>
        /// <param name="readers">The readers.</param>
        /// <param name="readername">The readername.</param>
        /// <param name="atrbytes">The atrbytes.</param>
        private static void GetReaderName(CardReaderState[] readerState, uint readers, List<string> readername, byte[] atrbytes)
        {
            uint readerContext;
            
            var error = NativeMethods.SCardEstablishContext(ScardScopeSystem, null, null, out readerContext);

            if (error == ScardSuccess)
            {
                //// Wait for the reader states, then compare the ATR of each reader.
                error = NativeMethods.SCardGetStatusChange(readerContext, StatusChangeTimeout, readerState, readers);

                if (error == ScardSuccess)
                {
                    foreach (var deviceState in readerState)
                    {
                        // Each reader is added first and then removed at the first differing byte,
                        // so only readers whose ATR starts with the given bytes remain; readers
                        // are matched on a prefix.
                        readername.Add(deviceState.Reader);
                        var i = 0;
                        foreach (byte b in atrbytes)
                        {
                            // This indexes the reader's fixed ATR buffer, so an input longer than
                            // that buffer throws.
                            var match = deviceState.atrByte[i].Equals(b);
                            i++;
                            if (match)
                            {
                                continue;
                            }

                            readername.Remove(deviceState.Reader);
                            break;
                        }
                    }
                }

                // The context is released only when it was established; the failure branch throws
                // instead.
                NativeMethods.SCardReleaseContext(readerContext);
            }
            else
            {
                throw new SmartcardException(CardErrorCode.GetErrorCodeDetails(error), error);
            }
        }

        /// <summary>
        /// Gets pci t0 protocol.
        /// </summary>
        /// <returns>
        /// Pci for T0 protocol.
        /// </returns>
        private IntPtr GetPciT0()
        {
            var libModuleHandle = this.nativeMethodWrapper.LoadLibrary("Winscard.dll");
            var pci = this.nativeMethodWrapper.GetProcAddress(libModuleHandle, "g_rgSCardT0Pci");
            // The library is freed right after the lookup, so the returned pointer is only usable
            // while Winscard.dll stays loaded elsewhere in the process.
            this.nativeMethodWrapper.FreeLibrary(libModuleHandle);
            return pci;
        }

        /// <summary>
        /// Establishes the resource manager context.
        /// </summary>
        private void EstablishContext()
        {
            uint cardContext;
            var returnCode = this.nativeMethodWrapper.SCardEstablishContext((uint)_scope, null, null, out cardContext);

            if (returnCode == ScardSuccess)
            {
                _cardContext = cardContext;
                return;
            }

            throw new SmartcardException(CardErrorCode.GetErrorCodeDetails(returnCode), returnCode);
        }

        /// <summary>
        /// Starts card detection.
        /// </summary>
        private void StartCardDetection()
        {
            var cardDetection = new CheckRunCardDetection(this.PerformDetection);
            // Runs on a thread-pool thread; the result is never collected, so an exception inside
            // the loop is not seen by the caller.
            cardDetection.BeginInvoke(null, null);
        }

        /// <summary>
        /// Performs card detection.
        /// </summary>
        private void PerformDetection()
        {
            var currentState = new CardReaderState[1];
            currentState[0].CurrentState = ScardStateUnaware;

            currentState[0].Reader = this.cardReaderName;

            while (this.isAlive)
            {
                // Waiter is never signalled in the shown code, so this is only a 5 ms pause
                // between polls.
                Waiter.WaitOne(5);
                // Because of the long timeout, this blocks until the state changes, so clearing
                // isAlive only takes effect after the next change or error.
                var returnCode = this.nativeMethodWrapper.SCardGetStatusChange(_cardContext, StatusChangeTimeout, currentState, 1);
                
                if (returnCode == ScardSuccess)
                {
                    var eventState = currentState[0].EventState;

                    var previousState = currentState[0].CurrentState;

                    if ((eventState & ScardStateChanged) == ScardStateChanged)
                    {
                        if ((eventState & ScardStateEmpty) == ScardStateEmpty)
                        {
                            // An empty reader also clears the handle inside InvokeCardRemoved.
                            this.InvokeCardRemoved(new EventArgs());
                        }

                        if ((eventState & ScardStatePresent) == ScardStatePresent
                            && (eventState & ScardStatePresent) != (previousState & ScardStatePresent))
                        {
                            this.InvokeCardInserted(new EventArgs());
                        }

                        // An ATR match raises CardInserted again, so one insertion can fire the
                        // event twice.
                        if ((eventState & ScardStateAtrMatch) == ScardStateAtrMatch)
                        {
                            this.InvokeCardInserted(new EventArgs());
                        }
                    }

                    // Feeding the last reported state back in makes the next call wait for a
                    // change from it, instead of returning immediately.
                    currentState[0].CurrentState = eventState;
                }
                else
                {
                    if (CardErrorCode.GetErrorCodeDetails(returnCode) == CardErrorCode.GetErrorCodeDetails(ScardNoReadersAvailable))
                    {
                        this.InvokeCardDriveRemoved(new EventArgs());
                    }

                    // Any failure ends detection for good; only the no-readers case raises an
                    // event first.
                    break;
                }
            }
        }

        /// <summary>
        /// Invokes card inserted.
        /// </summary>
        /// <param name="e">
        /// Event arguments
        /// </param>
        private void InvokeCardInserted(EventArgs e)
        {
            var handler = this.CardInserted;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// The invoke card removed.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        private void InvokeCardRemoved(EventArgs e)
        {
            // The handle is dropped without calling the native disconnect, because the card is
            // already gone.
            this.cardHandler = 0;

            var handler = this.CardRemoved;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// The invoke card drive removed.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        private void InvokeCardDriveRemoved(EventArgs e)
        {
            this.cardHandler = 0;

            var handler = this.CardDriveRemoved;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// The invoke card connected.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        private void InvokeCardConnected(GenericEventArgs<Atr> e)
        {
            var handler = this.CardConnected;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// The invoke card disconnected.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        private void InvokeCardDisconnected(EventArgs e)
        {
            var handler = this.CardDisconnected;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// The invoke card reconnected.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        private void InvokeCardReconnected(GenericEventArgs<Atr> e)
        {
            var handler = this.CardReconnected;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// The invoke apdu command sent.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        private void InvokeApduCommandSent(GenericEventArgs<ApduCommand> e)
        {
            var handler = this.ApduCommandSent;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// The invoke apdu response recieved.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        private void InvokeApduResponseRecieved(GenericEventArgs<ApduResponse> e)
        {
            var handler = this.ApduResponseReceived;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// The invoke card drive added.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        private void InvokeCardDriveAdded(EventArgs e)
        {
            var handler = this.CardDriveAdded;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Perform application-defined tasks associated with freeing, releasing, or
        /// resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            //// Stops card detection thread.
            if (!this.isAlive)
            {
                // A second dispose only sleeps and returns, so the context is released only once.
                System.Threading.Thread.Sleep(300);
                return;
            }

            // Cleared before the native calls, so a failure below still prevents a repeated
            // cleanup.
            this.isAlive = false;

            bool isCardSeated;
            bool isCardConnected;

            this.GetReaderStatus(out isCardSeated, out isCardConnected);

            if (isCardSeated && isCardConnected)
            {
                // The card is only disconnected when it is both seated and connected, and the
                // seated check passes only when a card is present.
                this.DisconnectCard();                
            }

            // This releases the instance's own context; other live instances keep theirs.
            this.ReleaseContext();
        }

        /// <summary>
        /// Releases the resource manager context.
        /// </summary>
        private void ReleaseContext()
        {
            //// Call native method to release the context.
            var returncode = this.nativeMethodWrapper.SCardReleaseContext(_cardContext);

            if (returncode != ScardSuccess)
            {
                throw new SmartcardException(CardErrorCode.GetErrorCodeDetails(returncode), returncode);
            }            
        }

        #endregion
    }
}
