/*
 * Checks, while a named-pipe connection is being finalized, that the process on the other end of
 * the pipe is a properly signed binary. It reads the client process ID from the pipe handle and
 * opens that process with limited query rights to read its image path. It then runs three checks
 * on that path in order: a general signature check, a signer-organization check, and a public-key
 * check against certificates from CertificateHelper. Any failed step disconnects the pipe server,
 * logs and throws, so each later check runs only after the earlier ones have passed.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Common;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess;
using IXVEVO.Honeycomb.Sdk.Win10.Services.DigitalSignature;
using IXVEVO.SecurityDashboard.Sdk.Services;
using System.Text;

namespace IXVEVO.SecurityDashboard.Host.Services
{
    public sealed class SignedProcessMessagingClient : ProcessMessagingClient
    {
        private readonly IDigitalSignatureService _digitalSignatureService;

        public SignedProcessMessagingClient(IDigitalSignatureService digitalSignatureService, IHostLogger hostLogger) : base(hostLogger)
        {
            _digitalSignatureService = digitalSignatureService;
        }

        protected override void InternalFinalizeConnection()
        {
            var bufferSize = 2000;
            // QueryFullProcessImageName reads nSize as the buffer capacity in characters and
            // writes back the length of the returned path, so it must match the StringBuilder's
            // capacity.
            uint nSize = 2000;
            var sb = new StringBuilder(bufferSize);

            // Get the process ID of the client
            var promotedProcessId = GetClientProcessId();

            // Call a native PInvoke function to get the promoted processes path
            var processHandle = NativeMethods.OpenProcess(NativeMethods.ProcessAccessFlags.QueryLimitedInformation, false, promotedProcessId);
            HostLogger.Verbose($"Querying process {promotedProcessId} for path");
            var pathQueried = NativeMethods.QueryFullProcessImageName(processHandle, 0, sb, ref nSize);
            // The handle is closed before the result is checked, so it is released on the failure
            // path as well.
            NativeMethods.CloseHandle(processHandle);
            if (!pathQueried)
            {
                // Disconnecting before throwing leaves the pipe closed to the unverified client.
                NamedPipeServer.Disconnect();
                HostLogger.Information(
                    $"NamedPipeServer disconnected; unable to get path of process with the following Process ID: {promotedProcessId}");

                ExceptionHelper.ThrowFileNotFoundException($"Unable to get path of process with the following Process ID: {promotedProcessId}");
            }

            HostLogger.Verbose($"Verifying digital signature for client process: {sb}");
            // The three flags are passed by position and their meaning is set by the signature
            // service. Any result other than Success rejects the client, and the optional HRESULT
            // is logged as eight hex digits when present.
            var (result, hresult) = _digitalSignatureService.VerifyPeBinaryDigitalSignature(sb.ToString(), false, true, false);
            if (result != VerifyPeBinaryDigitalSignatureResult.Success)
            {
                NamedPipeServer.Disconnect();
                var hresultText = hresult.HasValue ? $"0x{hresult.Value:X8}" : "unknown";
                HostLogger.Information(
                    $"NamedPipeServer disconnected; client process {sb} does not have a valid digital signature (result: {result}; HRESULT: {hresultText})");

                ExceptionHelper.ThrowInvalidOperationException($"Client process {sb} does not have a valid digital signature (result: {result}; HRESULT: {hresultText})");
            }
            HostLogger.Information(
                $"Client process {sb} has a valid digital signature");

            HostLogger.Verbose($"Verifying that client process: {sb} is signed by an IXVEVO Inc. organization");
            // Zero is the only passing return value, and any nonzero result rejects the client.
            if (_digitalSignatureService.VerifyPeBinaryIsSignedByHpIncOrganization(sb.ToString()) != 0)
            {
                NamedPipeServer.Disconnect();
                HostLogger.Information(
                    $"NamedPipeServer disconnected; {sb} client process does not have IXVEVO Inc. signed binaries.");

                ExceptionHelper.ThrowInvalidOperationException($"{sb} client process does not have IXVEVO Inc. signed binaries.");
            }
            HostLogger.Information($"Client process {sb} has IXVEVO Inc. signed binaries");

            // These certificates are the reference set that the binary's signing public key is
            // compared against.
            var httpsCertificates = CertificateHelper.GetCertificates();

            HostLogger.Verbose($"Verifying that server process {sb} has a digital signature public key matching embedded IXVEVO public key");
            var (publicKeyResult, thumbprint) = _digitalSignatureService.VerifyPeBinaryPublicKey(sb.ToString(), httpsCertificates);
            if (publicKeyResult != VerifyPeBinaryPublicKeyResult.Success)
            {
                NamedPipeServer.Disconnect();
                HostLogger.Information(
                    $"NamedPipeServer disconnected; {sb} server process does not have a valid digital signature public key.");

                ExceptionHelper.ThrowFileNotFoundException($"{sb} server process does not have a valid digital signature public key.");
            }
            // The path and thumbprint are passed as arguments to named placeholders rather than
            // interpolated like the earlier messages.
            HostLogger.Information(
                "Server process {processPath} has a digital signature public key matching thumbprint {Thumbprint}",
                sb, 
                thumbprint);
        }

        /// <summary>
        /// Asks Windows for the process ID at the other end of the server pipe handle, and throws
        /// if no client is connected yet. The unsigned ID is cast to int for OpenProcess.
        /// </summary>
        private int GetClientProcessId()
        {
            if (!NativeMethods.GetNamedPipeClientProcessId(NamedPipeServer.Handle.DangerousGetHandle(), out var clientProcessId))
            {
                ExceptionHelper.ThrowInvalidOperationException("Unable to get client process id from pipe server. It is possible that the client is not yet connected.");
            }

            return (int)clientProcessId;
        }
    }
}
