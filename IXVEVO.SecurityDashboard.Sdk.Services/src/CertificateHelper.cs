/*
 * Builds a new list of four X509 certificates from resource data on every call, in a fixed order.
 * Nothing is cached, so each caller gets its own certificate objects to use and dispose.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using IXVEVO.SecurityDashboard.Sdk.Services.Resources;

namespace IXVEVO.SecurityDashboard.Sdk.Services
{
    /// <summary> Helper class to get the certificates used in verifying WMI commands sent around.</summary>
    public static class CertificateHelper
    {
        public static IEnumerable<X509Certificate2> GetCertificates()
        {
            var certList = new List<X509Certificate2>();

            // If any resource holds data that is not a valid certificate, the constructor throws
            // and no list is returned.
            var certificate = new X509Certificate2(Certificates.HpPublicKey);
            certList.Add( certificate );

            certificate = new X509Certificate2(Certificates.HpPublicKey_2021);
            certList.Add(certificate);

            certificate = new X509Certificate2(Certificates.HpPublicKey_2022);
            certList.Add(certificate);

            certificate = new X509Certificate2(Certificates.BralaraPublicKey);
            certList.Add( certificate );

            return certList;
        }
    }
}
