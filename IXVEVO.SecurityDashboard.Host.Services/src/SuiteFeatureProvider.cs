/*
 * Keeps a set of suite feature flags that starts at zero; Enable ORs bits in and Disable clears
 * them.
 */
using IXVEVO.SecurityDashboard.Sdk.Services; 

namespace IXVEVO.SecurityDashboard.Host.Services
{
    public sealed class SuiteFeatureProvider : ISuiteFeatureProvider
    {
        public SuiteFeatureFlags Features { get; private set; }

        public bool Contains(SuiteFeatureFlags features)
        {
            // HasFlag is true only when every bit of the argument is set, so passing zero always
            // returns true.
            return Features.HasFlag(features);
        }

        public void Disable(SuiteFeatureFlags features)
        {
            Features &= ~features;
        }

        public void Enable(SuiteFeatureFlags features)
        {
            Features |= features;
        }
    }
}
