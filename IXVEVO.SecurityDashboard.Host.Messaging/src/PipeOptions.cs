/*
 * Holds the fixed name of the system-interface named pipe as a static readonly string.
 */
namespace IXVEVO.SecurityDashboard.Host.Messaging
{
    public static class PipeOptions
    {
        public static readonly string SystemInterfacePipeName = "HP.SecurityDashboard.Host.SystemInterface";
    }
}
