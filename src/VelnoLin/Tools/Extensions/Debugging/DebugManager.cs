using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Infrastructure.Core.Weak;
using VelnoLin.Tools.Extensions.Debugging.Contracts;

namespace VelnoLin.Tools.Extensions.Debugging
{
    /// <summary>
    /// Keeps the objects registered for debugging. Creating it makes it the registrar behind
    /// RegisterForDebug, so the container creates it once at start-up. The objects are held
    /// weakly; collected ones drop out of Instances.
    /// </summary>
    public class DebugManager : IDebugRegistrar, IDebugObjectContext
    {
        private readonly object _sync = new object();
        private readonly List<RegisteredDebugInstance> _instances = new List<RegisteredDebugInstance>();

        public DebugManager()
        {
            Extensions.DebugRegistrar = this;
        }

        public event Action InstancesChanged;

        public IEnumerable<RegisteredDebugInstance> Instances
        {
            get
            {
                lock (_sync)
                {
                    _instances.RemoveAll(registered => !registered.Instance.IsAlive);
                    return _instances.ToList();
                }
            }
        }

        public void Register(object instance, string displayHint = "", bool mustBeDestroyedWhenPatientIsRegistered = false)
        {
            if (instance == null)
                throw new ArgumentNullException(nameof(instance));

            lock (_sync)
            {
                _instances.Add(new RegisteredDebugInstance(new FenterixWeakReference<object>(instance), mustBeDestroyedWhenPatientIsRegistered, displayHint));
            }

            InstancesChanged?.Invoke();
        }
    }
}
