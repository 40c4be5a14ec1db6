using System.Runtime.InteropServices;

namespace GALVENIX.IO.SmartCard.ManagedTypes
{
    /// <summary>
    /// The protocol control information header (SCARD_IO_REQUEST) that SCardTransmit takes and returns.
    /// A class, so a caller can pass null when it needs no returned header.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class SCardIoRequest
    {
        /// <summary>
        /// The protocol in use.
        /// </summary>
        public uint dwProtocol;

        /// <summary>
        /// The length of this header and the protocol information after it.
        /// </summary>
        public uint cbPciLength;
    }
}
