using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXVEVO.SecurityDashboard.Sdk.Services.Wmi
{
    /// <summary>Runs public WMI queries and BIOS password calls through the elevated process.</summary>
    public interface IPublicWmiService
    {
        /// <summary>Runs the query of a new <typeparamref name="T"/>.</summary>
        /// <returns>The properties read, by name.</returns>
        Task<IDictionary<string, string>> ExecutePublicWmiAsync<T>() where T : IPublicWmiDataIn, new();

        /// <summary>Runs a query.</summary>
        /// <param name="dataIn">The query.</param>
        /// <returns>The properties read, by name.</returns>
        Task<IDictionary<string, string>> ExecutePublicWmiAsync(IPublicWmiDataIn dataIn);

        /// <summary>Tells whether a BIOS setup password is set.</summary>
        Task<bool> IsPasswordSetAsync();

        /// <summary>Checks a BIOS setup password.</summary>
        /// <param name="password">The password to check.</param>
        Task<bool> ValidatePasswordAsync(string password);

        /// <summary>Gets the time the system last booted.</summary>
        Task<DateTime> GetLastBoot();

        /// <summary>Reads the BIOS feature byte; empty when it cannot be parsed.</summary>
        Task<IFeatureByte> GetFeatureByte();
    }
}
