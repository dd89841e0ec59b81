/*
 * Maps one 12-byte TIFF directory entry: identifier, type, value count and value offset.
 */
using System.Runtime.InteropServices;

namespace VelnoLin.Tools.MediaFileIO.Tiff;

/// <summary>
/// 每个Tag由以下四部分组成
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct TiffTag
{
    public ushort Identifier;
    public ushort Type;
    public uint Count;
    public uint Offset;
}
