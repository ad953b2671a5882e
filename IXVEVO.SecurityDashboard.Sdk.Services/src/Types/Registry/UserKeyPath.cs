namespace IXVEVO.SecurityDashboard.Sdk.Services.Types.Registry
{
    /// <summary>A registry key of the current user that the host reads and writes itself.</summary>
    public enum UserKeyPath
    {
        /// <summary>The current user's test key of the client security manager.</summary>
        HcsmTestingUserPath,

        /// <summary>The current user's key of the security dashboard.</summary>
        Neo,

        /// <summary>The current user's key of the support assistant.</summary>
        SupportAssistantKey
    }
}
