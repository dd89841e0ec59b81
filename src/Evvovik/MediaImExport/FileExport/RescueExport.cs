namespace Evvovik.MediaImExport.FileExport
{
    /// <summary>
    /// The rescue export that the Evvovik bootstrapper configuration registers. Nothing resolves it or calls a member
    /// of it, so it holds none.
    /// </summary>
    public class RescueExport
    {
    }
}
