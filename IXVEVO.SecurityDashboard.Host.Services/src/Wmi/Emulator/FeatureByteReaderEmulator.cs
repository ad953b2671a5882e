/*
 * Stands in for a real IFeatureByteReader by keeping the feature byte string in the registry under
 * the emulator key location. It seeds a default value on the first read and returns the stored
 * string with a generated checksum appended after a dot.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Logging;
using IXVEVO.SecurityDashboard.Sdk.Services._Emulator;
using IXVEVO.SecurityDashboard.SystemInterfaces.Wmi.HP;
using IXVEVO.SecurityDashboard.SystemInterfaces.Registry;
using System.Data;
using IXVEVO.SecurityDashboard.Utilities.Common;

namespace IXVEVO.SecurityDashboard.Host.Services.Wmi.Emulator
{
    public sealed class FeatureByteReaderEmulator : IFeatureByteReader
    {
        private readonly string _emulatorKeyName = $"{EmulatorKey.Location}FeatureByteReaderEmulator";

        /// <summary>
        /// Constructor
        /// </summary>
        public FeatureByteReaderEmulator(ILogger logger)
        {
            // The logger is optional. A null logger only skips the warning that the emulator is
            // active.
            logger?.Warning("{@Name} - Emulator Loaded", nameof(FeatureByteReaderEmulator));
        }

        public string GetFeatureByte()
        {
            var featureByteKeyName = $@"{_emulatorKeyName}\FEATURE_BYTE";
            // CreateSubKey opens the subkey, or creates it if absent, so repeated calls reuse the
            // same key. The using declaration disposes the key when the method returns.
            using var featureByteKey = RegistryHelper.GetBaseKeyFromKeyName(featureByteKeyName, out var featureByteSubKey)
                .CreateSubKey(featureByteSubKey);
            if (featureByteKey is null)
            {
                throw new InvalidConstraintException($"Could not create Registry Key: {featureByteKeyName}");
            }

            // A missing value is seeded only once, so later reads return whatever the registry
            // holds, including values changed outside this class.
            if(featureByteKey.GetValue("FEATURE_BYTE_STRING") is null)
            {
                featureByteKey.SetValue("FEATURE_BYTE_STRING", "hW");
            }
            var workingFeatureByte = featureByteKey.GetValue("FEATURE_BYTE_STRING")?.ToString() ?? string.Empty;
            var checkSum = Checksum.Generate(workingFeatureByte.ToCharArray());
            // The checksum elements are joined with no separator and placed after a dot that
            // follows the stored string.
            return $"{workingFeatureByte}.{string.Join("", checkSum)}";
        }
    }
}
