using System;
using System.Collections.Generic;

namespace IXVEVO.SecurityDashboard.Sdk.Modules
{
    /// <summary>
    /// A module that offers APIs which callers reach through the elevated program's module API requests.
    /// </summary>
    public interface IModuleApi
    {
        /// <summary>
        /// The ids of the APIs the module offers.
        /// </summary>
        IReadOnlyCollection<Guid> ApiIds { get; }

        /// <summary>
        /// Answers <paramref name="message"/>, sent to the API <paramref name="apiId"/>.
        /// </summary>
        /// <param name="apiId">One of <see cref="ApiIds"/>.</param>
        /// <param name="message">The caller's message.</param>
        /// <returns>The API's answer.</returns>
        string Invoke(Guid apiId, string message);
    }
}
