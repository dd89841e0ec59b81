using System.Runtime.InteropServices;

namespace VelnoLin.Tools.MediaFileIO.Tiff;

/// <summary>
/// Macro struct
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MacroItem
{
    /// <summary>
    /// Macro Index
    /// </summary>
    public ushort UwMakroID;
    /// <summary>
    /// Macro name
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
    public string SzTitle;
    /// <summary>
    /// Data Offset
    /// </summary>
    public uint UdwOffset;
    /// <summary>
    /// Each item takes 42 bytes (2+32+4+4). Changing any SizeConst shifts every following item in
    /// the table.
    /// </summary>
    public uint UdwLen;
}
