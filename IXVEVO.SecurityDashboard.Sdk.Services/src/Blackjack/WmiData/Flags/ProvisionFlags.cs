namespace IXVEVO.SecurityDashboard.Sdk.Services.Blackjack.WmiData.Flags
{
    /// <summary>The provisioning state byte of the Blackjack status.</summary>
    public enum ProvisionFlags : byte
    {
        /// <summary>The BIOS is not provisioned.</summary>
        NotProvisioned = 0,

        /// <summary>The BIOS holds a KEK key.</summary>
        Provisioned = 1,

        /// <summary>The BIOS holds a KEK key and is configured.</summary>
        Configured = 2
    }
}
