namespace IXVEVO.SecurityDashboard.Utilities.Common
{
    /// <summary>The checksum that follows the BIOS feature byte string.</summary>
    public static class Checksum
    {
        /// <summary>
        /// Sums the character codes modulo 256 and gives the sum as two uppercase hex digits, e.g. "hW"
        /// (0x68 + 0x57 = 0xBF) gives "BF".
        /// </summary>
        /// <param name="chars">The characters to sum.</param>
        public static char[] Generate(char[] chars)
        {
            byte sum = 0;
            foreach (var c in chars.NotNull(nameof(chars)))
            {
                sum = unchecked((byte)(sum + c));
            }

            return sum.ToString("X2").ToCharArray();
        }
    }
}
