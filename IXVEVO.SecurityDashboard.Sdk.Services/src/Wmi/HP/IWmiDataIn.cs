using IXVEVO.SecurityDashboard.Sdk.Services.Types.Wmi.HP;

namespace IXVEVO.SecurityDashboard.Sdk.Services.Wmi.HP
{
    /// <summary>A command for the BIOS's private WMI interface.</summary>
    public interface IWmiDataIn
    {
        /// <summary>The command.</summary>
        Command Command { get; }

        /// <summary>The command type.</summary>
        CommandType CommandType { get; }

        /// <summary>The WMI method that carries the command.</summary>
        WmiMethod WmiMethod { get; }

        /// <summary>Gets the command data, preceded by its signature once one is set.</summary>
        byte[] GetDataWithSignMod();
    }
}
