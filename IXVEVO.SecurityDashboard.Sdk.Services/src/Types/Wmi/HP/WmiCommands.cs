namespace IXVEVO.SecurityDashboard.Sdk.Services.Types.Wmi.HP
{
    /// <summary>A command of the BIOS's private WMI interface.</summary>
    public enum Command : uint
    {
        /// <summary>The manageability commands.</summary>
        ManageabilityFeatureTwo = 0x00020009
    }

    /// <summary>A command type of the BIOS's private WMI interface.</summary>
    public enum CommandType : uint
    {
        /// <summary>Reads the Blackjack status.</summary>
        BlackJack = 0x0A,

        /// <summary>Provisions the KEK certificate.</summary>
        BlackJackProvision = 0x0B,

        /// <summary>Replaces the sign key modulus.</summary>
        BlackJackUpdateSignKey = 0x0C
    }

    /// <summary>The WMI method that carries a command; the default is the one with no output.</summary>
    public enum WmiMethod
    {
        /// <summary>The method that returns no data.</summary>
        NoOutput = 0,

        /// <summary>The method that returns 1024 bytes of data.</summary>
        GetStatus = 1
    }
}
