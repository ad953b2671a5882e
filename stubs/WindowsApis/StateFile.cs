// Stand-in support: the JSON state files of the Windows stand-ins (registry, WMI repository, BIOS, Task Scheduler).
// Each use opens the file exclusively, so the processes that share it (host, elevated program, upload agent, tests)
// see every change whole.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;

namespace WindowsApis
{
    /// <summary>
    /// Reads and writes a JSON file in <see cref="StandInFolder.Root"/> under an exclusive lock.
    /// </summary>
    internal static class StateFile
    {
        private static readonly TimeSpan LockTimeout = TimeSpan.FromSeconds(30);

        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            WriteIndented = true,
            Converters = { new JsonStringEnumConverter() },
        };

        /// <summary>
        /// Opens <paramref name="fileName"/> exclusively, hands its state (or <paramref name="create"/>'s for an empty or
        /// new file) to <paramref name="action"/>, and writes the state back when <paramref name="write"/> is set or the
        /// state was just created.
        /// </summary>
        public static TResult Use<TState, TResult>(string fileName, Func<TState> create, bool write, Func<TState, TResult> action)
        {
            var path = Path.Combine(StandInFolder.Root, fileName);
            using var stream = OpenExclusive(path);
            var created = stream.Length == 0;
            var state = created ? create() : JsonSerializer.Deserialize<TState>(stream, Options);
            var result = action(state);
            if (write || created)
            {
                stream.Position = 0;
                stream.SetLength(0);
                JsonSerializer.Serialize(stream, state, Options);
            }

            return result;
        }

        /// <summary>
        /// Reads a JSON document that is not a state file, e.g. the shipped WMI repository.
        /// </summary>
        public static TState ReadFile<TState>(string path)
        {
            using var stream = File.OpenRead(path);
            return JsonSerializer.Deserialize<TState>(stream, Options);
        }

        private static FileStream OpenExclusive(string path)
        {
            var waited = Stopwatch.StartNew();
            while (true)
            {
                try
                {
                    return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException) when (waited.Elapsed < LockTimeout)
                {
                    // Another process holds the file; try again shortly.
                    Thread.Sleep(10);
                }
            }
        }
    }

    /// <summary>
    /// A dictionary whose names compare case-insensitively, as Windows compares key, value, class and task names.
    /// </summary>
    internal sealed class NameMap<TValue> : Dictionary<string, TValue>
    {
        /// <summary>
        /// Creates an empty map.
        /// </summary>
        public NameMap()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }
}
