namespace VelnoLin.Presentation.Shell.Contracts
{
    /// <summary>
    /// This interface provides all the properties which are needed by other components and provides
    /// the best possible abstraction for them, we can use it without knowing the underlying UI technology
    /// and we can also change it as needed.
    /// </summary>
    public interface IShellProperties
    {
        /// <summary>
        /// Gets the HWND (Win32 window handle) of the application window.
        /// </summary>
        string Hwnd { get; }

    }
}
