using JetBrains.Annotations;

namespace IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts
{
    /// <summary>
    /// The folder a module assembly search starts from.
    /// </summary>
    [PublicAPI]
    public enum ModuleAssemblyRootSearchDirectory
    {
        /// <summary>The folder of the entry assembly (the host program).</summary>
        AssemblyLocation
    }
}
