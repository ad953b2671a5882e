/*
 * Queries the BIOS string instance named Feature Byte and returns its Value as text, or an empty
 * string when that value is null.
 */
using System;
using System.Management;

namespace IXVEVO.SecurityDashboard.SystemInterfaces.Wmi.HP
{
	/// <summary>
	/// Reads the feature byte from the BIOS's strings through WMI.
	/// </summary>
	public sealed class FeatureByteReader : IFeatureByteReader
	{
		private const string Scope = @"root\HP\InstrumentedBIOS";
		private const string Query = "SELECT * FROM HP_BIOSString WHERE Name = 'Feature Byte'";

		/// <inheritdoc />
		public string GetFeatureByte()
		{
			var searcher = new ManagementObjectSearcher(new ManagementScope(Scope), new ObjectQuery(Query));
			foreach (ManagementBaseObject instance in searcher.Get())
			{
				// Only the first matching instance is read, since returning inside the loop ends
				// the enumeration.
				return instance["Value"]?.ToString() ?? string.Empty;
			}

			// Reached only when the query finds no instance at all.
			throw new InvalidOperationException("The BIOS has no feature byte string.");
		}
	}
}
