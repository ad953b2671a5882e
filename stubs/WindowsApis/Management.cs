// Stand-in for WMI (System.Management): class instances come from a repository file, wmi-repository.json in the
// stand-in folder (seeded on first use from the Repository.json shipped beside this assembly), each class declaring
// its properties' CIM types so values come back typed. Queries are the WQL subset
// SELECT * | p1, p2 FROM Class [WHERE Prop = 'value' [AND ...]]. The BIOS's classes are answered by BiosProvider.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.RegularExpressions;
using WindowsApis;

namespace System.Management
{
    /// <summary>
    /// A WMI namespace on this machine, e.g. <c>root\wmi</c> or <c>\\.\root\wmi</c>.
    /// </summary>
    public class ManagementScope
    {
        /// <summary>
        /// Names the namespace.
        /// </summary>
        public ManagementScope(string path)
        {
            NamespacePath = WmiRepository.LocalNamespace(path);
        }

        internal string NamespacePath { get; }
    }

    /// <summary>
    /// The path of a WMI class: <c>Class</c> or <c>namespace:Class</c>.
    /// </summary>
    public class ManagementPath
    {
        /// <summary>
        /// Parses the path.
        /// </summary>
        public ManagementPath(string path)
        {
            ArgumentNullException.ThrowIfNull(path);
            var separator = path.LastIndexOf(':');
            ClassName = path.Substring(separator + 1);
            NamespacePath = separator < 0 ? null : WmiRepository.LocalNamespace(path.Substring(0, separator));
        }

        internal string ClassName { get; }

        internal string NamespacePath { get; }
    }

    /// <summary>
    /// Options for getting a class; the repository has none to apply.
    /// </summary>
    public class ObjectGetOptions
    {
    }

    /// <summary>
    /// A WQL data query.
    /// </summary>
    public class ObjectQuery
    {
        /// <summary>
        /// Holds the query.
        /// </summary>
        public ObjectQuery(string query)
        {
            QueryString = query;
        }

        internal string QueryString { get; }
    }

    /// <summary>
    /// A WQL event query.
    /// </summary>
    public class WqlEventQuery
    {
        /// <summary>
        /// Holds a query, or builds <c>select * from</c> the event class when given only a class name.
        /// </summary>
        public WqlEventQuery(string queryOrEventClassName)
        {
            QueryString = queryOrEventClassName.TrimStart().StartsWith("select", StringComparison.OrdinalIgnoreCase)
                ? queryOrEventClassName
                : "select * from " + queryOrEventClassName;
        }

        /// <summary>The query text.</summary>
        public string QueryString { get; }
    }

    /// <summary>
    /// Watches for the events an event query names.
    /// </summary>
    public class ManagementEventWatcher
    {
        /// <summary>
        /// Creates a watcher for <paramref name="query"/>.
        /// </summary>
        public ManagementEventWatcher(WqlEventQuery query)
        {
            Query = query ?? throw new ArgumentNullException(nameof(query));
        }

        /// <summary>The query watched.</summary>
        public WqlEventQuery Query { get; }
    }

    /// <summary>
    /// An error reported by WMI, e.g. an unknown namespace, class, property or method.
    /// </summary>
    public class ManagementException : ExternalException
    {
        internal ManagementException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Runs a data query in a namespace.
    /// </summary>
    public class ManagementObjectSearcher
    {
        private readonly ManagementScope _scope;
        private readonly ObjectQuery _query;

        /// <summary>
        /// Prepares <paramref name="query"/> for <paramref name="scope"/>.
        /// </summary>
        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            _scope = scope ?? throw new ArgumentNullException(nameof(scope));
            _query = query ?? throw new ArgumentNullException(nameof(query));
        }

        /// <summary>
        /// The instances the query selects, each a <see cref="ManagementObject"/>.
        /// </summary>
        /// <exception cref="ManagementException">Invalid query, namespace or class.</exception>
        public ManagementObjectCollection Get() => new ManagementObjectCollection(WmiRepository.Query(_scope.NamespacePath, _query.QueryString));
    }

    /// <summary>
    /// The instances a query or class gave.
    /// </summary>
    public class ManagementObjectCollection : ReadOnlyCollectionBase
    {
        internal ManagementObjectCollection(IEnumerable<ManagementBaseObject> objects)
        {
            InnerList.AddRange(objects.ToList());
        }
    }

    /// <summary>
    /// A WMI object: its properties, read and written through the indexer with their CIM types.
    /// </summary>
    public class ManagementBaseObject
    {
        internal ManagementBaseObject(string namespacePath, string className, NameMap<CimProperty> properties)
        {
            NamespacePath = namespacePath;
            ClassName = className;
            Properties = properties;
        }

        internal string NamespacePath { get; }

        internal string ClassName { get; }

        internal NameMap<CimProperty> Properties { get; }

        /// <summary>
        /// A property's value, typed by its CIM type (uint8 is <see cref="byte"/>, uint32 <see cref="uint"/>, uint8[]
        /// <see cref="byte"/>[], string and datetime (a DMTF date) <see cref="string"/>); a set value is converted to that type.
        /// </summary>
        /// <exception cref="ManagementException">The object has no such property, or the value does not convert.</exception>
        public object this[string propertyName]
        {
            get => Property(propertyName).Value;
            set
            {
                var property = Property(propertyName);
                property.Value = CimProperty.Convert(value, property.CimType);
            }
        }

        private CimProperty Property(string name) =>
            name != null && Properties.TryGetValue(name, out var property) ? property : throw new ManagementException("Not found");
    }

    /// <summary>
    /// A WMI instance, whose methods can be called.
    /// </summary>
    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(string namespacePath, string className, NameMap<CimProperty> properties)
            : base(namespacePath, className, properties)
        {
        }

        /// <summary>
        /// Calls a method of the object: in-parameters first in <paramref name="args"/>, out-parameters written after them.
        /// </summary>
        /// <exception cref="ManagementException">The class has no such method.</exception>
        public object InvokeMethod(string methodName, object[] args) => BiosProvider.InvokeMethod(this, methodName, args ?? Array.Empty<object>());
    }

    /// <summary>
    /// A WMI class, which makes new instances.
    /// </summary>
    public class ManagementClass : ManagementObject
    {
        /// <summary>
        /// Binds to the class <paramref name="path"/> names in <paramref name="scope"/> (or in the path's own namespace).
        /// </summary>
        public ManagementClass(ManagementScope scope, ManagementPath path, ObjectGetOptions options)
            : base(path.NamespacePath ?? scope.NamespacePath, path.ClassName, new NameMap<CimProperty>())
        {
        }

        /// <summary>
        /// A new instance with every property null.
        /// </summary>
        /// <exception cref="ManagementException">The class does not exist.</exception>
        public ManagementObject CreateInstance() => WmiRepository.CreateInstance(NamespacePath, ClassName);
    }

    /// <summary>
    /// Converts WMI's DMTF date strings.
    /// </summary>
    public static class ManagementDateTimeConverter
    {
        /// <summary>
        /// The local time of a DMTF date, <c>yyyyMMddHHmmss.ffffff</c> then the UTC offset in minutes (<c>+000</c>).
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">The string is not a DMTF date.</exception>
        public static DateTime ToDateTime(string dmtfDate)
        {
            ArgumentNullException.ThrowIfNull(dmtfDate);
            if (dmtfDate.Length != 25 || dmtfDate[14] != '.' || (dmtfDate[21] != '+' && dmtfDate[21] != '-')
                || !DateTime.TryParseExact(dmtfDate.Substring(0, 14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var time)
                || !int.TryParse(dmtfDate.AsSpan(15, 6), NumberStyles.None, CultureInfo.InvariantCulture, out var microseconds)
                || !int.TryParse(dmtfDate.AsSpan(22, 3), NumberStyles.None, CultureInfo.InvariantCulture, out var offsetMinutes)
                || offsetMinutes > 14 * 60)
            {
                throw new ArgumentOutOfRangeException(nameof(dmtfDate), dmtfDate, "Not a DMTF date.");
            }

            var offset = TimeSpan.FromMinutes(dmtfDate[21] == '-' ? -offsetMinutes : offsetMinutes);
            return new DateTimeOffset(time, offset).AddTicks(microseconds * 10L).LocalDateTime;
        }
    }

    /// <summary>
    /// A property of a WMI object: its CIM type and its value.
    /// </summary>
    internal sealed class CimProperty
    {
        public CimProperty(string cimType, object value)
        {
            CimType = cimType;
            Value = value;
        }

        public string CimType { get; }

        public object Value { get; set; }

        /// <summary>
        /// Converts a value (a .NET value, or one read from JSON where uint8[] is base64) to the CIM type's .NET type.
        /// </summary>
        public static object Convert(object value, string cimType)
        {
            var type = ClrType(cimType);
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }

            try
            {
                if (!type.IsArray)
                {
                    return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                }

                if (type == typeof(byte[]) && value is string base64)
                {
                    return System.Convert.FromBase64String(base64);
                }

                var elementType = cimType.Substring(0, cimType.Length - 2);
                var elements = value is string ? throw new InvalidCastException() : ((IEnumerable)value).Cast<object>().Select(item => Convert(item, elementType)).ToArray();
                var array = Array.CreateInstance(type.GetElementType(), elements.Length);
                Array.Copy(elements, array, elements.Length);
                return array;
            }
            catch (Exception exception) when (exception is InvalidCastException or FormatException or OverflowException)
            {
                throw new ManagementException("Type mismatch");
            }
        }

        /// <summary>
        /// A JSON value as a plain .NET value: string, decimal, bool, object[] or null.
        /// </summary>
        public static object FromJson(JsonElement element) => element.ValueKind switch
        {
            JsonValueKind.String => element.GetString(),
            JsonValueKind.Number => element.GetDecimal(),
            JsonValueKind.True => true,
            JsonValueKind.False => false,
            JsonValueKind.Array => element.EnumerateArray().Select(FromJson).ToArray(),
            _ => null,
        };

        // The CIM types the repository's classes declare.
        private static Type ClrType(string cimType) => cimType.ToLowerInvariant() switch
        {
            "uint8" => typeof(byte),
            "uint32" => typeof(uint),
            "string" or "datetime" => typeof(string),
            var array when array.EndsWith("[]", StringComparison.Ordinal) => ClrType(array.Substring(0, array.Length - 2)).MakeArrayType(),
            _ => throw new ManagementException($"The CIM type {cimType} is not known."),
        };
    }

    /// <summary>
    /// A class of the repository file: its properties' CIM types and its instances' values.
    /// </summary>
    internal sealed class WmiClassData
    {
        public NameMap<string> Properties { get; set; } = new NameMap<string>();

        public List<NameMap<JsonElement>> Instances { get; set; } = new List<NameMap<JsonElement>>();
    }

    /// <summary>
    /// The repository file: namespaces, their classes and instances.
    /// </summary>
    internal static class WmiRepository
    {
        private const string FileName = "wmi-repository.json";
        private const string ShippedFileName = "Repository.json";

        private static readonly Regex Select = new Regex(
            @"^\s*SELECT\s+(?<properties>\*|\w+(?:\s*,\s*\w+)*)\s+FROM\s+(?<class>\w+)(?:\s+WHERE\s+(?<where>.+?))?\s*$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private static readonly Regex Condition = new Regex(
            @"\G\s*(?<name>\w+)\s*=\s*(?:'(?<text>(?:[^'\\]|\\.)*)'|""(?<text>(?:[^""\\]|\\.)*)""|(?<text>[\w.+-]+))\s*(?:AND\b|$)",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// A namespace path without the local machine's name in front (<c>\\.\root\wmi</c> is <c>root\wmi</c>).
        /// </summary>
        public static string LocalNamespace(string path)
        {
            ArgumentNullException.ThrowIfNull(path);
            var parts = path.Replace('/', '\\').Split('\\', StringSplitOptions.RemoveEmptyEntries);
            var local = path.Replace('/', '\\').StartsWith(@"\\", StringComparison.Ordinal) && parts.Length > 0
                && (parts[0] == "." || parts[0].Equals("localhost", StringComparison.OrdinalIgnoreCase)
                    || parts[0].Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase));
            return string.Join("\\", local ? parts.Skip(1) : parts);
        }

        /// <summary>
        /// Runs a WQL data query.
        /// </summary>
        public static List<ManagementBaseObject> Query(string namespacePath, string query)
        {
            var match = Select.Match(query ?? string.Empty);
            if (!match.Success)
            {
                throw new ManagementException("Invalid query");
            }

            var conditions = new List<(string Name, string Text)>();
            var where = match.Groups["where"].Value;
            for (var position = 0; position < where.Length;)
            {
                var condition = Condition.Match(where, position);
                if (!condition.Success || condition.Length == 0)
                {
                    throw new ManagementException("Invalid query");
                }

                conditions.Add((condition.Groups["name"].Value, Regex.Replace(condition.Groups["text"].Value, @"\\(.)", "$1")));
                position += condition.Length;
            }

            var selected = match.Groups["properties"].Value.Split(',').Select(name => name.Trim()).ToList();
            return GetInstances(namespacePath, match.Groups["class"].Value)
                .Where(instance => conditions.All(condition => string.Equals(
                    System.Convert.ToString(instance[condition.Name], CultureInfo.InvariantCulture),
                    condition.Text,
                    StringComparison.OrdinalIgnoreCase)))
                .Select(instance => (ManagementBaseObject)(selected[0] == "*" ? instance : Project(instance, selected)))
                .ToList();
        }

        /// <summary>
        /// A new instance of a class with every property null.
        /// </summary>
        public static ManagementObject CreateInstance(string namespacePath, string className)
        {
            var properties = new NameMap<CimProperty>();
            foreach (var (name, cimType) in FindClass(namespacePath, className).Properties)
            {
                properties[name] = new CimProperty(cimType, null);
            }

            return new ManagementObject(namespacePath, className, properties);
        }

        /// <summary>
        /// The instances of a class, with the values the providers fill in.
        /// </summary>
        public static List<ManagementObject> GetInstances(string namespacePath, string className)
        {
            var instances = new List<ManagementObject>();
            foreach (var values in FindClass(namespacePath, className).Instances)
            {
                var instance = CreateInstance(namespacePath, className);
                foreach (var (name, value) in values)
                {
                    instance[name] = CimProperty.FromJson(value);
                }

                if (className.Equals("Win32_OperatingSystem", StringComparison.OrdinalIgnoreCase) && instance["LastBootUpTime"] == null)
                {
                    instance["LastBootUpTime"] = BootTime();
                }

                BiosProvider.Provide(instance);
                instances.Add(instance);
            }

            return instances;
        }

        private static ManagementObject Project(ManagementObject instance, List<string> names)
        {
            var properties = new NameMap<CimProperty>();
            foreach (var name in names)
            {
                properties[name] = instance.Properties.TryGetValue(name, out var property) ? property : throw new ManagementException("Invalid query");
            }

            return new ManagementObject(instance.NamespacePath, instance.ClassName, properties);
        }

        private static WmiClassData FindClass(string namespacePath, string className)
        {
            var repository = StateFile.Use(FileName, ReadShipped, false, repository => repository);
            if (!repository.TryGetValue(namespacePath, out var classes))
            {
                throw new ManagementException("Invalid namespace");
            }

            return classes.TryGetValue(className ?? string.Empty, out var data) ? data : throw new ManagementException("Invalid class");
        }

        private static NameMap<NameMap<WmiClassData>> ReadShipped()
        {
            var folder = Path.GetDirectoryName(typeof(WmiRepository).Assembly.Location);
            var path = Path.Combine(string.IsNullOrEmpty(folder) ? AppContext.BaseDirectory : folder, ShippedFileName);
            return StateFile.ReadFile<NameMap<NameMap<WmiClassData>>>(path);
        }

        // The machine's boot time from /proc/stat, as a DMTF date in UTC.
        private static string BootTime()
        {
            var line = File.ReadLines("/proc/stat").First(text => text.StartsWith("btime ", StringComparison.Ordinal));
            var boot = DateTimeOffset.FromUnixTimeSeconds(long.Parse(line.Substring(6).Trim(), CultureInfo.InvariantCulture));
            return boot.UtcDateTime.ToString("yyyyMMddHHmmss.ffffff", CultureInfo.InvariantCulture) + "+000";
        }
    }
}
