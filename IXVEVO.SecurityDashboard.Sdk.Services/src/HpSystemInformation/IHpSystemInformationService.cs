namespace IXVEVO.SecurityDashboard.Sdk.Services.HpSystemInformation
{
    /// <summary>Service that reads the system's identity from the SMBIOS tables.</summary>
    public interface IHpSystemInformationService
    {
        /// <summary>Reads the system information table.</summary>
        HpSystemInformation GetSystemInformation();
    }
}
