// Stand-in support: the one folder where every Windows stand-in (registry, WMI repository, BIOS, TPM, UEFI,
// Task Scheduler, upload agent) keeps its state. Named by WINDOWS_STANDIN_ROOT; tests give each run its own.
using System;
using System.IO;

namespace WindowsApis
{
    /// <summary>
    /// The folder that holds the state of the Windows stand-ins.
    /// </summary>
    public static class StandInFolder
    {
        /// <summary>
        /// The folder named by <c>WINDOWS_STANDIN_ROOT</c>, else <c>windows-standin</c> under the temp folder; created on use.
        /// </summary>
        public static string Root
        {
            get
            {
                var root = Environment.GetEnvironmentVariable("WINDOWS_STANDIN_ROOT");
                if (string.IsNullOrEmpty(root))
                {
                    root = Path.Combine(Path.GetTempPath(), "windows-standin");
                }

                Directory.CreateDirectory(root);
                return root;
            }
        }

        /// <summary>
        /// A sub folder of <see cref="Root"/>, created on use.
        /// </summary>
        public static string SubFolder(string name)
        {
            var folder = Path.Combine(Root, name);
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
