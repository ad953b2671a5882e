/*
 * Loads module assemblies from search results, letting each file in only after it passes the
 * enabled checks on its digital signature, signing organization and signing public key. A file
 * that passes is loaded into its own ModuleAssemblyLoadContext. It must carry
 * HoneycombSdkModuleAssemblyAttribute naming a public, non-abstract IModuleAssembly type, and that
 * type is instantiated through the caller's lifetime scope. Each module the instance lists is kept
 * only if its SDK identifier ID is not already taken. Loaded files are recorded by path in shared
 * state, which the Loaded properties expose and which later calls use to skip those paths.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reflection;
using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Services.DigitalSignature;
using JetBrains.Annotations;

namespace IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts
{
    [PublicAPI]
    public class ModuleAssemblyLoader : IModuleAssemblyLoader
    {
        private readonly IDigitalSignatureService _digitalSignatureService;
        private readonly IHostLogger _hostLogger;
        /// <summary>
        /// Holds every assembly that completed loading. Nothing in this class removes entries.
        /// </summary>
        private readonly HashSet<Assembly> _loadedAssemblies = new();
        private readonly HashSet<IModuleAssembly> _loadedModuleAssemblies = new();
        /// <summary>
        /// The key is the module file path, compared with the default ordinal, case-sensitive
        /// string comparison, so the same file named with different casing counts as a new path.
        /// The value keeps the file's load context referenced alongside the modules accepted from
        /// it.
        /// </summary>
        private readonly Dictionary<string, (ModuleAssemblyLoadContext ModuleAssemblyLoadContext, IReadOnlyCollection<IModuleInfo> ModuleInfos)> _loadedModuleInfosByPath = new();

        // ReSharper disable once SuggestBaseTypeForParameter
        public ModuleAssemblyLoader(IDigitalSignatureService digitalSignatureService, IHostLogger hostLogger)
        {
            _hostLogger = hostLogger;
            _digitalSignatureService = digitalSignatureService;
        }

        /// <summary>
        /// Each property copies its collection into a new immutable array, so callers get a
        /// snapshot that later loads don't change.
        /// </summary>
        public IReadOnlyCollection<Assembly> LoadedAssemblies => _loadedAssemblies.ToImmutableArray();
        public IReadOnlyCollection<IModuleAssembly> LoadedModuleAssemblies => _loadedModuleAssemblies.ToImmutableArray();
        /// <summary>
        /// Flattens the accepted modules of every loaded path into one collection.
        /// </summary>
        public IReadOnlyCollection<IModuleInfo> LoadedModuleInfos => _loadedModuleInfosByPath.SelectMany(a => a.Value.ModuleInfos).ToImmutableArray();

        /// <summary>
        /// Handles files one at a time, in the order given. A file that fails any step is logged
        /// and skipped, and the remaining files are still processed. Each enabled check runs before
        /// the file is loaded into the process, so a rejected file's code is never loaded.
        /// </summary>
        public void LoadModuleAssemblies(ILifetimeScope lifetimeScope, IEnumerable<IModuleAssemblySearchResults> searchResults, bool verifyDigitalSignature = true, bool verifySupportedOrganizationName = true, bool enableSignatureTimestampChecks = true, bool enableNetworkRevocationChecks = true, bool moduleAssemblyIsDownloadedFromInternet = false, IEnumerable<System.Security.Cryptography.X509Certificates.X509Certificate2> signingCertificatePublicKeys = null)
        {
            // ReSharper disable once RedundantExplicitNullableCreation
            signingCertificatePublicKeys = signingCertificatePublicKeys == null
                ? (ImmutableArray<System.Security.Cryptography.X509Certificates.X509Certificate2>?) null
                : signingCertificatePublicKeys.ToImmutableArray();

            foreach (var results in searchResults)
            {
                foreach (var modulePath in results.ModuleAssemblyPaths)
                {
                    // Only paths that finished loading are in the dictionary. A path rejected by
                    // an earlier check or a load failure is absent, so a later call tries it
                    // again.
                    if (_loadedModuleInfosByPath.ContainsKey(modulePath))
                    {
                        _hostLogger.Debug("Module assembly {Path} is already loaded", modulePath);
                        continue;
                    }

                    if (verifyDigitalSignature)
                    {
                        _hostLogger.Debug("Verifying digital signature for module assembly {Path}", modulePath);
                        var (result, hResult) = _digitalSignatureService.VerifyPeBinaryDigitalSignature(modulePath,
                            enableSignatureTimestampChecks, enableNetworkRevocationChecks,
                            moduleAssemblyIsDownloadedFromInternet);
                        if (result != VerifyPeBinaryDigitalSignatureResult.Success)
                        {
                            _hostLogger.Warning(
                                "Module assembly {Path} does not have a valid digital signature (result: {Result}; HRESULT: {HResult})",
                                modulePath, result, hResult.HasValue ? $"0x{hResult:X8}" : "unknown");
                            continue;
                        }

                        _hostLogger.Information("Module assembly {Path} has a valid digital signature", modulePath);
                    }
                    else
                    {
                        // With verification off, the file goes on to the next check, and only a
                        // warning records the skip.
                        _hostLogger.Warning("Digital signature verification skipped for module assembly {Path}",
                            modulePath);
                    }

                    if (verifySupportedOrganizationName)
                    {
                        _hostLogger.Debug("Verifying that module assembly {Path} is signed by a supported organization", modulePath);
                        if (_digitalSignatureService.VerifyPeBinaryIsSignedBySupportedOrganization(modulePath) !=
                            VerifyPeBinaryIsSignedBySupportedOrganizationResult.Success)
                        {
                            _hostLogger.Warning("Module assembly {Path} was not signed by a supported " +
                                                "organization", modulePath);
                            continue;
                        }

                        _hostLogger.Information(
                            "Module assembly {Path} was signed by a supported organization",
                            modulePath);
                    }
                    else
                    {
                        _hostLogger.Warning(
                            "Digital signature supported organization verification skipped for module assembly {Path}",
                            modulePath);
                    }

                    // This check has no flag of its own. It runs only when at least one
                    // certificate was passed; a null or empty list skips it with a warning.
                    if (signingCertificatePublicKeys != null && signingCertificatePublicKeys.Any())
                    {
                        var thumbprints =
                            signingCertificatePublicKeys.Select(a => a.Thumbprint).ToImmutableArray();

                        _hostLogger.Debug("Verifying that module assembly {Path} has a digital signature public " +
                                          "key matching one of the following thumbprints: {Thumbprints}",
                            modulePath, thumbprints);

                        // On success, the service also returns the thumbprint that matched, which
                        // is logged below.
                        var (result, thumbprint) =
                            _digitalSignatureService.VerifyPeBinaryPublicKey(modulePath,
                                signingCertificatePublicKeys);
                        if (result != VerifyPeBinaryPublicKeyResult.Success)
                        {
                            _hostLogger.Warning("Module assembly {Path} does not have a digital signature public " +
                                                "key matching matching one of the following thumbprints: " +
                                                "{Thumbprints}", modulePath, thumbprints);
                            continue;
                        }

                        _hostLogger.Information("Module assembly {Path} has a digital signature public key " +
                                                "matching thumbprint {Thumbprint}", modulePath, thumbprint);
                    }
                    else
                    {
                        _hostLogger.Warning(
                            "Digital signature public key verification skipped for module assembly {Path}",
                            modulePath);
                    }

                    ModuleAssemblyLoadContext moduleAssemblyLoadContext;
                    Assembly moduleAssembly;

                    try
                    {
                        _hostLogger.Information("Loading module assembly {Path}", modulePath);
                        // A fresh context per file resolves that module's dependencies from its
                        // own location. The context is stored with the path below, so it stays
                        // referenced for as long as the loader is.
                        moduleAssemblyLoadContext = new ModuleAssemblyLoadContext(modulePath);
                        // LoadFromAssemblyPath throws for a relative path or for a missing or
                        // invalid image. The catch turns each of these into a skipped file.
                        moduleAssembly = moduleAssemblyLoadContext.LoadFromAssemblyPath(modulePath);
                    }
                    catch (Exception ex)
                    {
                        _hostLogger.Error(ex, "Module assembly {Path} could not be loaded", modulePath);
                        continue;
                    }

                    // GET THE HONEYCOMB MODULE ASSEMBLY TYPE
                    HoneycombSdkModuleAssemblyAttribute honeycombModuleAssemblyAttribute;

                    try
                    {
                        // Returns null when the attribute is absent and throws
                        // AmbiguousMatchException when more than one is present. Other failures
                        // while reading attributes also throw, and the catch skips the file.
                        honeycombModuleAssemblyAttribute =
                            moduleAssembly.GetCustomAttribute<HoneycombSdkModuleAssemblyAttribute>();
                    }
                    catch (Exception ex)
                    {
                        _hostLogger.Error(ex, "Error while getting CustomAttributes from assembly {Path}",
                            modulePath);
                        continue;
                    }

                    if (honeycombModuleAssemblyAttribute == null)
                    {
                        _hostLogger.Error(
                            "Module assembly {Path} is not marked with the required {TypeName} attribute",
                            modulePath, typeof(HoneycombSdkModuleAssemblyAttribute).FullName);
                        continue;
                    }

                    // The named type must implement IModuleAssembly, be public and be concrete, so
                    // that it can be instantiated and cast below. Failing any one of the three
                    // rejects the file.
                    if (!honeycombModuleAssemblyAttribute.ModuleAssemblyType.IsAssignableTo<IModuleAssembly>() ||
                        !honeycombModuleAssemblyAttribute.ModuleAssemblyType.IsPublic ||
                        honeycombModuleAssemblyAttribute.ModuleAssemblyType.IsAbstract)
                    {
                        _hostLogger.Error(
                            "Module assembly {Path} references a type that does not implement {TypeName}, is not public, or is abstract",
                            modulePath, typeof(IModuleAssembly).FullName);
                        continue;
                    }

                    // ADD MODULE TO LIST AND INSTANTIATE IT
                    _hostLogger.Debug("Creating instance of module assembly type {TypeName}",
                        honeycombModuleAssemblyAttribute.ModuleAssemblyType.FullName);

                    IModuleAssembly moduleAssemblyInstance;

                    try
                    {
                        // The instance is created through lifetimeScope from the attribute's type.
                        // Any exception, for example one thrown by its constructor, skips the
                        // file.
                        moduleAssemblyInstance =
                            (IModuleAssembly) lifetimeScope.ResolveUnregistered(honeycombModuleAssemblyAttribute
                                .ModuleAssemblyType);
                    }
                    catch (Exception ex)
                    {
                        _hostLogger.Error(ex, "Failed to create instance of module assembly type {TypeName}",
                            honeycombModuleAssemblyAttribute.ModuleAssemblyType.FullName);
                        continue;
                    }

                    var moduleInfos = new HashSet<IModuleInfo>();

                    // IF A MODULE WITH THE SAME MODULE ID ALREADY EXISTS, SKIP IT
                    foreach (var moduleInfo in moduleAssemblyInstance.ModuleInfos)
                    {
                        var sdkIdentifier = moduleInfo.SdkIdentifier;

                        // Searches the modules of files already loaded plus those accepted earlier
                        // from this file, matching on SdkIdentifier.Id only, so the first module
                        // with a given ID wins. For example, if a loaded file has module ID X and
                        // this file lists X and then Y, this file's X is dropped with a warning
                        // and only Y is kept.
                        var existingMatchingModule = _loadedModuleInfosByPath.Values.SelectMany(a => a.ModuleInfos)
                            .Concat(moduleInfos).FirstOrDefault(a => a.SdkIdentifier.Id == sdkIdentifier.Id);

                        if (existingMatchingModule != null)
                        {
                            _hostLogger.Warning("Module {DuplicateSdkIdentifierDescription} " +
                                                "({DuplicateSdkIdentifierId}) will not be available because it has" +
                                                " the same SDK identifier ID as module " +
                                                "{ExistingSdkIdentifierDescription} " +
                                                "({ExistingSdkIdentifierId}).", sdkIdentifier.Description,
                                sdkIdentifier.Id.ToString("D"),
                                existingMatchingModule.SdkIdentifier.Description,
                                existingMatchingModule.SdkIdentifier.Id.ToString("D"));
                        }
                        else
                        {
                            _hostLogger.Information("Module {@SdkIdentifier} is available", sdkIdentifier);
                            moduleInfos.Add(moduleInfo);
                        }
                    }

                    _hostLogger.Debug("Loaded module assembly {Path}", modulePath);
                    _loadedAssemblies.Add(moduleAssembly);
                    _loadedModuleAssemblies.Add(moduleAssemblyInstance);
                    // Add would throw on an existing key, but the path was checked at the top of
                    // this iteration. The file is recorded even when every module it lists was
                    // dropped as a duplicate, so later calls still skip its path.
                    _loadedModuleInfosByPath.Add(modulePath, (moduleAssemblyLoadContext, moduleInfos));
                }
            }
        }
    }
}
