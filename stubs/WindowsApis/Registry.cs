// Stand-in for the Windows registry (Microsoft.Win32.Registry): the whole registry is one JSON file, registry.json in
// the stand-in folder, read and written under an exclusive lock by every operation. Key and value names compare
// case-insensitively; values keep their kind.
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using WindowsApis;

namespace Microsoft.Win32
{
    /// <summary>
    /// The data type of a registry value.
    /// </summary>
    public enum RegistryValueKind
    {
        /// <summary>Not given: the kind is taken from the value's type.</summary>
        Unknown = 0,

        /// <summary>A string (REG_SZ).</summary>
        String = 1,

        /// <summary>Binary data (REG_BINARY).</summary>
        Binary = 3,

        /// <summary>A 32-bit number (REG_DWORD).</summary>
        DWord = 4,

        /// <summary>An array of strings (REG_MULTI_SZ).</summary>
        MultiString = 7,

        /// <summary>A 64-bit number (REG_QWORD).</summary>
        QWord = 11,
    }

    /// <summary>
    /// The root keys of the registry.
    /// </summary>
    public static class Registry
    {
        /// <summary>HKEY_CURRENT_USER.</summary>
        public static readonly RegistryKey CurrentUser = new RegistryKey("HKEY_CURRENT_USER", true, true);

        /// <summary>HKEY_LOCAL_MACHINE.</summary>
        public static readonly RegistryKey LocalMachine = new RegistryKey("HKEY_LOCAL_MACHINE", true, true);

        /// <summary>HKEY_CLASSES_ROOT.</summary>
        public static readonly RegistryKey ClassesRoot = new RegistryKey("HKEY_CLASSES_ROOT", true, true);

        /// <summary>HKEY_USERS.</summary>
        public static readonly RegistryKey Users = new RegistryKey("HKEY_USERS", true, true);

        /// <summary>HKEY_CURRENT_CONFIG.</summary>
        public static readonly RegistryKey CurrentConfig = new RegistryKey("HKEY_CURRENT_CONFIG", true, true);
    }

    /// <summary>
    /// An open registry key.
    /// </summary>
    public sealed class RegistryKey : IDisposable
    {
        private const string FileName = "registry.json";
        private readonly bool _writable;
        private readonly bool _isHive;
        private bool _disposed;

        internal RegistryKey(string name, bool writable, bool isHive)
        {
            Name = name;
            _writable = writable;
            _isHive = isHive;
        }

        /// <summary>
        /// The key's full name, starting with its hive, e.g. <c>HKEY_CURRENT_USER\Software</c>.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Opens a sub key for reading; null when it does not exist.
        /// </summary>
        public RegistryKey OpenSubKey(string name) => OpenSubKey(name, false);

        /// <summary>
        /// Opens a sub key, for writing when <paramref name="writable"/> is set; null when it does not exist.
        /// </summary>
        public RegistryKey OpenSubKey(string name, bool writable)
        {
            var path = SubKeyPath(name);
            return Use(false, keys => Exists(keys, path)) ? new RegistryKey(path, writable, false) : null;
        }

        /// <summary>
        /// Opens a sub key for writing, creating it and the keys on its path when missing.
        /// </summary>
        public RegistryKey CreateSubKey(string subkey)
        {
            EnsureWritable();
            var path = SubKeyPath(subkey);
            Use(true, keys => Values(keys, path));
            return new RegistryKey(path, true, false);
        }

        /// <summary>
        /// The value's data, or null when the value does not exist.
        /// </summary>
        public object GetValue(string name) => GetValue(name, null);

        /// <summary>
        /// The value's data, or <paramref name="defaultValue"/> when the value does not exist.
        /// </summary>
        public object GetValue(string name, object defaultValue) =>
            Use(false, keys => keys.TryGetValue(Name, out var values) && values.TryGetValue(name ?? string.Empty, out var value)
                ? value.ToObject()
                : defaultValue);

        /// <summary>
        /// Sets a value, its kind taken from the data's type: <see cref="int"/> is <see cref="RegistryValueKind.DWord"/>,
        /// <see cref="byte"/>[] <see cref="RegistryValueKind.Binary"/>, <see cref="string"/>[]
        /// <see cref="RegistryValueKind.MultiString"/>, anything else the <see cref="RegistryValueKind.String"/> of its ToString().
        /// </summary>
        public void SetValue(string name, object value) => SetValue(name, value, RegistryValueKind.Unknown);

        /// <summary>
        /// Sets a value of the given kind, converting the data as Windows does.
        /// </summary>
        /// <exception cref="ArgumentException">The data cannot be converted to the kind.</exception>
        public void SetValue(string name, object value, RegistryValueKind valueKind)
        {
            ArgumentNullException.ThrowIfNull(value);
            EnsureWritable();
            var data = RegistryValueData.From(value, valueKind);
            Use(true, keys => Values(keys, Name)[name ?? string.Empty] = data);
        }

        /// <summary>
        /// The names of the key's values.
        /// </summary>
        public string[] GetValueNames() =>
            Use(false, keys => keys.TryGetValue(Name, out var values) ? values.Keys.ToArray() : Array.Empty<string>());

        /// <summary>
        /// Deletes a value.
        /// </summary>
        /// <exception cref="ArgumentException">The value does not exist and <paramref name="throwOnMissingValue"/> is set.</exception>
        public void DeleteValue(string name, bool throwOnMissingValue)
        {
            EnsureWritable();
            var deleted = Use(true, keys => keys.TryGetValue(Name, out var values) && values.Remove(name ?? string.Empty));
            if (!deleted && throwOnMissingValue)
            {
                throw new ArgumentException("No value exists with that name.", nameof(name));
            }
        }

        /// <summary>
        /// Closes the key; the root keys stay open.
        /// </summary>
        public void Dispose()
        {
            _disposed = !_isHive;
        }

        private static bool IsInTree(string key, string path) =>
            key.Equals(path, StringComparison.OrdinalIgnoreCase) || key.StartsWith(path + "\\", StringComparison.OrdinalIgnoreCase);

        // A hive always exists; another key exists when it or a key below it is stored.
        private static bool Exists(NameMap<NameMap<RegistryValueData>> keys, string path) =>
            !path.Contains('\\') || keys.Keys.Any(key => IsInTree(key, path));

        private static NameMap<RegistryValueData> Values(NameMap<NameMap<RegistryValueData>> keys, string path)
        {
            if (!keys.TryGetValue(path, out var values))
            {
                values = new NameMap<RegistryValueData>();
                keys[path] = values;
            }

            return values;
        }

        private string SubKeyPath(string name)
        {
            ArgumentNullException.ThrowIfNull(name);
            var parts = name.Split('\\', StringSplitOptions.RemoveEmptyEntries);
            return parts.Length == 0 ? Name : Name + "\\" + string.Join("\\", parts);
        }

        private void EnsureWritable()
        {
            if (!_writable)
            {
                throw new UnauthorizedAccessException("Cannot write to the registry key.");
            }
        }

        private TResult Use<TResult>(bool write, Func<NameMap<NameMap<RegistryValueData>>, TResult> action)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            return StateFile.Use(FileName, () => new NameMap<NameMap<RegistryValueData>>(), write, action);
        }
    }

    /// <summary>
    /// A stored registry value: its kind and its data as JSON (numbers, strings, string arrays, base64 for bytes).
    /// </summary>
    internal sealed class RegistryValueData
    {
        /// <summary>The value's kind.</summary>
        public RegistryValueKind Kind { get; set; }

        /// <summary>The value's data.</summary>
        public JsonElement Data { get; set; }

        /// <summary>
        /// Converts <paramref name="value"/> to <paramref name="kind"/> as Windows does.
        /// </summary>
        public static RegistryValueData From(object value, RegistryValueKind kind)
        {
            if (kind == RegistryValueKind.Unknown)
            {
                kind = value switch
                {
                    int => RegistryValueKind.DWord,
                    byte[] => RegistryValueKind.Binary,
                    string[] => RegistryValueKind.MultiString,
                    Array => throw new ArgumentException($"RegistryKey.SetValue does not allow arrays of type '{value.GetType().Name}'."),
                    _ => RegistryValueKind.String,
                };
            }

            try
            {
                object data = kind switch
                {
                    RegistryValueKind.DWord => Convert.ToInt32(value, CultureInfo.InvariantCulture),
                    RegistryValueKind.QWord => Convert.ToInt64(value, CultureInfo.InvariantCulture),
                    RegistryValueKind.String => Convert.ToString(value, CultureInfo.InvariantCulture),
                    RegistryValueKind.MultiString when ((string[])value).Contains(null) => throw new ArgumentException("A string array holds null."),
                    RegistryValueKind.MultiString => (string[])value,
                    RegistryValueKind.Binary => (byte[])value,
                    _ => throw new ArgumentException($"The registry value kind {kind} is not valid."),
                };
                return new RegistryValueData { Kind = kind, Data = JsonSerializer.SerializeToElement(data) };
            }
            catch (Exception exception) when (exception is InvalidCastException or FormatException or OverflowException)
            {
                throw new ArgumentException(
                    "The type of the value object did not match the specified RegistryValueKind or the object could not be properly converted.",
                    exception);
            }
        }

        /// <summary>
        /// The data as the type its kind reads back as.
        /// </summary>
        public object ToObject() => Kind switch
        {
            RegistryValueKind.DWord => Data.GetInt32(),
            RegistryValueKind.QWord => Data.GetInt64(),
            RegistryValueKind.String => Data.GetString(),
            RegistryValueKind.MultiString => Data.Deserialize<string[]>(),
            _ => Data.GetBytesFromBase64(),
        };
    }
}
