using System.Collections.Generic;

namespace IXVEVO.SecurityDashboard.Sdk.Services.Wmi
{
    /// <summary>A WMI query that the public WMI service runs.</summary>
    public interface IPublicWmiDataIn
    {
        /// <summary>The WMI scope, e.g. root\cimv2.</summary>
        string Scope { get; }

        /// <summary>The WQL query.</summary>
        string Query { get; }

        /// <summary>The properties to read from the query's results.</summary>
        IList<WmiPropertyMessage> Properties { get; }
    }
}
