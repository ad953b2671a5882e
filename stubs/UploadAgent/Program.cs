// Stand-in for the suite's log-upload agent (another program of the suite): it reads upload requests from the
// registry and writes their outcome. For each request value under the upload key it writes, under the progress key
// and by the same value name, {"status":2} when the bundle exists and is within the size limit,
// {"status":3,"reason":3} when it is larger, {"status":3,"reason":1} when it is missing; then removes the request.
// The size limit is UPLOAD_AGENT_MAX_BYTES (default 10 MiB). It runs until it is stopped.
using System;
using System.IO;
using System.Text.Json;
using System.Threading;
using Microsoft.Win32;

namespace UploadAgent
{
    public static class Program
    {
        private const string ComponentsKey = @"SOFTWARE\IXVEVO\Security Update Service\Components\UserInterface";
        private const string UploadKey = ComponentsKey + @"\Upload";
        private const string ProgressKey = ComponentsKey + @"\UploadProgress";

        public static void Main()
        {
            var maxBytes = long.TryParse(Environment.GetEnvironmentVariable("UPLOAD_AGENT_MAX_BYTES"), out var limit) ? limit : 10L * 1024 * 1024;
            Console.WriteLine($"Upload agent watching HKEY_LOCAL_MACHINE\\{UploadKey} (limit {maxBytes} bytes)");
            while (true)
            {
                HandleRequests(maxBytes);
                Thread.Sleep(200);
            }
        }

        private static void HandleRequests(long maxBytes)
        {
            using var requests = Registry.LocalMachine.OpenSubKey(UploadKey, true);
            var names = requests?.GetValueNames() ?? Array.Empty<string>();
            if (names.Length == 0)
            {
                return;
            }

            using var progress = Registry.LocalMachine.CreateSubKey(ProgressKey);
            foreach (var name in names)
            {
                var path = ReadPath(requests.GetValue(name) as string);
                var outcome = path == null || !File.Exists(path) ? "{\"status\":3,\"reason\":1}"
                    : new FileInfo(path).Length > maxBytes ? "{\"status\":3,\"reason\":3}"
                    : "{\"status\":2}";
                progress.SetValue(name, outcome, RegistryValueKind.String);
                requests.DeleteValue(name, false);
                Console.WriteLine($"{name}: {path} -> {outcome}");
            }
        }

        private static string ReadPath(string request)
        {
            try
            {
                using var document = JsonDocument.Parse(request ?? string.Empty);
                return document.RootElement.TryGetProperty("path", out var path) ? path.GetString() : null;
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
