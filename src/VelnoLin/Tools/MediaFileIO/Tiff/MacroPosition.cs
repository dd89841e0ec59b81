using System.Runtime.InteropServices;

namespace VelnoLin.Tools.MediaFileIO.Tiff;

/// <summary>
/// CuwMakros * uint File Offset Position
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MacroPosition
{
    /// <summary>
    /// One 4-byte entry, so CuwMakros entries span CuwMakros * 4 bytes.
    /// </summary>
    public uint MacroPos;
}
