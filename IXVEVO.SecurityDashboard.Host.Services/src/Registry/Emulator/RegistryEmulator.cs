/*
 * Implements IRegistry by redirecting every key name into a per-name subkey under the emulator's
 * own registry location. Reads and writes therefore land in a sandbox instead of the real keys.
 * Each call first maps the key name through GetBaseKeyFromKeyName, then opens the target subkey,
 * creating it if needed. GetValue also writes a missing value's default back, so later reads find
 * it stored.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Logging;
using IXVEVO.SecurityDashboard.Sdk.Services._Emulator;
using IXVEVO.SecurityDashboard.SystemInterfaces.Registry;
using Microsoft.Win32;
using System;
using System.Data;

namespace IXVEVO.SecurityDashboard.Host.Services.Registry.Emulator
{
    public sealed class RegistryEmulator : IRegistry
    {
        private readonly ILogger _logger;

        /// <summary>
        /// Root of the sandbox; each emulated key lives under this path at a hashed name.
        /// </summary>
        private readonly string _emulatorKeyName = EmulatorKey.Location + @"RegistryEmulator";
        
        public RegistryEmulator(ILogger logger)
        {
            _logger = logger;
            _logger?.Warning("{@Name} - Emulator Loaded", "RegistryEmulator");
        }

        public void SetValue(string keyName, string valueName, object value, RegistryValueKind valueKind)
        {
            // CreateSubKey opens the subkey or creates it if missing, so writing to a key that was
            // never set up still works.
            RegistryKey root = GetBaseKeyFromKeyName(keyName, out string subKey);
            using RegistryKey emulationKey = root.CreateSubKey(subKey);
            if (emulationKey == null)
            {
                throw new InvalidConstraintException("Could not create Registry Key: " + keyName + @"\" + subKey);
            }
            emulationKey.SetValue(valueName, value, valueKind);
        }

        public object GetValue(string keyName, string valueName, object defaultValue)
        {
            // Reads also go through CreateSubKey, so even a read leaves the redirected key in
            // place.
            RegistryKey root = GetBaseKeyFromKeyName(keyName, out string subKey);
            using RegistryKey emulationKey = root.CreateSubKey(subKey);
            if (emulationKey == null)
            {
                throw new InvalidConstraintException("Could not create Registry Key: " + keyName + @"\" + subKey);
            }
            object emulatedValue = emulationKey.GetValue(valueName, defaultValue);
            // For a missing value, RegistryKey.GetValue returns the defaultValue object itself,
            // and the reference comparison catches that case. A null default is never written. For
            // example, a default of 5L is stored as QWord 5; any other type is passed with
            // RegistryValueKind.Unknown.
            if (emulatedValue == defaultValue && defaultValue != null)
            {
                _logger.Verbose("");
                emulationKey.SetValue(valueName, defaultValue, defaultValue?.GetType()  == typeof(long) ? RegistryValueKind.QWord : RegistryValueKind.Unknown);
            }
            return emulatedValue;
        }

        public bool KeyExists(string keyName)
        {
            // Returns true for any key name, since every emulated key is created on demand.
            return true;
        }

        public RegistryKey GetBaseKeyFromKeyName(string keyName, out string subKeyName)
        {
            // The whole caller key name is hashed into one path segment, so different names map to
            // separate sibling keys under the emulator root.
            string path = _emulatorKeyName + @"\" + HashHelper.GetHashString(keyName);
            _logger.Verbose("Redirecting Path ({KeyName}) to ({KeyPath})", keyName, path);
            return RegistryHelper.GetBaseKeyFromKeyName(path, out subKeyName);
        }
    }
}
