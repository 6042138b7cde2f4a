/*
 * Adapts the BouncyCastle Tiger digest to .NET's HashAlgorithm, so ComputeHash and related calls
 * feed bytes to the digest and read its final value.
 */
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto.Digests;

namespace ZeroHub.Engine.Utilities
{
    /// <summary>
    /// The Tiger hash (192 bits) of ADC's TIGR feature.
    /// </summary>
    internal class Tiger : HashAlgorithm
    {
        private readonly TigerDigest _digest = new TigerDigest();

        public Tiger()
        {
            // 192 bits, which is 24 bytes; HashFinal sizes its array from the digest itself.
            HashSizeValue = 192;
        }

        /// <summary>
        /// Resets the digest so that one instance can hash again after a finished hash.
        /// </summary>
        public override void Initialize()
        {
            _digest.Reset();
        }

        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            _digest.BlockUpdate(array, ibStart, cbSize);
        }

        protected override byte[] HashFinal()
        {
            var hash = new byte[_digest.GetDigestSize()];
            _digest.DoFinal(hash, 0);
            return hash;
        }
    }
}
