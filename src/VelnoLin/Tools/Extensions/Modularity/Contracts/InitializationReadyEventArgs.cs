/*
 * Holds the name of a module that finished initializing; the name is set once in the constructor
 * and only read afterwards.
 */
namespace VelnoLin.Tools.Extensions.Modularity.Contracts
{
    public class InitializationReadyEventArgs
    {
        private readonly string m_moduleName;

        public InitializationReadyEventArgs(string moduleName)
        {
            m_moduleName = moduleName;
        }

        public string ModuleName
        {
            get { return m_moduleName; }
        }
    }
}
