using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IXVEVO.SecurityDashboard.Host.Services.Unit.Tests.Support
{
    /// <summary>
    /// Gives the test run its own stand-in folder and puts the stand-in programs of stubs/bin on PATH.
    /// </summary>
    internal static class StandIn
    {
        public static string Root { get; } = Path.Combine(Path.GetTempPath(), "security-tests-" + Guid.NewGuid().ToString("N"));

        [ModuleInitializer]
        internal static void Initialize()
        {
            Directory.CreateDirectory(Root);
            AppDomain.CurrentDomain.ProcessExit += (_, _) =>
            {
                try
                {
                    Directory.Delete(Root, true);
                }
                catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
                {
                }
            };
            Environment.SetEnvironmentVariable("WINDOWS_STANDIN_ROOT", Root);
            Environment.SetEnvironmentVariable("SYSTEM_INTERFACE_LOG_FOLDER", Path.Combine(Root, "logs"));
            Environment.SetEnvironmentVariable("PATH", Path.Combine(RepositoryRoot(), "stubs", "bin") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        /// <summary>
        /// The folder the test assembly and the elevated program beside it run from.
        /// </summary>
        public static string OutputFolder => AppContext.BaseDirectory;

        public static string RepositoryRoot([CallerFilePath] string path = "") =>
            Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path)!, "..", "..", ".."));

        /// <summary>
        /// The HKEY_LOCAL_MACHINE key whose values name the folders CustomModuleAssemblyLocator searches.
        /// </summary>
        public static string ModulesKey { get; } = (string)typeof(Host.Services.CustomModuleAssemblyLocator)
            .GetField("CustomModulePathKey", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null);

        /// <summary>
        /// The lines the elevated programs of this run wrote to their log.
        /// </summary>
        public static IEnumerable<string> ElevatedLogLines() =>
            Directory.GetFiles(Environment.GetEnvironmentVariable("SYSTEM_INTERFACE_LOG_FOLDER")!, "SystemInterface-*.log").SelectMany(File.ReadLines);

        public static string FixtureModule => Path.Combine(OutputFolder, "fixture-modules", "Fixture.honeycomb.dll");

        /// <summary>
        /// Sets a field of the BIOS stand-in's state file.
        /// </summary>
        public static void SetBiosPassword(string password) =>
            File.WriteAllText(Path.Combine(Root, "bios.json"), "{\"SetupPassword\":\"" + password + "\"}");
    }
}
