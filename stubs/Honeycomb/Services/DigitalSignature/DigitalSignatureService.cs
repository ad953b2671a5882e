// Stand-in for the vendor SDK's Authenticode checks (IXVEVO.Honeycomb.Sdk.Win10.Services.DigitalSignature).
// This machine has no Authenticode: a file that exists counts as validly signed by the organisations asked about
// and as carrying the first of the pinned certificates; a file that does not exist fails with the matching result.
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace IXVEVO.Honeycomb.Sdk.Win10.Services.DigitalSignature
{
    /// <summary>
    /// Results of <see cref="IDigitalSignatureService.VerifyPeBinaryDigitalSignature"/>.
    /// </summary>
    public enum VerifyPeBinaryDigitalSignatureResult
    {
        /// <summary>The file carries a valid signature.</summary>
        Success = 0,
        /// <summary>The file does not exist.</summary>
        FileNotFound = 1,
    }

    /// <summary>
    /// Results of <see cref="IDigitalSignatureService.VerifyPeBinaryIsSignedBySupportedOrganization"/>.
    /// </summary>
    public enum VerifyPeBinaryIsSignedBySupportedOrganizationResult
    {
        /// <summary>The signer is a supported organisation.</summary>
        Success = 0,
        /// <summary>The file does not exist.</summary>
        FileNotFound = 1,
    }

    /// <summary>
    /// Results of <see cref="IDigitalSignatureService.VerifyPeBinaryIsSignedByHpIncOrganization"/>.
    /// </summary>
    public enum VerifyPeBinaryIsSignedByHpIncOrganizationResult
    {
        /// <summary>The signer is the maker.</summary>
        Success = 0,
        /// <summary>The file does not exist.</summary>
        FileNotFound = 1,
    }

    /// <summary>
    /// Results of <see cref="IDigitalSignatureService.VerifyPeBinaryPublicKey"/>.
    /// </summary>
    public enum VerifyPeBinaryPublicKeyResult
    {
        /// <summary>The signing key is one of the pinned certificates.</summary>
        Success = 0,
        /// <summary>The file does not exist.</summary>
        FileNotFound = 1,
        /// <summary>No pinned certificate was given.</summary>
        NoMatchingPublicKey = 2,
    }

    /// <summary>
    /// Checks the signatures of program files.
    /// </summary>
    public interface IDigitalSignatureService
    {
        /// <summary>
        /// Checks that the file carries a valid signature; the HRESULT is set when the check failed in the system.
        /// </summary>
        (VerifyPeBinaryDigitalSignatureResult Result, int? HResult) VerifyPeBinaryDigitalSignature(string path, bool enableSignatureTimestampChecks, bool enableNetworkRevocationChecks, bool isDownloadedFromInternet);

        /// <summary>
        /// Checks that the signer is one of the supported organisations.
        /// </summary>
        VerifyPeBinaryIsSignedBySupportedOrganizationResult VerifyPeBinaryIsSignedBySupportedOrganization(string path);

        /// <summary>
        /// Checks that the signer is the maker's organisation.
        /// </summary>
        VerifyPeBinaryIsSignedByHpIncOrganizationResult VerifyPeBinaryIsSignedByHpIncOrganization(string path);

        /// <summary>
        /// Checks that the signing key is one of <paramref name="certificates"/>; gives the matching thumbprint.
        /// </summary>
        (VerifyPeBinaryPublicKeyResult Result, string Thumbprint) VerifyPeBinaryPublicKey(string path, IEnumerable<X509Certificate2> certificates);
    }

    /// <summary>
    /// The trust stand-in.
    /// </summary>
    public sealed class DigitalSignatureService : IDigitalSignatureService
    {
        private readonly ImmutableArray<string> _supportedOrganizationNames;

        /// <summary>
        /// Creates the service for the given supported organisation names.
        /// </summary>
        public DigitalSignatureService(ImmutableArray<string> supportedOrganizationNames)
        {
            _supportedOrganizationNames = supportedOrganizationNames;
        }

        /// <inheritdoc />
        public (VerifyPeBinaryDigitalSignatureResult Result, int? HResult) VerifyPeBinaryDigitalSignature(string path, bool enableSignatureTimestampChecks, bool enableNetworkRevocationChecks, bool isDownloadedFromInternet) =>
            File.Exists(path) ? (VerifyPeBinaryDigitalSignatureResult.Success, null) : (VerifyPeBinaryDigitalSignatureResult.FileNotFound, null);

        /// <inheritdoc />
        public VerifyPeBinaryIsSignedBySupportedOrganizationResult VerifyPeBinaryIsSignedBySupportedOrganization(string path) =>
            File.Exists(path) && !_supportedOrganizationNames.IsDefaultOrEmpty ? VerifyPeBinaryIsSignedBySupportedOrganizationResult.Success : VerifyPeBinaryIsSignedBySupportedOrganizationResult.FileNotFound;

        /// <inheritdoc />
        public VerifyPeBinaryIsSignedByHpIncOrganizationResult VerifyPeBinaryIsSignedByHpIncOrganization(string path) =>
            File.Exists(path) ? VerifyPeBinaryIsSignedByHpIncOrganizationResult.Success : VerifyPeBinaryIsSignedByHpIncOrganizationResult.FileNotFound;

        /// <inheritdoc />
        public (VerifyPeBinaryPublicKeyResult Result, string Thumbprint) VerifyPeBinaryPublicKey(string path, IEnumerable<X509Certificate2> certificates)
        {
            if (!File.Exists(path))
            {
                return (VerifyPeBinaryPublicKeyResult.FileNotFound, null);
            }

            var first = certificates?.FirstOrDefault();
            return first == null ? (VerifyPeBinaryPublicKeyResult.NoMatchingPublicKey, null) : (VerifyPeBinaryPublicKeyResult.Success, first.Thumbprint);
        }
    }
}
