using IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess;
using IXVEVO.SecurityDashboard.Host.Messaging.Wmi;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Wmi
{
    /// <summary>
    /// Handles the public WMI requests.
    /// </summary>
    public interface IPublicWmiMessageHandler : IMessageHandler
    {
        /// <summary>Runs a WMI query.</summary>
        PublicWmiResponse HandleExecute(PublicWmiRequest request);

        /// <summary>Tells whether a BIOS setup password is set.</summary>
        GetBiosPasswordResponse HandleExecute(GetBiosPasswordRequest request);

        /// <summary>Checks a BIOS setup password.</summary>
        SetBiosPasswordResponse HandleExecute(SetBiosPasswordRequest request);

        /// <summary>Gets the last boot time.</summary>
        GetLastBootResponse HandleExecute(GetLastBootRequest request);

        /// <summary>Gets the feature byte.</summary>
        GetFeatureByteResponse HandleExecute(GetFeatureByteRequest request);
    }
}
