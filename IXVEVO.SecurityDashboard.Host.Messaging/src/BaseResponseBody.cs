/*
 * Shared base for response bodies: it carries an optional exception description and a numeric
 * return code.
 */
using IXVEVO.SecurityDashboard.Sdk.Services.Types;

namespace IXVEVO.SecurityDashboard.Host.Messaging
{
    public abstract class BaseResponseBody
    {
        public ExceptionBody ExceptionBody { get; set; }
        public uint ReturnCode { get; set; }
    }
}
