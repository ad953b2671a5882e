namespace IXVEVO.SecurityDashboard.Sdk.Services.Blackjack
{
    /// <summary>Whether the BIOS is provisioned, and managed by the keys this machine keeps.</summary>
    public enum ManagementState
    {
        /// <summary>The BIOS is not provisioned.</summary>
        Unprovisioned,

        /// <summary>The BIOS is provisioned, but not with the keys this machine keeps.</summary>
        NotManaged,

        /// <summary>The BIOS is provisioned with the keys this machine keeps.</summary>
        Managed
    }
}
