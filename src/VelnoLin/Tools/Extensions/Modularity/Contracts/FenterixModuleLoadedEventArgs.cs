using System;

namespace VelnoLin.Tools.Extensions.Modularity.Contracts
{
    /// <summary>
    /// This small class holds the information of a module when a module was loaded.
    /// </summary>
    public class FenterixModuleLoadedEventArgs : EventArgs
    {
        private readonly string m_moduleName;
        private readonly Exception m_err;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="moduleName">The module that was loaded</param>
        public FenterixModuleLoadedEventArgs(string moduleName)
        {
            m_moduleName = moduleName;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="moduleName">The module that was loaded</param>
        /// <param name="err">The error occured.</param>
        public FenterixModuleLoadedEventArgs(string moduleName, Exception err)
        {
            m_moduleName = moduleName;
            m_err = err;
        }

        /// <summary>
        /// Gets the name of the module loaded.
        /// </summary>
        public string ModuleName
        {
            get { return m_moduleName; }
        }

        /// <summary>
        /// Gets the error for this event.
        /// </summary>
        public Exception Error
        {
            get { return m_err; }
        }
    }
}
