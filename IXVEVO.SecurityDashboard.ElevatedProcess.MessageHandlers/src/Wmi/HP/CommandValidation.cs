using System;

using IXVEVO.SecurityDashboard.Sdk.Services.Types.Wmi.HP;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Wmi.HP
{
    /// <summary>
    /// Lets through only the BIOS commands the dashboard sends.
    /// </summary>
    public static class CommandValidation
    {
        /// <summary>
        /// The command's value; throws <see cref="InvalidCastException"/> for an unsupported command.
        /// </summary>
        public static uint ToUInt(Command command)
        {
            if (command != Command.ManageabilityFeatureTwo)
            {
                throw new InvalidCastException("Unsupported Command: " + command);
            }

            return (uint)command;
        }
    }
}
