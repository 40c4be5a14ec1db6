/*
 * Abstract surface over native module loading and the PC/SC WinSCard calls, letting callers swap a
 * real native binding for a test double. The PC/SC members follow the usual order: establish a
 * context, connect to a reader for a card handle, then status, transmit or attribute calls, then
 * disconnect and finally release the context. Results are PC/SC status codes where 0 means
 * success. In the int-returning members, codes such as 0x80100007 arrive as negative numbers.
 * Handles are uint in some members and IntPtr in others, so callers must convert to the type each
 * signature declares.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace GALVENIX.IO.SmartCard.ManagedTypes
{
    public abstract class NativeMethodsWrapperBase
    {
        /// <summary>
        /// Loads the specified module into the address space of the calling process
        /// </summary>
        /// <param name="fileName">Fully qualified path of the module</param>
        /// <returns>Handle to the module</returns>
        public abstract IntPtr LoadLibrary(string fileName);

        ///<summary>
        ///Frees the loaded dynamic-link library (DLL) module and, if necessary,  decrements its reference count.
        ///</summary>
        ///<param name="handle">Handle to the loaded DLL module.</param>
        public abstract void FreeLibrary(IntPtr handle);

        /// <summary>
        /// Gets the address of an exported function or variable from the specified dynamic-link library (DLL)
        /// </summary>
        /// <param name="handle">Handle to the DLL module that contains the function or variable</param>
        /// <param name="procName">Function or variable name</param>
        public abstract IntPtr GetProcAddress(IntPtr handle, string procName);

        /// <summary>
        /// Mirrors the Win32 per-thread error value, so read it straight after the failing
        /// LoadLibrary or GetProcAddress, before any other native call.
        /// </summary>
        public abstract int GetLastError();

        /// <summary>
        /// hContext is produced here and must later be handed to SCardReleaseContext once all card
        /// handles from it are disconnected.
        /// </summary>
        public abstract int SCardEstablishContext(
            uint dwScope,
            string pvReserved1,
            string pvReserved2,
            out uint hContext);

        /// <summary>
        /// acProtocols returns the protocol actually negotiated with the card. The caller needs it
        /// to pick the send protocol header passed to SCardTransmit.
        /// </summary>
        public abstract int SCardConnect(
            uint hContext,
            string cardReaderName,
            int shareMode,
            int protocols,
            out uint hCard,
            out int acProtocols);

        /// <summary>
        /// readername and atr are buffers the caller allocates. rlen and atrlen go in as their
        /// capacities and come back as the lengths the call filled.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "8#", Justification = "Native code is using out parameter")]
        public abstract int SCardStatus(uint hcard, [Out, MarshalAs(UnmanagedType.LPArray)] byte[] readername, ref uint rlen, out uint state, out uint protocol, [Out, MarshalAs(UnmanagedType.LPArray)] byte[] atr, ref uint atrlen);

        /// <summary>
        /// recvLength enters as the capacity of recvBuffer and leaves as the number of response
        /// bytes written. Only that many bytes of recvBuffer are meaningful.
        /// </summary>
        public abstract int SCardTransmit(uint hCard, IntPtr pioSendPci, [In]byte[] sendBuffer, uint sendLength, SCardIoRequest piorecvPci, [Out]byte[] recvBuffer, ref uint recvLength);

        /// <summary>
        /// dispostion tells the reader what to do with the card on disconnect. hCard is unusable
        /// afterwards.
        /// </summary>
        public abstract int SCardDisconnect(uint hCard, int dispostion);

        public abstract int SCardReleaseContext(uint hContext);

        public abstract uint SCardReconnect(uint hCard, uint dwShareMode, uint dwPreferredProtocols, uint dwInitialization, out int pdwActiveProtocol);

        /// <summary>
        /// rgReaderStates is updated in place with the observed states. cReaders gives how many
        /// entries to process, and dwTimeout bounds the wait.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "0#", Justification = "Native code is using out parameter"),
        SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "1#", Justification = "Native code is using out parameter")]
        public abstract uint SCardGetStatusChange(uint hContext, uint dwTimeout, [In, Out]CardReaderState[] rgReaderStates, uint cReaders);

        public abstract uint SCardIsValidContext(uint hContext);

        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "2#", Justification = "Native code is using out parameter"),
        SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "3#", Justification = "Native code is using out parameter")]
        public abstract uint SCardGetAttrib(uint hCard, uint dwAttrId, ref byte[] pbAttr, ref int pcbAttrLen);

        public abstract uint SCardSetAttrib(IntPtr hCard, uint dwAttrId, [In] byte[] pbAttr, uint cbAttrLen);

        public abstract uint SCardCancel(IntPtr hContext);

        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "5#", Justification = "Native code is using out parameter")]
        public abstract uint SCardControl(IntPtr hCard, uint dwControlCode, [In] byte[] lpInBuffer, uint nInBufferSize, [In, Out] byte[] lpOutBuffer, uint nOutBufferSize, out uint lpBytesReturned);

        /// <summary>
        /// Reader names come back in mszReaders as a PC/SC multi-string. Each name ends with a
        /// null, and the list ends with an extra null.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "3#", Justification = "Native code is using out parameter")]
        public abstract int SCardListReaders(uint hContext, [MarshalAs(UnmanagedType.LPTStr)]string mszGroups, [MarshalAs(UnmanagedType.LPArray)]byte[] mszReaders, out uint pcchReaders);

        public abstract uint SCardBeginTransaction(IntPtr hCard);

        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "0#", Justification = "Native code is using out parameter")]
        public abstract uint SCardEndTransaction(IntPtr hCard, uint dwDisposition);

        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "0#", Justification = "Native code is using out parameter"),
        SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "1#", Justification = "Native code is using out parameter")]
        public abstract uint SCardListReaderGroups(IntPtr hContext, ref IntPtr pmszGroups, ref uint pcchGroups);
    }
}
