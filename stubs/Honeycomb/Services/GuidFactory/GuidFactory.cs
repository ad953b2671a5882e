// Stand-in for the vendor SDK's Guid factory (IXVEVO.Honeycomb.Sdk.Win10.Services.GuidFactory).
using System;

namespace IXVEVO.Honeycomb.Sdk.Win10.Services.GuidFactory
{
    /// <summary>
    /// Creates Guids, so callers can be given predictable ones.
    /// </summary>
    public interface IGuidFactory
    {
        /// <summary>
        /// Creates a new Guid.
        /// </summary>
        Guid CreateGuid();
    }

    /// <summary>
    /// Creates random Guids.
    /// </summary>
    public sealed class GuidFactory : IGuidFactory
    {
        /// <inheritdoc />
        public Guid CreateGuid() => Guid.NewGuid();
    }
}
