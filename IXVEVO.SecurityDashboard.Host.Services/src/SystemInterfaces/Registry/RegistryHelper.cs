using System;
using Microsoft.Win32;

namespace IXVEVO.SecurityDashboard.SystemInterfaces.Registry
{
	/// <summary>
	/// Helpers for full registry key names.
	/// </summary>
	public static class RegistryHelper
	{
		/// <summary>
		/// Splits "HKEY_LOCAL_MACHINE\a\b" into the hive's key and "a\b"; the hive name is compared
		/// case-insensitively.
		/// </summary>
		/// <param name="keyName">The full key name.</param>
		/// <param name="subKeyName">The key's path below the hive, empty for the hive itself.</param>
		/// <exception cref="ArgumentException">The name does not start with a known hive.</exception>
		public static RegistryKey GetBaseKeyFromKeyName(string keyName, out string subKeyName)
		{
			if (string.IsNullOrEmpty(keyName))
			{
				throw new ArgumentException("The key name is empty.", nameof(keyName));
			}

			var separator = keyName.IndexOf('\\');
			var hiveName = separator < 0 ? keyName : keyName.Substring(0, separator);
			subKeyName = separator < 0 ? string.Empty : keyName.Substring(separator + 1);

			switch (hiveName.ToUpperInvariant())
			{
				case "HKEY_LOCAL_MACHINE":
					return Microsoft.Win32.Registry.LocalMachine;
				case "HKEY_CURRENT_USER":
					return Microsoft.Win32.Registry.CurrentUser;
				case "HKEY_USERS":
					return Microsoft.Win32.Registry.Users;
				case "HKEY_CLASSES_ROOT":
					return Microsoft.Win32.Registry.ClassesRoot;
				case "HKEY_CURRENT_CONFIG":
					return Microsoft.Win32.Registry.CurrentConfig;
				default:
					throw new ArgumentException($"The key name {keyName} does not start with a known hive.", nameof(keyName));
			}
		}
	}
}
