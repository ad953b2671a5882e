/*
 * Turns a host service exception into user-facing text. GetErrorString picks the parser for the
 * exception's concrete type and uses that parser's message when TryParse returns true. In every
 * other case it formats Strings.DefaultErrorMessage with the error code.
 */
using IXVEVO.SecurityDashboard.Host.Services.Registry;
using IXVEVO.SecurityDashboard.Host.Services.TaskScheduler;
using IXVEVO.SecurityDashboard.Host.Services.Tpm;
using IXVEVO.SecurityDashboard.Host.Services.Uefi;
using IXVEVO.SecurityDashboard.Host.Services.Wmi;
using IXVEVO.SecurityDashboard.Host.UI.Resources;
using IXVEVO.SecurityDashboard.Sdk.Services;
using IXVEVO.SecurityDashboard.Sdk.Services.Registry;
using IXVEVO.SecurityDashboard.Sdk.Services.TaskScheduler;
using IXVEVO.SecurityDashboard.Sdk.Services.Tpm;
using IXVEVO.SecurityDashboard.Sdk.Services.Uefi;
using IXVEVO.SecurityDashboard.Sdk.Services.Wmi;

namespace IXVEVO.SecurityDashboard.Host.Services
{
    public sealed class ServiceErrorParser : IServiceErrorParser
    {
        public string GetErrorString(HostServiceException exception)
        {
            string message = null;

            // The type patterns are tried from top to bottom, and a null exception matches none of
            // them. A parser that returns false leaves message null, so its empty out value is
            // ignored.
            switch (exception)
            {
                case TpmServiceException tpm:
                    if (TpmServiceErrorParser.TryParse(tpm, out string tpmMessage))
                    {
                        message = tpmMessage;
                    }
                    break;
                case RegistryServiceException reg:
                    if (RegistryServiceErrorParser.TryParse(reg, out string regMessage))
                    {
                        message = regMessage;
                    }
                    break;
                case UefiServiceException uefi:
                    if (UefiServiceErrorParser.TryParse(uefi, out string uefiMessage))
                    {
                        message = uefiMessage;
                    }
                    break;
                case WmiServiceException wmi:
                    if (WmiServiceErrorParser.TryParse(wmi, out string wmiMessage))
                    {
                        message = wmiMessage;
                    }
                    break;
                case TaskSchedulerServiceException tsk:
                    if (TaskSchedulerServiceErrorParser.TryParse(tsk, out string tskMessage))
                    {
                        message = tskMessage;
                    }
                    break;
            }

            // Example: a TpmServiceException with code 0x9F yields Strings.TpmClearedError, while
            // an unlisted code or any registry exception formats the default text with its
            // ErrorCode. A null exception formats it with uint.MaxValue.
            return message ?? string.Format(Strings.DefaultErrorMessage, exception?.ErrorCode ?? uint.MaxValue);
        }
    }
}
