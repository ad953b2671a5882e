using System;
using System.IO;

using WindowsApis;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.LogCollection
{
    /// <summary>
    /// The folders of the elevated program's log files and of the log bundles collected from them.
    /// </summary>
    public static class LogFolders
    {
        /// <summary>
        /// The folder the elevated program writes its log files into: <c>SYSTEM_INTERFACE_LOG_FOLDER</c>,
        /// else <c>logs</c> in the stand-in folder.
        /// </summary>
        public static string Logs
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("SYSTEM_INTERFACE_LOG_FOLDER");
                return Path.GetFullPath(string.IsNullOrEmpty(folder) ? Path.Combine(StandInFolder.Root, "logs") : folder);
            }
        }

        /// <summary>
        /// The folder of the log bundles: <c>bundles</c> beside <see cref="Logs"/>.
        /// </summary>
        public static string Bundles
        {
            get
            {
                var logs = Path.TrimEndingDirectorySeparator(Logs);
                return Path.Combine(Path.GetDirectoryName(logs) ?? logs, "bundles");
            }
        }
    }
}
