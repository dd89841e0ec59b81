/*
 * Describes objects that report readiness through a flag and are readied with an untyped context
 * argument.
 */
namespace Evvovik.Business.MediaManagement.Contracts
{
    public interface ITwoPhaseInitializable
    {
        bool IsReadyForUsage { get; }

        object GetReadyForUsage(object context);
    }
}
