/*
 * Holds one debug registration: the wrapped object reference with its hint and destroy flag, fixed
 * at construction because every setter is private.
 */
using VelnoLin.Infrastructure.Core.Weak;

namespace VelnoLin.Tools.Extensions.Debugging
{
    public class RegisteredDebugInstance
    {
        /// <summary>
        /// Internal, so only this assembly creates entries; arguments are stored as given, without
        /// null checks.
        /// </summary>
        internal RegisteredDebugInstance(FenterixWeakReference<object> instance, bool mustBeDestroyedWhenPatientIsRegistered, string userHint)
        {
            Instance = instance;
            MustBeDestroyedWhenPatientIsRegistered = mustBeDestroyedWhenPatientIsRegistered;
            UserHint = userHint;
        }

        public FenterixWeakReference<object> Instance { get; private set; } 
        public bool MustBeDestroyedWhenPatientIsRegistered
        { 
            get; 
            private set; 
        }

        public string UserHint
        {
            get;
            private set;
        }
    }
}
