using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Modules;

namespace IXVEVO.SecurityDashboard.ElevatedProcess
{
    /// <summary>
    /// Keeps the lifetime scope of each module assembly, so its modules are resolved from the scope that registered them.
    /// </summary>
    public interface IModuleAssemblyLifetimeScope
    {
        /// <summary>
        /// Records <paramref name="lifetimeScope"/> as the scope of <paramref name="moduleAssembly"/>.
        /// </summary>
        void Register(IModuleAssembly moduleAssembly, ILifetimeScope lifetimeScope);
    }
}
