using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management;
using IXVEVO.SecurityDashboard.Sdk.Services.Wmi;

namespace IXVEVO.SecurityDashboard.SystemInterfaces.Wmi.HP
{
	/// <summary>
	/// Runs public WMI queries and reads the BIOS password state through the BIOS's WMI classes.
	/// </summary>
	public sealed class PublicWmiExecutor : IPublicWmiExecutor
	{
		private const string BiosScope = @"root\HP\InstrumentedBIOS";
		private const string SetupPasswordName = "Setup Password";
		private const string Utf16Prefix = "<utf-16/>";

		/// <summary>
		/// A property is read from the instance whose Name is the property's PropName (its
		/// PropValueName, e.g. the Value of a BIOS setting), or else from the first instance that
		/// has a property called PropName. Properties found nowhere are left out.
		/// </summary>
		public IDictionary<string, string> ExecuteQuery(string scope, string query, IList<WmiPropertyMessage> properties)
		{
			var instances = Query(scope, query);
			var result = new Dictionary<string, string>();
			foreach (var property in properties ?? Array.Empty<WmiPropertyMessage>())
			{
				var named = instances.FirstOrDefault(
					x => string.Equals(ReadProperty(x, "Name")?.ToString(), property.PropName, StringComparison.Ordinal));
				var value = named != null
					? ReadProperty(named, property.PropValueName)
					: instances.Select(x => ReadProperty(x, property.PropName)).FirstOrDefault(x => x != null);
				if (value != null)
				{
					result[property.PropName] = Convert.ToString(value, CultureInfo.InvariantCulture);
				}
			}

			return result;
		}

		/// <inheritdoc />
		public uint IsSetBiosPassword()
		{
			var password = Single(BiosScope, $"SELECT * FROM HP_BIOSPassword WHERE Name = '{SetupPasswordName}'");
			return Convert.ToUInt32(password["IsSet"], CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Sets the setup password to itself, which the BIOS allows only with the right password.
		/// </summary>
		public uint ValidateBiosPassword(string password)
		{
			var settingInterface = (ManagementObject)Single(BiosScope, "SELECT * FROM HP_BIOSSettingInterface");
			var output = (ManagementBaseObject)settingInterface.InvokeMethod(
				"SetBIOSSetting",
				new object[] { SetupPasswordName, Utf16Prefix + password, Utf16Prefix + password });
			return Convert.ToUInt32(output["Return"], CultureInfo.InvariantCulture);
		}

		/// <inheritdoc />
		public DateTime GetLastBootUpTime()
		{
			var operatingSystem = Single(@"root\cimv2", "SELECT * FROM Win32_OperatingSystem");
			return ManagementDateTimeConverter.ToDateTime(operatingSystem["LastBootUpTime"].ToString());
		}

		private static List<ManagementBaseObject> Query(string scope, string query)
		{
			var searcher = new ManagementObjectSearcher(new ManagementScope(scope), new ObjectQuery(query));
			return searcher.Get().Cast<ManagementBaseObject>().ToList();
		}

		private static ManagementBaseObject Single(string scope, string query) =>
			Query(scope, query).FirstOrDefault()
			?? throw new InvalidOperationException($"No WMI instance for {query} in {scope}.");

		private static object ReadProperty(ManagementBaseObject instance, string name)
		{
			try
			{
				return instance[name];
			}
			catch (ManagementException)
			{
				return null;
			}
		}
	}
}
