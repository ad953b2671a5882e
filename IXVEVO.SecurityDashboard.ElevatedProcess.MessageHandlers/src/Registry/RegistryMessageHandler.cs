/*
 * Carries out registry read and write requests for DWord, string and binary values. Each handler
 * turns the request path into a key string with KeyPathValidation, rejects a null value name, and
 * passes the call to the injected IRegistry. All six handlers follow the same order: log the
 * request, build a response with the correlation id from the request metadata, try the registry
 * call, then log and return the response. Any exception is caught and recorded in the response
 * body, with ReturnCode set to uint.MaxValue, so callers see failure in the response rather than
 * as a thrown exception.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.SecurityDashboard.Host.Messaging.Registry;
using IXVEVO.SecurityDashboard.Host.Services.Registry;
using IXVEVO.SecurityDashboard.SystemInterfaces.Registry;
using IXVEVO.SecurityDashboard.Utilities.Common;
using Microsoft.Win32;
using System;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Registry
{
    /// <summary>
    /// Holds no state of its own beyond the logger and registry, and each call works only from its
    /// own request.
    /// </summary>
    public sealed class RegistryMessageHandler : IRegistryMessageHandler
    {
        private readonly IHostLogger _hostLogger;
        private readonly IRegistry _registry;

        /// <summary>
        /// Stores both dependencies as given, with no null checks, so a missing dependency only
        /// shows up when a handler first uses it.
        /// </summary>
        public RegistryMessageHandler(IHostLogger hostLogger, IRegistry registry)
        {
            this._hostLogger = hostLogger;
            this._registry = registry;
        }

        public SetDWordResponse HandleSetDWordRequest(SetDWordRequest request)
        {
            this._hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(), request.CorrelationId);
            // Built before the try block so that a response with the correlation id can still be
            // returned when any later step throws.
            var response = new SetDWordResponse(request.Metadata.CorrelationId);
            try
            {
                // A path that KeyPathValidation cannot convert throws here, and the catch block
                // turns that into a failed response before the registry is touched.
                var key = KeyPathValidation.ToString(request.Body.Path);
                this._hostLogger.Debug("{KeyName} - {ValueName}", key, request.Body.ValueName);

                // The unchecked cast keeps the 32 bits and reinterprets them as a signed int, so
                // uint.MaxValue (4294967295) becomes -1 and values above int.MaxValue do not
                // overflow before being written as a DWord.
                this._registry.SetValue(key, request.Body.ValueName.NotNull(nameof(request.Body.ValueName)), unchecked((int)request.Body.Value), RegistryValueKind.DWord);
            }
            catch (Exception e)
            {
                this._hostLogger.Debug(e, "Error Handling {@Request}", request.GetType());
                // Only the exception type name and message are copied into the response, so a
                // caller gets no stack trace or inner exception.
                response.Body.ExceptionBody = new Host.Messaging.ExceptionBody() { ExceptionType = e.GetType().Name, ExceptionMessage = e.Message };
                // uint.MaxValue marks failure, and this handler never sets ReturnCode on the
                // success path.
                response.Body.ReturnCode = uint.MaxValue;
            }

            // Runs on both success and failure, because the catch block does not return early.
            this._hostLogger.Debug("Returning {@Response} - CorrelationId: {CorrelationId}", response.GetType(), response.CorrelationId);

            return response;
        }

        public GetDWordResponse HandleGetDWordRequest(GetDWordRequest request)
        {
            this._hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(), request.CorrelationId);
            var response = new GetDWordResponse(request.Metadata.CorrelationId);
            try
            {
                var key = KeyPathValidation.ToString(request.Body.Path);
                this._hostLogger.Debug("{KeyName} - {ValueName}", key, request.Body.ValueName);

                // 0u is the fallback passed to the registry, so a missing value can read back as
                // zero rather than failing.
                var result = this._registry.GetValue(key, request.Body.ValueName.NotNull(nameof(request.Body.ValueName)), 0u);
                // An int result is cast back without a range check, so a stored -1 returns as
                // 4294967295. Any other result, such as the 0u fallback, goes through
                // Convert.ToUInt32, which throws for negative or non-numeric values, and that
                // exception lands in the catch.
                response.Body.Value = result is int dword ? unchecked((uint)dword) : Convert.ToUInt32(result);
            }
            catch (Exception e)
            {
                this._hostLogger.Debug(e, "Error Handling {@Request}", request.GetType());
                response.Body.ExceptionBody = new Host.Messaging.ExceptionBody() { ExceptionType = e.GetType().Name, ExceptionMessage = e.Message };
                response.Body.ReturnCode = uint.MaxValue;
            }

            this._hostLogger.Debug("Returning {@Response} - CorrelationId: {CorrelationId}", response.GetType(), response.CorrelationId);

            return response;
        }

        public SetStringResponse HandleSetStringRequest(SetStringRequest request)
        {
            this._hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(), request.CorrelationId);
            var response = new SetStringResponse(request.Metadata.CorrelationId);
            try
            {
                var key = KeyPathValidation.ToString(request.Body.Path);
                this._hostLogger.Debug("{KeyName} - {ValueName}", key, request.Body.ValueName);

                this._registry.SetValue(key, request.Body.ValueName.NotNull(nameof(request.Body.ValueName)), request.Body.Value, RegistryValueKind.String);
            }
            catch (Exception e)
            {
                this._hostLogger.Debug(e, "Error Handling {@Request}", request.GetType());
                response.Body.ExceptionBody = new Host.Messaging.ExceptionBody() { ExceptionType = e.GetType().Name, ExceptionMessage = e.Message };
                response.Body.ReturnCode = uint.MaxValue;
            }

            this._hostLogger.Debug("Returning {@Response} - CorrelationId: {CorrelationId}", response.GetType(), response.CorrelationId);

            return response;
        }

        public GetStringResponse HandleGetStringRequest(GetStringRequest request)
        {
            this._hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(), request.CorrelationId);
            var response = new GetStringResponse(request.Metadata.CorrelationId);
            try
            {
                var key = KeyPathValidation.ToString(request.Body.Path);
                this._hostLogger.Debug("{KeyName} - {ValueName}", key, request.Body.ValueName);

                // string.Empty is the fallback the registry is given when the value is absent.
                var result = this._registry.GetValue(key, request.Body.ValueName.NotNull(nameof(request.Body.ValueName)), string.Empty);
                // A stored value of another type, such as a DWord, makes this cast throw
                // InvalidCastException, which is reported through the catch block. A null result
                // passes through as null.
                response.Body.Value = (string)result;
            }
            catch (Exception e)
            {
                this._hostLogger.Debug(e, "Error Handling {@Request}", request.GetType());
                response.Body.ExceptionBody = new Host.Messaging.ExceptionBody() { ExceptionType = e.GetType().Name, ExceptionMessage = e.Message };
                response.Body.ReturnCode = uint.MaxValue;
            }

            this._hostLogger.Debug("Returning {@Response} - CorrelationId: {CorrelationId}", response.GetType(), response.CorrelationId);

            return response;
        }

        public SetBytesResponse HandleSetBytesRequest(SetBytesRequest request)
        {
            this._hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(), request.CorrelationId);
            var response = new SetBytesResponse(request.Metadata.CorrelationId);
            try
            {
                var key = KeyPathValidation.ToString(request.Body.Path);
                this._hostLogger.Debug("{KeyName} - {ValueName}", key, request.Body.ValueName);

                // The byte array is passed as given with RegistryValueKind.Binary, so an empty
                // array is forwarded like any other.
                this._registry.SetValue(key, request.Body.ValueName.NotNull(nameof(request.Body.ValueName)), request.Body.Value, RegistryValueKind.Binary);
            }
            catch (Exception e)
            {
                this._hostLogger.Debug(e, "Error Handling {@Request}", request.GetType());
                response.Body.ExceptionBody = new Host.Messaging.ExceptionBody() { ExceptionType = e.GetType().Name, ExceptionMessage = e.Message };
                response.Body.ReturnCode = uint.MaxValue;
            }

            this._hostLogger.Debug("Returning {@Response} - CorrelationId: {CorrelationId}", response.GetType(), response.CorrelationId);

            return response;
        }

        public GetBytesResponse HandleGetBytesRequest(GetBytesRequest request)
        {
            this._hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(), request.CorrelationId);
            var response = new GetBytesResponse(request.Metadata.CorrelationId);
            try
            {
                var key = KeyPathValidation.ToString(request.Body.Path);
                this._hostLogger.Debug("{KeyName} - {ValueName}", key, request.Body.ValueName);

                // Array.Empty is the fallback for a missing value, so a caller cannot tell an
                // absent value from an empty one.
                var result = this._registry.GetValue(key, request.Body.ValueName.NotNull(nameof(request.Body.ValueName)), Array.Empty<byte>());
                // The direct cast fails for a value of any non-binary type, and the caller
                // receives that failure in the response body instead of a value.
                response.Body.Value = (byte[])result;
            }
            catch (Exception e)
            {
                this._hostLogger.Debug(e, "Error Handling {@Request}", request.GetType());
                response.Body.ExceptionBody = new Host.Messaging.ExceptionBody() { ExceptionType = e.GetType().Name, ExceptionMessage = e.Message };
                response.Body.ReturnCode = uint.MaxValue;
            }

            this._hostLogger.Debug("Returning {@Response} - CorrelationId: {CorrelationId}", response.GetType(), response.CorrelationId);

            return response;
        }
    }
}
