namespace IXVEVO.SecurityDashboard.Sdk.Modules
{
    /// <summary>The health a module reports; the values rise with severity, so the largest is the worst.</summary>
    public enum ApplicationHealth
    {
        /// <summary>Every important security feature is enabled.</summary>
        Healthy = 0,

        /// <summary>A security feature needs the user's attention.</summary>
        Warning = 1,

        /// <summary>An important security feature is disabled or failing.</summary>
        Critical = 2
    }
}
