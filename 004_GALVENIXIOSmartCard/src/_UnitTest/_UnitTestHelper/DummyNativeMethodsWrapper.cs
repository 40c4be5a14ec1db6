/*
 * A test double for NativeMethodsWrapperBase that answers every SCard call with 0 and fixed out
 * values, so SmartCardIO can be exercised without the smart card service or a reader. None of the
 * SCard stubs read their handle arguments, so the fixed context and card handles handed out
 * earlier only travel back unchecked. Buffers that real calls would fill are left untouched; only
 * the length and status out-parameters are set.
 */
using System.Runtime.InteropServices;

using GALVENIX.IO.SmartCard.ManagedTypes;

namespace GALVENIX.IO.SmartCard._UnitTest._UnitTestHelper
{
    /// <summary>
    /// Mocks <see cref="NativeMethodsWrapperBase"/>.
    /// </summary>
    internal class DummyNativeMethodsWrapper : NativeMethodsWrapperBase
    {
        /// <summary>
        /// LoadLibrary Mock  
        /// </summary>
        /// <param name="fileName">File Name</param>
        /// <returns>Handle</returns>
        public override System.IntPtr LoadLibrary(string fileName)
        {
            // Returns a fixed nonzero handle for any fileName, so nothing is loaded.
            return (System.IntPtr)1916600320;
        }

        public override void FreeLibrary(System.IntPtr handle)
        {
            // The one stub that calls through to NativeMethods: it passes whatever handle it
            // receives, such as the fixed one from LoadLibrary, on to NativeMethods.FreeLibrary.
            NativeMethods.FreeLibrary(handle);
        }

        public override System.IntPtr GetProcAddress(System.IntPtr handle, string procName)
        {
            // Gives a zero procedure address for every name.
            return (System.IntPtr)0;
        }

        public override int GetLastError()
        {
            return 0;
        }

        public override int SCardEstablishContext(uint dwScope, string pvReserved1, string pvReserved2, out uint hContext)
        {
            // A fixed context handle; the later stubs accept any context value, so this one is
            // never compared.
            hContext = 3439394816;
            return 0;
        }

        public override int SCardConnect(uint hContext, string cardReaderName, int shareMode, int protocols, out uint hCard, out int acProtocols)
        {
            hCard = 3925934080;
            // Active protocol 1 matches the value reported by SCardStatus and SCardReconnect, so
            // the three answers agree.
            acProtocols = 1;
            return 0;
        }

        public override int SCardStatus(uint hcard, [Out, MarshalAs(UnmanagedType.LPArray)] byte[] readername, ref uint rlen, out uint state, out uint protocol, [Out, MarshalAs(UnmanagedType.LPArray)] byte[] atr, ref uint atrlen)
        {
            protocol = 1;
            // The readername and atr buffers and the rlen and atrlen values stay as the caller
            // passed them, so any name or ATR the caller reads back is whatever its own buffers
            // already held.
            state = 6;
            return 0;
        }

        public override int SCardTransmit(uint hCard, System.IntPtr pioSendPci, [In] byte[] sendBuffer, uint sendLength, SCardIoRequest piorecvPci, [Out] byte[] recvBuffer, ref uint recvLength)
        {
            // Reports two received bytes without writing recvBuffer, so the caller sees the first
            // two bytes of its own buffer as they were.
            recvLength = 2;
            return 0;
        }

        public override int SCardDisconnect(uint hCard, int dispostion)
        {
            return 0;
        }

        public override int SCardReleaseContext(uint hContext)
        {
            return 0;
        }

        public override uint SCardReconnect(uint hCard, uint dwShareMode, uint dwPreferredProtocols, uint dwInitialization, out int pdwActiveProtocol)
        {
            pdwActiveProtocol = 1;
            return 0;
        }

        public override uint SCardGetStatusChange(uint hContext, uint dwTimeout, [In, Out] CardReaderState[] rgReaderStates, uint cReaders)
        {
            return 0;
        }

        public override uint SCardIsValidContext(uint hContext)
        {
            return 0;
        }

        public override uint SCardGetAttrib(uint hCard, uint dwAttrId, ref byte[] pbAttr, ref int pcbAttrLen)
        {
            // Both pbAttr and pcbAttrLen come back exactly as passed in.
            return 0;
        }

        public override uint SCardSetAttrib(System.IntPtr hCard, uint dwAttrId, [In] byte[] pbAttr, uint cbAttrLen)
        {
            return 0;
        }

        public override uint SCardCancel(System.IntPtr hContext)
        {
            return 0;
        }

        /// <summary>
        /// SCardControl Mocks
        /// </summary>
        /// <param name="hCard">the card reader handle function</param>
        /// <param name="dwControlCode">control code</param>
        /// <param name="lpInBuffer">Byte Array buffer to be sent</param>
        /// <param name="nInBufferSize">byte length</param>
        /// <param name="lpOutBuffer">Byte array to be received</param>
        /// <param name="nOutBufferSize">byte </param>
        /// <param name="lpBytesReturned">byte</param>
        /// <returns>zero</returns>
        public override uint SCardControl(System.IntPtr hCard, uint dwControlCode, [In] byte[] lpInBuffer, uint nInBufferSize, [In, Out] byte[] lpOutBuffer, uint nOutBufferSize, out uint lpBytesReturned)
        {
            // Claims 32 returned bytes while leaving lpOutBuffer unchanged.
            lpBytesReturned = 32;
            return 0;
        }

        public override int SCardListReaders(uint hContext, [MarshalAs(UnmanagedType.LPTStr)] string mszGroups, [MarshalAs(UnmanagedType.LPArray)] byte[] mszReaders, out uint pcchReaders)
        {
            // Reports a zero reader-list length with success, so a caller sizing its buffer from
            // pcchReaders sees no reader names.
            pcchReaders = 0;
            return 0;
        }

        public override uint SCardBeginTransaction(System.IntPtr hCard)
        {
            return 0;
        }

        public override uint SCardEndTransaction(System.IntPtr hCard, uint dwDisposition)
        {
            return 0;
        }

        public override uint SCardListReaderGroups(System.IntPtr hContext, ref System.IntPtr pmszGroups, ref uint pcchGroups)
        {
            return 0;
        }
    }
}
