using System;
using System.Collections.Generic;
using IXVEVO.SecurityDashboard.Sdk.Services.Wmi;

namespace IXVEVO.SecurityDashboard.SystemInterfaces.Wmi.HP
{
	/// <summary>
	/// Runs public WMI queries and reads the BIOS password state.
	/// </summary>
	public interface IPublicWmiExecutor
	{
		/// <summary>
		/// Runs a query and reads the requested properties.
		/// </summary>
		/// <param name="scope">The WMI namespace, e.g. root\cimv2.</param>
		/// <param name="query">The WQL query.</param>
		/// <param name="properties">The properties to read.</param>
		/// <returns>Each found property's value as text, by its PropName.</returns>
		IDictionary<string, string> ExecuteQuery(string scope, string query, IList<WmiPropertyMessage> properties);

		/// <summary>
		/// Whether a BIOS setup password is set: 1 when set, 0 when not.
		/// </summary>
		uint IsSetBiosPassword();

		/// <summary>
		/// Checks a BIOS setup password.
		/// </summary>
		/// <param name="password">The password to check.</param>
		/// <returns>0 when it is right, else the BIOS's return code.</returns>
		uint ValidateBiosPassword(string password);

		/// <summary>
		/// Gets the time the operating system last started.
		/// </summary>
		DateTime GetLastBootUpTime();
	}
}
