using IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess;
using IXVEVO.SecurityDashboard.Host.Messaging.Uefi;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Uefi
{
    /// <summary>
    /// Handles the UEFI variable requests.
    /// </summary>
    public interface IUefiMessageHandler : IMessageHandler
    {
        /// <summary>Saves a UEFI variable.</summary>
        SaveKeyResponse HandleSaveKey(SaveKeyRequest request);

        /// <summary>Loads a UEFI variable.</summary>
        LoadKeyResponse HandleLoadKey(LoadKeyRequest request);

        /// <summary>Deletes a UEFI variable.</summary>
        DeleteKeyResponse HandleDeleteKey(DeleteKeyRequest request);
    }
}
