using IXVEVO.Honeycomb.Sdk.Win10.Modules;

namespace IXVEVO.SecurityDashboard.Sdk.Modules
{
    /// <summary>A module that logs attacks and whose logging the Host Console can show as enabled or locked.</summary>
    public interface ILoggingModule : IModule
    {
    }
}
