/*
 * Event data pairing a name with a child container; both values are set once by the
 * assembly-internal constructor and are read-only afterwards.
 */
using System;

namespace VelnoLin.Tools.Extensions.Container.Contracts
{
    public class ScopeEventArgs : EventArgs
    {
        #region Public properties 

        public string Name { get; private set; }

        public IFenterixContainer ChildScope { get; private set; }

        #endregion Public properties 

        #region Internal members

        internal ScopeEventArgs(string name, IFenterixContainer childScope)
        {
            Name = name;

            ChildScope = childScope;
        }

        #endregion Internal members
    }
}
