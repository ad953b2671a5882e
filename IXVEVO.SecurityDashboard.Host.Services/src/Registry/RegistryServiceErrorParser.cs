/*
 * Gives no registry-specific text: TryParse sets an empty message, so it returns false for every
 * exception.
 */
using IXVEVO.SecurityDashboard.Sdk.Services.Registry;

namespace IXVEVO.SecurityDashboard.Host.Services.Registry
{
    public static class RegistryServiceErrorParser
    {
        internal static bool TryParse(RegistryServiceException reg, out string message)
        {
            message = string.Empty;

            return !string.IsNullOrEmpty(message);
        }
    }
}
