/*
 * Handles three requests on the elevated program's log files, each in the same way. It logs the
 * request, builds a response that carries the request's correlation id, and does its work inside a
 * try. Any exception is turned into the response through SetException. Collecting copies every
 * top-level log file into a new zip in the bundles folder and returns its path. Deleting removes
 * the named bundles, but only if every one lies directly in the bundles folder. Clearing deletes
 * each log file that no other handle holds open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.SecurityDashboard.Host.Messaging.LogCollection;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.LogCollection
{
    /// <summary>
    /// Bundles, deletes bundles of, and clears the elevated program's log files (see <see cref="LogFolders"/>).
    /// </summary>
    public sealed class LogCollectionMessageHandler : ILogCollectionMessageHandler
    {
        private readonly IHostLogger _hostLogger;

        /// <summary>
        /// Initializes a new instance of the <see cref="LogCollectionMessageHandler"/> class.
        /// </summary>
        /// <param name="hostLogger">The logging facility.</param>
        public LogCollectionMessageHandler(IHostLogger hostLogger)
        {
            _hostLogger = hostLogger;
        }

        /// <inheritdoc />
        public CollectBundleResponse HandleCollectBundle(CollectBundleRequest request)
        {
            _hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(), request.CorrelationId);

            // The response is built before the try, so a failure still answers with the matching
            // correlation id.
            var response = new CollectBundleResponse(request.Metadata.CorrelationId);
            try
            {
                // CreateDirectory makes the bundles folder if it is missing and returns it. The
                // name joins a local fourteen-digit timestamp with a new GUID, so two collections
                // in the same second get different files.
                var bundle = Path.Combine(
                    Directory.CreateDirectory(LogFolders.Bundles).FullName,
                    $"logs-{DateTime.Now:yyyyMMddHHmmss}-{Guid.NewGuid()}.zip");

                using (var zip = ZipFile.Open(bundle, ZipArchiveMode.Create))
                {
                    // With an empty or missing log folder the loop does nothing, and an empty zip
                    // is still created and returned.
                    foreach (var file in LogFiles())
                    {
                        // The program's own file logger keeps its current file open for writing.
                        using var source = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
                        // Entries are named by file name only, so the zip is flat.
                        using var entry = zip.CreateEntry(Path.GetFileName(file)).Open();
                        source.CopyTo(entry);
                    }
                }

                _hostLogger.Debug("Collected log bundle {Bundle}", bundle);
                // Locations is set only after the zip is closed, so a failure leaves it unset.
                response.Body.Locations = new List<string> { bundle };
            }
            catch (Exception ex)
            {
                response.Body.SetException(ex, request, _hostLogger);
            }

            _hostLogger.Debug("Returning {@Response} - CorrelationId: {CorrelationId}", response.GetType(), response.CorrelationId);

            return response;
        }

        /// <inheritdoc />
        public DeleteBundleResponse HandleDeleteBundle(DeleteBundleRequest request)
        {
            _hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(), request.CorrelationId);

            var response = new DeleteBundleResponse(request.Metadata.CorrelationId);
            try
            {
                var bundleFolder = LogFolders.Bundles;
                // A null list counts as empty. GetFullPath resolves relative paths and ".."
                // segments, so "bundles\..\logs\a.txt" resolves into the log folder and is
                // rejected below.
                var bundles = (request.Body.LogBundles ?? new List<string>()).Select(Path.GetFullPath).ToList();
                // Every path is checked before any is deleted, so one path outside the folder
                // means nothing is deleted. The parent folder must equal the bundles folder
                // exactly, so files in its subfolders are rejected too.
                var outside = bundles.FirstOrDefault(b => Path.GetDirectoryName(b) != bundleFolder);
                if (outside != null)
                {
                    throw new UnauthorizedAccessException("Not a log bundle: " + outside);
                }

                foreach (var bundle in bundles)
                {
                    _hostLogger.Debug("Deleting log bundle {Bundle}", bundle);
                    // File.Delete does not throw for a file that does not exist.
                    File.Delete(bundle);
                }
            }
            catch (Exception ex)
            {
                response.Body.SetException(ex, request, _hostLogger);
            }

            _hostLogger.Debug("Returning {@Response} - CorrelationId: {CorrelationId}", response.GetType(), response.CorrelationId);

            return response;
        }

        /// <inheritdoc />
        public ClearLogsResponse HandleClearLogs(ClearLogsRequest request)
        {
            _hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(), request.CorrelationId);

            var response = new ClearLogsResponse(request.Metadata.CorrelationId);
            try
            {
                foreach (var file in LogFiles())
                {
                    // The per-file catch lets one busy file be skipped while the rest are still
                    // cleared. Other exceptions, such as UnauthorizedAccessException, are not
                    // IOException: they end the loop and reach the outer catch.
                    try
                    {
                        // Opening without sharing fails while the file logger holds the file; else the file goes on close.
                        new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None, 1, FileOptions.DeleteOnClose).Dispose();
                    }
                    catch (IOException ex)
                    {
                        _hostLogger.Debug("Keeping log file in use {File}: {Reason}", file, ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                response.Body.SetException(ex, request, _hostLogger);
            }

            _hostLogger.Debug("Returning {@Response} - CorrelationId: {CorrelationId}", response.GetType(), response.CorrelationId);

            return response;
        }

        /// <summary>
        /// The log folder is read again on every call, so a change to the environment variable
        /// applies to the next request. Only top-level files are listed, and a missing folder gives
        /// none.
        /// </summary>
        private static IEnumerable<string> LogFiles()
        {
            var folder = LogFolders.Logs;
            return Directory.Exists(folder) ? Directory.GetFiles(folder) : Array.Empty<string>();
        }
    }
}
