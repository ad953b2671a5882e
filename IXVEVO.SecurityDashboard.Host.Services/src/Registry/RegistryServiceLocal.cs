/*
 * Thin IRegistryServiceLocal wrapper that delegates every read and write to the injected
 * IRegistry. It logs each attempt, success and failure at Verbose level. Exceptions are logged and
 * then rethrown, so callers see the original error and can handle it. With RegistryEmulator
 * injected, these calls reach the sandboxed keys rather than the real ones.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Logging;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.SecurityDashboard.Sdk.Services.Registry;
using System;

namespace IXVEVO.SecurityDashboard.Host.Services.Registry
{
    public sealed class RegistryServiceLocal : IRegistryServiceLocal
    {
        private readonly IHostLogger _hostLogger;
        private readonly SystemInterfaces.Registry.IRegistry _registry;

        public RegistryServiceLocal(IHostLogger hostLogger, SystemInterfaces.Registry.IRegistry registry)
        {
            _hostLogger = hostLogger;
            _registry = registry;
        }

        /// <summary>
        /// When no kind is given, the value is passed on with RegistryValueKind.Unknown, so the
        /// underlying IRegistry receives no explicit kind.
        /// </summary>
        public void SetValue(string keyName, string valueName, object value, Microsoft.Win32.RegistryValueKind valueKind = Microsoft.Win32.RegistryValueKind.Unknown)
        {
            _hostLogger.Verbose("Attempting to set {Value} at {Key}", valueName, keyName);
            try
            {
                _registry.SetValue(keyName, valueName, value, valueKind);
                _hostLogger.Verbose("Sucessfully set {Value} at {Key}", valueName, keyName);
            }
            catch (Exception ex)
            {
                _hostLogger.Verbose(ex, "Failed to set {Value} at {Key}", valueName, keyName);
                // A bare throw keeps the original stack trace after the failure has been logged.
                throw;
            }
        }

        public object GetValue(string keyName, string valueName, object defaultValue)
        {
            _hostLogger.Verbose("Attempting to get {Value} at {Key}", valueName, keyName);
            object result;
            try
            {
                result = _registry.GetValue(keyName, valueName, defaultValue);
                _hostLogger.Verbose("Sucessfully get {Value} at {Key}", valueName, keyName);
            }
            catch (Exception ex)
            {
                _hostLogger.Verbose(ex, "Failed to get {Value} at {Key}", valueName, keyName);
                // A failed read is rethrown rather than answered with defaultValue, so the default
                // covers only a missing value, not an error.
                throw;
            }

            return result;
        }
    }
}
