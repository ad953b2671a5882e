using IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess;
using IXVEVO.SecurityDashboard.Host.Messaging.Tpm;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Tpm
{
	/// <summary>
	/// Handles the TPM requests.
	/// </summary>
	public interface ITpmMessageHandler : IMessageHandler
	{
		/// <summary>Generates a key pair.</summary>
		GenerateKeyPairResponse HandleGenerateKeyPair(GenerateKeyPairRequest request);

		/// <summary>Signs data with a key.</summary>
		SignWithKeyResponse HandleSignWithKey(SignWithKeyRequest request);

		/// <summary>Clears all keys.</summary>
		ClearAllKeysResponse HandleClearAllKeys(ClearAllKeysRequest request);

		/// <summary>Gets the modulus of a public key.</summary>
		GetPublicKeyModResponse HandleGetPublicKeyMod(GetPublicKeyModRequest request);

		/// <summary>Extends a PCR.</summary>
		ExtendPcrResponse HandleExtendPcr(ExtendPcrRequest request);

		/// <summary>Saves data to an NV index.</summary>
		SaveToNvResponse HandleSaveToNv(SaveToNvRequest request);

		/// <summary>Reads data from an NV index.</summary>
		ReadFromNvResponse HandleReadFromNv(ReadFromNvRequest request);

		/// <summary>Deletes an NV index.</summary>
		DeleteFromNvResponse HandleDeleteFromNv(DeleteFromNvRequest request);
	}
}
