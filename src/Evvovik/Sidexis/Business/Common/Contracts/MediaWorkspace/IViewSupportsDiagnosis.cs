namespace Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace
{
    /// <summary>
    /// Marks a workspace view beside which the diagnosis panel is shown.
    /// </summary>
    public interface IViewSupportsDiagnosis
    {
    }
}
