/*
 * Forwards UEFI key operations (save, load and delete) from the host to the system interface layer
 * as request and response messages. Each public method builds a request stamped with a new GUID
 * from the injected factory and fills its body from the arguments. It then logs the request,
 * awaits the reply from ISystemInterfaceManager, and treats a non-null ExceptionBody in the reply
 * as a failure to hand to HostServiceExceptionHelper with the UefiServiceException type. The class
 * holds only its three injected collaborators, so the calls are independent and need no particular
 * order.
 */
using System;
using System.Threading.Tasks;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.SecurityDashboard.Sdk.Services.Uefi;
using IXVEVO.SecurityDashboard.Host.Messaging.Uefi;
using IXVEVO.SecurityDashboard.SystemInterfaces;
using IXVEVO.Honeycomb.Sdk.Win10.Services.GuidFactory;

namespace IXVEVO.SecurityDashboard.Host.Services.Uefi
{
    public sealed class UefiService : IUefiService
    {
        private readonly IHostLogger _hostLogger;
        private readonly IGuidFactory _guidFactory;
        private readonly ISystemInterfaceManager _systemInterfaceManager;

        /// <summary>
        /// Stores the collaborators as given, with no null checks, so a null argument shows up only
        /// when a method first uses it.
        /// </summary>
        public UefiService(IHostLogger hostLogger, IGuidFactory guidFactory, ISystemInterfaceManager systemInterfaceManager)
        {
            _hostLogger = hostLogger;
            _guidFactory = guidFactory;
            _systemInterfaceManager = systemInterfaceManager;
        }

        /// <inheritdoc/>
        public async Task SaveKeyAsync(string keyName, byte[] keyValue, string keyGuid)
        {
            // Each call gets its own GUID from the factory for the request constructor. The nested
            // initializer sets properties on the existing Body object rather than replacing it.
            var request = new SaveKeyRequest(_guidFactory.CreateGuid())
            {
                Body =
                {
                    KeyName = keyName,
                    KeyValue = keyValue,
                    KeyGuid = keyGuid
                }
            };
            // Only the request type and metadata are logged, not the key name or the value bytes.
            _hostLogger.Debug("Sending {@Request} with {@Metadata}", request.GetType(), request.Metadata);

            // ConfigureAwait(false) lets the rest of the method run without returning to the
            // caller's synchronization context.
            var response = await _systemInterfaceManager.SendMessageAsync<SaveKeyRequest, SaveKeyResponse>(request).ConfigureAwait(false);
            _hostLogger.Debug("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);
            // Failure is judged only by ExceptionBody. Unlike PrivateWmiService, a non-zero
            // ReturnCode with no exception body is not checked here, and the call completes
            // normally.
            if (response.Body.ExceptionBody != null)
            {
                _hostLogger.Debug("{@Response} contained exception {@ExceptionBody} and code {@Code}", response.GetType(), response.Body.ExceptionBody, response.Body.ReturnCode);
                // Both the remote exception body and the return code go to the helper, with a
                // message that names the operation.
                HostServiceExceptionHelper.ThrowHostServiceException<Sdk.Services.Uefi.UefiServiceException>("Failed to perform task SaveKey", response.Body.ExceptionBody, response.Body.ReturnCode);
            }
        }

        /// <inheritdoc/>
        public async Task<byte[]> LoadKeyAsync(string keyName, string keyGuid)
        {
            var request = new LoadKeyRequest(_guidFactory.CreateGuid())
            {
                Body =
                {
                    KeyName = keyName,
                    KeyGuid = keyGuid
                }
            };
            _hostLogger.Debug("Sending {@Request} with {@Metadata}", request.GetType(), request.Metadata);

            var response = await _systemInterfaceManager.SendMessageAsync<LoadKeyRequest, LoadKeyResponse>(request).ConfigureAwait(false);
            _hostLogger.Debug("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);
            if (response.Body.ExceptionBody != null)
            {
                _hostLogger.Debug("{@Response} contained exception {@ExceptionBody} and code {@Code}", response.GetType(), response.Body.ExceptionBody, response.Body.ReturnCode);
                HostServiceExceptionHelper.ThrowHostServiceException<Sdk.Services.Uefi.UefiServiceException>("Failed to perform task LoadKey", response.Body.ExceptionBody, response.Body.ReturnCode);
            }

            // Returns the key bytes exactly as the response carries them, with no length check
            // here.
            return response.Body.KeyValue;
        }

        /// <inheritdoc/>
        public async Task DeleteKeyAsync(string keyName, string keyGuid)
        {
            var request = new DeleteKeyRequest(_guidFactory.CreateGuid())
            {
                Body =
                {
                    KeyName = keyName,
                    KeyGuid = keyGuid
                }
            };
            _hostLogger.Debug("Sending {@Request} with {@Metadata}", request.GetType(), request.Metadata);

            var response = await _systemInterfaceManager.SendMessageAsync<DeleteKeyRequest, DeleteKeyResponse>(request).ConfigureAwait(false);
            _hostLogger.Debug("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);
            if (response.Body.ExceptionBody != null)
            {
                _hostLogger.Debug("{@Response} contained exception {@ExceptionBody} and code {@Code}", response.GetType(), response.Body.ExceptionBody, response.Body.ReturnCode);
                HostServiceExceptionHelper.ThrowHostServiceException<Sdk.Services.Uefi.UefiServiceException>("Failed to perform task DeleteKey", response.Body.ExceptionBody, response.Body.ReturnCode);
            }
        }
    }
}
