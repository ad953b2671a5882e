/*
 * Splits each full key name into a hive and a sub key through RegistryHelper, then opens or
 * creates that sub key for a single call and disposes it before returning.
 */
using Microsoft.Win32;

namespace IXVEVO.SecurityDashboard.SystemInterfaces.Registry
{
	/// <summary>
	/// <see cref="IRegistry"/> over the machine's registry.
	/// </summary>
	public sealed class RegistryWrapper : IRegistry
	{
		/// <inheritdoc />
		public void SetValue(string keyName, string valueName, object value, RegistryValueKind valueKind)
		{
			var root = GetBaseKeyFromKeyName(keyName, out var subKeyName);
			// CreateSubKey opens the key or creates it along with any missing parents, so SetValue
			// works on a path that does not exist yet.
			using var key = root.CreateSubKey(subKeyName);
			key.SetValue(valueName, value, valueKind);
		}

		/// <inheritdoc />
		public object GetValue(string keyName, string valueName, object defaultValue)
		{
			var root = GetBaseKeyFromKeyName(keyName, out var subKeyName);
			using var key = root.OpenSubKey(subKeyName);
			// OpenSubKey gives null for a missing key, so the default comes back without any read.
			return key == null ? defaultValue : key.GetValue(valueName, defaultValue);
		}

		/// <inheritdoc />
		public bool KeyExists(string keyName)
		{
			var root = GetBaseKeyFromKeyName(keyName, out var subKeyName);
			using var key = root.OpenSubKey(subKeyName);
			return key != null;
		}

		/// <inheritdoc />
		public RegistryKey GetBaseKeyFromKeyName(string keyName, out string subKeyName) =>
			RegistryHelper.GetBaseKeyFromKeyName(keyName, out subKeyName);
	}
}
