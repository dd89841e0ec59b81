using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

namespace VelnoLin.Infrastructure.Core.Processes;

/// <summary>
/// Extensions for <see cref="Process"/> providing reliable access to full path through native pal.
/// </summary>
public static class ProcessExtensions
{
    [DllImport("Kernel32.dll")]
    private static extern bool QueryFullProcessImageName([In] nint hProcess, [In] uint dwFlags, [Out] StringBuilder lpExeName, [In, Out] ref uint lpdwSize);

    /// <summary>
    /// Searches for the full path of the file representing the main module of the process.
    /// </summary>
    /// <param name="process">Process to evaluate.</param>
    /// <param name="buffer">The maximum file path the buffer supports (default is 1024).</param>
    public static string? GetMainModuleFullFileName(this Process process, int buffer = 1024)
    {
        // The buffer argument sets the capacity, so longer paths make the call fail and yield
        // null.
        var buff = new StringBuilder(buffer);
        var lastIndex = (uint)(buff.Capacity + 1);

        // Flag 0 asks for the Win32 path format; on failure the method returns null, and on
        // success the size argument is updated to the number of characters written.
        return !QueryFullProcessImageName(process.Handle, 0, buff, ref lastIndex) ? null : buff.ToString();
    }
}
