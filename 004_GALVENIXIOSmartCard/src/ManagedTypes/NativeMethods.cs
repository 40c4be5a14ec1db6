/*
 * Declares the native entry points that NativeMethodWrapper forwards to, one static extern per
 * call. Their marshaling attributes fix how buffers travel: Out arrays are filled by the native
 * side, In arrays are only read, and In, Out reader states are read and written back. Results come
 * back as raw status codes, and no exception is thrown on failure.
 */
using System;
using System.Runtime.InteropServices;

namespace GALVENIX.IO.SmartCard.ManagedTypes
{
    /// <summary>
    /// The Windows smart card API (winscard.dll) and the module calls of kernel32.dll. Handles and
    /// DWORDs are 32-bit, as the callers hold them; calls that take reader names or return text use
    /// the ANSI entry points, except SCardGetStatusChange, whose reader states carry the platform's
    /// strings. Kernel32 is named without ".dll" (the same library on Windows), since Mono's own
    /// configuration maps "kernel32.dll" onto the runtime.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// SetLastError makes the runtime keep the Windows error of a failed load for
        /// Marshal.GetLastWin32Error. With BestFitMapping off, characters with no ANSI form are
        /// sent as '?' rather than as a look-alike.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Ansi, BestFitMapping = false, SetLastError = true)]
        internal static extern IntPtr LoadLibrary(string fileName);

        [DllImport("kernel32", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool FreeLibrary(IntPtr handle);

        /// <summary>
        /// ExactSpelling stops the runtime from trying an A or W suffix, since kernel32 exports
        /// GetProcAddress under this name alone and takes the procedure name as ANSI.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Ansi, BestFitMapping = false, ExactSpelling = true, SetLastError = true)]
        internal static extern IntPtr GetProcAddress(IntPtr handle, string procName);

        [DllImport("kernel32")]
        internal static extern int GetLastError();

        [DllImport("winscard.dll")]
        internal static extern int SCardEstablishContext(uint dwScope, string pvReserved1, string pvReserved2, out uint hContext);

        [DllImport("winscard.dll", CharSet = CharSet.Ansi, BestFitMapping = false)]
        internal static extern int SCardConnect(uint hContext, string cardReaderName, int shareMode, int protocols, out uint hCard, out int acProtocols);

        [DllImport("winscard.dll", CharSet = CharSet.Ansi)]
        internal static extern int SCardStatus(uint hcard, [Out] byte[] readername, ref uint rlen, out uint state, out uint protocol, [Out] byte[] atr, ref uint atrlen);

        /// <summary>
        /// sendLength must not exceed sendBuffer.Length, since the native side reads that many
        /// bytes from it.
        /// </summary>
        [DllImport("winscard.dll")]
        internal static extern int SCardTransmit(uint hCard, IntPtr pioSendPci, [In] byte[] sendBuffer, uint sendLength, SCardIoRequest piorecvPci, [Out] byte[] recvBuffer, ref uint recvLength);

        [DllImport("winscard.dll")]
        internal static extern int SCardDisconnect(uint hCard, int dispostion);

        [DllImport("winscard.dll")]
        internal static extern int SCardReleaseContext(uint hContext);

        [DllImport("winscard.dll")]
        internal static extern uint SCardReconnect(uint hCard, uint dwShareMode, uint dwPreferredProtocols, uint dwInitialization, out int pdwActiveProtocol);

        /// <summary>
        /// In, Out copies each reader state to the native side and its updated fields back into the
        /// same array elements. If cReaders is less than the array length, the remaining elements
        /// are left as they were.
        /// </summary>
        [DllImport("winscard.dll", CharSet = CharSet.Auto)]
        internal static extern int SCardGetStatusChange(uint hContext, uint dwTimeout, [In, Out] CardReaderState[] rgReaderStates, uint cReaders);

        [DllImport("winscard.dll")]
        internal static extern uint SCardIsValidContext(uint hContext);

        [DllImport("winscard.dll")]
        internal static extern uint SCardGetAttrib(uint hCard, uint dwAttrId, [Out] byte[] pbAttr, ref int pcbAttrLen);

        [DllImport("winscard.dll")]
        internal static extern uint SCardSetAttrib(IntPtr hCard, uint dwAttrId, [In] byte[] pbAttr, uint cbAttrLen);

        [DllImport("winscard.dll")]
        internal static extern uint SCardCancel(IntPtr hContext);

        [DllImport("winscard.dll")]
        internal static extern uint SCardControl(IntPtr hCard, uint dwControlCode, [In] byte[] lpInBuffer, uint nInBufferSize, [In, Out] byte[] lpOutBuffer, uint nOutBufferSize, out uint lpBytesReturned);

        /// <summary>
        /// The reader names come back in mszReaders as ANSI text, each name ended by a null and the
        /// whole list by a second null. pcchReaders counts those characters.
        /// </summary>
        [DllImport("winscard.dll", CharSet = CharSet.Ansi, BestFitMapping = false)]
        internal static extern int SCardListReaders(uint hContext, string mszGroups, [Out] byte[] mszReaders, out uint pcchReaders);

        [DllImport("winscard.dll")]
        internal static extern uint SCardBeginTransaction(IntPtr hCard);

        [DllImport("winscard.dll")]
        internal static extern uint SCardEndTransaction(IntPtr hCard, uint dwDisposition);

        [DllImport("winscard.dll", CharSet = CharSet.Ansi)]
        internal static extern uint SCardListReaderGroups(IntPtr hContext, ref IntPtr pmszGroups, ref uint pcchGroups);
    }
}
