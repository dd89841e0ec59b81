namespace VelnoLin.Presentation.Shell.Contracts
{
    /// <summary>
    /// Main window of the shell.
    /// </summary>
    public interface IShell
    {
        /// <summary>
        /// Shows the window.
        /// </summary>
        void Show();
    }
}
