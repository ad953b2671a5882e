using System;

namespace IXVEVO.SecurityDashboard.Sdk.Services
{
    /// <summary>The features of the suite that the host enables.</summary>
    [Flags]
    public enum SuiteFeatureFlags
    {
        /// <summary>No feature.</summary>
        None = 0
    }
}
