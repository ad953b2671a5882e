using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using Autofac;
using JetBrains.Annotations;

namespace IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts
{
    /// <summary>
    /// Checks and loads Honeycomb Module Assemblies, each into its own load context.
    /// </summary>
    [PublicAPI]
    public interface IModuleAssemblyLoader
    {
        /// <summary>The assemblies loaded so far.</summary>
        IReadOnlyCollection<Assembly> LoadedAssemblies { get; }

        /// <summary>The module assembly entry types created so far, one per loaded assembly.</summary>
        IReadOnlyCollection<IModuleAssembly> LoadedModuleAssemblies { get; }

        /// <summary>The modules the loaded assemblies offer, without duplicate SDK identifiers.</summary>
        IReadOnlyCollection<IModuleInfo> LoadedModuleInfos { get; }

        /// <summary>
        /// Loads every module assembly found, skipping those that fail a requested check.
        /// </summary>
        /// <param name="lifetimeScope">The scope the module assembly entry types are created from.</param>
        /// <param name="searchResults">The module assemblies found.</param>
        /// <param name="verifyDigitalSignature">Whether each assembly must carry a valid signature.</param>
        /// <param name="verifySupportedOrganizationName">Whether each assembly must be signed by a supported organization.</param>
        /// <param name="enableSignatureTimestampChecks">Whether the signature's timestamp is checked.</param>
        /// <param name="enableNetworkRevocationChecks">Whether revocation is checked online.</param>
        /// <param name="moduleAssemblyIsDownloadedFromInternet">Whether the assemblies came from the internet.</param>
        /// <param name="signingCertificatePublicKeys">When given, the signing certificate must be one of these.</param>
        void LoadModuleAssemblies(ILifetimeScope lifetimeScope, IEnumerable<IModuleAssemblySearchResults> searchResults, bool verifyDigitalSignature = true, bool verifySupportedOrganizationName = true, bool enableSignatureTimestampChecks = true, bool enableNetworkRevocationChecks = true, bool moduleAssemblyIsDownloadedFromInternet = false, IEnumerable<X509Certificate2> signingCertificatePublicKeys = null);
    }
}
