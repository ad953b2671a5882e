/*
 * Returns a new immutable array holding the single organization name accepted for certificates.
 */
using System.Collections.Immutable;

namespace IXVEVO.SecurityDashboard.Sdk.Services.Resources
{
    public class CertificateSupportedOrganizationNames
    {
        public static ImmutableArray<string> GetList()
        {
            return ImmutableArray.Create<string>("Bralara, Inc.");
        }
    }
}
