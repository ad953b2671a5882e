/*
 * Reads a registry key under HKEY_LOCAL_MACHINE whose values map a module name to a directory. For
 * each directory that exists, it yields the matching assembly files found there and in all
 * subdirectories. Results are produced lazily, one per registry value, and the key stays open
 * until enumeration ends.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts;
using Microsoft.Win32;
using static System.StringComparison;

namespace IXVEVO.SecurityDashboard.Host.Services
{
	/// <summary>
	/// Locates Control Module assemblies that are located based upon the Installed Paths registry entries.
	/// </summary>
	public sealed class CustomModuleAssemblyLocator : ICustomModuleAssemblyLocator
	{
		public CustomModuleAssemblyLocator(IHostLogger hostLogger)
		{
			_hostLogger = hostLogger;
		}

		/// <summary>
		/// As an iterator, nothing here runs until the caller starts enumerating. A failure to open
		/// the key is logged and treated like a missing key, so nothing is yielded.
		/// </summary>
		public IEnumerable<IModuleAssemblySearchResults> FindModuleAssemblyPaths()
		{
			RegistryKey? registryKey;
			try
			{
				registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(CustomModulePathKey);
			}
			catch (Exception exception)
			{
				_hostLogger.Error(
					exception,
					"Unable to open Registry Sub Key: {Path}",
					CustomModulePathKey);
				registryKey = null;
			}

			try
			{
				// OpenSubKey returns null when the key is absent, which also falls through to an
				// empty list.
				var moduleNames = registryKey?.GetValueNames() ?? Array.Empty<string>();
				_hostLogger.Verbose("Found {Count} Custom Module Paths", moduleNames.Length);

				foreach (var moduleName in moduleNames)
				{
					_hostLogger.Information("Entry Found for Module Name: {ModuleName}", moduleName);

					// A value that is missing comes back as the empty-string default.
					// Directory.Exists rejects the empty path, so that entry is logged and
					// skipped.
					var directoryPath = registryKey!.GetValue(moduleName, string.Empty).ToString() ??
										string.Empty;
					if (!Directory.Exists(directoryPath))
					{
						_hostLogger.Error(
							"Path: {Path} provided by Module Name: {ModuleName} does not exist!",
							directoryPath,
							moduleName);
						continue;
					}

					// Exceptions from the file search, such as an unreadable subfolder, are not
					// caught and end the enumeration. The finally block still disposes the key.
					var moduleAssemblyPaths = Directory
											 .GetFiles(directoryPath, ModuleSearchPattern, SearchOption.AllDirectories)
											 .ToImmutableArray();
					// Checked first so the per-file loop is skipped when verbose logging is off.
					if (_hostLogger.IsEnabled(Serilog.Events.LogEventLevel.Verbose))
					{
						foreach (var moduleAssemblyPath in moduleAssemblyPaths)
						{
							_hostLogger.Verbose(
								"Found module assembly at {Path}",
								moduleAssemblyPath);
						}
					}

					yield return new ModuleAssemblySearchResults(
						directoryPath,
						ModuleSearchPattern,
						moduleAssemblyPaths.Distinct());
				}
			}
			finally
			{
				// Runs when the loop ends, on an exception, or when a caller stops early and
				// disposes the enumerator.
				registryKey?.Dispose();
			}
		}

		private class ModuleAssemblySearchResults : IModuleAssemblySearchResults
		{
			public ModuleAssemblySearchResults(
				string moduleAssemblyRootSearchDirectory,
				string searchPattern,
				IEnumerable<string> moduleAssemblyPaths)
			{
				ModuleAssemblyRootSearchDirectory = moduleAssemblyRootSearchDirectory;
				SearchPattern = searchPattern;
				// Duplicates are found with ordinal, case-sensitive string equality. Storing an
				// immutable array keeps callers from changing the list.
				ModuleAssemblyPaths = moduleAssemblyPaths.Distinct().ToImmutableArray();
			}

			public string ModuleAssemblyRootSearchDirectory { get; }

			public string SearchPattern { get; }

			public IReadOnlyCollection<string> ModuleAssemblyPaths { get; }
		}

		private const string ModuleSearchPattern = "*.honeycomb.dll";
		private const string CustomModulePathKey = "SOFTWARE\\HP\\HP Client Security Manager\\Modules";

		private readonly IHostLogger _hostLogger;
	}
}
