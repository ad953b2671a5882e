/*
 * Manages the helper executable that sits next to the entry assembly by passing its path to the
 * ProcessManager base, and kills that process on dispose if it is still running.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.SecurityDashboard.Utilities.ProcessManagement;
using System.IO;
using System.Reflection;

namespace IXVEVO.SecurityDashboard.Host.Services
{
    public class SystemInterfaceProcess : ProcessManager
    {
        const string ProcessName = "IXVEVO.ClientSecurityManager.SystemInterface.exe";
        private bool _disposed;

        public SystemInterfaceProcess(IHostLogger logger) : base(logger, GetFileName(), true)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // The flag makes the kill run only once across repeated Dispose calls, while
            // base.Dispose is still called each time.
            if (!_disposed)
            {
                if (IsRunning())
                {
                    Kill();
                }

                _disposed = true;
            }

            base.Dispose(disposing);
        }

        private static string GetFileName()
        {
            // If there is no entry assembly, this yields the bare file name, which resolves
            // against the current directory.
            return Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly()?.Location) ?? string.Empty, ProcessName);
        }
    }
}
