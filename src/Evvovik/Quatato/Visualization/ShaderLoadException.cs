/*
 * Exception for shader load or compile failures that carries the compiler's error text next to the
 * usual message and inner exception. ToString puts that text first, followed by the base
 * exception's own rendering.
 */
using System;

using Evvovik.Quatato.Visualization.DX;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// This exception is thrown when shaders cannot be compiled or loaded.
    /// </summary>
    public class ShaderLoadException : D3DException
    {
        private string m_CompilerError;
        public ShaderLoadException(string message, string compilerError, Exception innerException)
            : base(message, innerException)
        {
            m_CompilerError = compilerError;
        }
        public ShaderLoadException(string message, string compilerError)
            : base(message)
        {
            m_CompilerError = compilerError;
        }
        /// <summary>
        /// These two constructors leave CompilerError null. ToString then shows an empty error
        /// section, because concatenating null adds nothing.
        /// </summary>
        public ShaderLoadException(string message, Exception innerException)
            : base(message, innerException) { }
        public ShaderLoadException(string message)
            : base(message) { }

        public string CompilerError
        {
            get { return m_CompilerError; }
        }

        public override string ToString()
        {
            string errorString = "Compiler errors:\n\n" + m_CompilerError;
            errorString += "\n" + base.ToString();

            return errorString;
        }
    }
}
