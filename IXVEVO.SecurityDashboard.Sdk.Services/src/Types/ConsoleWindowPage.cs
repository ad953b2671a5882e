namespace IXVEVO.SecurityDashboard.Sdk.Services.Types
{
    /// <summary>A page of the Host Console that a module can ask to show.</summary>
    public enum ConsoleWindowPage
    {
        /// <summary>The home page.</summary>
        Home,

        /// <summary>The alerts page.</summary>
        Alerts
    }
}
