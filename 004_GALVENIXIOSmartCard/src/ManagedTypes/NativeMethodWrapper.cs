/*
 * Each override calls the native declaration of the same name with the same arguments and returns
 * its result. The card and module calls therefore behave exactly as winscard.dll and kernel32.dll
 * do, and the wrapper adds no checks, retries or handle bookkeeping. Only three members reshape a
 * value: FreeLibrary drops the native success flag, SCardGetStatusChange turns the native int into
 * uint, and SCardGetAttrib takes its buffer by ref but hands the native call the array itself.
 */
using System;

namespace GALVENIX.IO.SmartCard.ManagedTypes
{
    /// <summary>
    /// Hands each native call on to <see cref="NativeMethods"/>; the wrapper SmartCardIO uses unless a
    /// test gives it another.
    /// </summary>
    public class NativeMethodWrapper : NativeMethodsWrapperBase
    {
        public override IntPtr LoadLibrary(string fileName)
        {
            return NativeMethods.LoadLibrary(fileName);
        }

        public override void FreeLibrary(IntPtr handle)
        {
            NativeMethods.FreeLibrary(handle);
        }

        public override IntPtr GetProcAddress(IntPtr handle, string procName)
        {
            return NativeMethods.GetProcAddress(handle, procName);
        }

        public override int GetLastError()
        {
            return NativeMethods.GetLastError();
        }

        /// <summary>
        /// Zero is the winscard success code. The context written to hContext is the one
        /// SCardConnect, SCardListReaders and SCardGetStatusChange take, and SCardReleaseContext
        /// ends it.
        /// </summary>
        public override int SCardEstablishContext(uint dwScope, string pvReserved1, string pvReserved2, out uint hContext)
        {
            return NativeMethods.SCardEstablishContext(dwScope, pvReserved1, pvReserved2, out hContext);
        }

        public override int SCardConnect(uint hContext, string cardReaderName, int shareMode, int protocols, out uint hCard, out int acProtocols)
        {
            return NativeMethods.SCardConnect(hContext, cardReaderName, shareMode, protocols, out hCard, out acProtocols);
        }

        /// <summary>
        /// rlen and atrlen go in as the sizes of readername and atr and come back as the byte
        /// counts written, so a caller reads only that many bytes of each buffer.
        /// </summary>
        public override int SCardStatus(uint hcard, byte[] readername, ref uint rlen, out uint state, out uint protocol, byte[] atr, ref uint atrlen)
        {
            return NativeMethods.SCardStatus(hcard, readername, ref rlen, out state, out protocol, atr, ref atrlen);
        }

        /// <summary>
        /// recvLength goes in as the room in recvBuffer and comes back as the number of bytes
        /// received. Those bytes end with SW1 SW2, the layout ApduResponse splits into data and
        /// status word.
        /// </summary>
        public override int SCardTransmit(uint hCard, IntPtr pioSendPci, byte[] sendBuffer, uint sendLength, SCardIoRequest piorecvPci, byte[] recvBuffer, ref uint recvLength)
        {
            return NativeMethods.SCardTransmit(hCard, pioSendPci, sendBuffer, sendLength, piorecvPci, recvBuffer, ref recvLength);
        }

        public override int SCardDisconnect(uint hCard, int dispostion)
        {
            return NativeMethods.SCardDisconnect(hCard, dispostion);
        }

        public override int SCardReleaseContext(uint hContext)
        {
            return NativeMethods.SCardReleaseContext(hContext);
        }

        public override uint SCardReconnect(uint hCard, uint dwShareMode, uint dwPreferredProtocols, uint dwInitialization, out int pdwActiveProtocol)
        {
            return NativeMethods.SCardReconnect(hCard, dwShareMode, dwPreferredProtocols, dwInitialization, out pdwActiveProtocol);
        }

        /// <summary>
        /// The cast keeps all 32 bits in an unchecked context, so a status code with the top bit
        /// set reads as a large unsigned value; for example, -1 becomes 4294967295.
        /// </summary>
        public override uint SCardGetStatusChange(uint hContext, uint dwTimeout, CardReaderState[] rgReaderStates, uint cReaders)
        {
            return (uint)NativeMethods.SCardGetStatusChange(hContext, dwTimeout, rgReaderStates, cReaders);
        }

        public override uint SCardIsValidContext(uint hContext)
        {
            return NativeMethods.SCardIsValidContext(hContext);
        }

        /// <summary>
        /// The array itself is passed, so the native call fills the caller's existing buffer in
        /// place and the ref never changes which array the caller holds. pcbAttrLen carries the
        /// length in both directions.
        /// </summary>
        public override uint SCardGetAttrib(uint hCard, uint dwAttrId, ref byte[] pbAttr, ref int pcbAttrLen)
        {
            return NativeMethods.SCardGetAttrib(hCard, dwAttrId, pbAttr, ref pcbAttrLen);
        }

        /// <summary>
        /// From here on the calls take handles as IntPtr, while the connect, status and transmit
        /// calls use uint. A uint handle from SCardConnect must be turned into an IntPtr before it
        /// is passed here.
        /// </summary>
        public override uint SCardSetAttrib(IntPtr hCard, uint dwAttrId, byte[] pbAttr, uint cbAttrLen)
        {
            return NativeMethods.SCardSetAttrib(hCard, dwAttrId, pbAttr, cbAttrLen);
        }

        public override uint SCardCancel(IntPtr hContext)
        {
            return NativeMethods.SCardCancel(hContext);
        }

        public override uint SCardControl(IntPtr hCard, uint dwControlCode, byte[] lpInBuffer, uint nInBufferSize, byte[] lpOutBuffer, uint nOutBufferSize, out uint lpBytesReturned)
        {
            return NativeMethods.SCardControl(hCard, dwControlCode, lpInBuffer, nInBufferSize, lpOutBuffer, nOutBufferSize, out lpBytesReturned);
        }

        public override int SCardListReaders(uint hContext, string mszGroups, byte[] mszReaders, out uint pcchReaders)
        {
            return NativeMethods.SCardListReaders(hContext, mszGroups, mszReaders, out pcchReaders);
        }

        public override uint SCardBeginTransaction(IntPtr hCard)
        {
            return NativeMethods.SCardBeginTransaction(hCard);
        }

        public override uint SCardEndTransaction(IntPtr hCard, uint dwDisposition)
        {
            return NativeMethods.SCardEndTransaction(hCard, dwDisposition);
        }

        public override uint SCardListReaderGroups(IntPtr hContext, ref IntPtr pmszGroups, ref uint pcchGroups)
        {
            return NativeMethods.SCardListReaderGroups(hContext, ref pmszGroups, ref pcchGroups);
        }
    }
}
