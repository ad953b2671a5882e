/*
 * Concrete messaging client whose connection finalization does nothing beyond logging a warning,
 * so a connected client is used without any further step. It also logs a warning when constructed.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;

namespace IXVEVO.SecurityDashboard.Host.Services
{
    public sealed class UnsignedProcessMessagingClient : ProcessMessagingClient
    {
        public UnsignedProcessMessagingClient(IHostLogger hostLogger)
            : base(hostLogger)
        {
            hostLogger?.Warning("UnsignedProcessMessagingClient Loaded");
        }

        protected override void InternalFinalizeConnection()
        {
            HostLogger.Warning("*** Skipping Named Pipe Validation ***");
        }
    }
}
