using System;
using System.Windows;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity.Contracts;

namespace VelnoLin.Tools.Extensions.Modularity
{
    /// <summary>
    /// Base of the <see cref="FenterixModuleAttribute"/> classes. When the module initializer hands the module over,
    /// it registers its stages with the <see cref="IModuleInitializationService"/>, which runs them later for all
    /// modules together; a module overrides the stages it needs.
    /// </summary>
    public abstract class FenterixModuleBase : IFenterixModule
    {
        /// <summary>
        /// None by default; a module with a resource dictionary returns its pack URI.
        /// </summary>
        public virtual Uri ModuleResourceDictionaryUri => null;

        public void Initialize(FenterixModuleInfo moduleInfo, IFenterixContainer container)
        {
            // The merge step touches WPF, so it is registered only for a module that has a resource dictionary.
            container.Resolve<IModuleInitializationService>().RegisterForStage(
                GetType(),
                moduleInfo.ModuleName,
                moduleInfo.LoadOrder,
                moduleInfo.IsLegacy,
                moduleInfo.DependsOn,
                ModuleResourceDictionaryUri == null ? null : (Action)MergeResourceDictionary,
                OnPreInitialization,
                OnInitialization,
                OnPostInitialization,
                OnStartUp);
        }

        public virtual void OnPreInitialization(IFenterixContainer container)
        {
        }

        public virtual void OnInitialization(IFenterixContainer container)
        {
        }

        public virtual void OnPostInitialization(IFenterixContainer container)
        {
        }

        public virtual void OnStartUp(IFenterixContainer container)
        {
        }

        /// <summary>
        /// A module names its dictionary in the assembly that it was built into,
        /// pack://application:,,,/&lt;Assembly&gt;;component/&lt;path&gt;; the one library (Fenterix) holds every module's
        /// page under &lt;Assembly&gt;/&lt;path&gt; (Fenterix.csproj names each so).
        /// </summary>
        public static Uri InLibrary(Uri moduleResourceDictionaryUri)
        {
            var uri = moduleResourceDictionaryUri.OriginalString;
            var assemblyAndPath = uri.Substring(uri.IndexOf(",,,/", StringComparison.Ordinal) + 4);
            return new Uri("pack://application:,,,/Fenterix;component/" + assemblyAndPath.Replace(";component/", "/"));
        }

        private void MergeResourceDictionary()
        {
            Application.Current?.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = InLibrary(ModuleResourceDictionaryUri) });
        }
    }
}
