namespace IXVEVO.SecurityDashboard.Sdk.Services.Wmi
{
    /// <summary>The BIOS feature byte: the list of two-character feature codes of the platform.</summary>
    public interface IFeatureByte
    {
        /// <summary>Tells whether the feature byte holds a feature code.</summary>
        /// <param name="value">The two-character feature code.</param>
        bool ContainsSubstring(string value);
    }
}
