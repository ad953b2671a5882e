using System;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.SecurityDashboard.Host.Messaging;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers
{
    /// <summary>
    /// How a handler answers a request that failed.
    /// </summary>
    internal static class ResponseBodyExtensions
    {
        /// <summary>
        /// Logs the failure and carries the exception back in <paramref name="body"/> with the failure return code.
        /// </summary>
        internal static void SetException(this BaseResponseBody body, Exception ex, object request, IHostLogger hostLogger)
        {
            hostLogger.Debug(ex, "Error Handling {@Request}", request.GetType());

            body.ExceptionBody = new ExceptionBody
            {
                ExceptionType = ex.GetType().Name,
                ExceptionMessage = ex.Message
            };

            body.ReturnCode = uint.MaxValue;
        }
    }
}
