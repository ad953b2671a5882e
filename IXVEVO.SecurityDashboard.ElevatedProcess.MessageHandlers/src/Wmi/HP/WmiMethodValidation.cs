using System;

using IXVEVO.SecurityDashboard.Sdk.Services.Types.Wmi.HP;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Wmi.HP
{
    /// <summary>
    /// Maps the supported BIOS WMI methods to their names.
    /// </summary>
    public static class WmiMethodValidation
    {
        /// <summary>
        /// The method's WMI name; throws <see cref="InvalidCastException"/> for an unsupported method.
        /// </summary>
        public static string ToString(WmiMethod wmiMethod)
        {
            switch (wmiMethod)
            {
                case WmiMethod.NoOutput:
                    return "hpqBIOSInt0";
                case WmiMethod.GetStatus:
                    return "hpqBIOSInt1024";
                default:
                    throw new InvalidCastException("Unsupported Wmi Method: " + wmiMethod);
            }
        }
    }
}
