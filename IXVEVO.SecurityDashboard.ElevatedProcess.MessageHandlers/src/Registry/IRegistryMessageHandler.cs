using IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess;
using IXVEVO.SecurityDashboard.Host.Messaging.Registry;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Registry
{
    /// <summary>
    /// Handles the registry requests.
    /// </summary>
    public interface IRegistryMessageHandler : IMessageHandler
    {
        /// <summary>Writes a DWORD value.</summary>
        SetDWordResponse HandleSetDWordRequest(SetDWordRequest request);

        /// <summary>Reads a DWORD value.</summary>
        GetDWordResponse HandleGetDWordRequest(GetDWordRequest request);

        /// <summary>Writes a string value.</summary>
        SetStringResponse HandleSetStringRequest(SetStringRequest request);

        /// <summary>Reads a string value.</summary>
        GetStringResponse HandleGetStringRequest(GetStringRequest request);

        /// <summary>Writes a binary value.</summary>
        SetBytesResponse HandleSetBytesRequest(SetBytesRequest request);

        /// <summary>Reads a binary value.</summary>
        GetBytesResponse HandleGetBytesRequest(GetBytesRequest request);
    }
}
