using Microsoft.Win32;

namespace IXVEVO.SecurityDashboard.SystemInterfaces.Registry
{
	/// <summary>
	/// Reads and writes registry values by full key name ("HKEY_LOCAL_MACHINE\SOFTWARE\...").
	/// </summary>
	public interface IRegistry
	{
		/// <summary>
		/// Sets a value, creating the key when it is missing.
		/// </summary>
		/// <param name="keyName">The full key name.</param>
		/// <param name="valueName">The value's name.</param>
		/// <param name="value">The data.</param>
		/// <param name="valueKind">The value's kind.</param>
		void SetValue(string keyName, string valueName, object value, RegistryValueKind valueKind);

		/// <summary>
		/// Gets a value.
		/// </summary>
		/// <param name="keyName">The full key name.</param>
		/// <param name="valueName">The value's name.</param>
		/// <param name="defaultValue">Returned when the key or the value is missing.</param>
		object GetValue(string keyName, string valueName, object defaultValue);

		/// <summary>
		/// Whether the key exists.
		/// </summary>
		/// <param name="keyName">The full key name.</param>
		bool KeyExists(string keyName);

		/// <summary>
		/// Splits a full key name into its hive's key and the sub key below it.
		/// </summary>
		/// <param name="keyName">The full key name.</param>
		/// <param name="subKeyName">The key's path below the hive.</param>
		RegistryKey GetBaseKeyFromKeyName(string keyName, out string subKeyName);
	}
}
