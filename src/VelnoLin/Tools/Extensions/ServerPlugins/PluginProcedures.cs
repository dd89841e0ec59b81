#nullable enable

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;
using Mono.Cecil;

namespace VelnoLin.Tools.Extensions.ServerPlugins
{
	internal static class PluginProcedures
	{
		/// <summary>
		///     Gets a collection of plugin directories that follow a standard naming convention.
		/// </summary>
		/// <param name="moduleBasePath"></param>
		/// <returns></returns>
		[Pure]
		public static IEnumerable<DirectoryInfo> GetPluginDirectories(string moduleBasePath) => Directory
			.EnumerateDirectories(moduleBasePath)
			.Where(path => Directory.GetFiles(path, "S4_RawDataEraser_*").Any())
			.Select(path => new DirectoryInfo(path));

		/// <summary>
		///     Reads the metadata of all assemblies in the module directory, finds the classes implementing any of the plugin interfaces and loads their types.
		/// </summary>
		/// <returns></returns>
		public static LoadPluginResult LoadPluginTypes(string moduleDirectory, Type[] pluginInterfaces)
		{
			List<LoadPluginResultItem> loadFailures = new();
			List<AssemblyDefinition> loadedAssemblies = new();

			// Only .dll files directly in the module directory are read, not those in subfolders.
			foreach (string assemblyFile in Directory.EnumerateFiles(moduleDirectory, "*.dll"))
			{
				try
				{
					// Immediate mode reads all metadata up front, so the type scan below needs no
					// further reads from the file.
					loadedAssemblies.Add(AssemblyDefinition.ReadAssembly(assemblyFile,
						new ReaderParameters {ReadingMode = ReadingMode.Immediate}));
				}
				catch (Exception e)
				{
					// A file that is not a readable assembly is recorded and skipped; the other
					// files are still scanned.
					loadFailures.Add(new LoadPluginResultItem(assemblyFile, e));
				}
			}

			// Only top-level types of each main module are examined; nested types and types in
			// other modules are never considered.
			var definedModules = loadedAssemblies.SelectMany(assemblyDefinition => assemblyDefinition.MainModule.Types);

			var pluginClasses = definedModules.Where(typeDefinition => IsPluginType(typeDefinition, pluginInterfaces)).ToArray();

			// Distinct ensures a file holding several plugin classes is loaded once.
			var pluginSources = pluginClasses.Select(typeDefinition => typeDefinition.Module.FullyQualifiedName).Distinct();

			var loadResultItems = new List<LoadPluginResultItem>();

			var loadedTypes = new List<Type>();

			foreach (var pluginSource in pluginSources)
				try
				{
					var assembly = Assembly.LoadFrom(pluginSource);
					var exports = assembly.GetExportedTypes();

					// Exported types are matched to the scanned classes by full name only,
					// regardless of which assembly declared them.
					var matchingTypes = exports.Where(type => pluginClasses.Select(x => x.FullName).Contains(type.FullName));

					loadedTypes.AddRange(matchingTypes);
				}
				catch (Exception e)
				{
					// If loading or exporting fails, none of that file's plugin types are
					// returned.
					loadFailures.Add(new LoadPluginResultItem(pluginSource, e));
				}

			return new LoadPluginResult(loadedTypes, loadFailures, loadResultItems);
		}

		public static IReadOnlyCollection<DirectoryInfo> CachedAt(this IEnumerable<DirectoryInfo> newSourceDirectories,
			string destinationPath)
		{
			List<DirectoryInfo> cachedDirectories = new();

			foreach (DirectoryInfo sourceDirectory in newSourceDirectories)
			{
				// Each cached copy keeps its source folder's name under the destination path.
				string destinationDirectory = Path.Combine(destinationPath, sourceDirectory.Name);
				DirectoryCopy(sourceDirectory.FullName, destinationDirectory);
				cachedDirectories.Add(new DirectoryInfo(destinationDirectory));
			}

			return cachedDirectories;
		}

		static void DirectoryCopy(object sourceDirName, object destDirName)
		{
			DirectoryInfo dir = new((string) sourceDirName);

			// A missing source throws before any destination folder is created.
			if (!dir.Exists) throw new DirectoryNotFoundException((string) sourceDirName);

			// If the destination directory doesn't exist, create it.
			if (!Directory.Exists((string) destDirName)) Directory.CreateDirectory((string) destDirName);

			// Get the files in the directory and copy them to the new location.
			FileInfo[] files = dir.GetFiles();
			for (int i = 0; i < files.Length; i++)
			{
				FileInfo file = files[i];
				// ReSharper disable once AssignNullToNotNullAttribute
				file.CopyTo(Path.Combine((string) destDirName, file.Name), false);
			}

			// Copy the subdirectories and their contents to the new location.
			DirectoryInfo[] dirs = dir.GetDirectories();
			for (int i = 0; i < dirs.Length; i++)
			{
				DirectoryInfo subdir = dirs[i];
				DirectoryCopy(subdir.FullName, Path.Combine((string) destDirName, subdir.Name));
			}
		}

		/// <summary>
		///     Returns true if the provided class type implements any of our plugin interfaces.
		/// </summary>
		/// <param name="examinedType"></param>
		/// <param name="pluginInterfaces"></param>
		/// <returns></returns>
		static bool IsPluginType(
			object examinedType, IEnumerable<Type> pluginInterfaces)
		{
			return pluginInterfaces.Any(interfaceToImplement =>
				Implements((TypeDefinition) examinedType, interfaceToImplement));
		}

		/// <summary>
		///     Returns true if the provided class directly implements the provided interface.
		/// </summary>
		/// <param name="examinedType"></param>
		/// <param name="interfaceToImplement"></param>
		/// <returns></returns>
		private static bool Implements(
			object examinedType, Type interfaceToImplement)
		{
			// Only interfaces listed on this type itself count, so implementing one through a base
			// class does not match. Matching is by full name alone, so a same-named interface from
			// another assembly also matches.
			return ((TypeDefinition) examinedType).Interfaces.Any(typeReference =>
				typeReference.FullName == interfaceToImplement.FullName);
		}
	}
}
