/*
 * Runs WMI queries and BIOS, boot-time and feature-byte lookups by sending typed request messages
 * through the system interface manager and awaiting typed responses. Each request gets a fresh
 * GUID from the guid factory. Every method builds its request, logs it, awaits SendMessageAsync
 * and logs the response. When the response body carries an ExceptionBody, that body and its
 * ReturnCode go to HostServiceExceptionHelper.ThrowHostServiceException as a WmiServiceException.
 * Apart from the three injected dependencies no state is kept, so the methods need no particular
 * call order.
 */
using System;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Services.GuidFactory;
using IXVEVO.SecurityDashboard.Sdk.Services.Wmi;
using IXVEVO.SecurityDashboard.Host.Messaging;
using IXVEVO.SecurityDashboard.Host.Messaging.Wmi;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace IXVEVO.SecurityDashboard.Host.Services.Wmi
{
    public sealed class PublicWmiService : IPublicWmiService
    {
        private readonly IHostLogger _hostLogger;
        private readonly IGuidFactory _guidFactory;
        private readonly ISystemInterfaceManager _systemInterfaceManager;

        public PublicWmiService(IHostLogger hostLogger, IGuidFactory guidFactory, ISystemInterfaceManager systemInterfaceManager)
        {
            _hostLogger = hostLogger;
            _guidFactory = guidFactory;
            _systemInterfaceManager = systemInterfaceManager;
        }

        /// <summary>
        /// Builds T through its parameterless constructor, so a data-in type can carry its own
        /// fixed Scope, Query and Properties, then hands it to the non-generic overload. This outer
        /// await resumes on the captured context, while the inner send does not.
        /// </summary>
        public async Task<IDictionary<string, string>> ExecutePublicWmiAsync<T>() where T : IPublicWmiDataIn, new()
        {
            var dataIn = new T();
            return await ExecutePublicWmiAsync(dataIn).ConfigureAwait(true);
        }

        public async Task<IDictionary<string, string>> ExecutePublicWmiAsync(IPublicWmiDataIn dataIn)
        {
            // The null check has to come before the request is built, because building it reads
            // Scope, Query and Properties from dataIn.
            if (dataIn == null) { throw new ArgumentNullException(nameof(dataIn)); }
            var request = new PublicWmiRequest(_guidFactory.CreateGuid())
            {
                Body =
                {
                    Scope = dataIn.Scope,
                    Query = dataIn.Query,
                    Properties = dataIn.Properties
                }
            };

            _hostLogger.Debug("Sending {@Request} with {@Metadata}", request.GetType(), request.Metadata);
            _hostLogger.Debug("-- Request - Scope: {Scope} | Query: {Query}", request.Body.Scope, request.Body.Query);
            
            // With ConfigureAwait(false), the rest of the method may run on a thread-pool thread.
            // It only reads locals and calls the logger.
            var response = await _systemInterfaceManager.SendMessageAsync<PublicWmiRequest, PublicWmiResponse>(request).ConfigureAwait(false);

            _hostLogger.Debug("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);
            // The request's scope and query are logged next to the response's return code, so a
            // failing code can be matched to the query that produced it.
            _hostLogger.Debug("-- Response - Scope: {Scope} | Query: {Query} - ReturnCode: {ReturnCode}", request.Body.Scope, request.Body.Query, response.Body.ReturnCode);


            // ExceptionBody is checked before ReturnCode, so when a response has both, the remote
            // exception details are what get passed on.
            if (response.Body.ExceptionBody != null)
            {
                _hostLogger.Debug("{@Response} contained exception {@ExceptionBody} and code {@Code}", response.GetType(),response.Body.ExceptionBody, response.Body.ReturnCode);
                HostServiceExceptionHelper.ThrowHostServiceException<WmiServiceException>(
                    "Failed to perform task ExecutePublicWmi", response.Body.ExceptionBody, response.Body.ReturnCode);
            }

            // This branch covers a nonzero code with no ExceptionBody by building one. For
            // example, ReturnCode 5 produces type "Exception" with message "Unexpected Return
            // Code: 5", and 5 is passed as the code.
            if (response.Body.ReturnCode != 0)
            {
                _hostLogger.Debug("{@Response} contained exception {@ExceptionBody} and code {@Code}", response.GetType(), response.Body.ExceptionBody, response.Body.ReturnCode);
                HostServiceExceptionHelper.ThrowHostServiceException<WmiServiceException>(
                    "Failed to perform task ExecutePublicWmi", new ExceptionBody()
                    {
                        ExceptionType = "Exception",
                        ExceptionMessage = $"Unexpected Return Code: {response.Body.ReturnCode}"
                    }, response.Body.ReturnCode);
            }
            
            // The dictionary is returned exactly as the response delivered it, with no copy or
            // filtering by the requested Properties.
            return response.Body.Data;
        }

        /// <summary>
        /// Unlike the query method, this one checks only ExceptionBody and not ReturnCode.
        /// </summary>
        public async Task<bool> IsPasswordSetAsync()
        {
            var request = new GetBiosPasswordRequest(_guidFactory.CreateGuid());
            _hostLogger.Debug("Sending {@Request} with {@Metadata}", request.GetType(), request.Metadata);
            var response = await _systemInterfaceManager.SendMessageAsync<GetBiosPasswordRequest, GetBiosPasswordResponse>(request).ConfigureAwait(false);
            _hostLogger.Debug("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);

            if (response.Body.ExceptionBody != null)
            {
                _hostLogger.Debug("{@Response} contained exception {@ExceptionBody} and code {@Code}", response.GetType(),response.Body.ExceptionBody, response.Body.ReturnCode);
                HostServiceExceptionHelper.ThrowHostServiceException<WmiServiceException>(
                    "Failed to perform task IsPasswordSetAsync", response.Body.ExceptionBody, response.Body.ReturnCode);
            }

            // Any nonzero Result counts as set. For example, 1 gives true and 0 gives false.
            return response.Body.Result != 0;
        }

        /// <summary>
        /// The password travels in the request body. The debug lines log only the request type and
        /// metadata, not the body.
        /// </summary>
        public async Task<bool> ValidatePasswordAsync(string password)
        {
            var request = new SetBiosPasswordRequest(_guidFactory.CreateGuid())
            {
                Body = {Password = password}
            };
            _hostLogger.Debug("Sending {@Request} with {@Metadata}", request.GetType(), request.Metadata);
            var response = await _systemInterfaceManager.SendMessageAsync<SetBiosPasswordRequest, SetBiosPasswordResponse>(request).ConfigureAwait(false);
            _hostLogger.Debug("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);

            if (response.Body.ExceptionBody != null)
            {
                _hostLogger.Debug("{@Response} contained exception {@ExceptionBody} and code {@Code}", response.GetType(),response.Body.ExceptionBody, response.Body.ReturnCode);
                HostServiceExceptionHelper.ThrowHostServiceException<WmiServiceException>(
                    "Failed to perform task ValidatePasswordAsync", response.Body.ExceptionBody, response.Body.ReturnCode);
            }
            
            // The sense is the reverse of IsPasswordSetAsync: here a Result of 0 means valid. For
            // example, 0 gives true and 3 gives false.
            return response.Body.Result == 0;
        }

        public async Task<DateTime> GetLastBoot()
        {
            var request = new GetLastBootRequest(_guidFactory.CreateGuid());
            _hostLogger.Debug("Sending {@Request} with {@Metadata}", request.GetType(), request.Metadata);
            var response = await _systemInterfaceManager.SendMessageAsync<GetLastBootRequest, GetLastBootResponse>(request).ConfigureAwait(false);
            _hostLogger.Debug("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);

            // ReturnCode is not checked here, so a response without an ExceptionBody returns its
            // Time whatever the code is.
            if (response.Body.ExceptionBody != null)
            {
                _hostLogger.Debug("{@Response} contained exception {@ExceptionBody} and code {@Code}", response.GetType(),response.Body.ExceptionBody, response.Body.ReturnCode);
                HostServiceExceptionHelper.ThrowHostServiceException<WmiServiceException>(
                    "Failed to perform task GetLastBoot", response.Body.ExceptionBody, response.Body.ReturnCode);
            }
            return response.Body.Time;
        }
        public async Task<IFeatureByte> GetFeatureByte()
        {
            var request = new GetFeatureByteRequest(_guidFactory.CreateGuid());
            _hostLogger.Debug("Sending {@Request} with {@Metadata}", request.GetType(), request.Metadata);
            var response = await _systemInterfaceManager.SendMessageAsync<GetFeatureByteRequest, GetFeatureByteResponse>(request).ConfigureAwait(false);
            _hostLogger.Debug("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);
            if (response.Body.ExceptionBody != null)
            {
                _hostLogger.Debug("{@Response} contained exception {@ExceptionBody} and code {@Code}", response.GetType(),response.Body.ExceptionBody, response.Body.ReturnCode);
                HostServiceExceptionHelper.ThrowHostServiceException<WmiServiceException>(
                    "Failed to perform task GetFeatureByte", response.Body.ExceptionBody, response.Body.ReturnCode);
            }

            // The result starts as the empty value, so if parsing fails the method still returns a
            // FeatureByte instead of throwing.
            var featureByte = FeatureByte.Empty();

            try
            {
                featureByte = FeatureByte.Parse(response.Body.FeatureByte);
            }
            catch (Exception exception)
            {
                // The parse exception is logged at Error level and swallowed, and the caller
                // receives FeatureByte.Empty().
                _hostLogger.Error(exception, "Unable to Parse Feature Byte string");
            }
            
            return featureByte;
        }
    }
}
