using System.Threading.Tasks;

namespace IXVEVO.SecurityDashboard.Sdk.Services.Uefi
{
    /// <summary>Keeps keys in UEFI variables through the elevated process.</summary>
    public interface IUefiService
    {
        /// <summary>Writes a UEFI variable.</summary>
        /// <param name="keyName">The variable's name.</param>
        /// <param name="keyValue">The variable's value.</param>
        /// <param name="keyGuid">The variable's vendor Guid.</param>
        Task SaveKeyAsync(string keyName, byte[] keyValue, string keyGuid);

        /// <summary>Reads a UEFI variable.</summary>
        /// <param name="keyName">The variable's name.</param>
        /// <param name="keyGuid">The variable's vendor Guid.</param>
        Task<byte[]> LoadKeyAsync(string keyName, string keyGuid);

        /// <summary>Deletes a UEFI variable.</summary>
        /// <param name="keyName">The variable's name.</param>
        /// <param name="keyGuid">The variable's vendor Guid.</param>
        Task DeleteKeyAsync(string keyName, string keyGuid);
    }
}
