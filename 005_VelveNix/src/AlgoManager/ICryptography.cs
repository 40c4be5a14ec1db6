namespace VelveNix.AlgoManager
{
    interface ICryptography
    {
        /// <summary>
        /// Fully qualified so these bind to the framework CipherMode, not
        /// VelveNix.Enums.CipherMode.
        /// </summary>
        byte[] Encrypt(byte[] key, byte[] iv, byte[] data, System.Security.Cryptography.CipherMode Mode, System.Security.Cryptography.PaddingMode Padding);
        byte[] Decrypt(byte[] key, byte[] iv, byte[] data, System.Security.Cryptography.CipherMode Mode, System.Security.Cryptography.PaddingMode Padding);
    }
}
