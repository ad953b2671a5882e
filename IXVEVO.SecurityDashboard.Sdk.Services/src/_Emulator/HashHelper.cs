/*
 * Extension methods that hash a string or byte array with SHA-256 and return the digest as
 * uppercase hexadecimal. Each byte gives two characters, so the result is always 64 characters.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace IXVEVO.SecurityDashboard.Sdk.Services._Emulator
{
    public static class HashHelper
    {
        public static string GetHashString(this string input)
        {
            StringBuilder sb = new StringBuilder();
            using (var hash = SHA256.Create())
            {
                // The text is encoded as UTF-8 before hashing, so a null string throws here.
                var hashValue = hash.ComputeHash(Encoding.UTF8.GetBytes(input));

                // Convert the byte array to string format
                foreach (byte b in hashValue)
                {
                    // "X2" pads each byte to two digits, so 0x0A becomes "0A" rather than "A".
                    sb.Append(b.ToString("X2"));
                }

                return sb.ToString();
            }
        }

        public static string GetHashString(this byte[] input)
        {
            StringBuilder sb = new StringBuilder();
            using (var hash = SHA256.Create())
            {
                var hashValue = hash.ComputeHash(input);

                // Convert the byte array to string format
                foreach (byte b in hashValue)
                {
                    sb.Append(b.ToString("X2"));
                }

                return sb.ToString();
            }
        }
    }
}
