/*
 * Reads the feature byte string from the injected IFeatureByteReader, parses it into an
 * IFeatureByte, and logs each step on the way.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.SecurityDashboard.Host.Services.Wmi.HP;
using IXVEVO.SecurityDashboard.SystemInterfaces.Wmi.HP;
using System;
using IXVEVO.SecurityDashboard.Sdk.Services.Wmi;

namespace IXVEVO.SecurityDashboard.Host.Services.Wmi
{
    public sealed class PublicWmiServiceLocal : IPublicWmiServiceLocal
    {
        private readonly IHostLogger _hostLogger;
        private readonly IFeatureByteReader _featureByteReader;

        public PublicWmiServiceLocal(IHostLogger hostLogger, IFeatureByteReader featureByteReader)
        {
            _hostLogger = hostLogger;
            _featureByteReader = featureByteReader;
        }

        public IFeatureByte GetFeatureByte()
        {
            _hostLogger.Verbose("Attempting to get Feature Byte");

            // Starting from FeatureByte.Empty() means a format failure still returns a usable
            // value instead of null.
            IFeatureByte featureByte = FeatureByte.Empty();
            try
            {
                var featureByteString = _featureByteReader.GetFeatureByte();
                _hostLogger.Verbose("Sucessfully get Feature Byte");
                featureByte = FeatureByte.Parse(featureByteString);
                _hostLogger.Verbose("Sucessfully parsed Feature Byte");
                _hostLogger.Debug("{FeatureByte}", featureByte);
            }
            catch (FormatException fex)
            {
                // A FormatException, whether it comes from the reader or from Parse, is logged and
                // swallowed, and the empty value is returned.
                _hostLogger.Error(fex, "Unable to parse Feature Byte string");
            }
            catch (Exception ex)
            {
                // Any other failure is logged and then rethrown with "throw;", which keeps its
                // original stack trace.
                _hostLogger.Error(ex, "Failed to get Feature Byte");
                throw;
            }
            return featureByte;
        }
    }
}
