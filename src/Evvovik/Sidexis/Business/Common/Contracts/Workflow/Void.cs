namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// The payload of a workflow step that takes no input; callers pass null.
    /// </summary>
    public sealed class Void
    {
        private Void()
        {
        }
    }
}
