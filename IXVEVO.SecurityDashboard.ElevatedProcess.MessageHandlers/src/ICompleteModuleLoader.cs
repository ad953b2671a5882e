using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using IXVEVO.Honeycomb.Sdk.Win10.Modules;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers
{
    /// <summary>
    /// Lets handlers wait until the elevated modules have been loaded.
    /// </summary>
    public interface ICompleteModuleLoader
    {
        /// <summary>
        /// Signals that module loading has finished.
        /// </summary>
        void SignalModulesLoaded();

        /// <summary>
        /// Waits (at most 60 seconds) until the modules are loaded, then returns the loaded modules.
        /// </summary>
        Task<IReadOnlyCollection<IModule>> GetLoadedModulesAsync();

        /// <summary>
        /// Waits until the modules are loaded or <paramref name="cancelationToken"/> is cancelled, then returns the loaded modules.
        /// </summary>
        Task<IReadOnlyCollection<IModule>> GetLoadedModulesAsync(CancellationToken cancelationToken);
    }
}
