/*
 * Maps the KeyPath and UserKeyPath enum values to full registry key path strings under
 * HKEY_LOCAL_MACHINE or HKEY_CURRENT_USER; the telemetry service passes the result to the registry
 * service. Most machine paths append a subkey to one shared root constant. Any enum value without
 * a case throws InvalidCastException instead of returning a path.
 */
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Registry;
using System;
using System.Security.Principal;

namespace IXVEVO.SecurityDashboard.Host.Services.Registry
{
    public static class KeyPathValidation
    {
        /// <summary>
        /// Shared prefix for the root, policies, settings, state, telemetry and upload paths, so
        /// changing it moves all of them together.
        /// </summary>
        const string NeoRootPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\IXVEVO\Security Update Service";

        public static string ToString(KeyPath keyPath)
        {
            switch (keyPath)
            {
                case KeyPath.HcsmTestingPath:
                    return @"HKEY_LOCAL_MACHINE\SOFTWARE\IXVEVO\IXVEVO Client Security Manager";
                case KeyPath.HcsrTestingPath:
                    return @"HKEY_LOCAL_MACHINE\SOFTWARE\IXVEVO\IXVEVO Cloud Platform Recovery";
                case KeyPath.RootPath:
                    return NeoRootPath;
                case KeyPath.PoliciesPath:
                    return NeoRootPath + @"\Policies";
                case KeyPath.SettingsPath:
                    return NeoRootPath + @"\Settings";
                case KeyPath.StatePath:
                    return NeoRootPath + @"\State";
                // The only path that varies at run time: it embeds the string form of the SID of
                // the Windows account the process runs as, so callers under different accounts get
                // different keys.
                case KeyPath.UserTelemetryPath:
                    return NeoRootPath +
                           @"\Profiles\" +
                           WindowsIdentity.GetCurrent().User.Value +
                           @"\Components\UserInterface\Event";

                case KeyPath.UploadAppStatusPath:
                    return NeoRootPath + @"\Components\UserInterface\Upload";

                case KeyPath.UploadProgressPath:
                    return NeoRootPath + @"\Components\UserInterface\UploadProgress";

                case KeyPath.CurrentUserSoftwareSystemController:
                    return @"HKEY_CURRENT_USER\SOFTWARE\IXVEVO\System Controller";

                default:
                    throw new InvalidCastException($"Unsupported Key Path: {keyPath}");
            }
        }

        /// <summary>
        /// Same mapping for keys under HKEY_CURRENT_USER, which the registry resolves per user;
        /// unknown values throw just as in the machine overload.
        /// </summary>
        public static string ToString(UserKeyPath userKeyPath)
        {
            switch (userKeyPath)
            {
                case UserKeyPath.HcsmTestingUserPath:
                    return @"HKEY_CURRENT_USER\SOFTWARE\IXVEVO\IXVEVO Client Security Manager";
                case UserKeyPath.Neo:
                    return @"HKEY_CURRENT_USER\SOFTWARE\IXVEVO\Security Update Service";
                case UserKeyPath.SupportAssistantKey:
                    return @"HKEY_CURRENT_USER\SOFTWARE\IXVEVO\Support Assistant";
                default:
                    throw new InvalidCastException($"Unsupported User Key Path: {userKeyPath}");
            }
        }
    }
}
