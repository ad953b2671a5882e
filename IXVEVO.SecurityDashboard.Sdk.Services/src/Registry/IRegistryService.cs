using System.Threading.Tasks;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Registry;

namespace IXVEVO.SecurityDashboard.Sdk.Services.Registry
{
    /// <summary>Reads and writes registry values through the elevated process, at the keys it allows.</summary>
    public interface IRegistryService
    {
        /// <summary>Writes a DWORD value.</summary>
        /// <param name="path">The key.</param>
        /// <param name="valueName">The value name.</param>
        /// <param name="value">The value.</param>
        Task SetDWordAsync(KeyPath path, string valueName, uint value);

        /// <summary>Reads a DWORD value; 0 when it is missing.</summary>
        /// <param name="path">The key.</param>
        /// <param name="valueName">The value name.</param>
        Task<uint> GetDWordAsync(KeyPath path, string valueName);

        /// <summary>Writes a string value.</summary>
        /// <param name="path">The key.</param>
        /// <param name="valueName">The value name.</param>
        /// <param name="value">The value.</param>
        Task SetStringAsync(KeyPath path, string valueName, string value);

        /// <summary>Reads a string value; empty when it is missing.</summary>
        /// <param name="path">The key.</param>
        /// <param name="valueName">The value name.</param>
        Task<string> GetStringAsync(KeyPath path, string valueName);

        /// <summary>Writes a binary value.</summary>
        /// <param name="path">The key.</param>
        /// <param name="valueName">The value name.</param>
        /// <param name="value">The value.</param>
        Task SetBytesAsync(KeyPath path, string valueName, byte[] value);

        /// <summary>Reads a binary value; empty when it is missing.</summary>
        /// <param name="path">The key.</param>
        /// <param name="valueName">The value name.</param>
        Task<byte[]> GetBytesAsync(KeyPath path, string valueName);
    }
}
