using System;

using IXVEVO.SecurityDashboard.Sdk.Services.Types.Wmi.HP;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Wmi.HP
{
    /// <summary>
    /// Lets through only the BIOS command types the dashboard sends.
    /// </summary>
    public static class CommandTypeValidation
    {
        /// <summary>
        /// The command type's value; throws <see cref="InvalidCastException"/> for an unsupported command type.
        /// </summary>
        public static uint ToUInt(CommandType commandType)
        {
            if (commandType != CommandType.BlackJack
                && commandType != CommandType.BlackJackProvision
                && commandType != CommandType.BlackJackUpdateSignKey)
            {
                throw new InvalidCastException("Unsupported Command Type: " + commandType);
            }

            return (uint)commandType;
        }
    }
}
