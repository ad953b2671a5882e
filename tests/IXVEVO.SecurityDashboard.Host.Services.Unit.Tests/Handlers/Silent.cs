/*
 * Shares one HostLogger over a Serilog logger that has no sinks configured, so handler log calls
 * write nowhere.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using Serilog;

namespace IXVEVO.SecurityDashboard.Host.Services.Unit.Tests.Handlers
{
    internal static class Silent
    {
        public static readonly HostLogger Logger = new HostLogger(new LoggerConfiguration().CreateLogger());
    }
}
