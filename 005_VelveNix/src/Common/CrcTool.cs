namespace VelveNix.Common
{
    /// <summary>
    /// Table-driven CRC of any width from 8 to 32 bits, set up by its parameters (width,
    /// polynomial, initial value, final XOR, reflected input and output) or by a known code.
    /// </summary>
    public class CrcTool
    {
        #region Enums

        /// <summary>
        /// Known CRC set-ups.
        /// </summary>
        public enum CrcCode
        {
            /// <summary>
            /// CRC-32 of ISO 3309: polynomial 04C11DB7, initial value and final XOR FFFFFFFF, reflected.
            /// </summary>
            Crc32
        }

        #endregion

        #region Fields

        private int order;
        private ulong polynom;
        private ulong crcinit;
        private ulong crcxor;
        private int refin;
        private int refout;
        private ulong crcmask;
        private ulong crchighbit;
        private readonly ulong[] crctab = new ulong[256];

        #endregion

        #region Public methods

        /// <summary>
        /// Sets up a known CRC.
        /// </summary>
        /// <param name="code">The CRC.</param>
        public void Init(CrcCode code)
        {
            switch (code)
            {
                case CrcCode.Crc32:
                    Init(32, 0x04C11DB7, 0xFFFFFFFF, 0xFFFFFFFF, 1, 1);
                    break;
            }
        }

        /// <summary>
        /// Sets up a CRC by its parameters.
        /// </summary>
        /// <param name="order">The width in bits (8 to 32).</param>
        /// <param name="polynom">The polynomial, without its top bit.</param>
        /// <param name="crcinit">The initial value.</param>
        /// <param name="crcxor">The value XORed with the result.</param>
        /// <param name="refin">1 when each input byte is reflected.</param>
        /// <param name="refout">1 when the result is reflected.</param>
        public void Init(int order, ulong polynom, ulong crcinit, ulong crcxor, int refin, int refout)
        {
            this.order = order;
            this.polynom = polynom;
            this.crcinit = crcinit;
            this.crcxor = crcxor;
            this.refin = refin;
            this.refout = refout;
            crcmask = ((((ulong)1 << (order - 1)) - 1) << 1) | 1;
            crchighbit = (ulong)1 << (order - 1);
            GenerateCrcTable();
        }

        /// <summary>
        /// Computes the CRC of the bytes.
        /// </summary>
        /// <param name="p">The bytes.</param>
        /// <returns>The CRC.</returns>
        public ulong Crctablefast(byte[] p)
        {
            ulong crc = crcinit;
            if (refin != 0)
            {
                crc = Reflect(crc, order);
            }

            if (refin == 0)
            {
                foreach (byte b in p)
                {
                    crc = (crc << 8) ^ crctab[((crc >> (order - 8)) & 0xff) ^ b];
                }
            }
            else
            {
                foreach (byte b in p)
                {
                    crc = (crc >> 8) ^ crctab[(crc & 0xff) ^ b];
                }
            }

            if ((refout ^ refin) != 0)
            {
                crc = Reflect(crc, order);
            }

            crc ^= crcxor;
            return crc & crcmask;
        }

        #endregion

        #region Private methods

        private void GenerateCrcTable()
        {
            for (int i = 0; i < 256; i++)
            {
                ulong crc = (ulong)i;
                if (refin != 0)
                {
                    crc = Reflect(crc, 8);
                }

                crc <<= order - 8;
                for (int j = 0; j < 8; j++)
                {
                    bool bit = (crc & crchighbit) != 0;
                    crc <<= 1;
                    if (bit)
                    {
                        crc ^= polynom;
                    }
                }

                if (refin != 0)
                {
                    crc = Reflect(crc, order);
                }

                crctab[i] = crc & crcmask;
            }
        }

        /// <summary>
        /// Reverses the lowest <paramref name="bitnum"/> bits of the value.
        /// </summary>
        private static ulong Reflect(ulong crc, int bitnum)
        {
            ulong crcout = 0;
            for (int i = 0; i < bitnum; i++)
            {
                crcout = (crcout << 1) | (crc & 1);
                crc >>= 1;
            }

            return crcout;
        }

        #endregion
    }
}
