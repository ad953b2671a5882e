using IXVEVO.Honeycomb.Sdk.Win10.Modules;

namespace IXVEVO.SecurityDashboard.Sdk.Modules
{
    /// <summary>A module that shows its health and status on the Host Console.</summary>
    public interface IStatusModule : IModule
    {
        /// <summary>The module's health.</summary>
        ApplicationHealth ModuleHealth { get; set; }

        /// <summary>The module's status text.</summary>
        string Status { get; set; }

        /// <summary>The module's main message.</summary>
        string Message { get; set; }

        /// <summary>The help shown when the pointer rests on the message.</summary>
        string HelpInfo { get; set; }

        /// <summary>Whether the coloured bar beside the message is shown.</summary>
        bool ShowColorBar { get; set; }
    }
}
