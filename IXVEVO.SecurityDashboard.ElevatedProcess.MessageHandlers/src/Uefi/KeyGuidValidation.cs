/*
 * Accepts a single fixed key GUID and returns it unchanged; any other value throws
 * InvalidCastException.
 */
using System;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Uefi
{
    public static class KeyGuidValidation
    {
        public static string ToString(string keyGuid)
        {
            // The match is exact and case-sensitive, so a lowercase or brace-less form of the GUID
            // is rejected.
            if (keyGuid != "{34C6D749-A442-47F0-99A4-18D468652F1A}")
            {
                throw new InvalidCastException("Unsupported Key Guid: " + keyGuid);
            }

            return keyGuid;
        }

    }
}
