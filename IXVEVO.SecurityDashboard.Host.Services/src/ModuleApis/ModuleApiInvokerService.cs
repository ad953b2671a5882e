/*
 * Forwards a module API call over the system interface and returns the string response, or raises
 * an exception for a failed reply. Invoke wraps the caller's data in a ModuleApiRequest tagged
 * with a freshly created Guid. It sends the request through ISystemInterfaceManager and waits for
 * the ModuleApiResponse. It then checks the reply: an exception body is considered first, then a
 * non-zero return code. Only a reply that has neither yields Body.Response.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Logging;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Services.GuidFactory;
using IXVEVO.SecurityDashboard.Host.Messaging;
using IXVEVO.SecurityDashboard.Host.Messaging.ModuleApi;
using IXVEVO.SecurityDashboard.Sdk.Services.ModuleApi;
using System;
using System.Threading.Tasks;

namespace IXVEVO.SecurityDashboard.Host.Services.ModuleApis
{
    public class ModuleApiInvokerService : IModuleApiInvoker
    {
        private readonly IHostLogger _hostLogger;
        private readonly IGuidFactory _guidFactory;
        private readonly ISystemInterfaceManager _systemInterfaceManager;

        public ModuleApiInvokerService(IHostLogger hostLogger,
            IGuidFactory guidFactory,
            ISystemInterfaceManager systemInterfaceManager)
        {
            _hostLogger = hostLogger;
            _guidFactory = guidFactory;
            _systemInterfaceManager = systemInterfaceManager;
        }

        public async Task<string> Invoke(BaseApiDataIn data)
        {
            // When data is null, data?.ApiId is null and reading .Value throws
            // InvalidOperationException before anything is sent.
            ModuleApiRequest request = new ModuleApiRequest(_guidFactory.CreateGuid())
            {
                Body = new RequestBody { ApiId = (data?.ApiId).Value , Message = data.GetData() }
            };

            _hostLogger.Debug("Sending {@Request} with {@Metadata}", request.GetType(), request.Metadata);
            _hostLogger.Debug("-- Request - API ID: {ApiId}", request.Body.ApiId);
            // ConfigureAwait(false) lets the code after the await resume on any thread rather than
            // the caller's context.
            var response = await _systemInterfaceManager.SendMessageAsync<ModuleApiRequest, ModuleApiResponse>(request).ConfigureAwait(false);
            _hostLogger.Debug("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);
            _hostLogger.Debug("-- Response - API ID: {ApiId} - ReturnCode: {ReturnCode}", request.Body.ApiId, response.Body.ReturnCode);

            // This check comes first, so an exception sent by the remote side is reported as-is,
            // together with its return code.
            if (response.Body.ExceptionBody != null)
            {
                _hostLogger.Debug("{@Response} contained exception {@ExceptionBody} and code {@Code}", response.GetType(), response.Body.ExceptionBody, response.Body.ReturnCode);
                HostServiceExceptionHelper.ThrowHostServiceException<ModuleApiServiceException>(
                    "Failed to perform task Invoke",
                    response.Body.ExceptionBody,
                    response.Body.ReturnCode);
            }
            // This path covers a failure reported only through a non-zero code. An ExceptionBody
            // is built here, so a ReturnCode of 5 becomes the message "Unexpected Return Code: 5".
            if (response.Body.ReturnCode != 0)
            {
                _hostLogger.Debug("{@Response} contained error code {@Code}", response.GetType(), response.Body.ReturnCode);
                HostServiceExceptionHelper.ThrowHostServiceException<ModuleApiServiceException>("Failed to perform task Invoke",new ExceptionBody() {ExceptionType = "Exception", ExceptionMessage = $"Unexpected Return Code: {response.Body.ReturnCode}" },response.Body.ReturnCode);
            }

            return response.Body.Response;
        }
    }
}
