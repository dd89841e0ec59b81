namespace Evvovik.Sidexis.Business.Common.Contracts.Keyboard
{
    /// <summary>
    /// A keyboard navigation override behavior is retrieved for the currently active workspace.
    /// </summary>
    public interface IKeyboardNavigationOverrideBehavior
    {
        /// <summary>
        /// The string describes this behavior for the active workspace summary.
        /// </summary>
        /// <returns>A string describing the active module.</returns>
        string GetModuleSummary();
    }
}
