using System;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.SecurityDashboard.Sdk.Services.Types;

namespace IXVEVO.SecurityDashboard.Sdk.Services
{
    /// <summary>Service interface that allow module to request the Host to perform navigation.</summary>
    public interface INavigationService
    {
        /// <summary> Instruct the Host Console to make the provided page visible.</summary>
        /// <param name="consoleWindowPage">Enum identifying which page in the Host Console will be activated.</param>
        void ShowConsoleWindowPage(ConsoleWindowPage consoleWindowPage);

        /// <summary>Instruct the Host Console to make the provided module's settings tab visible.</summary>
        /// <param name="sdkIdentifier">Module Guid to describe this module.</param>
        void ShowSettingsTab(SdkIdentifier sdkIdentifier);
    }
}
