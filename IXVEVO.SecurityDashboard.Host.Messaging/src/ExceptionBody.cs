/*
 * Describes a failure by exception type name and message, both starting as empty strings rather
 * than null.
 */
namespace IXVEVO.SecurityDashboard.Host.Messaging
{
    public sealed class ExceptionBody
    {
        public string ExceptionType { get; set; } = string.Empty;
        public string ExceptionMessage { get; set; } = string.Empty;
    }
}
