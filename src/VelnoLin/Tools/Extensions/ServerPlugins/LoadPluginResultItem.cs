/*
 * Pairs an assembly path with an exception; the constructor sets both, stores them without checks,
 * and they cannot change afterwards.
 */
using System;

namespace VelnoLin.Tools.Extensions.ServerPlugins
{
    public class LoadPluginResultItem
    {
        /// <summary>
        ///     Creates a new instance of <see cref="LoadPluginResultItem" />
        /// </summary>
        public LoadPluginResultItem(string assemblyPath, Exception exception)
        {
            AssemblyPath = assemblyPath;
            Exception = exception;
        }

        public string AssemblyPath { get; }

        /// <summary>
        /// Can be null, since the constructor accepts any value.
        /// </summary>
        public Exception Exception { get; }
    }
}
