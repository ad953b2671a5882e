/*
 * Gives no UEFI-specific text: TryParse sets an empty message, so it returns false for every
 * exception.
 */
using IXVEVO.SecurityDashboard.Sdk.Services.Uefi;

namespace IXVEVO.SecurityDashboard.Host.Services.Uefi
{
    public static class UefiServiceErrorParser
    {
        internal static bool TryParse(UefiServiceException uefi, out string message)
        {
            message = string.Empty;

            return !string.IsNullOrEmpty(message);
        }
    }
}
