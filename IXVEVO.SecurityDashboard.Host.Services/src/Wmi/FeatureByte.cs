using System;
using System.Collections.Generic;
using System.Linq;
using IXVEVO.SecurityDashboard.Sdk.Services.Wmi;
using IXVEVO.SecurityDashboard.Utilities.Common;

namespace IXVEVO.SecurityDashboard.Host.Services.Wmi
{
    /// <summary>
    /// FeatureByte implementation
    /// </summary>
    public sealed class FeatureByte : IFeatureByte
    {
        private readonly IEnumerable<string> _featureBytes;

        private FeatureByte(IEnumerable<string> featureBytes)
        {
            _featureBytes = featureBytes;
        }

        /// <summary>
        /// Creates a new instance of Feature byte from the given string
        /// </summary>
        /// <param name="featureByte">Hex string for eight bytes</param>
        /// <returns>An instance of IFeatureByte as the type</returns>
        public static IFeatureByte Parse(string featureByte)
        {
            if (featureByte is null)
            {
                throw new ArgumentNullException(nameof(featureByte));
            }

            if (featureByte.Length == 0 || !featureByte.Contains('.', StringComparison.InvariantCulture))
            {
                throw new FormatException("Feature Byte is empty or incorrect format");
            }

            // Get bytes and checksum from WMI
            var parts = featureByte.Split('.');

            if (1 == parts[0].Length % 2)
            {
                throw new FormatException("Feature Byte data part is not a multiple of two");
            }

            var hexDigits = parts[0].ToCharArray();

            // Validate the Checksum
            var checksum = Checksum.Generate(hexDigits);

            if (parts[1].Length < 2 || checksum[0] != parts[1][0] || checksum[1] != parts[1][1])
            {
                throw new FormatException("Feature Byte checksum exception");
            }

            IEnumerable<string> bytes;
            try
            {
                bytes = Enumerable.Range(0, parts[0].Length / 2).Select(i => parts[0].Substring(i * 2, 2)).ToArray();
            }
            catch (Exception exception)
            {
                throw new FormatException("Could not parse the Feature Byte list:  " + exception.Message, exception);
            }

            return new FeatureByte(bytes);
        }

        /// <summary>
        /// Creates a new empty instance of Feature byte.
        /// </summary>
        /// <returns>A new instance of <see cref="IFeatureByte"/> with no values</returns>
        public static IFeatureByte Empty()
        {
            return new FeatureByte(Array.Empty<string>());
        }

        /// <summary>
        /// Convert the feature bytes to string representation
        /// </summary>
        /// <returns>String representation</returns>
        public override string ToString()
        {
            return "FeatureByte: { " + string.Join(' ', _featureBytes) + " }";
        }

        /// <summary>
        /// Determines whether the source string contains the specified substring
        /// </summary>
        /// <param name="value">The string to seek</param>
        /// <returns><see langword="true"/> if the value parameter occurs within this string, <see langword="false"/>
        /// otherwise</returns>
        public bool ContainsSubstring(string value)
        {
            return _featureBytes.Contains(value);
        }
    }
}
