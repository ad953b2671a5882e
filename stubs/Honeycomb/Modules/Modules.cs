// Stand-in for the vendor SDK's module contracts (IXVEVO.Honeycomb.Sdk.Win10.Modules): a module assembly names its
// IModuleAssembly type in an assembly attribute; that type lists the modules, each registering its components.
using System;
using System.Collections.Generic;
using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;

namespace IXVEVO.Honeycomb.Sdk.Win10.Modules
{
    /// <summary>
    /// A loaded module.
    /// </summary>
    public interface IModule
    {
        /// <summary>
        /// The module's identity.
        /// </summary>
        SdkIdentifier SdkIdentifier { get; }

        /// <summary>
        /// Starts the module.
        /// </summary>
        void Load();

        /// <summary>
        /// Stops the module.
        /// </summary>
        void Unload();
    }

    /// <summary>
    /// Describes a module that a module assembly offers.
    /// </summary>
    public interface IModuleInfo
    {
        /// <summary>
        /// The module's identity.
        /// </summary>
        SdkIdentifier SdkIdentifier { get; }

        /// <summary>
        /// The module's version.
        /// </summary>
        Version Version { get; }

        /// <summary>
        /// The module's type, resolved from the module assembly's lifetime scope.
        /// </summary>
        Type ModuleType { get; }

        /// <summary>
        /// Registers the module and what it needs.
        /// </summary>
        void RegisterComponents(ContainerBuilder containerBuilder);
    }

    /// <summary>
    /// The entry type of a module assembly.
    /// </summary>
    public interface IModuleAssembly
    {
        /// <summary>
        /// The modules the assembly offers.
        /// </summary>
        IReadOnlyCollection<IModuleInfo> ModuleInfos { get; }
    }

    /// <summary>
    /// Creates modules.
    /// </summary>
    public interface IModuleFactory
    {
        /// <summary>
        /// Creates the module that <paramref name="moduleInfo"/> describes.
        /// </summary>
        IModule CreateModule(IModuleInfo moduleInfo);
    }

    /// <summary>
    /// Marks a module assembly and names its <see cref="IModuleAssembly"/> type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class HoneycombSdkModuleAssemblyAttribute : Attribute
    {
        /// <summary>
        /// Marks the assembly with its module assembly type.
        /// </summary>
        public HoneycombSdkModuleAssemblyAttribute(Type moduleAssemblyType)
        {
            ModuleAssemblyType = moduleAssemblyType;
        }

        /// <summary>
        /// The type that implements <see cref="IModuleAssembly"/>.
        /// </summary>
        public Type ModuleAssemblyType { get; }
    }

    /// <summary>
    /// Lifetime scope helpers for module hosts.
    /// </summary>
    public static class LifetimeScopeExtensions
    {
        /// <summary>
        /// Creates an instance of a type that is not registered, its constructor arguments resolved from the scope.
        /// </summary>
        public static object ResolveUnregistered(this ILifetimeScope lifetimeScope, Type type)
        {
            using var scope = lifetimeScope.BeginLifetimeScope(builder => builder.RegisterType(type).ExternallyOwned());
            return scope.Resolve(type);
        }
    }
}
