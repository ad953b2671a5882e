/*
 * Reads and writes named values of three kinds (32-bit unsigned, string and byte array) under a
 * KeyPath by messaging rather than by local access. Each of the six methods builds a request
 * stamped with a new GUID from the guid factory, sends it through the system interface manager and
 * awaits the matching typed response. Every method keeps the same order: build, verbose log, send,
 * verbose log, then check the response body for an exception body. When one is present, its
 * details and return code are logged at debug level and handed to HostServiceExceptionHelper to
 * raise a RegistryServiceException whose message names the method. The three injected
 * collaborators are set once in the constructor and only read afterwards, and no other state is
 * kept, so calls do not depend on each other's order.
 */
using System.Threading.Tasks;
using IXVEVO.Honeycomb.Sdk.Win10.Logging;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Services.GuidFactory;
using IXVEVO.SecurityDashboard.Host.Messaging.Registry;
using IXVEVO.SecurityDashboard.Sdk.Services.Registry;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Registry;

namespace IXVEVO.SecurityDashboard.Host.Services.Registry
{
    /// <summary>  The class for the registry services  </summary>
    public class RegistryService : IRegistryService
    {
        /// <summary>
        /// Receives the verbose send and receive traces and the debug record of any failed
        /// response, for every call.
        /// </summary>
        private readonly IHostLogger           _hostLogger;
        /// <summary>
        /// Supplies the identifier passed to each request's constructor; one is drawn per call,
        /// since every call builds a fresh request.
        /// </summary>
        private readonly IGuidFactory          _guidFactory;
        /// <summary>
        /// The only route by which requests leave this class; it returns the typed response that
        /// each method inspects.
        /// </summary>
        private readonly ISystemInterfaceManager _systemInterfaceManager;
        
    #region Constructors 

        /// <summary>  Initializes a new instance of the <see cref="RegistryService"/> class.  </summary>
        /// <param name="hostLogger">       A HostLogger instance. </param>
        /// <param name="guidFactory">        A GuidFactory instance. </param>
        /// <param name="systemInterfaceManager">   A system interface manager instance. </param>
        public RegistryService(IHostLogger hostLogger, IGuidFactory guidFactory,
                               ISystemInterfaceManager systemInterfaceManager)
        {
            // None of the three dependencies is checked for null here, so a null one surfaces as a
            // NullReferenceException at the first call that uses it.
            _hostLogger             = hostLogger;
            _guidFactory            = guidFactory;
            _systemInterfaceManager = systemInterfaceManager;
        }
    #endregion


    #region IRegistryService Members

        /// <summary>  Sets a d word asynchronously.  </summary>
        /// <param name="path">       The path. </param>
        /// <param name="valueName">  The value name. </param>
        /// <param name="value">      The value. </param>
        /// <returns>  An asynchronous result.  </returns>
        public async Task SetDWordAsync(KeyPath path, string valueName, uint value)
        {
            // The nested initializer sets members on the Body the constructor already created
            // instead of assigning a new one, so it needs that Body to exist and keeps whatever
            // else the constructor put there.
            var request = new SetDWordRequest(_guidFactory.CreateGuid()) {Body = {Path = path, ValueName = valueName, Value = value}};
            // Only the request type and metadata are logged, not the body, so the path, value name
            // and value never reach this log line.
            _hostLogger.Verbose("Sending {@Request} with {@Metadata}", request.GetType(), request.Metadata);

            // ConfigureAwait(false) lets the rest of the method resume without the caller's
            // synchronization context, which nothing after the await needs.
            var response = await _systemInterfaceManager.SendMessageAsync<SetDWordRequest, SetDWordResponse>(request)
                                                        .ConfigureAwait(false);
            // Logged before the failure check, so a response that carries an exception still
            // leaves a record of its arrival.
            _hostLogger.Verbose("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);

            // Failure is recognised only by a non-null ExceptionBody; ReturnCode is not tested on
            // its own, so a response without an exception body counts as success whatever its
            // code.
            if( response.Body.ExceptionBody != null )
            {
                // This entry adds the exception body and return code, which the verbose lines
                // above leave out.
                _hostLogger.Debug("{@Response} contained exception {@ExceptionBody} and code {@Code}",
                                  response.GetType(), response.Body.ExceptionBody, response.Body.ReturnCode);

                // The literal message names this method, because every operation raises the same
                // RegistryServiceException type; the received exception body and return code are
                // passed along with it.
                HostServiceExceptionHelper.ThrowHostServiceException<RegistryServiceException>(
                                                                                               "Failed to perform task SetDWordAsync",
                                                                                               response.Body.ExceptionBody, response.Body.ReturnCode);
            }
        }

        /// <summary>  Gets a d word asynchronously.  </summary>
        /// <param name="path">       The path. </param>
        /// <param name="valueName">  The value name. </param>
        /// <returns>  An asynchronous result that yields a uint.  </returns>
        public async Task<uint> GetDWordAsync(KeyPath path, string valueName)
        {
            // A read request carries only the path and value name; the value itself comes back in
            // the response body.
            var request = new GetDWordRequest(_guidFactory.CreateGuid()) {Body = {Path = path, ValueName = valueName}};
            _hostLogger.Verbose("Sending {@Request} with {@Metadata}", request.GetType(), request.Metadata);

            var response = await _systemInterfaceManager.SendMessageAsync<GetDWordRequest, GetDWordResponse>(request)
                                                        .ConfigureAwait(false);
            _hostLogger.Verbose("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);

            if( response.Body.ExceptionBody != null )
            {
                // Logged at debug level, as in the other methods, before the helper is asked to
                // raise the error.
                _hostLogger.Debug("{@Response} contained exception {@ExceptionBody} and code {@Code}",
                                  response.GetType(), response.Body.ExceptionBody, response.Body.ReturnCode);

                HostServiceExceptionHelper.ThrowHostServiceException<RegistryServiceException>(
                                                                                               "Failed to perform task GetDWordAsync",
                                                                                               response.Body.ExceptionBody, response.Body.ReturnCode);
            }

            // The uint is returned exactly as the response holds it; for example, a Value of
            // 4294967295 reaches the caller unchanged, with no conversion or range check here.
            return response.Body.Value;
        }

        /// <summary>  Sets a string asynchronously.  </summary>
        /// <param name="path">       The path. </param>
        /// <param name="valueName">  The value name. </param>
        /// <param name="value">      The value. </param>
        /// <returns>  An asynchronous result.  </returns>
        public async Task SetStringAsync(KeyPath path, string valueName, string value)
        {
            // The string is forwarded as given; null or empty values are not checked here and go
            // out in the request unchanged.
            var request = new SetStringRequest(_guidFactory.CreateGuid()) {Body = {Path = path, ValueName = valueName, Value = value}};
            _hostLogger.Verbose("Sending {@Request} with {@Metadata}", request.GetType(), request.Metadata);

            var response = await _systemInterfaceManager
                                .SendMessageAsync<SetStringRequest, SetStringResponse>(request)
                                .ConfigureAwait(false);
            // As in the other methods, only the response type and metadata are logged, so the
            // written string does not appear here.
            _hostLogger.Verbose("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);

            if( response.Body.ExceptionBody != null )
            {
                _hostLogger.Debug("{@Response} contained exception {@ExceptionBody} and code {@Code}",
                                  response.GetType(), response.Body.ExceptionBody, response.Body.ReturnCode);

                // The message names SetStringAsync so that a failed write of a string can be told
                // apart from the other five operations.
                HostServiceExceptionHelper.ThrowHostServiceException<RegistryServiceException>(
                                                                                               "Failed to perform task SetStringAsync",
                                                                                               response.Body.ExceptionBody, response.Body.ReturnCode);
            }
        }

        /// <summary>  Gets a string asynchronously.  </summary>
        /// <param name="path">       The path. </param>
        /// <param name="valueName">  The value name. </param>
        /// <returns>  An asynchronous result that yields a string.  </returns>
        public async Task<string> GetStringAsync(KeyPath path, string valueName)
        {
            // Same request shape as the DWORD read; only the message types differ, which selects
            // the string response.
            var request = new GetStringRequest(_guidFactory.CreateGuid()) {Body = {Path = path, ValueName = valueName}};
            _hostLogger.Verbose("Sending {@Request} with {@Metadata}", request.GetType(), request.Metadata);

            var response = await _systemInterfaceManager
                                .SendMessageAsync<GetStringRequest, GetStringResponse>(request)
                                .ConfigureAwait(false);
            _hostLogger.Verbose("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);

            if( response.Body.ExceptionBody != null )
            {
                _hostLogger.Debug("{@Response} contained exception {@ExceptionBody} and code {@Code}",
                                  response.GetType(), response.Body.ExceptionBody, response.Body.ReturnCode);

                HostServiceExceptionHelper.ThrowHostServiceException<RegistryServiceException>(
                                                                                               "Failed to perform task GetStringAsync",
                                                                                               response.Body.ExceptionBody, response.Body.ReturnCode);
            }

            // The string is handed back as the response holds it, with no trimming or substitution
            // for null.
            return response.Body.Value;
        }

        /// <summary>  Sets a bytes asynchronously.  </summary>
        /// <param name="path">       The path. </param>
        /// <param name="valueName">  The value name. </param>
        /// <param name="value">      The value. </param>
        /// <returns>  An asynchronous result.  </returns>
        public async Task SetBytesAsync(KeyPath path, string valueName, byte[] value)
        {
            // The caller's array reference is assigned to the body as is; this method makes no
            // copy of it.
            var request = new SetBytesRequest(_guidFactory.CreateGuid())
                          { Body = {Path = path, ValueName = valueName, Value = value}};
            _hostLogger.Verbose("Sending {@Request} with {@Metadata}", request.GetType(), request.Metadata);

            var response = await _systemInterfaceManager
                                .SendMessageAsync<SetBytesRequest, SetBytesResponse>(request)
                                .ConfigureAwait(false);
            // Only type and metadata are logged, so byte contents of any length stay out of the
            // verbose log.
            _hostLogger.Verbose("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);

            if( response.Body.ExceptionBody != null )
            {
                _hostLogger.Debug("{@Response} contained exception {@ExceptionBody} and code {@Code}",
                                  response.GetType(), response.Body.ExceptionBody, response.Body.ReturnCode);

                // The message names SetBytesAsync, keeping failed byte writes distinguishable from
                // the string and DWORD writes.
                HostServiceExceptionHelper.ThrowHostServiceException<RegistryServiceException>(
                                                                                               "Failed to perform task SetBytesAsync",
                                                                                               response.Body.ExceptionBody, response.Body.ReturnCode);
            }
        }

        /// <summary>  Gets bytes asynchronously.  </summary>
        /// <param name="path">       The path. </param>
        /// <param name="valueName">  The value name. </param>
        /// <returns>  An asynchronous result that yields an array of bytes.  </returns>
        public async Task<byte[]> GetBytesAsync(KeyPath path, string valueName)
        {
            // Read requests for bytes carry only the path and value name, like the other two
            // reads.
            var request = new GetBytesRequest(_guidFactory.CreateGuid()) {Body = {Path = path, ValueName = valueName}};
            _hostLogger.Verbose("Sending {@Request} with {@Metadata}", request.GetType(), request.Metadata);

            var response = await _systemInterfaceManager
                                .SendMessageAsync<GetBytesRequest, GetBytesResponse>(request)
                                .ConfigureAwait(false);
            _hostLogger.Verbose("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);

            if( response.Body.ExceptionBody != null )
            {
                _hostLogger.Debug("{@Response} contained exception {@ExceptionBody} and code {@Code}",
                                  response.GetType(), response.Body.ExceptionBody, response.Body.ReturnCode);

                // The message names GetBytesAsync so a failed byte read is told apart from the
                // other reads.
                HostServiceExceptionHelper.ThrowHostServiceException<RegistryServiceException>(
                                                                                               "Failed to perform task GetBytesAsync",
                                                                                               response.Body.ExceptionBody, response.Body.ReturnCode);
            }

            // The byte array from the response body is returned directly, with no copy or length
            // check in this method.
            return response.Body.Value;
        }

    #endregion
    }
}
