/*
 * Maps TPM service error codes to localized text: TryParse picks a resource string by ErrorCode
 * and returns true only when a case matched.
 */
using IXVEVO.SecurityDashboard.Host.UI.Resources;
using IXVEVO.SecurityDashboard.Sdk.Services.Tpm;

namespace IXVEVO.SecurityDashboard.Host.Services.Tpm
{
    public static class TpmServiceErrorParser
    {
        internal static bool TryParse(TpmServiceException tpm, out string message)
        {
            message = string.Empty;

            // Any code not listed here keeps the empty message and returns false, so the caller
            // shows its default text.
            switch (tpm.ErrorCode)
            {
                case 0x00000085:
                case 0x8028400F:
                    message = Strings.TpmDisabledError;
                    break;

                case 0x8e:
                case 0x98e:
                    message = Strings.InvalidPinError;
                    break;
                case 0x9F:
                    message = Strings.TpmClearedError;
                    break;
            }

            return !string.IsNullOrEmpty(message);
        }
    }
}
