/*
 * Serves save, load and delete requests for UEFI keys. Each handler checks the request fields
 * against the name and GUID lists and then calls the injected UEFI manager. Each handler creates
 * its response from the request's correlation id before doing any work, so the reply carries that
 * id even when handling fails. Any exception inside the try block is logged and written into the
 * response's ExceptionBody instead of reaching the caller. Only the save handler also sets
 * ReturnCode to uint.MaxValue on failure.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.SecurityDashboard.Host.Messaging;
using IXVEVO.SecurityDashboard.Host.Messaging.Uefi;
using IXVEVO.SecurityDashboard.SystemInterfaces.Uefi;
using System;
using IXVEVO.SecurityDashboard.Utilities.Common;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Uefi
{
    public sealed class UefiMessageHandler : IUefiMessageHandler
    {
        private readonly IHostLogger _hostLogger;
        /// <summary>
        /// The manager performs the key operations and is called only after every field check
        /// passes.
        /// </summary>
        private readonly IUefiManager _uefiManager;

        public UefiMessageHandler(IHostLogger hostLogger, IUefiManager uefiManager)
        {
            _hostLogger = hostLogger;
            _uefiManager = uefiManager;
        }

        // Handle Requests
        public SaveKeyResponse HandleSaveKey(SaveKeyRequest request)
        {
            _hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(), request.CorrelationId);

            // The response is built outside the try so the catch block can still fill it in and
            // return it.
            SaveKeyResponse response =
                new SaveKeyResponse(request.Metadata.CorrelationId);
            try
            {
                // The checks run in the order name, value, GUID, and the first failure throws. For
                // example, a bad name is reported even when the GUID is also missing. KeyValue
                // gets only the NotNull check and no content check.
                var keyName = KeyNameValidation.ToString(request.Body.KeyName.NotNull(nameof(request.Body.KeyName)));
                var keyValue = request.Body.KeyValue.NotNull(nameof(request.Body.KeyValue));
                var keyGuid = KeyGuidValidation.ToString(request.Body.KeyGuid.NotNull(nameof(request.Body.KeyGuid)));

                // This call is reached only when all three fields passed. An exception from
                // SaveKey lands in the same catch as a validation error.
                _uefiManager.SaveKey(keyName, keyValue, keyGuid);
            }
            catch (Exception ex)
            {
                _hostLogger.Debug(ex, "Error Handling {@Request}", request.GetType());

                // Only the exception's type name and message go back to the caller; the full
                // exception stays in the debug log.
                response.Body.ExceptionBody = new ExceptionBody
                {
                    ExceptionType = ex.GetType().Name,
                    ExceptionMessage = ex.Message
                };

                // This marks failure for the caller. On success, ReturnCode keeps whatever value
                // the response constructor gave it.
                response.Body.ReturnCode = uint.MaxValue;
            }

            _hostLogger.Debug("Returning {@Response} - CorrelationId: {CorrelationId}", response.GetType(), response.CorrelationId);

            return response;
        }

        public LoadKeyResponse HandleLoadKey(LoadKeyRequest request)
        {
            _hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(), request.CorrelationId);

            LoadKeyResponse response =
                new LoadKeyResponse(request.Metadata.CorrelationId);
            try
            {
                // The same order applies here: the name is checked before the GUID, and there is
                // no value to check on load.
                var keyName = KeyNameValidation.ToString(request.Body.KeyName.NotNull(nameof(request.Body.KeyName)));
                var keyGuid = KeyGuidValidation.ToString(request.Body.KeyGuid.NotNull(nameof(request.Body.KeyGuid)));

                var keyValue = _uefiManager.LoadKey(keyName, keyGuid);

                // KeyValue is filled only when LoadKey returns. If any step throws, only
                // ExceptionBody is set.
                response.Body.KeyValue = keyValue;
            }
            catch (Exception ex)
            {
                _hostLogger.Debug(ex, "Error Handling {@Request}", request.GetType());

                // Unlike the save handler, this path sets no ReturnCode, so ExceptionBody is the
                // only failure signal.
                response.Body.ExceptionBody = new ExceptionBody
                {
                    ExceptionType = ex.GetType().Name,
                    ExceptionMessage = ex.Message
                };
            }

            _hostLogger.Debug("Returning {@Response} - CorrelationId: {CorrelationId}", response.GetType(), response.CorrelationId);

            return response;
        }

        public DeleteKeyResponse HandleDeleteKey(DeleteKeyRequest request)
        {
            _hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(), request.CorrelationId);

            DeleteKeyResponse response =
                new DeleteKeyResponse(request.Metadata.CorrelationId);
            try
            {
                var keyName = KeyNameValidation.ToString(request.Body.KeyName.NotNull(nameof(request.Body.KeyName)));
                var keyGuid = KeyGuidValidation.ToString(request.Body.KeyGuid.NotNull(nameof(request.Body.KeyGuid)));

                // This call is reached only after both whitelist checks pass; failures are
                // reported the same way as for load.
                _uefiManager.DeleteKey(keyName, keyGuid);
            }
            catch (Exception ex)
            {
                _hostLogger.Debug(ex, "Error Handling {@Request}", request.GetType());

                response.Body.ExceptionBody = new ExceptionBody
                {
                    ExceptionType = ex.GetType().Name,
                    ExceptionMessage = ex.Message
                };
            }

            _hostLogger.Debug("Returning {@Response} - CorrelationId: {CorrelationId}", response.GetType(), response.CorrelationId);

            return response;
        }
    }
}
