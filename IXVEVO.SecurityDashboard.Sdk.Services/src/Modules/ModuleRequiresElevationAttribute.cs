using System;

namespace IXVEVO.SecurityDashboard.Sdk.Modules
{
    /// <summary>Placed on a module's interface: modules that implement it are loaded by the elevated process.</summary>
    [AttributeUsage(AttributeTargets.Interface)]
    public sealed class ModuleRequiresElevationAttribute : Attribute
    {
    }
}
