// Stand-in for the javax.crypto types that the IKVM-converted 003_TLS calls: Mac (HmacMD5, HmacSHA1, HmacSHA256
// from System.Security.Cryptography) and SecretKeySpec.
using System;
using System.IO;
using System.Security.Cryptography;
using java.security;

namespace javax.crypto
{
    /// <summary>
    /// An HMAC by its Java algorithm name. Input is gathered by update; doFinal returns the MAC and resets the Mac
    /// for the next message under the same key.
    /// </summary>
    public sealed class Mac
    {
        private readonly Func<byte[], HMAC> create;
        private readonly MemoryStream input = new MemoryStream();
        private HMAC hmac;

        private Mac(Func<byte[], HMAC> create)
        {
            this.create = create;
        }

        /// <summary>
        /// The Mac named HmacMD5, HmacSHA1 or HmacSHA256 (any case); other names throw
        /// <see cref="NoSuchAlgorithmException"/>.
        /// </summary>
        public static Mac getInstance(string algorithm)
        {
            switch (algorithm?.ToUpperInvariant())
            {
                case "HMACMD5":
                    return new Mac(key => new HMACMD5(key));
                case "HMACSHA1":
                    return new Mac(key => new HMACSHA1(key));
                case "HMACSHA256":
                    return new Mac(key => new HMACSHA256(key));
                default:
                    throw new NoSuchAlgorithmException("Algorithm " + algorithm + " not available");
            }
        }

        /// <summary>
        /// Sets the key and drops any gathered input.
        /// </summary>
        public void init(Key key)
        {
            byte[] bytes = key?.getEncoded();
            if (bytes == null)
            {
                throw new InvalidKeyException("Missing key data");
            }

            hmac = create(bytes);
            input.SetLength(0);
        }

        public void update(byte[] input)
        {
            Initialized();
            this.input.Write(input, 0, input.Length);
        }

        /// <summary>
        /// The MAC of the gathered input; the Mac is then reset.
        /// </summary>
        public byte[] doFinal()
        {
            byte[] mac = Initialized().ComputeHash(input.ToArray());
            input.SetLength(0);
            return mac;
        }

        /// <summary>
        /// The MAC of the gathered input followed by input; the Mac is then reset.
        /// </summary>
        public byte[] doFinal(byte[] input)
        {
            update(input);
            return doFinal();
        }

        /// <summary>
        /// Writes the MAC of the gathered input into output from outOffset; the Mac is then reset.
        /// </summary>
        public void doFinal(byte[] output, int outOffset)
        {
            if (outOffset < 0 || output.Length - outOffset < Initialized().HashSize / 8)
            {
                throw new ArgumentException("Output buffer too short");
            }

            byte[] mac = doFinal();
            Array.Copy(mac, 0, output, outOffset, mac.Length);
        }

        private HMAC Initialized()
        {
            if (hmac == null)
            {
                throw new InvalidOperationException("MAC not initialized");
            }

            return hmac;
        }
    }
}

namespace javax.crypto.spec
{
    using java.security;

    /// <summary>
    /// A secret key given by its bytes and its algorithm name.
    /// </summary>
    public class SecretKeySpec : Key
    {
        private readonly byte[] key;

        public SecretKeySpec(byte[] key, string algorithm)
        {
            if (key == null || key.Length == 0 || algorithm == null)
            {
                throw new ArgumentException(key == null || algorithm == null ? "Missing argument" : "Empty key");
            }

            this.key = (byte[])key.Clone();
        }

        public byte[] getEncoded()
        {
            return (byte[])key.Clone();
        }
    }
}
