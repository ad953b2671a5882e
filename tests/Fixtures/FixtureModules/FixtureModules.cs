/*
 * Supplies a test fixture's module assembly to the Honeycomb SDK: the assembly attribute names
 * FixtureModuleAssembly, whose ModuleInfos hold one info per module. Each info pairs a module type
 * with its identifier and registers that type in an Autofac container as a single instance.
 * ElevatedModule exposes one API id and answers every call by echoing the message. PlainModule
 * does nothing on load or unload.
 */
using System;
using System.Collections.Generic;
using Autofac;
using Fixture;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Modules;
using IXVEVO.SecurityDashboard.Sdk.Modules;

[assembly: HoneycombSdkModuleAssembly(typeof(FixtureModuleAssembly))]

namespace Fixture
{
    /// <summary>
    /// The fixture's module assembly: an elevated module offering an API, and a plain module.
    /// </summary>
    public sealed class FixtureModuleAssembly : IModuleAssembly
    {
        /// <summary>
        /// Two entries, in this order. Each is given the module's own static Identifier, so an info
        /// and its module report the same identifier.
        /// </summary>
        public IReadOnlyCollection<IModuleInfo> ModuleInfos { get; } = new IModuleInfo[]
        {
            new FixtureModuleInfo<ElevatedModule>(ElevatedModule.Identifier),
            new FixtureModuleInfo<PlainModule>(PlainModule.Identifier),
        };
    }

    public sealed class FixtureModuleInfo<TModule> : IModuleInfo where TModule : IModule
    {
        public FixtureModuleInfo(SdkIdentifier sdkIdentifier) => SdkIdentifier = sdkIdentifier;

        public SdkIdentifier SdkIdentifier { get; }

        public Version Version { get; } = new Version(1, 0);

        public Type ModuleType => typeof(TModule);

        /// <summary>
        /// SingleInstance makes the container return the same module object on every resolve, so
        /// IsLoaded and the settable status properties are shared by everything that resolves it.
        /// </summary>
        public void RegisterComponents(ContainerBuilder containerBuilder) => containerBuilder.RegisterType<TModule>().SingleInstance();
    }

    /// <summary>
    /// The elevated module's interface: the elevated program loads only modules whose interface carries the attribute.
    /// </summary>
    [ModuleRequiresElevation]
    public interface IElevatedFixtureModule : IModule
    {
    }

    public sealed class ElevatedModule : IElevatedFixtureModule, IModuleApi, IStateModule, IStatusModule, ILoggingModule, IHavePreferredDisplayRank
    {
        public static readonly SdkIdentifier Identifier = new(new Guid("6D1C7E0B-3F55-4B7A-9E0D-2B8C4A1F9E31"), "Elevated fixture module");
        public static readonly Guid EchoApiId = new("0F3B2A71-5C44-4E2B-8D6A-9A1E7C3D5B20");

        public SdkIdentifier SdkIdentifier => Identifier;
        public bool IsLoaded { get; private set; }
        public IReadOnlyCollection<Guid> ApiIds { get; } = new[] { EchoApiId };
        public ModuleState State { get; set; }
        public ApplicationHealth ModuleHealth { get; set; }
        public string Status { get; set; }
        public string Message { get; set; }
        public string HelpInfo { get; set; }
        public bool ShowColorBar { get; set; }
        public uint PreferredDisplayRank => 1;

        public void Load() => IsLoaded = true;
        public void Unload() => IsLoaded = false;
        /// <summary>
        /// apiId is not checked against ApiIds, so any id gets the echo: for example, the message
        /// "hi" returns "echo: hi".
        /// </summary>
        public string Invoke(Guid apiId, string message) => $"echo: {message}";
    }

    public sealed class PlainModule : IModule
    {
        public static readonly SdkIdentifier Identifier = new(new Guid("A4E5F3C2-1B0D-4C9E-8F7A-6B5D4C3B2A19"), "Plain fixture module");

        public SdkIdentifier SdkIdentifier => Identifier;
        public void Load() { }
        public void Unload() { }
    }
}
