using IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess;
using IXVEVO.SecurityDashboard.Host.Messaging.LogCollection;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.LogCollection
{
    /// <summary>
    /// Handles the log collection requests.
    /// </summary>
    public interface ILogCollectionMessageHandler : IMessageHandler
    {
        /// <summary>Zips the log files into a new bundle.</summary>
        CollectBundleResponse HandleCollectBundle(CollectBundleRequest request);

        /// <summary>Deletes log bundles.</summary>
        DeleteBundleResponse HandleDeleteBundle(DeleteBundleRequest request);

        /// <summary>Deletes the log files.</summary>
        ClearLogsResponse HandleClearLogs(ClearLogsRequest request);
    }
}
