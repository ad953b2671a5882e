using System.Threading.Tasks;

namespace IXVEVO.SecurityDashboard.Sdk.Services.Wmi.HP
{
    /// <summary>Sends commands to the BIOS's private WMI interface through the elevated process.</summary>
    public interface IPrivateWmiService
    {
        /// <summary>Sends a new <typeparamref name="T"/>.</summary>
        /// <returns>The data the BIOS returned.</returns>
        Task<byte[]> ExecutePrivateWmiAsync<T>() where T : IWmiDataIn, new();

        /// <summary>Sends a command.</summary>
        /// <param name="dataIn">The command.</param>
        /// <returns>The data the BIOS returned.</returns>
        Task<byte[]> ExecutePrivateWmiAsync(IWmiDataIn dataIn);
    }
}
