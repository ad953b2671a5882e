/*
 * Accepts four fixed key names and returns the match unchanged; any other value, including null,
 * throws InvalidCastException.
 */
using System;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Uefi
{
    public static class KeyNameValidation
    {
        public static string ToString(string keyName)
        {
            // The comparison is exact and case-sensitive, and the name passes if it equals any one
            // entry.
            if (keyName != "4DC94DAD"
                && keyName != "24F8F34A"
                && keyName != "045C3869"
                && keyName != "F95A9D4D")
            {
                throw new InvalidCastException("Unsupported Key Name: " + keyName);
            }

            return keyName;
        }
    }
}
