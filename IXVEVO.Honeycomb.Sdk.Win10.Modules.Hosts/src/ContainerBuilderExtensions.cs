/*
 * Adds the module loader and the module locator to an Autofac container, each registered as one
 * shared instance behind its interface.
 */
using Autofac;
using JetBrains.Annotations;

namespace IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts
{
    [PublicAPI]
    public static class ContainerBuilderExtensions
    {
        public static ContainerBuilder RegisterModuleManagementComponents(this ContainerBuilder containerBuilder)
        {
            containerBuilder.RegisterType<ModuleAssemblyLoader>()
                .As<IModuleAssemblyLoader>()
                .SingleInstance();
            containerBuilder.RegisterType<ModuleAssemblyLocator>()
                .As<IModuleAssemblyLocator>()
                .SingleInstance();

            // Returns the same builder so that registration calls can be chained.
            return containerBuilder;
        }
    }
}
