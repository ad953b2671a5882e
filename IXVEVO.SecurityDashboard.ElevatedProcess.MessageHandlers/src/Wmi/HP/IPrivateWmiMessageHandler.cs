using IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess;
using IXVEVO.SecurityDashboard.Host.Messaging.Wmi.HP;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Wmi.HP
{
    /// <summary>
    /// Handles the private BIOS WMI command requests.
    /// </summary>
    public interface IPrivateWmiMessageHandler : IMessageHandler
    {
        /// <summary>Runs a private BIOS command.</summary>
        PrivateWmiResponse HandleExecute(PrivateWmiRequest request);
    }
}
