/*
 * Builds WMI watchers that raise events when one registry value changes. The key name is resolved
 * through the injected IRegistry, so a redirecting implementation such as RegistryEmulator changes
 * which path is watched. The returned ManagementEventWatcher is not started; the caller has to
 * call Start to receive events and dispose it afterwards.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Logging;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using System;
using System.Management;

namespace IXVEVO.SecurityDashboard.Host.Services.Registry
{
    public sealed class RegistryWatcherFactory : IRegistryWatcherFactory
    {
        private readonly IHostLogger _hostLogger;
        private readonly SystemInterfaces.Registry.IRegistry _registry;

        public RegistryWatcherFactory(IHostLogger hostLogger, SystemInterfaces.Registry.IRegistry registry)
        {
            _hostLogger = hostLogger;
            _registry = registry;
        }

        public ManagementEventWatcher CreateWatcher(string keyName, string valueName)
        {
            // This call sits outside the try block, so a failure to resolve the key is not logged
            // here.
            Microsoft.Win32.RegistryKey root = _registry.GetBaseKeyFromKeyName(keyName, out string subKey);
            _hostLogger.Verbose("Creating Watcher for {Value} at {Key}", valueName, keyName);

            try
            {
                // The hive name comes from the root key's Name and is not escaped; only KeyPath
                // and ValueName pass through EscapeWql.
                WqlEventQuery query = new WqlEventQuery("SELECT * FROM RegistryValueChangeEvent " +
                    "WHERE Hive = '" + root.Name + "' " +
                    "AND KeyPath = '" + EscapeWql(subKey) + "' " +
                    "AND ValueName = '" + EscapeWql(valueName) + "'");
                return new ManagementEventWatcher(query);
            }
            catch (Exception ex)
            {
                _hostLogger.Verbose(ex, "Unable to create Watcher for {Value} at {Key}", valueName, keyName);
                throw;
            }
        }

        private static string EscapeWql(string value)
        {
            // Backslashes are doubled before quotes are escaped, so the backslash added before a
            // quote is not doubled again. For example, `SOFTWARE\App` becomes `SOFTWARE\\App` and
            // `it's` becomes `it\'s`. A null input returns null for the whole chain.
            return value?.Replace(@"\", @"\\").Replace("'", @"\'");
        }
    }
}
