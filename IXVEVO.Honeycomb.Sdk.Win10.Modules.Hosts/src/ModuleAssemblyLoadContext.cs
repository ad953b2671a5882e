/*
 * Gives a module assembly its own load context, which resolves the module's managed and native
 * dependencies from the dependency manifest that sits beside the module's path.
 */
using System;
using System.Reflection;
using System.Runtime.Loader;
using JetBrains.Annotations;

namespace IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts
{
    [PublicAPI]
    public class ModuleAssemblyLoadContext : AssemblyLoadContext
    {
        private readonly AssemblyDependencyResolver _resolver;

        public ModuleAssemblyLoadContext(string path)
        {
            _resolver = new AssemblyDependencyResolver(path);
        }

        protected override Assembly Load(AssemblyName assemblyName)
        {
            var path = _resolver.ResolveAssemblyToPath(assemblyName);
            // Returning null passes resolution to the default context, so an assembly that the
            // module's manifest doesn't list comes from the host instead.
            if (path == null) return null;
            return LoadFromAssemblyPath(path);
        }

        protected override IntPtr LoadUnmanagedDll(string unmanagedDllName)
        {
            var path = _resolver.ResolveUnmanagedDllToPath(unmanagedDllName);
            // IntPtr.Zero lets the runtime fall back to its default native library probing.
            if (path == null) return IntPtr.Zero;
            return LoadUnmanagedDllFromPath(path);
        }
    }
}
