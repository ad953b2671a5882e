using IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess;
using IXVEVO.SecurityDashboard.Host.Messaging.ModuleApi;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.ModuleApi
{
    /// <summary>
    /// Handles the requests to the APIs that elevated modules offer.
    /// </summary>
    public interface IModuleApiMessageHandler : IMessageHandler
    {
        /// <summary>Invokes a module API.</summary>
        ModuleApiResponse HandleModuleApi(ModuleApiRequest request);
    }
}
