/*
 * Wraps the object a lifecycle notification refers to; only this assembly can construct it, and
 * Instance is read-only outside it.
 */
namespace VelnoLin.Tools.Extensions.Container.Contracts
{
    public class FenterixInterceptionInfo
    {
        #region Internal members

        internal FenterixInterceptionInfo(object instance)
        {
            Instance = instance;
        }

        #endregion Internal members

        #region Public properties

        public object Instance { get; private set; }

        #endregion Public properties
    }
}
