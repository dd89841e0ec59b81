using System.Runtime.InteropServices;

namespace VelnoLin.Tools.MediaFileIO.Tiff;

/// <summary>
/// 自定义Head
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct TiffHeader
{
    /// <summary>
    /// 字节顺序
    /// </summary>
    public ushort UwByteorder;
    /// <summary>
    /// 版本
    /// </summary>
    public ushort UwVersion;
    /// <summary>
    /// The header is 8 bytes (2+2+4). This offset says where the directory starts in the file.
    /// </summary>
    public uint UdwIFDOffset;
}
