using System.Threading.Tasks;

namespace IXVEVO.SecurityDashboard.Sdk.Services.ModuleApi
{
    /// <summary>Calls an API that an elevated module offers.</summary>
    public interface IModuleApiInvoker
    {
        /// <summary>Sends the API call to the elevated process and returns its answer.</summary>
        /// <param name="data">The API's id and message.</param>
        /// <returns>The response string of the API.</returns>
        Task<string> Invoke(BaseApiDataIn data);
    }
}
