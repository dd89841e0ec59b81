namespace VelnoLin.Tools.Extensions.Modularity.Contracts
{
    /// <summary>
    /// provides methods to query the m_catalog.
    /// </summary>
    public interface IFenterixModuleCatalog
    {
        /// <summary>
        /// Looks up catalog entries by module name.
        /// </summary>
        FenterixModuleInfo GetModule(string moduleName);
    }
}
