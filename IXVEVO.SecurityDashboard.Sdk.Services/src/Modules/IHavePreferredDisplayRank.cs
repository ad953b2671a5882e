namespace IXVEVO.SecurityDashboard.Sdk.Modules
{
    /// <summary>A module that asks for a place in the Host Console's module list.</summary>
    public interface IHavePreferredDisplayRank
    {
        /// <summary>The rank the module prefers; lower ranks are shown first.</summary>
        uint PreferredDisplayRank { get; }
    }
}
