namespace IXVEVO.SecurityDashboard.Sdk.Services.Wmi
{
    /// <summary>Reads public WMI data in the calling process, with its own rights.</summary>
    public interface IPublicWmiServiceLocal
    {
        /// <summary>Reads the BIOS feature byte; empty when it cannot be parsed.</summary>
        IFeatureByte GetFeatureByte();
    }
}
