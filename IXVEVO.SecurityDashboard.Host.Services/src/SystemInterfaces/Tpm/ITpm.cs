using IXVEVO.SecurityDashboard.Sdk.Services.Tpm;

namespace IXVEVO.SecurityDashboard.SystemInterfaces.Tpm
{
    /// <summary>
    /// The TPM chip as the elevated program uses it: key pairs under a storage key, signing, PCRs and NV storage.
    /// Failures the chip reports come as a <c>Tpm2Lib.TpmException</c> carrying the TPM response code.
    /// </summary>
    public interface ITpm
    {
        /// <summary>
        /// Creates an RSA key pair under the storage key at <paramref name="index"/>.
        /// </summary>
        /// <param name="index">The handle of the parent storage key.</param>
        /// <param name="keyAuth">The auth value that using the new key requires.</param>
        /// <returns>The public key, the wrapped private key, and the public modulus and exponent (big-endian).</returns>
        KeyPair GenerateKeyPair(uint index, byte[] keyAuth);

        /// <summary>
        /// Loads a key pair made by <see cref="GenerateKeyPair"/> and signs <paramref name="data"/> with it
        /// (RSASSA-PKCS1-v1.5 over SHA-256).
        /// </summary>
        /// <param name="index">The handle of the parent storage key.</param>
        /// <param name="keyAuth">The key's auth value.</param>
        /// <param name="publicKey">The key's public part.</param>
        /// <param name="privateKey">The key's wrapped private part.</param>
        /// <param name="data">The data to sign.</param>
        /// <returns>The signature.</returns>
        byte[] SignWithKey(uint index, byte[] keyAuth, byte[] publicKey, byte[] privateKey, byte[] data);

        /// <summary>
        /// Invalidates every key made under the storage key at <paramref name="index"/>.
        /// </summary>
        /// <param name="index">The handle of the parent storage key.</param>
        void ClearAllKeys(uint index);

        /// <summary>
        /// Gets the modulus of a public key made by <see cref="GenerateKeyPair"/>.
        /// </summary>
        /// <param name="publicKey">The public key.</param>
        /// <returns>The modulus, big-endian.</returns>
        byte[] GetPublicKeyMod(byte[] publicKey);

        /// <summary>
        /// Extends the PCR at <paramref name="index"/>.
        /// </summary>
        /// <param name="index">The PCR number.</param>
        void ExtendPcr(uint index);

        /// <summary>
        /// Writes <paramref name="data"/> to the NV index, defining it with <paramref name="keyAuth"/> when it is not defined.
        /// </summary>
        /// <param name="index">The NV index.</param>
        /// <param name="keyAuth">The auth value of the NV index.</param>
        /// <param name="data">The data to keep.</param>
        void SaveToNv(uint index, byte[] keyAuth, byte[] data);

        /// <summary>
        /// Reads the data kept at the NV index.
        /// </summary>
        /// <param name="index">The NV index.</param>
        /// <returns>The data.</returns>
        byte[] ReadFromNv(uint index);

        /// <summary>
        /// Undefines the NV index.
        /// </summary>
        /// <param name="index">The NV index.</param>
        void DeleteFromNv(uint index);
    }
}
