/*
 * Throws InvalidCredentialException unless the key auth is non-null and exactly 32 bytes long; it
 * returns nothing.
 */
using System.Security.Authentication;

namespace IXVEVO.SecurityDashboard.Host.Services.Blackjack.Helper
{
    public static class KeyAuthValidator
    {
        public static void IsValid(byte[] keyAuth)
        {
            if (keyAuth == null || keyAuth.Length != 32)
            {
                throw new InvalidCredentialException("Key Auth is Invalid!");
            }
        }
    }
}
