using System.Threading.Tasks;
using IXVEVO.SecurityDashboard.Sdk.Services.Blackjack.WmiData;

namespace IXVEVO.SecurityDashboard.Sdk.Services.Blackjack
{
    /// <summary>Service that provisions the platform's BIOS for remote management (Blackjack).</summary>
    public interface IBlackjackService
    {
        /// <summary>Tells whether the BIOS is provisioned and managed with the keys this machine keeps.</summary>
        Task<ManagementState> GetManagementStateAsync();

        /// <summary>Reads the Blackjack status from the BIOS.</summary>
        Task<BlackjackStatus> GetBlackjackStatusAsync();

        /// <summary>Creates the sign and KEK key pairs, provisions the BIOS with a certificate for the KEK key and
        /// hands it the sign key.</summary>
        /// <param name="keyAuth">The authorization value of the TPM keys.</param>
        /// <param name="biosAuth">The BIOS setup password; empty when none is set.</param>
        Task ProvisionBlackjackAsync(byte[] keyAuth, string biosAuth);

        /// <summary>Replaces the BIOS's sign key modulus with zeros.</summary>
        /// <param name="keyAuth">The authorization value of the TPM keys.</param>
        Task DeprovisionBlackjackAsync(byte[] keyAuth);

        /// <summary>Loads the sign key pair from the UEFI variables.</summary>
        /// <returns>The public and private key.</returns>
        Task<(byte[] publicKey, byte[] privateKey)> GetSignKeyPairAsync();

        /// <summary>Loads the KEK key pair from the UEFI variables.</summary>
        /// <returns>The public and private key.</returns>
        Task<(byte[] publicKey, byte[] privateKey)> GetKekKeyPairAsync();
    }
}
