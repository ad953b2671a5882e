namespace IXVEVO.SecurityDashboard.Sdk.Services.Types.Tpm
{
    /// <summary>A persistent TPM storage key handle.</summary>
    public enum HandleIndex : uint
    {
        /// <summary>The storage key that the dashboard's keys are created under.</summary>
        Sk = 0x81000001
    }

    /// <summary>A TPM NV index.</summary>
    public enum NvIndex : uint
    {
        /// <summary>The first owner NV index of the dashboard.</summary>
        Index0 = 0x01500000
    }

    /// <summary>A TPM platform configuration register.</summary>
    public enum PcrIndex : uint
    {
        /// <summary>PCR 16, the debug PCR.</summary>
        Pcr16 = 16
    }
}
