/*
 * Maps a fixed 384-byte block of supplemental data, stored field after field with no padding so it
 * can be marshaled to or from raw bytes; text-like fields are fixed byte arrays, not strings.
 */
using System.Runtime.InteropServices;

namespace VelnoLin.Tools.MediaFileIO.Tiff;

/// <summary>
/// supplemental tiff tag
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct SupplementalData
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
    public byte[] SzVersion;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21)]
    public byte[] SzExtID;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
    public byte[] SzTreat;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 96)]
    public byte[] SzAutoCorr;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 196)]
    public byte[] SzXRayParam;

    /// <summary>
    /// 采集的图像类型
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
    public byte[] SzTakeType;

    /// <summary>
    /// 内部ID(图像模号)
    /// </summary>
    [MarshalAs(UnmanagedType.U4)]
    public uint UdwIntID;
    /// <summary>
    /// Sits at offset 342; Pack = 1 leaves no padding before the uint fields.
    /// </summary>
    [MarshalAs(UnmanagedType.U4)]
    public uint UdwTakeID;
    /// <summary>
    /// 校验位
    /// </summary>
    [MarshalAs(UnmanagedType.U4)]
    public uint CudwCheckSum;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] RgchReserved;
    /// <summary>
    /// Final two bytes of the block, at offsets 382 and 383.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
    public byte[] RgchHeadEnd;
}
