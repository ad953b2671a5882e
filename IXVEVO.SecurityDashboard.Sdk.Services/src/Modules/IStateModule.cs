using IXVEVO.Honeycomb.Sdk.Win10.Modules;

namespace IXVEVO.SecurityDashboard.Sdk.Modules
{
    /// <summary>A module whose state the host tracks.</summary>
    public interface IStateModule : IModule
    {
        /// <summary>The module's state.</summary>
        ModuleState State { get; set; }
    }
}
