/*
 * Forwards a private WMI command to the injected executor. The command, command type and WMI
 * method name from the request are validated and packed with the raw data into a DataIn. The
 * executor's return code and data are then copied into the response. Exceptions are logged and
 * reported through ExceptionBody, with ReturnCode set to uint.MaxValue.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.SecurityDashboard.Host.Messaging;
using IXVEVO.SecurityDashboard.Host.Messaging.Wmi.HP;
using IXVEVO.SecurityDashboard.SystemInterfaces.Wmi.HP;
using System;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Wmi.HP
{
    public sealed class PrivateWmiMessageHandler : IPrivateWmiMessageHandler
    {
        private readonly IHostLogger _hostLogger;
        private readonly IWmiExecutor _wmiExecutor;

        public PrivateWmiMessageHandler(IHostLogger hostLogger, IWmiExecutor wmiExecutor)
        {
            _hostLogger = hostLogger;
            _wmiExecutor = wmiExecutor;
        }

        // Handle Requests

        public PrivateWmiResponse HandleExecute(PrivateWmiRequest request)
        {
            _hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(), request.CorrelationId);

            PrivateWmiResponse response =
                new PrivateWmiResponse(request.Metadata.CorrelationId);
            try
            {
                // Both values are converted to uint before anything is built; if a conversion
                // throws, the WMI call is skipped.
                uint command = CommandValidation.ToUInt(request.Body.Command);
                uint commandType = CommandTypeValidation.ToUInt(request.Body.CommandType);
                _hostLogger.Debug("-- Request - CommandType: {CommandType}", request.Body.CommandType);

                // The validated method name goes to the DataIn constructor, while Data is passed
                // through exactly as received.
                var dataIn = new DataIn(WmiMethodValidation.ToString(request.Body.WmiMethod))
                {
                    Command = command,
                    CommandType = commandType,
                    hpqBData = request.Body.Data
                };

                var dataOut = _wmiExecutor.InvokeMethod(dataIn);

                _hostLogger.Debug("-- Response - CommandType: {CommandType} - ReturnCode: {ReturnCode}",
                    request.Body.CommandType, dataOut.rwReturnCode);

                // These are copied only when InvokeMethod returns. The exception path instead sets
                // ReturnCode to uint.MaxValue and leaves Data unset.
                response.Body.ReturnCode = dataOut.rwReturnCode;
                response.Body.Data = dataOut.Data;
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
    }
}
