/*
 * Drives a PC/SC smart card reader through winscard functions imported from a library under
 * Resources, exposing connect, reconnect, disconnect, ATR, status and APDU exchange behind the
 * ISmartCardIO facade and raising an event at each step. The resource manager context lives in a
 * static field shared by every instance and by the static GetReaderList. The constructor and
 * ConnectCard establish it, while DisconnectCard, Dispose and GetReaderList release it and set it
 * back to zero. ConnectCard must come before GetAtr, ReconnectCard, GetCardStatus and SendApdu,
 * since each of them uses the card handle and active protocol that ConnectCard stores.
 * RunCardDetection is a separate blocking polling loop on its own context; it raises insertion and
 * removal events and clears the stored handle when it does.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using GALVENIX.IO.SmartCard.DataTypes;
using GALVENIX.IO.SmartCard.EnumTypes;
using GALVENIX.IO.SmartCard.EventArgsType;
using GALVENIX.IO.SmartCard.ExceptionTypes;
using GALVENIX.IO.SmartCard.Utilities;


namespace GALVENIX.IO.SmartCard
{
    public class CardIoForSimulator : Facades.ISmartCardIO
    {
        private readonly string cardReaderName;
        private Protocols protocol;
        private readonly CardShareMode shareMode;
        private readonly bool isAlive;
        private static readonly AutoResetEvent Waiter = new AutoResetEvent(false);
        /// <summary>
        /// Static, so the scope written by any constructor applies to every instance; each
        /// SCardEstablishContext call in this class passes it.
        /// </summary>
        private static CardScope _scope;
        /// <summary>
        /// Zero means no card handle is held. DisconnectCard, GetCardStatus and the in-use branch
        /// of RunCardDetection test for zero, and the insert and remove event helpers reset it to
        /// zero.
        /// </summary>
        private uint cardHandler;
        private uint activeProtocol;
        /// <summary>
        /// Shared by all instances. EstablishContext replaces it, and ReleaseContext and
        /// GetReaderList release it and set it to 0, so one instance's disconnect affects every
        /// other instance.
        /// </summary>
        private static uint _cardContext;
        /// <summary>
        /// Holds the last native return code; 0 means success.
        /// </summary>
        private long value;
        /// <summary>
        /// RunCardDetection leaves its polling loop after the iteration in which this is found
        /// false.
        /// </summary>
        private bool runCardDetection = true;

        /// <summary>
        /// Builds PC/SC attribute ids by placing the attribute class in the high 16 bits. For
        /// example, class 9 with 0x0303 gives (9 &lt;&lt; 16) | 0x0303 = 0x00090303, the id that
        /// GetAtr passes to SCardGetAttrib.
        /// </summary>
        public class ScardAttrValue
        {
            private const uint ScardClassIccState = 9;
            public static uint AtrString { get { return SCardAttrValue(ScardClassIccState, 0x0303); } }
            public static uint IccTypePerAtr { get { return SCardAttrValue(ScardClassIccState, 0x0304); } }
            private static uint SCardAttrValue(uint attrClass, uint val)
            {
                return ((attrClass << 16) | val);
            }
        }

        public bool HasCardConnected { get; private set; }
        #region contructor
        /// <summary>
        /// CardIO instance for Simulator
        /// </summary>
        /// <param name="cardReaderName"></param>
        /// <param name="protocol"></param>
        /// <exception cref="SmartcardException"/>
        public CardIoForSimulator(string cardReaderName, Protocols protocol)
        {
            // Both null and empty names raise ArgumentNullException.
            if (String.IsNullOrEmpty(cardReaderName))
                throw new ArgumentNullException("cardReaderName");
            if (protocol == Protocols.NOTSET)
                throw new ArgumentException("Please provide a valid protocol to make connection with specified card reader.");

            this.cardReaderName = cardReaderName;
            CardProtocol = protocol;
            // Overwrites the static scope for every instance, not just this one.
            _scope = CardScope.User;
            shareMode = CardShareMode.Shared;
            isAlive = true;
            HasCardConnected = false;
            // Opens the shared context at once, so a constructor failure surfaces as a
            // SmartcardException carrying the native code.
            EstablishContext();

        }
        #endregion
        #region DLLImports
        /// <summary>
        /// All handles and contexts in these imports are carried as 32-bit uint values, and each
        /// out handle is read back from unmanaged memory with ReadInt32.
        /// </summary>
        [DllImport("Resources\\winscard.dll", SetLastError = true)]
        internal static extern int SCardEstablishContext(
            uint dwScope,
            IntPtr pvReserved1,
            IntPtr pvReserved2,
            IntPtr phContext
            );

        [DllImport("Resources\\winscard.dll", SetLastError = true)]
        internal static extern int SCardListReaders(
            uint hContext,
            [MarshalAs(UnmanagedType.LPTStr)] string mszGroups,
            IntPtr mszReaders,
            out uint pcchReaders
            );

        [DllImport("Resources\\winscard.dll", SetLastError = true)]
        internal static extern int SCardReleaseContext(
            uint hContext
            );

        /// <summary>
        /// The reader name is marshalled as an ANSI string here.
        /// </summary>
        [DllImport("Resources\\winscard.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern int SCardConnect(
            uint hContext,
            [MarshalAs(UnmanagedType.LPStr)] string szReader,
            uint dwShareMode,
            uint dwPreferredProtocols,
            IntPtr phCard,
            IntPtr pdwActiveProtocol
            );

        [DllImport("Resources\\winscard.dll", SetLastError = true)]
        internal static extern int SCardGetAttrib(
            uint hCard,
            uint dwAttribId,
            [Out] byte[] pbAttr,
            out uint pcbAttrLen
            );

        [DllImport("Resources\\winscard.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern int SCardReconnect(
            uint phCard,
            uint dwShareMode,
            uint dwPreferredProtocols,
            uint dwInitialization,
            IntPtr pdwActiveProtocol
            );

        [DllImport("Resources\\winscard.dll", SetLastError = true)]
        internal static extern int SCardDisconnect(
            uint hCard,
            uint dwDisposition
            );

        /// <summary>
        /// A zero pioRecvPci is passed, so no receive protocol header is requested.
        /// </summary>
        [DllImport("Resources\\winscard.dll", SetLastError = true)]
        internal static extern int SCardTransmit(
            uint hCard,
            [In] ref SCardIoRequest pioSendPci,
            byte[] pbSendBuffer,
            uint cbSendLength,
            IntPtr pioRecvPci,
            [Out] byte[] pbRecvBuffer,
            out uint pcbRecvLength
            );

        [DllImport("Resources\\winscard.dll", SetLastError = true)]
        internal static extern int SCardBeginTransaction(
             uint hContext
            );

        [DllImport("Resources\\winscard.dll", SetLastError = true)]
        internal static extern int SCardEndTransaction(
             uint hContext,
             uint dwDisposition
            );

        /// <summary>
        /// The reader state array is both read and written: CurrentState goes in, and EventState
        /// comes back.
        /// </summary>
        [DllImport("Resources\\winscard.dll", SetLastError = true)]
        internal static extern int SCardGetStatusChange(
             uint hContext,
             uint dwTimeout,
             [In, Out] ManagedTypes.CardReaderState[] rgReaderStates,
             uint cReaders
            );

        [DllImport("Resources\\winscard.dll", SetLastError = true)]
        internal static extern int SCardStatus(
             uint hcard,
             [Out, MarshalAs(UnmanagedType.LPArray)] byte[] readername,
             ref uint rlen,
             out uint state,
             out uint protocol,
             [Out, MarshalAs(UnmanagedType.LPArray)] byte[] atr,
             ref uint atrlen
            );
        #endregion
        #region Protected
        /// <summary>
        /// Timeout in milliseconds for each SCardGetStatusChange poll.
        /// </summary>
        protected const uint WaitTime = 250;
        /// <summary>
        /// Blocks the calling thread until runCardDetection is false, since isAlive is always true
        /// after construction. Each pass waits up to 500 ms on Waiter, then up to WaitTime ms for a
        /// state change, then sleeps 100 ms. It uses a context of its own and releases that context
        /// when the loop ends.
        /// </summary>
        protected void RunCardDetection()
        {
            bool firstCall = true;
            uint hContext = 0;
            IntPtr pointer = Marshal.AllocHGlobal(Marshal.SizeOf(hContext));

            long rtrn = SCardEstablishContext((uint)_scope, IntPtr.Zero, IntPtr.Zero, pointer);
            if (rtrn == (long)0)
            {
                // The context value is read before the temporary buffer is freed; on failure the
                // buffer is freed in the else branch instead.
                hContext = (uint)Marshal.ReadInt32(pointer);
                Marshal.FreeHGlobal(pointer);


                uint cReaders = 1;
                var readerState = new ManagedTypes.CardReaderState[cReaders];
                // A CurrentState of 0 tells PC/SC the caller knows nothing of the reader yet, so
                // the first poll returns the reader's actual state straight away.
                readerState[0].CurrentState = 0;
                readerState[0].Reader = cardReaderName;

                do
                {
                    Waiter.WaitOne(500);
                    if ((rtrn = SCardGetStatusChange(hContext, WaitTime, readerState, cReaders)) == 0)
                    {
                        uint eventState = readerState[0].EventState;
                        uint currentState = readerState[0].CurrentState;
                        // The first successful poll only records the starting state; without the
                        // firstCall guard, a card already present at start-up would be reported as
                        // a fresh insertion.
                        if ((eventState & (int)CardReaderStates.Changed) == (int)CardReaderStates.Changed && !firstCall)
                        {
                            if ((eventState & (uint)CardReaderStates.Empty) == (uint)CardReaderStates.Empty)
                            {
                                InvokeCardRemoved(new EventArgs());
                            }
                            // An insertion is reported only when Present is set now and was clear
                            // in the state recorded last time. For example, current 0x10 (Empty)
                            // and event 0x22 (Changed|Present) raise CardInserted.
                            if ((eventState & (uint)CardReaderStates.Present) == (uint)CardReaderStates.Present
                                && ((eventState & (uint)CardReaderStates.Present) != (currentState & (uint)CardReaderStates.Present)))
                            {
                                InvokeCardInserted(new EventArgs());
                            }
                            // A reader in use by another connection is reported as an insertion,
                            // once a change and not while this instance holds the card.
                            else if ((eventState & (uint)CardReaderStates.Inuse) == (uint)CardReaderStates.Inuse && cardHandler == 0)
                                InvokeCardInserted(new EventArgs());
                        }
                        // Feeding the reported state back as the current state makes the next call
                        // wait for a change relative to it, so each transition raises at most one
                        // event.
                        readerState[0].CurrentState = eventState;
                        firstCall = false;
                    }
                    Thread.Sleep(100);
                    if (!runCardDetection)
                        break;
                } while (isAlive);
            }
            else
            {
                Marshal.FreeHGlobal(pointer);
                // A failure to open the detection context throws before any polling starts.
                throw new SmartcardException(CardErrorCode.GetErrorCodeDetails(rtrn), rtrn);
            }

            SCardReleaseContext(hContext);
        }

        /// <summary>
        /// Queries the attribute into a 32-byte buffer first. If that succeeds with a nonzero
        /// length, it allocates exactly attrLen bytes and queries again, so the result has the
        /// exact attribute length. If the first call fails or reports length 0, no exception is
        /// raised and the 32-byte buffer is returned as it stands.
        /// </summary>
        protected byte[] GetAttribute(uint attribId, out uint attrLen)
        {
            var dataBytes = new byte[32];
            value = SCardGetAttrib(cardHandler, attribId, dataBytes, out attrLen);
            if (value == 0 && attrLen != 0)
            {
                dataBytes = new byte[attrLen];
                value = SCardGetAttrib(cardHandler, attribId, dataBytes, out attrLen);
                if (value != 0)
                {
                    throw new SmartcardException(CardErrorCode.GetErrorCodeDetails(value), value);
                }
            }
            return dataBytes;
        }
        #endregion

        #region IWrapper members

        public Protocols CardProtocol
        {
            get { return protocol; }
            set
            {
                protocol = value;
            }
        }

        public string CardReaderName
        {
            get { return cardReaderName; }
        }

        public event EventHandler<GenericEventArgs<Atr>> CardConnected;
        public event EventHandler<EventArgs> CardDisconnected;
        public event EventHandler<GenericEventArgs<Atr>> CardReconnected;
        public event EventHandler<EventArgs> CardInserted;
        public event EventHandler<EventArgs> CardRemoved;
        public event EventHandler<EventArgs> CardDriveRemoved;
        public event EventHandler<EventArgs> CardDriveAdded;
        public event EventHandler<GenericEventArgs<ApduCommand>> ApduCommandSent;
        public event EventHandler<GenericEventArgs<ApduResponse>> ApduResponseReceived;

        /// <summary>
        /// Opens a fresh shared context, then connects in shared mode, passing CardProtocol as the
        /// preferred protocol.
        /// </summary>
        public void ConnectCard()
        {
            EstablishContext();
            IntPtr pointerHandler = Marshal.AllocHGlobal(Marshal.SizeOf(cardHandler));
            IntPtr pointerActiveProtocol = Marshal.AllocHGlobal(Marshal.SizeOf((uint)CardProtocol));
            value = SCardConnect(_cardContext, cardReaderName, (uint)shareMode, (uint)CardProtocol, pointerHandler, pointerActiveProtocol);
            if (value != 0)
            {
                throw new SmartcardException("Unable to connect with card: " + CardErrorCode.GetErrorCodeDetails(value), value);
            }
            // Handle and active protocol are read from the unmanaged buffers the native call
            // filled.
            cardHandler = (uint)Marshal.ReadInt32(pointerHandler);
            activeProtocol = (uint)Marshal.ReadInt32(pointerActiveProtocol);
            // Only T0, T1, T15 and Raw are accepted as the negotiated protocol; anything else
            // throws with code 0.
            if (activeProtocol != (uint)Protocols.T1 && activeProtocol != (uint)Protocols.T0
               && activeProtocol != (uint)Protocols.Raw && activeProtocol != (uint)Protocols.T15)
            {
                throw new SmartcardException("Failed to detect protocol.", 0);
            }
            if (pointerHandler != IntPtr.Zero)
                Marshal.FreeHGlobal(pointerHandler);
            if (pointerActiveProtocol != IntPtr.Zero)
                Marshal.FreeHGlobal(pointerActiveProtocol);

            // Handlers run before HasCardConnected becomes true, so they still see it as false.
            InvokeCardConnected(new GenericEventArgs<Atr>(new Atr(GetAtr())));
            HasCardConnected = true;
        }
        /// <summary>
        /// Reconnect with card and reset it.
        /// </summary>
        public void ReconnectCard()
        {
            // Reset disposition makes this the warm reset used by WarmReset.
            ReconnectCard(Disposition.Reset);
        }

        /// <summary>
        /// This function marks the card to be reset for next use. Reconnect only marks the card for reset, the actual response with new ATR should be acquired using GetAtr() or GetCardStatus() function. For this to get updated, the transmit should be done within some time (recommended is 1 Second). Any API calls within this time may return back the last response readied. So a minimum of 1 second delay should be introduced before GetAtr() or GetCardStatus() calls.
        /// SpecialCase:If the card is already in use by another thread, This function STILL returns success even though the command is pending and not being executed.
        /// </summary>
        public void ReconnectCard(Disposition disposition)
        {
            // Needs the handle stored by ConnectCard; the disposition is passed as the native
            // initialization argument.
            var pointerActiveProtocol = Marshal.AllocHGlobal(Marshal.SizeOf(activeProtocol));
            value = SCardReconnect(cardHandler, (uint)shareMode, (uint)CardProtocol, (uint)(disposition), pointerActiveProtocol);
            if (value != 0)
            {
                throw new SmartcardException("Unable to reconnect with card: " + CardErrorCode.GetErrorCodeDetails(value), value);
            }
            // The protocol renegotiated on reconnect replaces the one SendApdu will use.
            activeProtocol = (uint)Marshal.ReadInt32(pointerActiveProtocol);
            InvokeCardReconnected(new GenericEventArgs<Atr>(new Atr(GetAtr())));
            if (pointerActiveProtocol != IntPtr.Zero)
                Marshal.FreeHGlobal(pointerActiveProtocol);
            HasCardConnected = true;
        }
        /// <summary>
        /// Disconnect with card with default disposition i.e. Power down. If card has not been connected to the reader then nothing is done.
        /// </summary>
        public void DisconnectCard()
        {
            DisconnectCard(Disposition.Unpower);
        }

        public void DisconnectCard(Disposition disposition)
        {
            // With no handle held, the call does nothing and raises no event.
            if (cardHandler != 0)
            {
                value = SCardDisconnect(cardHandler, (uint)disposition);
                // The handle is cleared before the result is checked, so a failed disconnect still
                // leaves no handle stored.
                cardHandler = 0;
                if (value != 0)
                {
                    throw new SmartcardException(CardErrorCode.GetErrorCodeDetails(value), value);
                }
                // Releases the context shared with other instances.
                ReleaseContext();
                InvokeCardDisconnected(new EventArgs());
                HasCardConnected = false;
            }
        }

        /// <summary>
        /// Reads the ATR through SCardGetAttrib with attribute id 0x00090303; see GetAttribute for
        /// how the length is settled.
        /// </summary>
        public byte[] GetAtr()
        {
            uint atrLen;
            return GetAttribute(ScardAttrValue.AtrString, out atrLen);
        }

        /// <summary>
        /// GetCardStatus returns the current status of the named reader. If a card is in the reader, its ATR is also returned.
        /// </summary>
        /// <returns>CardStatus</returns>
        public CardStatus GetCardStatus()
        {
            // A null name buffer with length 0 skips the reader name; the ATR filled into the
            // 32-byte buffer is not returned, only the state.
            uint readerNameLength = 0;
            uint atrLength = 32;
            var atr = new byte[32];
            if (cardHandler != 0)
            {
                uint state;
                uint protocol;
                long result;
                if ((result = SCardStatus(cardHandler, null, ref readerNameLength, out state, out protocol, atr, ref atrLength)) != 0x00)
                {
                    throw new SmartcardException(CardErrorCode.GetErrorCodeDetails(result), result);
                }
                // The raw native state word is cast straight to CardStatus.
                return (CardStatus)state;
            }

            throw new SmartcardException("Please connect card to get card status.", 0);
        }

        public ApduResponse SendApdu(ApduCommand apduCommand)
        {
            if (apduCommand == null)
                throw new ArgumentNullException("apduCommand");

            // The send header is two uints, so its length is 8 bytes.
            var sendProtocolCaller = new SCardIoRequest();
            sendProtocolCaller.MCbPciLength = 2 * sizeof(uint);

            const int sizeOfResponseBuffer = 0x100;
            // 256 data bytes plus the two status bytes SW1 and SW2, so the buffer is 258 bytes.
            var receiveBuffer = new byte[sizeOfResponseBuffer + 2]; // +2 for SW1 SW2
            var lenReceiveBuffer = (uint)sizeOfResponseBuffer + 2;

            InvokeApduCommandSent(new GenericEventArgs<ApduCommand>(apduCommand));
            // Uses the protocol negotiated by ConnectCard or ReconnectCard, not CardProtocol.
            sendProtocolCaller.MDwProtocol = activeProtocol;
            var data = apduCommand.Serialize();

            Thread.Sleep(100);//Needed to provide response proper time.
            // Sends the serialized command bytes and receives up to 258 bytes, with the received
            // length written back.
            value = SCardTransmit(cardHandler, ref sendProtocolCaller, data, (uint)data.Length, IntPtr.Zero, receiveBuffer, out lenReceiveBuffer);
            if (value != 0)
            {
                throw new SmartcardException(CardErrorCode.GetErrorCodeDetails(value), value);
            }
            // Only the bytes actually received are kept; a reply with just a status word yields a
            // 2-byte response.
            var apduResponse = new ApduResponse((byte[])Arrays.SubArray(receiveBuffer, 0, (int)lenReceiveBuffer));
            InvokeApduResponseRecieved(new GenericEventArgs<ApduResponse>(apduResponse));
            return apduResponse;
        }


        /// <summary>
        /// isCardSeated is always reported true here; isCardConnected follows HasCardConnected,
        /// which connect and disconnect update but insertion and removal events do not.
        /// </summary>
        public void GetReaderStatus(out bool isCardSeated, out bool isCardConnected)
        {
            isCardSeated = true;
            isCardConnected = HasCardConnected;
        }

        [Obsolete("Use GetReaderStatus method in place of this method")]
        public bool IsCardConnected()
        {
            // Tests the handle rather than HasCardConnected, so after an insertion or removal
            // event this returns false while HasCardConnected may still be true.
            return cardHandler != 0;
        }

        [Obsolete(" Use GetReaderStatus method in place of this method")]
        public bool IsCardSeated()
        {
            throw new NotSupportedException("Use GetReaderStatus method in place of this method");
        }

        /// <summary>
        /// Powers the card down and releases the shared context, then opens a new context and
        /// connects; the ATR is read once for the CardConnected event and again for the return
        /// value.
        /// </summary>
        public byte[] ColdReset()
        {
            DisconnectCard();
            ConnectCard();
            return GetAtr();
        }

        /// <summary>
        /// Reconnects with Reset disposition, then reads the ATR after the reset.
        /// </summary>
        public byte[] WarmReset()
        {
            ReconnectCard();
            return GetAtr();
        }

        /// <summary>
        /// Opens a context in the shared static field, lists readers, then releases it and sets it
        /// to 0. A context held by any instance is therefore overwritten and released by this call.
        /// Returns null if listing fails or no names are found.
        /// </summary>
        public static IList<String> GetReaderList()
        {
            var pointerContext = Marshal.AllocHGlobal(Marshal.SizeOf(_cardContext));
            long rtrn = SCardEstablishContext((uint)_scope, IntPtr.Zero, IntPtr.Zero, pointerContext);
            if (rtrn == 0)
                _cardContext = (uint)(int)pointerContext;
            else
            {
                Marshal.FreeHGlobal(pointerContext);
                throw new SmartcardException(CardErrorCode.GetErrorCodeDetails(rtrn), rtrn);
            }
            _cardContext = (uint)Marshal.ReadInt32(pointerContext);
            Marshal.FreeHGlobal(pointerContext);

            String[] readerList = null;
            uint cch;
            IntPtr mszReaders = IntPtr.Zero;
            // With no buffer, this call only reports the buffer size needed for the reader list in
            // cch.
            rtrn = SCardListReaders(_cardContext, null, mszReaders, out cch);

            if (rtrn == 0)
            {
                mszReaders = Marshal.AllocHGlobal((int)cch);
                // The buffer is zero-filled before the second call writes into it.
                for (int i = 0; i < cch; i++)
                    Marshal.WriteByte(mszReaders, i, (byte)0);

                rtrn = SCardListReaders(_cardContext, null, mszReaders, out cch);
                if (rtrn == 0)
                {
                    var mszBufferChars = new char[cch];
                    int cntReaders1 = 0;
                    // Counts names in the double-NUL-terminated list, taking each byte as one
                    // char. For example, "A\0BC\0\0" with cch 6 counts a NUL at index 1, then
                    // another at index 4 followed by a NUL, so the count is 2.
                    for (int i = 0; i < cch; i++)
                    {
                        mszBufferChars[i] = (char)Marshal.ReadByte(mszReaders, i);
                        if (mszBufferChars[i] == '\0')
                        {
                            cntReaders1++;
                            if (Marshal.ReadByte(mszReaders, i + 1) == 0)
                                break;
                        }
                    }

                    if (cntReaders1 != 0)
                    {
                        readerList = new string[cntReaders1];
                        char[] readerBuffer = new char[cch];
                        int i = 0, idx = 0, r = 0;
                        // Copies chars until each NUL and turns them into one name. For the same
                        // buffer, this yields "A" at index 1 and "BC" at index 4, and stops
                        // because index 5 is also NUL, giving {"A", "BC"}.
                        while (i < (cch - 1))
                        {
                            readerBuffer[idx] = mszBufferChars[i];
                            if (readerBuffer[idx] == '\0')
                            {
                                readerList[r] = new string(readerBuffer, 0, idx);
                                r++;
                                idx = 0;
                                readerBuffer = new char[cch];
                                if (mszBufferChars[i + 1] == '\0')
                                    break;
                            }
                            else
                                idx++;
                            i++;
                        }
                    }
                }
                Marshal.FreeHGlobal(mszReaders);
            }
            // Failure to release throws, leaving _cardContext set.
            rtrn = SCardReleaseContext(_cardContext);
            if (rtrn != 0)
                throw new SmartcardException(CardErrorCode.GetErrorCodeDetails(rtrn), rtrn);

            _cardContext = (uint)0;
            return readerList;
        }

        /// <summary>
        /// Since GetReaderStatus always reports the card seated, this disconnects whenever
        /// HasCardConnected is true, then releases any context still held.
        /// </summary>
        public void Dispose()
        {
            bool isCardSeated;
            bool isCardConnected;
            GetReaderStatus(out isCardSeated, out isCardConnected);
            if (isCardSeated & isCardConnected)
            {
                DisconnectCard();
            }
            ReleaseContext();
        }
        #endregion

        #region Private members
        /// <summary>
        /// Does nothing when no context is held; on a native failure it throws and keeps the
        /// context value.
        /// </summary>
        private void ReleaseContext()
        {
            if (_cardContext == 0) return;
            value = SCardReleaseContext(_cardContext);
            if (value != 0)
                throw new SmartcardException(CardErrorCode.GetErrorCodeDetails(value), value);

            _cardContext = (uint)0;
        }

        /// <summary>
        /// Stores the new context in the static field shared by every instance and by
        /// GetReaderList.
        /// </summary>
        private void EstablishContext()
        {
            IntPtr pointerContext = Marshal.AllocHGlobal(Marshal.SizeOf(_cardContext));
            value = SCardEstablishContext((uint)_scope, IntPtr.Zero, IntPtr.Zero, pointerContext);
            if (value != 0)
            {
                Marshal.FreeHGlobal(pointerContext);
                throw new SmartcardException(CardErrorCode.GetErrorCodeDetails(value), value);
            }
            _cardContext = (uint)Marshal.ReadInt32(pointerContext);
            Marshal.FreeHGlobal(pointerContext);
        }

        private void InvokeCardConnected(GenericEventArgs<Atr> e)
        {
            var handler = CardConnected;
            if (handler != null) handler(this, e);
        }

        private void InvokeCardReconnected(GenericEventArgs<Atr> e)
        {
            var handler = CardReconnected;
            if (handler != null) handler(this, e);
        }

        private void InvokeCardDisconnected(EventArgs e)
        {
            var handler = CardDisconnected;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Clears the handle before raising the event, so afterwards DisconnectCard does nothing
        /// and IsCardConnected returns false until ConnectCard runs again.
        /// </summary>
        private void InvokeCardInserted(EventArgs e)
        {
            cardHandler = 0;
            var handler = CardInserted;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Clears the handle in the same way as an insertion does; HasCardConnected is left
        /// unchanged.
        /// </summary>
        private void InvokeCardRemoved(EventArgs e)
        {
            cardHandler = 0;
            var handler = CardRemoved;
            if (handler != null) handler(this, e);
        }

        private void InvokeApduResponseRecieved(GenericEventArgs<ApduResponse> e)
        {
            var handler = ApduResponseReceived;
            if (handler != null) handler(this, e);
        }

        private void InvokeApduCommandSent(GenericEventArgs<ApduCommand> e)
        {
            var handler = ApduCommandSent;
            if (handler != null) handler(this, e);
        }

        #endregion

        #region Smartcardtypes structs
        /// <summary>
        /// Protocol control header passed to SCardTransmit: the protocol id followed by the header
        /// length, which SendApdu sets to 8.
        /// </summary>
        public struct SCardIoRequest
        {
            public uint MDwProtocol;     // Protocol identifier
            public uint MCbPciLength;    // Protocol Control Inf Length
        }
        #endregion
    }
}
