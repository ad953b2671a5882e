/*
 * Answers a module API request by waiting for the elevated modules to be loaded, then finding the
 * first loaded module that implements IModuleApi and lists the requested API id. It passes the
 * request message to that module's Invoke. The result comes back with return code 0. A missing
 * module, a failed wait or an exception from the module is reported through SetException instead.
 */
using System;
using System.Linq;

using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.SecurityDashboard.Host.Messaging.ModuleApi;
using IXVEVO.SecurityDashboard.Sdk.Modules;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.ModuleApi
{
    /// <summary>
    /// Passes module API requests to the loaded elevated module that offers the API.
    /// </summary>
    public sealed class ModuleApiMessageHandler : IModuleApiMessageHandler
    {
        private readonly IHostLogger _hostLogger;
        private readonly ICompleteModuleLoader _completeModuleLoader;

        /// <summary>
        /// Initializes a new instance of the <see cref="ModuleApiMessageHandler"/> class.
        /// </summary>
        /// <param name="hostLogger">The logging facility.</param>
        /// <param name="completeModuleLoader">Gives the elevated modules once they are loaded.</param>
        public ModuleApiMessageHandler(IHostLogger hostLogger, ICompleteModuleLoader completeModuleLoader)
        {
            _hostLogger = hostLogger;
            _completeModuleLoader = completeModuleLoader;
        }

        /// <inheritdoc />
        public ModuleApiResponse HandleModuleApi(ModuleApiRequest request)
        {
            _hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(), request.CorrelationId);

            var response = new ModuleApiResponse(request.Metadata.CorrelationId);
            try
            {
                var apiId = request.Body.ApiId;
                _hostLogger.Debug("-- Request - API ID: {ApiId}", apiId);

                // This blocks the handling thread until loading is signalled, for at most 60
                // seconds by the interface's contract. GetAwaiter().GetResult() rethrows the
                // task's own exception, not an AggregateException, so the catch sees the real
                // type.
                var modules = _completeModuleLoader.GetLoadedModulesAsync().GetAwaiter().GetResult();
                // If two modules list the same id, the first in the loaded collection wins.
                var moduleApi = modules.OfType<IModuleApi>().FirstOrDefault(m => m.ApiIds.Contains(apiId))
                    ?? throw new InvalidOperationException("No loaded module offers API " + apiId);

                response.Body.Response = moduleApi.Invoke(apiId, request.Body.Message);
                // 0 marks success; SetException sets uint.MaxValue instead.
                response.Body.ReturnCode = 0;
            }
            catch (Exception ex)
            {
                response.Body.SetException(ex, request, _hostLogger);
            }

            _hostLogger.Debug("Returning {@Response} - CorrelationId: {CorrelationId}", response.GetType(), response.CorrelationId);

            return response;
        }
    }
}
