using Microsoft.Win32;
using System.Security.Principal;

namespace IXVEVO.SecurityDashboard.Sdk.Services._Emulator
{
    public static class EmulatorKey
    {
        /// <summary>
        /// Registry path under HKEY_USERS for the current user's security identifier, computed once
        /// when the class is first used.
        /// </summary>
        public static string Location = Microsoft.Win32.Registry.Users.Name + "\\" + WindowsIdentity.GetCurrent().User.Value + "\\SOFTWARE\\HP\\_development\\HP Security Dashboard\\";
    }
}
