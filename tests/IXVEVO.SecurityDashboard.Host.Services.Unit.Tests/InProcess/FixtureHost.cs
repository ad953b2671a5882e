/*
 * Builds a host container, loads the module assemblies found in the folder of the fixture module,
 * gives each loaded assembly its own lifetime scope holding what its module infos register, and
 * then loads the modules. Record lets a test gather published messages of chosen types into one
 * list. In WithModules the order matters: assemblies are loaded first, then each one's scope is
 * registered with the module factory, and the modules are loaded only after every scope is in
 * place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts;
using IXVEVO.SecurityDashboard.ElevatedProcess;
using IXVEVO.SecurityDashboard.Host.Services.Unit.Tests.Support;

namespace IXVEVO.SecurityDashboard.Host.Services.Unit.Tests.InProcess;

// The host's container with the fixture modules loaded as a host loads them, and a recorder of published messages.
internal static class FixtureHost
{
    /// <summary>
    /// The tests expect Elevated to start Active and to take state, health and logging updates,
    /// while those updates for Plain publish nothing.
    /// </summary>
    public static readonly SdkIdentifier Elevated = new(new Guid("6D1C7E0B-3F55-4B7A-9E0D-2B8C4A1F9E31"), "elevated");
    public static readonly SdkIdentifier Plain = new(new Guid("A4E5F3C2-1B0D-4C9E-8F7A-6B5D4C3B2A19"), "plain");

    public static IContainer WithModules()
    {
        var container = HostContainer.Build();
        var loader = container.Resolve<IModuleAssemblyLoader>();
        var folder = new ModuleAssemblySearchParameters(ModuleAssemblyRootSearchDirectory.AssemblyLocation, Path.GetDirectoryName(StandIn.FixtureModule));
        loader.LoadModuleAssemblies(container, container.Resolve<IModuleAssemblyLocator>().FindModuleAssemblyPaths(new[] { folder }));
        // The resolved module factory is cast to IModuleAssemblyLifetimeScope, so the factory
        // registered in HostContainer must implement that interface or this line throws
        // InvalidCastException.
        var scopes = (IModuleAssemblyLifetimeScope)container.Resolve<Honeycomb.Sdk.Win10.Modules.IModuleFactory>();
        foreach (var assembly in loader.LoadedModuleAssemblies)
        {
            // Each assembly gets a child scope of the container into which all its module infos
            // register their components, and the factory is given that scope; it is not disposed
            // here.
            scopes.Register(assembly, container.BeginLifetimeScope(b =>
            {
                foreach (var info in assembly.ModuleInfos)
                {
                    info.RegisterComponents(b);
                }
            }));
        }

        container.Resolve<IModuleLoader>().LoadModules(loader.LoadedModuleInfos);
        return container;
    }

    /// <summary>
    /// The same list's Add is subscribed once per type id, so messages of every given type land in
    /// one list in delivery order, and anything published before this call is absent.
    /// </summary>
    public static List<IMessage> Record(IComponentContext container, params Guid[] typeIds)
    {
        var messages = new List<IMessage>();
        foreach (var typeId in typeIds)
        {
            container.Resolve<IMessageQueue>().Subscribe(typeId, messages.Add);
        }

        return messages;
    }
}
