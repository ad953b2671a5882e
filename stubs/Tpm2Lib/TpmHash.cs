// Stand-in for Tpm2Lib's TpmHash and TpmAlgId (the TPM library is not served): a digest computed in software.
using System;
using System.Security.Cryptography;

namespace Tpm2Lib
{
    /// <summary>
    /// TPM algorithm identifiers.
    /// </summary>
    public enum TpmAlgId : ushort
    {
        /// <summary>TPM_ALG_SHA256.</summary>
        Sha256 = 0x000B
    }

    /// <summary>
    /// A digest tagged with its hash algorithm.
    /// </summary>
    public sealed class TpmHash
    {
        private readonly byte[] _digest;

        private TpmHash(byte[] digest)
        {
            _digest = digest;
        }

        /// <summary>
        /// Hashes <paramref name="data"/> with <paramref name="alg"/>.
        /// </summary>
        /// <param name="alg">The hash algorithm.</param>
        /// <param name="data">The data to hash.</param>
        /// <returns>The digest.</returns>
        public static TpmHash FromData(TpmAlgId alg, byte[] data)
        {
            return alg switch
            {
                TpmAlgId.Sha256 => new TpmHash(SHA256.HashData(data)),
                _ => throw new ArgumentOutOfRangeException(nameof(alg), alg, "Unsupported hash algorithm.")
            };
        }

        /// <summary>
        /// The digest bytes.
        /// </summary>
        public static implicit operator byte[](TpmHash hash)
        {
            return hash._digest;
        }
    }
}
