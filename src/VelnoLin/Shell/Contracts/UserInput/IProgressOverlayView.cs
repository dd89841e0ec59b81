namespace VelnoLin.Shell.Contracts.UserInput
{
    /// <summary>
    /// Marks a view that shows progress while the UI is locked; the user input controller keeps
    /// only the newest such view active.
    /// </summary>
    public interface IProgressOverlayView
    {
    }
}
