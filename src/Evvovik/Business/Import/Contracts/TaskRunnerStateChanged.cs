using VelnoLin.Tools.Extensions.Events;

namespace Evvovik.Business.Import.Contracts
{
    /// <summary>
    /// Published with true when a gathering of import items starts and with false when none is left running.
    /// </summary>
    public class TaskRunnerStateChanged : FenterixEvent<bool>
    {
    }
}
