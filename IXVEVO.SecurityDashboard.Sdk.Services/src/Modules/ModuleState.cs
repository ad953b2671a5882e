namespace IXVEVO.SecurityDashboard.Sdk.Modules
{
    /// <summary>Whether a module takes part in the Host Console.</summary>
    public enum ModuleState
    {
        /// <summary>The module is present and shown.</summary>
        Active = 0,

        /// <summary>The module is not present or uninstalled; its health and notifications are ignored.</summary>
        Inactive = 1
    }
}
