/*
 * Event arguments that carry the exception raised during initialization; the exception is fixed at
 * construction and exposed read-only.
 */
using System;

namespace VelnoLin.Tools.Extensions.Modularity.Contracts
{
    public class InitializationErrorEventArgs : EventArgs
    {
        private readonly Exception m_error;

        public InitializationErrorEventArgs(Exception exc)
        {
            m_error = exc;
        }

        public Exception Error
        {
            get { return m_error; }
        }
    }
}
