using Microsoft.Win32;

namespace IXVEVO.SecurityDashboard.Sdk.Services.Registry
{
    /// <summary>Reads and writes registry values in the calling process, with its own rights.</summary>
    public interface IRegistryServiceLocal
    {
        /// <summary>Writes a value, creating the key when it is missing.</summary>
        /// <param name="keyName">The full key name, starting with the hive.</param>
        /// <param name="valueName">The value name.</param>
        /// <param name="value">The value.</param>
        /// <param name="valueKind">The kind of value; Unknown takes it from the value's type.</param>
        void SetValue(string keyName, string valueName, object value, RegistryValueKind valueKind = RegistryValueKind.Unknown);

        /// <summary>Reads a value.</summary>
        /// <param name="keyName">The full key name, starting with the hive.</param>
        /// <param name="valueName">The value name.</param>
        /// <param name="defaultValue">Returned when the value is missing.</param>
        object GetValue(string keyName, string valueName, object defaultValue);
    }
}
