/*
 * Forwards log bundle operations as request messages sent through the system interface manager.
 * Each method builds a request with a new id from the guid factory, logs its type, awaits the
 * matching response and logs the response type and metadata. Only CollectLogBundles uses the
 * response body, returning the bundle locations it lists. DeleteLogBundles and ClearLogFiles
 * finish once a response arrives.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using IXVEVO.Honeycomb.Sdk.Win10.Logging;
using IXVEVO.Honeycomb.Sdk.Win10.Services.GuidFactory;
using IXVEVO.SecurityDashboard.Host.Messaging.LogCollection;
using JetBrains.Annotations;

namespace IXVEVO.SecurityDashboard.Host.Services.LogCollection
{
    /// <summary>
    /// Defines a log collection service.
    /// </summary>
    [UsedImplicitly]
    public sealed class LogCollectionService : ILogCollection
    {
        private readonly IGuidFactory _guidFactory;
        private readonly ISystemInterfaceManager _systemInterfaceManager;
        private readonly ILogger _logger;

        /// <summary>
        /// Instantiates a new instance of the <see cref="LogCollectionService"/> class.
        /// </summary>
        /// <param name="guidFactory">The guid factory service.</param>
        /// <param name="systemInterfaceManager">The system interface manager module.</param>
        /// <param name="logger">The logger for the module.</param>
        public LogCollectionService(IGuidFactory guidFactory,
                                      ISystemInterfaceManager systemInterfaceManager,
                                      ILogger logger)
        {
            _guidFactory = guidFactory;
            _systemInterfaceManager = systemInterfaceManager;
            _logger = logger;
        }

        /// <inheritdoc />
        public async Task<IList<string>> CollectLogBundles()
        {
            // Only the request type is logged, not its contents.
            var request = new CollectBundleRequest(_guidFactory.CreateGuid());

            _logger.Debug("Sending {@Request}", request.GetType());
            var response = await _systemInterfaceManager.SendMessageAsync<CollectBundleRequest, CollectBundleResponse>(request).ConfigureAwait(false);
            _logger.Debug("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);

            // The list is returned exactly as it comes in the response body, and the service keeps
            // no copy of it.
            return response.Body.Locations;
        }

        /// <inheritdoc />
        public async Task DeleteLogBundles(IList<string> logBundles)
        {
            // The caller's list goes into the request body as given, with no filtering or checking
            // here.
            var request = new DeleteBundleRequest(_guidFactory.CreateGuid())
            {
                Body = new DeleteBundleRequestBody
                {
                    LogBundles = logBundles
                }
            };

            _logger.Debug("Sending {@Request}", request.GetType());
            // The response is awaited so the call completes only after the receiver answers, but
            // its body is not read.
            var response = await _systemInterfaceManager.SendMessageAsync<DeleteBundleRequest, DeleteBundleResponse>(request).ConfigureAwait(false);
            _logger.Debug("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);
        }

        /// <inheritdoc />
        public async Task ClearLogFiles()
        {
            // Unlike the delete request, this request carries no body, only its new id.
            var request = new ClearLogsRequest(_guidFactory.CreateGuid());
            _logger.Debug("Sending {@Request}", request.GetType());
            var response = await _systemInterfaceManager.SendMessageAsync<ClearLogsRequest, ClearLogsResponse>(request).ConfigureAwait(false);
            _logger.Debug("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);
        }
    }
}
