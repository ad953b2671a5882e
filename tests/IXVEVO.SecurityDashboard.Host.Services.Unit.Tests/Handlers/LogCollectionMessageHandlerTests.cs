/*
 * Calls the log collection handler directly. Collecting zips the log files, deleting removes a
 * named bundle, and clearing removes the logs. The Delete helper wraps one bundle path in a
 * request with a new GUID and returns the response body.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.LogCollection;
using IXVEVO.SecurityDashboard.Host.Messaging.LogCollection;
using Xunit;

namespace IXVEVO.SecurityDashboard.Host.Services.Unit.Tests.Handlers
{
    public sealed class LogCollectionMessageHandlerTests
    {
        private readonly LogCollectionMessageHandler _handler = new LogCollectionMessageHandler(Silent.Logger);

        private DeleteBundleResponseBody Delete(string bundle) =>
            _handler.HandleDeleteBundle(new DeleteBundleRequest(Guid.NewGuid()) { Body = { LogBundles = { bundle } } }).Body;

        [Fact]
        public void LogsAreBundledThenBundleDeletedAndLogsCleared()
        {
            Directory.CreateDirectory(LogFolders.Logs);
            // Each log holds its own path, so an entry's content shows which file it came from.
            var logs = new[] { "handlers-a.log", "handlers-b.log" }.Select(name => Path.Combine(LogFolders.Logs, name)).ToArray();
            foreach (var log in logs)
            {
                File.WriteAllText(log, log);
            }

            var bundle = Assert.Single(_handler.HandleCollectBundle(new CollectBundleRequest(Guid.NewGuid())).Body.Locations);
            using (var zip = ZipFile.OpenRead(bundle))
            {
                foreach (var log in logs)
                {
                    // Entries are named by file name only.
                    using var reader = new StreamReader(zip.GetEntry(Path.GetFileName(log))!.Open());
                    Assert.Equal(log, reader.ReadToEnd());
                }
            }

            // A null ExceptionBody means delete and clear succeeded.
            Assert.Null(Delete(bundle).ExceptionBody);
            Assert.False(File.Exists(bundle));
            Assert.Null(_handler.HandleClearLogs(new ClearLogsRequest(Guid.NewGuid())).Body.ExceptionBody);
            Assert.All(logs, log => Assert.False(File.Exists(log)));
        }

        [Fact]
        public void FileOutsideTheBundleFolderIsNotDeleted()
        {
            // Path.Combine keeps the "..", so this names a file in the bundle folder's parent.
            var file = Path.Combine(LogFolders.Bundles, "..", "handlers-not-a-bundle.zip");
            Directory.CreateDirectory(LogFolders.Bundles);
            File.WriteAllText(file, "");
            // Refused with uint.MaxValue, and the file stays.
            Assert.Equal(uint.MaxValue, Delete(file).ReturnCode);
            Assert.True(File.Exists(file));
        }
    }
}
