// Stand-in for the java.security types that the IKVM-converted 003_TLS calls: MessageDigest (MD5, SHA-1, SHA-256
// from System.Security.Cryptography), the Key interface and the two checked exceptions it catches.
using System;
using System.Security.Cryptography;

namespace java.security
{
    /// <summary>
    /// A message digest by its Java algorithm name.
    /// </summary>
    public sealed class MessageDigest
    {
        private readonly HashAlgorithm hash;

        private MessageDigest(HashAlgorithm hash)
        {
            this.hash = hash;
        }

        /// <summary>
        /// The digest named MD5, SHA-1 or SHA-256 (any case); other names throw
        /// <see cref="NoSuchAlgorithmException"/>.
        /// </summary>
        public static MessageDigest getInstance(string algorithm)
        {
            switch (algorithm?.ToUpperInvariant())
            {
                case "MD5":
                    return new MessageDigest(MD5.Create());
                case "SHA-1":
                    return new MessageDigest(SHA1.Create());
                case "SHA-256":
                    return new MessageDigest(SHA256.Create());
                default:
                    throw new NoSuchAlgorithmException(algorithm + " MessageDigest not available");
            }
        }

        public byte[] digest(byte[] input)
        {
            return hash.ComputeHash(input);
        }
    }

    /// <summary>
    /// A key: its bytes.
    /// </summary>
    public interface Key
    {
        byte[] getEncoded();
    }

    public class InvalidKeyException : Exception
    {
        public InvalidKeyException(string message) : base(message)
        {
        }
    }

    public class NoSuchAlgorithmException : Exception
    {
        public NoSuchAlgorithmException(string message) : base(message)
        {
        }
    }
}
