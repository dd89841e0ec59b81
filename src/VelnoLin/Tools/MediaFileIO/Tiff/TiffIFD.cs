/*
 * Maps the two-byte tag count that opens a TIFF directory.
 */
using System.Runtime.InteropServices;

namespace VelnoLin.Tools.MediaFileIO.Tiff;

/// <summary>
/// 文件数据
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct TiffIFD
{
    public ushort CuwTags;
}
