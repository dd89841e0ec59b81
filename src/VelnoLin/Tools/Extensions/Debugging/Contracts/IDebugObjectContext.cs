/*
 * Exposes the registered debug instances and an event for changes to them.
 */
namespace VelnoLin.Tools.Extensions.Debugging.Contracts
{
    using System;
    using System.Collections.Generic;

    public interface IDebugObjectContext
    {
        event Action InstancesChanged;

        IEnumerable<RegisteredDebugInstance> Instances { get; }
    }
}
