using System.Runtime.InteropServices;

namespace VelnoLin.Tools.MediaFileIO.Tiff;

/// <summary>
/// Macro head
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MacroHead
{
    /// <summary>
    /// Pack = 1 keeps this head at exactly 28 bytes (7+2+2+15+2) with no padding. Each ByValTStr
    /// field holds SizeConst - 1 characters plus a terminating null, so SzVersion keeps at most 6.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 7)]
    public string SzVersion;
    /// <summary>
    /// count of Macro
    /// </summary>
    public ushort CuwMakros;
    /// <summary>
    /// last Macro Index
    /// </summary>
    public ushort UwLastMakroID;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
    public string RgchReserved;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 2)]
    public string RgchHeadEnd;
}
