/*
 * Answers messaging requests by forwarding each one to an executor or feature-byte reader and
 * wrapping the result in a typed response. Every HandleExecute overload has the same shape: it
 * logs the request type and correlation id and builds a response from the request metadata's
 * correlation id. It then calls one dependency, and on any exception it stores the exception's
 * type name and message and sets ReturnCode to uint.MaxValue. Errors are thus reported in the
 * response body rather than thrown, so callers must check ReturnCode or ExceptionBody.
 */
using System;

using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.SecurityDashboard.Host.Messaging;
using IXVEVO.SecurityDashboard.Host.Messaging.Wmi;
using IXVEVO.SecurityDashboard.SystemInterfaces.Wmi.HP;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Wmi
{
    public sealed class PublicWmiMessageHandler : IPublicWmiMessageHandler
    {
        private readonly IHostLogger _hostLogger;
        private readonly IPublicWmiExecutor _publicWmiExecutor;
        private readonly IFeatureByteReader _featureByteReader;

        public PublicWmiMessageHandler(IHostLogger hostLogger, IPublicWmiExecutor publicWmiExecutor, IFeatureByteReader featureByteReader)
        {
            _hostLogger = hostLogger;
            _publicWmiExecutor = publicWmiExecutor;
            _featureByteReader = featureByteReader;
        }

        public PublicWmiResponse HandleExecute(PublicWmiRequest request)
        {
            // Only the request's type and correlation id are logged, not its body.
            _hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(), request.CorrelationId);

            // The response takes its correlation id from the request's metadata, so the reply can
            // be matched to its request.
            var response = new PublicWmiResponse(request.Metadata.CorrelationId);
            try
            {
                // Scope, query text and property list pass through unchanged, and the executor's
                // return value becomes Data.
                response.Body.Data = _publicWmiExecutor.ExecuteQuery(
                    request.Body.Scope,
                    request.Body.Query,
                    request.Body.Properties);
            }
            catch (Exception ex)
            {
                _hostLogger.Debug(ex, "Error Handling {@Request}", request.GetType());
                response.Body.ExceptionBody = new ExceptionBody
                {
                    ExceptionType = ex.GetType().Name,
                    ExceptionMessage = ex.Message
                };

                // uint.MaxValue (4294967295) marks failure. On success this handler does not
                // assign ReturnCode at all.
                response.Body.ReturnCode = uint.MaxValue;
            }

            _hostLogger.Debug("Returning {@Response} - CorrelationId: {CorrelationId}", response.GetType(), response.CorrelationId);

            // The response is returned on both paths, so no exception from the executor reaches
            // the caller.
            return response;
        }

        public GetBiosPasswordResponse HandleExecute(GetBiosPasswordRequest request)
        {
            _hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(), request.CorrelationId);

            var response = new GetBiosPasswordResponse(request.Metadata.CorrelationId);

            try
            {
                // Result holds IsSetBiosPassword's answer; the request body is not read.
                response.Body.Result = _publicWmiExecutor.IsSetBiosPassword();
            }
            catch (Exception ex)
            {
                _hostLogger.Debug(ex, "Error Handling {@Request}", request.GetType());
                response.Body.ExceptionBody = new ExceptionBody
                {
                    ExceptionType = ex.GetType().Name,
                    ExceptionMessage = ex.Message
                };

                response.Body.ReturnCode = uint.MaxValue;
            }

            _hostLogger.Debug("Returning {@Response} - CorrelationId: {CorrelationId}", response.GetType(), response.CorrelationId);

            return response;
        }

        public SetBiosPasswordResponse HandleExecute(SetBiosPasswordRequest request)
        {
            _hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(), request.CorrelationId);

            var response = new SetBiosPasswordResponse(request.Metadata.CorrelationId);

            try
            {
                // The password from the request body goes to ValidateBiosPassword, whose return
                // value becomes Result. The surrounding log lines record only types and ids, never
                // the password.
                response.Body.Result = _publicWmiExecutor.ValidateBiosPassword(request.Body.Password);
            }
            catch (Exception ex)
            {
                _hostLogger.Debug(ex, "Error Handling {@Request}", request.GetType());
                response.Body.ExceptionBody = new ExceptionBody
                {
                    ExceptionType = ex.GetType().Name,
                    ExceptionMessage = ex.Message
                };

                response.Body.ReturnCode = uint.MaxValue;
            }

            _hostLogger.Debug("Returning {@Response} - CorrelationId: {CorrelationId}", response.GetType(), response.CorrelationId);

            return response;
        }

        public GetLastBootResponse HandleExecute(GetLastBootRequest request)
        {
            _hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(), request.CorrelationId);

            var response = new GetLastBootResponse(request.Metadata.CorrelationId);

            try
            {
                // Time is whatever GetLastBootUpTime returns; on failure this handler leaves it
                // unassigned.
                response.Body.Time = _publicWmiExecutor.GetLastBootUpTime();
            }
            catch (Exception ex)
            {
                _hostLogger.Debug(ex, "Error Handling {@Request}", request.GetType());
                response.Body.ExceptionBody = new ExceptionBody
                {
                    ExceptionType = ex.GetType().Name,
                    ExceptionMessage = ex.Message
                };

                response.Body.ReturnCode = uint.MaxValue;
            }

            _hostLogger.Debug("Returning {@Response} - CorrelationId: {CorrelationId}", response.GetType(), response.CorrelationId);

            return response;
        }

        public GetFeatureByteResponse HandleExecute(GetFeatureByteRequest request)
        {
            _hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(), request.CorrelationId);

            var response = new GetFeatureByteResponse(request.Metadata.CorrelationId);
            try
            {
                // This overload calls the feature-byte reader instead of _publicWmiExecutor.
                response.Body.FeatureByte = _featureByteReader.GetFeatureByte();
            }
            catch (Exception ex)
            {
                _hostLogger.Debug(ex, "Error Handling {@Request}", request.GetType());
                response.Body.ExceptionBody = new ExceptionBody
                {
                    ExceptionType = ex.GetType().Name,
                    ExceptionMessage = ex.Message
                };

                // This uses the same failure marker as the other handlers, so callers can test one
                // value across all response types.
                response.Body.ReturnCode = uint.MaxValue;
            }

            _hostLogger.Debug("Returning {@Response} - CorrelationId: {CorrelationId}", response.GetType(), response.CorrelationId);

            return response;
        }
    }
}
