/*
 * Resolves assemblies the runtime could not bind by searching registered .dll files and applying
 * binding redirects read from the entry executable's .config file. A single instance is created
 * lazily under a lock. Its constructor parses the redirects, probes an optional directory and only
 * then subscribes to AppDomain.AssemblyResolve. When that event fires, OnAssemblyResolve checks a
 * cache keyed by the requested name, then searches the soup list and then the registrar list
 * through TryFindAssembly, loading the first match with Assembly.LoadFrom. AddAssembly checks
 * every addition for duplicates across both lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Tools.Extensions.Runtime
{
	public class ExternalAssemblyResolver : IProbingRegistrar
	{
		/// <summary>
		/// Calls Access with no path, so if Instance is the first entry point, the resolver is
		/// built without probing any directory.
		/// </summary>
		public static ExternalAssemblyResolver Instance
		{
			get
			{
				Access();

				return _instance;
			}
		}

        /// <summary>
        /// Important: This must be a valid path for the program to start.
        /// </summary>
        /// <param name="soupProbingPath"></param>
		public static void Access(string soupProbingPath = null)
		{
			// The lock makes concurrent first calls create one resolver and subscribe the handler
			// once; a soupProbingPath passed after the instance exists is ignored.
			lock(SingletonFactoryLock)
				// ReSharper disable once InvertIf
				if (_instance == null)
				{
					_instance = new ExternalAssemblyResolver(soupProbingPath);
				}
		}

        #region - Cached State -

        #region - Static Initializer -
        private static readonly object SingletonFactoryLock;
        private static ExternalAssemblyResolver _instance;
        /// <summary>
        /// Keyed by the exact requested text from ResolveEventArgs.Name, so requests for one
        /// assembly written differently get separate entries.
        /// </summary>
        private readonly Dictionary<string, Assembly> _assemblyCache;
        private readonly List<BindingRedirect> _bindingRedirects;
        private readonly ILogger _logger;
        /// <summary>
        /// Filled by AddProbingAssembly and AddProbingPath, including the path given to the
        /// constructor; searched after the soup list.
        /// </summary>
        private readonly List<ProbedAssembly> _probingRegistrarAssemblies;
        /// <summary>
        /// Searched first in OnAssemblyResolve and included in every duplicate check in
        /// AddAssembly.
        /// </summary>
        private readonly List<ProbedAssembly> _soupAssemblies;
        private readonly List<ProbedAssembly> _loadFromContextAssemblies;

        static ExternalAssemblyResolver()
		{
			SingletonFactoryLock = new object();
		}
		#endregion

		#region - Instance Initializer -
		/// <summary>
		/// Important! This needs to have access to the application entry assembly in the base directory.
		/// </summary>
		private ExternalAssemblyResolver(string soupProbingPath)
		{
		    _probingRegistrarAssemblies = new List<ProbedAssembly>();
			_loadFromContextAssemblies = new List<ProbedAssembly>();
			_soupAssemblies = new List<ProbedAssembly>();
			_assemblyCache = new Dictionary<string, Assembly>();
			_bindingRedirects = new List<BindingRedirect>();

			// GetExecutingAssembly returns the assembly holding this class, so its directory, not
			// the executable's, is where the config search starts.
			var entryAssembly = Assembly.GetExecutingAssembly();

			_logger = LoggerService.GetInstance().GetLogger(GetType());

			// The executing, and thus the executable are different in the case where PRISM is installed as a service on the machine.
			var executingPath = Path.GetDirectoryName(entryAssembly.Location);

			// The config name follows the entry executable's file name, e.g. App.exe gives
			// App.exe.config.
			var executableFileName = Path.GetFileName(Assembly.GetEntryAssembly().Location);

			// The "executingPath" above includes a many levels deeper directory when testing due to the testing tool. When the config is not beside this library, this subtracts { .../DLL Path/bin/Debug/ } to get into the base runtime library.
			if (!File.Exists(executingPath + Path.DirectorySeparatorChar + executableFileName + ".config"))
				executingPath = Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(executingPath)));
			
			// If no config sat beside this library, executingPath was moved three levels up, e.g.
			// C:\Root\Lib\bin\Debug became C:\Root, and that path is used without checking again.
			var configFile = executingPath + Path.DirectorySeparatorChar + executableFileName + ".config";

			// Enumerate/Add Config files.
			ParseBindingRedirects(configFile);

			// Enumerate/Add Assemblies
            if(!string.IsNullOrEmpty(soupProbingPath))
                AddProbingPath(soupProbingPath);

            // Subscribing last means resolution requests reach this instance only after the
            // redirects and the initial probe are in place.
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
		}
		#endregion
		#endregion

		#region - Public API -
		public void AddProbingAssembly(string fullFileName)
        {
            var fileName = fullFileName;
			// Skips a path already registered (exact, case-sensitive string compare) and files
			// ProbedAssembly reports invalid; unlike ProbeDirectory, no processor-architecture
			// filter is applied here.
			if (_probingRegistrarAssemblies.Any(probedAssembly => probedAssembly.FileName == fileName))
				return;

			var assembly = new ProbedAssembly(fileName);
			if (!assembly.IsValidAssembly)
				return;

			// An identity already present in either list is logged and dropped rather than thrown.
			AddAssembly(_probingRegistrarAssemblies, assembly, throwOnDuplicate: false);
		}

		public void AddProbingPath(string path)
		{
			// The first file found for an identity wins; later duplicates only produce a warning.
			foreach (var probedAssembly in ProbeDirectory(path))
			{
				AddAssembly(_probingRegistrarAssemblies, probedAssembly, throwOnDuplicate: false);
			}
		}

		/// <summary>
		/// Important! This method MUST work before the default AppDomain.CurrentDomain.AssemblyResolve handler fails.
		/// This means we must know the complete path for .dll files so they can be loaded from memory.
		/// </summary>
		public Assembly OnAssemblyResolve(object s, ResolveEventArgs e)
		{
			// If the assembly has been resolved, return the cached one.
			if (_assemblyCache.TryGetValue(e.Name, out var assembly))
			{
				return assembly;
			}

			// The soup list takes precedence, so a match there hides one with the same identity in
			// the registrar list.
			var foundAssembly = TryFindAssembly(_soupAssemblies, e, path => Assembly.LoadFrom(path), _bindingRedirects);
			if (foundAssembly != null)
			{
				_assemblyCache[e.Name] = foundAssembly;
				return foundAssembly;
			}

			foundAssembly = TryFindAssembly(_probingRegistrarAssemblies, e, path => Assembly.LoadFrom(path), _bindingRedirects);
			if (foundAssembly != null)
			{
				_assemblyCache[e.Name] = foundAssembly;
				return foundAssembly;
			}

			// Null tells the runtime this handler could not resolve the name; misses are not
			// cached, so the next request for that name searches again.
			return null;
		}
		#endregion

		#region - Private API -

		private static BindingRedirect GetBindingRedirect(IList<BindingRedirect> bindingRedirects, object assemblyName)
		{
			var assemblyNameObj = (AssemblyName)assemblyName;
			// Matches on simple name only, case-sensitively, taking the first redirect in config
			// order; the request's token and culture are not compared.
			return bindingRedirects.FirstOrDefault(redirect => redirect.AssemblyName == assemblyNameObj.Name);
		}

		private static bool MeetsProcessorArchitecture(object assembly)
		{
			// Splits on backslashes only, so a segment exactly equal to "x86" or "x64" excludes
			// the file: "c:\libs\x86\a.dll" is dropped in a 64-bit process, but
			// "c:\libs\x86_old\a.dll" is kept.
			var path = ((ProbedAssembly)assembly).FileName.ToLowerInvariant().Split(new[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);
			return Environment.Is64BitProcess ? !path.Contains("x86") : !path.Contains("x64");
		}

		private static IEnumerable<ProbedAssembly> ProbeDirectory(object soupPath)
		{
			// Searches all subdirectories, and ToList probes every file once, at call time; an
			// unreadable directory makes EnumerateFiles throw to the caller.
			return Directory.EnumerateFiles((string)soupPath, "*.dll", SearchOption.AllDirectories)
							.Select(fileName => new ProbedAssembly(fileName))
							.Where(probedAssembly => probedAssembly.IsValidAssembly)
							.Where(MeetsProcessorArchitecture).ToList();
		}
		
		private static Assembly TryFindAssembly(IEnumerable<ProbedAssembly> assemblies, object e, Func<string, Assembly> loadAssembly, IList<BindingRedirect> bindingRedirects)
		{
			var assemblyName = new AssemblyName(((ResolveEventArgs)e).Name);
			var bindingRedirect = GetBindingRedirect(bindingRedirects, assemblyName);

			// Several probed files may match, such as two versions of a signed assembly requested
			// by simple name; the first one probed is used.
			var assembly = assemblies.FirstOrDefault(a =>
			{
				// A request without a version, such as "Foo", matches any probed file with that
				// simple name.
				if (assemblyName.Version == null)
				{
					return a.AssemblyName.Name == assemblyName.Name;
				}

				if (bindingRedirect != null &&
					assemblyName.Version >= bindingRedirect.FromVersion &&
					assemblyName.Version <= bindingRedirect.ToVersion)
				{
					if (a.AssemblyName.Name != bindingRedirect.AssemblyName)
					{
						return false;
					}

					if (a.AssemblyName.Version != bindingRedirect.TargetVersion)
					{
						return false;
					}

					return a.AssemblyName.CultureName == bindingRedirect.CultureName;
				}

				// Without an applicable redirect, the full display name must match, including
				// version, culture and public key token.
				return a.AssemblyName.FullName == assemblyName.FullName;
			});

			if (assembly != null)
			{
				// Exceptions from loading the chosen file reach the caller.
				return loadAssembly.Invoke(assembly.FileName);
			}

			return null;
		}

		private void AddAssembly(ICollection<ProbedAssembly> assemblies, ProbedAssembly assembly, bool throwOnDuplicate)
		{
			// Duplicates are sought in both lists, whichever list receives the assembly.
			var regAndSoupAssemblies = _probingRegistrarAssemblies.Concat(_soupAssemblies);
			var publicKeyToken = assembly.AssemblyName.GetPublicKeyToken();
			// Unsigned assemblies are compared by simple name among unsigned entries only; signed
			// ones by full name, so two versions of a signed assembly can both be kept.
			var dupeAssembly = publicKeyToken.IsNullOrEmpty()
				? regAndSoupAssemblies.Where(probedAssembly => probedAssembly.AssemblyName.GetPublicKeyToken().IsNullOrEmpty())
					.SingleOrDefault(probedAssembly => probedAssembly.AssemblyName.Name == assembly.AssemblyName.Name)
				: regAndSoupAssemblies.SingleOrDefault(probedAssembly => probedAssembly.AssemblyName.FullName == assembly.AssemblyName.FullName);

            if (dupeAssembly != null)
			{
				var msg = $"Probing detected duplicate assemblies: Assembly1: '{dupeAssembly.FileName}' - Assembly2: '{assembly.FileName}'";
                _logger.Warn(msg);
                if (throwOnDuplicate)
				{
					throw new Exception(msg);
				}

				return;
			}
			assemblies.Add(assembly);
		}

		private void ParseBindingRedirects(string configFile)
		{
			XmlDocument doc;
			try
			{
				doc = new XmlDocument();
				// Without a resolver, external DTDs and entities referenced by the config are not
				// fetched.
				doc.XmlResolver = null;
				doc.Load(configFile);
			}
			catch (FileNotFoundException)
			{
				// Only a missing file is tolerated; malformed XML or a missing directory throws
				// out of the constructor.
				doc = null;
			}

			if (doc == null)
			{
				return;
			}

			var ns = doc.NameTable;
			var nsmgr = new XmlNamespaceManager(ns);
			// The prefix binds the assembly-binding namespace; without it the XPath below would
			// find no elements in that namespace.
			nsmgr.AddNamespace("bindings", "urn:schemas-microsoft-com:asm.v1");
			var root = doc.DocumentElement;
			var dependentAssemblies = root.SelectNodes("/configuration/runtime/bindings:assemblyBinding/bindings:dependentAssembly", nsmgr);

			foreach (XmlNode d in dependentAssemblies)
			{
				var assemblyIdentityNode = d.SelectSingleNode("bindings:assemblyIdentity", nsmgr);
				if (assemblyIdentityNode == null)
				{
					// Each dependentAssembly must carry an identity with name and publicKeyToken
					// and a bindingRedirect with both versions; any gap throws and aborts
					// construction.
					throw new InvalidOperationException("The assemblyIdentity node is missing in the dependentAssembly tag.");
				}

				var nameAttribute = assemblyIdentityNode.SelectSingleNode("@name");
				if (nameAttribute == null)
				{
					throw new InvalidOperationException("The name attribute is missing in the assemblyIdentity node.");
				}

				var publicKeyAttribute = assemblyIdentityNode.SelectSingleNode("@publicKeyToken");
				if (publicKeyAttribute == null)
				{
					throw new InvalidOperationException("The publicKeyToken attribute is missing in the assemblyIdentity node.");
				}

				// An absent culture becomes an empty string, the value the matcher compares
				// against a probed assembly's CultureName.
				string cultureName = string.Empty;
				var cultureAttribute = assemblyIdentityNode.SelectSingleNode("@culture");
				if (cultureAttribute != null)
				{
					cultureName = cultureAttribute.Value;
				}

				var bindingRedirectNode = d.SelectSingleNode("bindings:bindingRedirect", nsmgr);
				if (bindingRedirectNode == null)
				{
					throw new InvalidOperationException("The bindingRedirect node is missing in the dependentAssembly tag.");
				}

				var newVersion = bindingRedirectNode.SelectSingleNode("@newVersion");
				if (newVersion == null)
				{
					throw new InvalidOperationException("The newVersion Attribute is missing for the bindingRedirectNode");
				}

				var oldVersion = bindingRedirectNode.SelectSingleNode("@oldVersion");
				if (oldVersion == null)
				{
					throw new InvalidOperationException("The oldVersion Attribute is missing for the bindingRedirectNode");
				}

				Version fromVersion = null;
				Version toVersion = null;

				var items = oldVersion.Value.Split(new[] { '-' });
				if (items.Length == 2)
				{
					fromVersion = Version.Parse(items[0]);
					toVersion = Version.Parse(items[1]);
				}
				else if (items.Length == 1)
				{
					fromVersion = Version.Parse(items[0]);
					toVersion = fromVersion;
				}
				else
				{
					throw new InvalidOperationException("The value of oldVersion attribute must be of the form 1.2.3.4 or 1.0.0.0-3.0.3.0");
				}

				// The public key token is stored, but the matching here uses name, version range,
				// target version and culture.
				var bindingRedirect = new BindingRedirect(nameAttribute.Value, publicKeyAttribute.Value, cultureName, fromVersion, toVersion, Version.Parse(newVersion.Value));

				_bindingRedirects.Add(bindingRedirect);
			}
		}
		#endregion
	}
}
