using System.Threading.Tasks;

namespace IXVEVO.SecurityDashboard.Sdk.Services.Blackjack
{
    /// <summary>Service that checks the BIOS setup password, with a limited number of attempts per boot.</summary>
    public interface IBiosPasswordService
    {
        /// <summary>Tells whether a BIOS setup password is set.</summary>
        Task<bool> IsPasswordSetAsync();

        /// <summary>Checks a BIOS setup password, using up an attempt when it is wrong.</summary>
        /// <param name="password">The password to check.</param>
        /// <returns>Whether the password is right.</returns>
        Task<bool> ValidatePasswordAsync(string password);

        /// <summary>Gets the number of attempts left; they are restored after a reboot.</summary>
        Task<uint> GetRemainingValidateAttemptsAsync();
    }
}
