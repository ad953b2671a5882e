using System.Threading.Tasks;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Tpm;

namespace IXVEVO.SecurityDashboard.Sdk.Services.Tpm
{
    /// <summary>Uses the TPM through the elevated process.</summary>
    public interface ITpmService
    {
        /// <summary>Creates an RSA key pair under a storage key.</summary>
        /// <param name="handleIndex">The storage key.</param>
        /// <param name="keyAuth">The authorization value of the new key.</param>
        Task<KeyPair> GenerateKeyPairAsync(HandleIndex handleIndex, byte[] keyAuth);

        /// <summary>Makes every key created under a storage key unusable.</summary>
        /// <param name="handleIndex">The storage key.</param>
        Task ClearAllKeysAsync(HandleIndex handleIndex);

        /// <summary>Signs data with a key pair created by <see cref="GenerateKeyPairAsync"/>.</summary>
        /// <param name="handleIndex">The storage key the pair was created under.</param>
        /// <param name="keyAuth">The authorization value of the key.</param>
        /// <param name="publicKeyBytes">The public part of the key.</param>
        /// <param name="privateKeyBytes">The private part of the key, as the TPM gave it.</param>
        /// <param name="dataBlob">The data to sign.</param>
        /// <returns>The signature.</returns>
        Task<byte[]> SignWithKeyAsync(HandleIndex handleIndex, byte[] keyAuth, byte[] publicKeyBytes, byte[] privateKeyBytes, byte[] dataBlob);

        /// <summary>Extends a PCR.</summary>
        /// <param name="pcrIndex">The PCR.</param>
        Task ExtendPcrAsync(PcrIndex pcrIndex);

        /// <summary>Writes data to an NV index, defining it when it is missing.</summary>
        /// <param name="nvIndex">The NV index.</param>
        /// <param name="keyAuth">The authorization value of the index.</param>
        /// <param name="data">The data.</param>
        Task SaveToNvAsync(NvIndex nvIndex, byte[] keyAuth, byte[] data);

        /// <summary>Reads the data of an NV index.</summary>
        /// <param name="nvIndex">The NV index.</param>
        Task<byte[]> ReadFromNvAsync(NvIndex nvIndex);

        /// <summary>Undefines an NV index.</summary>
        /// <param name="nvIndex">The NV index.</param>
        Task DeleteFromNvAsync(NvIndex nvIndex);

        /// <summary>Gets the modulus of a public key.</summary>
        /// <param name="publicKeyBytes">The public key, as the TPM gave it.</param>
        Task<byte[]> GetPublicKeyModAsync(byte[] publicKeyBytes);

        /// <summary>Computes the SHA-256 hash of data.</summary>
        /// <param name="data">The data.</param>
        byte[] GenerateHash(byte[] data);
    }
}
