/*
 * Builds a self-signed X.509 v3 certificate with BouncyCastle in two steps.
 * CreateCertificateStructure produces the to-be-signed part from an RSA public key given as a raw
 * modulus and exponent. After the caller signs that part, CreateCertificate attaches the
 * signature. Issuer and subject share one name made from the user name and machine name, and both
 * steps declare SHA-256 with RSA.
 */
using System;
using System.Collections;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.X509;

namespace IXVEVO.SecurityDashboard.Host.Services.Blackjack.Helper
{
    public static class CertificateHelper
    {
        public static TbsCertificateStructure CreateCertificateStructure(string userName, string machineName, byte[] publicKeyModulus, byte[] publicKeyExponent)
        {
            // The serial is the 16 bytes of a random GUID; BigInteger(1, ...) reads them as
            // unsigned, so the serial is never negative. The same value reappears in the authority
            // key identifier.
            var serialNumber = Guid.NewGuid().ToByteArray();

            var x509Name = new X509Name("CN=" + userName + ",O=" + machineName);

            var tbsGenerator = new V3TbsCertificateGenerator();
            tbsGenerator.SetSerialNumber(new DerInteger(new BigInteger(1, serialNumber)));
            tbsGenerator.SetSignature(new AlgorithmIdentifier(PkcsObjectIdentifiers.Sha256WithRsaEncryption, DerNull.Instance));
            tbsGenerator.SetIssuer(x509Name);
            // Validity starts at the local current time and runs for 20 years.
            tbsGenerator.SetStartDate(new DerUtcTime(DateTime.Now));
            tbsGenerator.SetEndDate(new DerUtcTime(DateTime.Now.AddYears(20)));
            tbsGenerator.SetSubject(x509Name);

            // Modulus and exponent are read as unsigned big-endian, so exponent bytes {0x01, 0x00,
            // 0x01} give 65537.
            var publicKeyInfo = new SubjectPublicKeyInfo(new AlgorithmIdentifier(PkcsObjectIdentifiers.RsaEncryption, DerNull.Instance),
                new RsaPublicKeyStructure(new BigInteger(1, publicKeyModulus), new BigInteger(1, publicKeyExponent)));
            tbsGenerator.SetSubjectPublicKeyInfo(publicKeyInfo);

            // The ArrayList fixes the order in which extensions are encoded, and the Hashtable
            // maps each OID to its value.
            var extensions = new ArrayList();
            IDictionary extensionsDictionary = new Hashtable();

            extensions.Add(X509Extensions.AuthorityKeyIdentifier);
            extensions.Add(X509Extensions.SubjectKeyIdentifier);
            extensions.Add(X509Extensions.BasicConstraints);

            // Because the certificate is its own issuer, the authority key identifier is built
            // from its own key, name and serial. It and the subject key identifier are critical;
            // basic constraints, with CA set, is not critical.
            extensionsDictionary.Add(X509Extensions.AuthorityKeyIdentifier,
                new X509Extension(true, new DerOctetString(new AuthorityKeyIdentifier(publicKeyInfo, GeneralNames.GetInstance(new DerSequence(new GeneralName(x509Name))),
                    new BigInteger(1, serialNumber)))));
            extensionsDictionary.Add(X509Extensions.SubjectKeyIdentifier,
                new X509Extension(true, new DerOctetString(new SubjectKeyIdentifier(publicKeyInfo))));
            extensionsDictionary.Add(X509Extensions.BasicConstraints,
                new X509Extension(false, new DerOctetString(new BasicConstraints(true))));

            var x509Extensions = new X509Extensions(extensions, extensionsDictionary);

            tbsGenerator.SetExtensions(x509Extensions);

            return tbsGenerator.GenerateTbsCertificate();
        }

        public static X509Certificate CreateCertificate(TbsCertificateStructure certificateStructure, byte[] signedCertificateStructure)
        {
            // The signature becomes a bit string with no padding bits, and the algorithm named
            // here must match the one set in the structure.
            return new X509Certificate(new X509CertificateStructure(certificateStructure, new AlgorithmIdentifier(PkcsObjectIdentifiers.Sha256WithRsaEncryption, DerNull.Instance),
                new DerBitString(signedCertificateStructure)));
        }

    }
}
