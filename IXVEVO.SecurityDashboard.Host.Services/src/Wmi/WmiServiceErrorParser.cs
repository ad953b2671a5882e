/*
 * Gives no WMI-specific text: TryParse sets an empty message, so it returns false for every
 * exception.
 */
using IXVEVO.SecurityDashboard.Sdk.Services.Wmi;

namespace IXVEVO.SecurityDashboard.Host.Services.Wmi
{
    public static class WmiServiceErrorParser
    {
        internal static bool TryParse(WmiServiceException wmi, out string message)
        {
            message = string.Empty;

            return !string.IsNullOrEmpty(message);
        }
    }
}
