/*
 * Pairs the module execution context with the module filter that applies to it.
 */
namespace VelnoLin.Tools.Extensions.Modularity
{
    public interface IExecutionContext
    {
        ModuleExecutionContext ExecutionContext { get; }
        ModuleFilter ModuleFilter { get; }
    }
}
