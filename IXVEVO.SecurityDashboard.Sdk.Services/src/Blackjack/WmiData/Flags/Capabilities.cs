using System;

namespace IXVEVO.SecurityDashboard.Sdk.Services.Blackjack.WmiData.Flags
{
    /// <summary>The keys the BIOS holds, as reported in the Blackjack status.</summary>
    [Flags]
    public enum Capabilities : uint
    {
        /// <summary>No key.</summary>
        None = 0,

        /// <summary>The KEK key.</summary>
        KekKey = 1,

        /// <summary>The sign key.</summary>
        SignKey = 2
    }
}
