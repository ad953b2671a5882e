using IXVEVO.SecurityDashboard.Sdk.Modules;

namespace IXVEVO.SecurityDashboard.Sdk.Services.AppHealth
{
    /// <summary>Keeps the health of the whole application, the worst health of its active modules.</summary>
    public interface IAppHealthController
    {
        /// <summary>Gets the current health of the application.</summary>
        ApplicationHealth GetCurrentAppHealth();
    }
}
