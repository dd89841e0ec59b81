/*
 * Immutable pair of a module name and the version string it was built against, both set once in
 * the constructor and exposed read-only, with no check on either value.
 */
namespace VelnoLin.Tools.Extensions.Modularity.Contracts
{
    public class MismatchingModule
    {
        private readonly string _moduleName;
        private readonly string _versionBuiltAgainst;

        public MismatchingModule(string moduleName, string versionBuiltAgainst)
        {
            _moduleName = moduleName;
            _versionBuiltAgainst = versionBuiltAgainst;
        }

        #region Properties
        public string ModuleName
        {
            get { return _moduleName; }
        }

        public string VersionBuiltAgainst
        {
            get { return _versionBuiltAgainst; }
        }
        #endregion
    }
}
