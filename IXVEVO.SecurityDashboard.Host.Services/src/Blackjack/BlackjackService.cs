/*
 * Provisions and checks BIOS management keys that the TPM generates and that are stored as UEFI
 * variables. Provisioning creates a sign key pair and a KEK key pair, saves both in four UEFI
 * variables, and gives the BIOS a certificate for the KEK that the KEK itself signs. It then sends
 * the sign key modulus in an update signed with the KEK. GetManagementStateAsync compares the
 * moduli the BIOS reports with those of the stored keys and deletes the stored keys whenever they
 * do not match. Deprovisioning sends a zeroed modulus through the same signed update.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.SecurityDashboard.Host.Services.Blackjack.Helper;
using IXVEVO.SecurityDashboard.Host.Services.Blackjack.WmiCommands;
using IXVEVO.SecurityDashboard.Sdk.Services.Blackjack;
using IXVEVO.SecurityDashboard.Sdk.Services.Blackjack.WmiData;
using IXVEVO.SecurityDashboard.Sdk.Services.Blackjack.WmiData.Flags;
using IXVEVO.SecurityDashboard.Sdk.Services.Tpm;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Tpm;
using IXVEVO.SecurityDashboard.Sdk.Services.Uefi;
using IXVEVO.SecurityDashboard.Sdk.Services.Wmi.HP;
using JetBrains.Annotations;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.X509;

namespace IXVEVO.SecurityDashboard.Host.Services.Blackjack
{
    /// <summary>
    /// Defines methods to support blackjack services
    /// </summary>
    [UsedImplicitly]
    public sealed class BlackjackService : IBlackjackService
    {
        private readonly IPrivateWmiService _privateWmiService;
        private readonly ITpmService _tpmService;
        private readonly IUefiService _uefiService;

        /// <summary>
        /// Vendor GUID shared by the four UEFI variables below, which hold a public and a private
        /// blob for each of the sign key and the KEK.
        /// </summary>
        private const string Guid = "{34C6D749-A442-47F0-99A4-18D468652F1A}";
        private const string SignPublicKeyVariable = "4DC94DAD";
        private const string SignPrivateKeyVariable = "24F8F34A";
        private const string KekPublicKeyVariable = "045C3869";
        private const string KekPrivateKeyVariable = "F95A9D4D";

        /// <summary>
        /// Instantiates a new instance of the <see cref="BlackjackService"/> class.
        /// </summary>
        /// <param name="privateWmiService">The private WMI service</param>
        /// <param name="tpmService">The TPM service</param>
        /// <param name="uefiService">The Uefi service</param>
        public BlackjackService(IPrivateWmiService privateWmiService, ITpmService tpmService, IUefiService uefiService)
        {
            _privateWmiService = privateWmiService;
            _tpmService = tpmService;
            _uefiService = uefiService;
        }

        /// <inheritdoc />
        public async Task<ManagementState> GetManagementStateAsync()
        {
            // The result starts as Unprovisioned, and only a Provisioned or Configured BIOS state
            // goes on to the key comparison, where the default becomes NotManaged.
            var result = ManagementState.Unprovisioned;

            var blackjackStatus = await GetBlackjackStatusAsync().ConfigureAwait(false);
            if (blackjackStatus.ProvisionState == ProvisionFlags.Provisioned ||
                blackjackStatus.ProvisionState == ProvisionFlags.Configured)
            {
                try
                {
                    result = ManagementState.NotManaged;

                    var (signPublicKey, _) = await GetSignKeyPairAsync().ConfigureAwait(false);
                    var signKeyMod = await _tpmService.GetPublicKeyModAsync(signPublicKey).ConfigureAwait(false);

                    var (kekPublicKey, _) = await GetKekKeyPairAsync().ConfigureAwait(false);
                    var kekKeyMod = await _tpmService.GetPublicKeyModAsync(kekPublicKey).ConfigureAwait(false);

                    // The BIOS reports the modulus with the most significant byte last, so a copy
                    // is reversed before comparing it with the TPM value; ToArray keeps the status
                    // object unchanged.
                    var signMod = blackjackStatus.SignMod.ToArray();
                    Array.Reverse(signMod);

                    //// The Private Wmi does not return the leading 0, pop it off.
                    if (kekKeyMod.Length == 257 && kekKeyMod[0] == 0)
                    {
                        // A 2048-bit modulus is 256 bytes, so a 257-byte value with a zero first
                        // byte carries an extra sign byte, which is dropped to make the lengths
                        // match (257 to 256).
                        kekKeyMod = kekKeyMod.Skip(1).ToArray();
                    }

                    //// Tpm Services have changed to return a 2048 length return whose first byte needs to be trimmed.
                    if (kekKeyMod.Length == 2048 && kekKeyMod[0] == 0)
                    {
                        kekKeyMod = kekKeyMod.Skip(1).ToArray();
                    }

                    var kekMod = blackjackStatus.KekMod.ToArray();
                    Array.Reverse(kekMod);

                    // Managed requires both moduli to match byte for byte; any difference in
                    // length or in a byte leaves NotManaged.
                    if (signMod.SequenceEqual(signKeyMod) && kekMod.SequenceEqual(kekKeyMod))
                    {
                        result = ManagementState.Managed;
                    }
                }
                catch (UefiServiceException)
                {
                    // UEFI or TPM failures while loading or reading keys count as not managed
                    // instead of reaching the caller.
                    result = ManagementState.NotManaged;
                }
                catch (TpmServiceException)
                {
                    result = ManagementState.NotManaged;
                }
            }

            // Unprovisioned and NotManaged both clear all four stored key variables.
            if (result != ManagementState.Managed)
            {
                try
                {
                    // Each delete has its own catch, so one failing variable does not stop the
                    // remaining deletions.
                    await _uefiService.DeleteKeyAsync(SignPublicKeyVariable, Guid).ConfigureAwait(false);
                }
                catch (UefiServiceException)
                {
                }

                try
                {
                    await _uefiService.DeleteKeyAsync(SignPrivateKeyVariable, Guid).ConfigureAwait(false);
                }
                catch (UefiServiceException)
                {
                }

                try
                {
                    await _uefiService.DeleteKeyAsync(KekPublicKeyVariable, Guid).ConfigureAwait(false);
                }
                catch (UefiServiceException)
                {
                }

                try
                {
                    await _uefiService.DeleteKeyAsync(KekPrivateKeyVariable, Guid).ConfigureAwait(false);
                }
                catch (UefiServiceException)
                {
                }
            }

            return result;
        }

        /// <inheritdoc/>
        public async Task<BlackjackStatus> GetBlackjackStatusAsync()
        {
            // Each call queries the BIOS afresh and nothing is cached.
            var wmiData = await _privateWmiService.ExecutePrivateWmiAsync<GetBlackjackStatus>().ConfigureAwait(false);
            return BlackjackStatus.Create(wmiData);
        }

        /// <inheritdoc/>
        public async Task ProvisionBlackjackAsync(byte[] keyAuth, string biosAuth)
        {
            KeyAuthValidator.IsValid(keyAuth);

            // Both pairs use the same TPM handle and auth. Each pair is saved before the next step
            // because UpdateSignKeyModulus reloads the KEK from UEFI rather than using the pair
            // held in memory.
            var signKeyPair = await _tpmService.GenerateKeyPairAsync(HandleIndex.Sk, keyAuth).ConfigureAwait(false);
            await SetSignKeyPair(signKeyPair).ConfigureAwait(false);

            var kekKeyPair = await _tpmService.GenerateKeyPairAsync(HandleIndex.Sk, keyAuth).ConfigureAwait(false);
            await SetKekKeyPair(kekKeyPair).ConfigureAwait(false);

            // The certificate request names the current user and machine and carries the KEK
            // public modulus and exponent; the TPM signs its DER encoding with the KEK private
            // blob.
            var csr = CertificateHelper.CreateCertificateStructure(Environment.UserName,
              Environment.MachineName,
            kekKeyPair.PublicModulus,
            kekKeyPair.PublicExponent);
            var signedCsr = await _tpmService
              .SignWithKeyAsync(HandleIndex.Sk, keyAuth, kekKeyPair.PublicKey, kekKeyPair.PrivateKey, csr.GetDerEncoded()).ConfigureAwait(false);
            var certificate = CertificateHelper.CreateCertificate(csr, signedCsr);

            // The BIOS receives the BIOS password and the encoded certificate. The sign key
            // modulus follows afterwards through a KEK-signed update.
            var provisionRequest = new Provision(biosAuth, certificate.GetEncoded());
            await _privateWmiService.ExecutePrivateWmiAsync(provisionRequest).ConfigureAwait(false);

            await UpdateSignKeyModulus(keyAuth, signKeyPair.PublicModulus).ConfigureAwait(false);
        }

        /// <inheritdoc/>
        public async Task DeprovisionBlackjackAsync(byte[] keyAuth)
        {
            KeyAuthValidator.IsValid(keyAuth);

            // A zeroed 256-byte modulus takes the place of a sign key in the same signed update
            // used by provisioning.
            var signMod = new byte[256];

            await UpdateSignKeyModulus(keyAuth, signMod).ConfigureAwait(false);
        }

        /// <summary>
        /// Update the modulus of the Key used to digitally secured calls into the BIOS on the platform.
        /// </summary>
        /// <param name="keyAuth">The authorization to use the Key</param>
        /// <param name="signKeyModulus">The signkey modulus provided by the TPM service</param>
        private async Task UpdateSignKeyModulus(byte[] keyAuth, byte[] signKeyModulus)
        {
            // Status is read fresh so the update's counter is one past the BIOS value; for
            // example, a counter of 7 gives 8.
            var blackjackStatus = await GetBlackjackStatusAsync().ConfigureAwait(false);

            //// When TSS returns bytes they are returned with Most significant to the left, BIOS interface is expecting them Most Significant right.
            Array.Reverse(signKeyModulus);

            // The Array.Reverse above works in place, so the caller's array is reversed too; in
            // ProvisionBlackjackAsync that array is signKeyPair.PublicModulus.
            var updateSignKey = new UpdateSignKey(blackjackStatus.Counter + 1, signKeyModulus);

            // The KEK comes from UEFI, so it must already be saved, as ProvisionBlackjackAsync
            // does before calling here.
            var (publicKek, privateKek) = await GetKekKeyPairAsync().ConfigureAwait(false);

            var signedData = await _tpmService.SignWithKeyAsync(HandleIndex.Sk, keyAuth, publicKek, privateKek, updateSignKey.GetData()).ConfigureAwait(false);

            // The TPM signature over GetData is attached to the same request object before it is
            // sent.
            updateSignKey.SetSignedData(signedData);

            await _privateWmiService.ExecutePrivateWmiAsync(updateSignKey).ConfigureAwait(false);
        }

        private async Task SetSignKeyPair(KeyPair keyPair)
        {
            await _uefiService.SaveKeyAsync(SignPublicKeyVariable,
              keyPair.PublicKey, Guid).ConfigureAwait(false);

            await _uefiService.SaveKeyAsync(SignPrivateKeyVariable,
              keyPair.PrivateKey, Guid).ConfigureAwait(false);
        }

        /// <summary>
        /// Return the Key keypair.
        /// </summary>
        /// <returns>A value tuple with the public and private key.</returns>
        public async Task<(byte[] publicKey, byte[] privateKey)> GetSignKeyPairAsync()
        {
            // Both blobs are loaded in order, and a failure on either reaches the caller;
            // GetManagementStateAsync turns UEFI failures into NotManaged.
            var publicKey = await _uefiService.LoadKeyAsync(SignPublicKeyVariable, Guid).ConfigureAwait(false);
            var privateKey = await _uefiService.LoadKeyAsync(SignPrivateKeyVariable, Guid).ConfigureAwait(false);

            return (publicKey, privateKey);
        }

        private async Task SetKekKeyPair(KeyPair keyPair)
        {
            await _uefiService.SaveKeyAsync(KekPublicKeyVariable,
              keyPair.PublicKey, Guid).ConfigureAwait(false);

            await _uefiService.SaveKeyAsync(KekPrivateKeyVariable,
              keyPair.PrivateKey, Guid).ConfigureAwait(false);
        }

        /// <summary>
        /// Return the KEK keypair.
        /// </summary>
        /// <returns>A value tuple with the public and private KEK key.</returns>
        public async Task<(byte[] publicKey, byte[] privateKey)> GetKekKeyPairAsync()
        {
            var publicKey = await _uefiService.LoadKeyAsync(KekPublicKeyVariable, Guid).ConfigureAwait(false);
            var privateKey = await _uefiService.LoadKeyAsync(KekPrivateKeyVariable, Guid).ConfigureAwait(false);

            return (publicKey, privateKey);
        }
    }
}
