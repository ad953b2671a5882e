using IXVEVO.SecurityDashboard.Sdk.Services.Types.Tpm;

namespace IXVEVO.SecurityDashboard.Utilities.Common
{
    /// <summary>The raw TPM handles of the TPM index types.</summary>
    public static class TpmIndexExtensions
    {
        /// <summary>Gives the TPM handle of a storage key.</summary>
        public static uint ToUInt(this HandleIndex value) => (uint)value;

        /// <summary>Gives the TPM handle of an NV index.</summary>
        public static uint ToUInt(this NvIndex value) => (uint)value;

        /// <summary>Gives the number of a PCR.</summary>
        public static uint ToUInt(this PcrIndex value) => (uint)value;
    }
}
