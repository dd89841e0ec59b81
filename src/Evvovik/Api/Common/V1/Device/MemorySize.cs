/*
 * Byte count wrapped as a value type and built through FromBytes. Kilobytes use integer division
 * by 1024, so 2047 bytes report 1.
 */
namespace Evvovik.Api.Common.V1.Device
{
  public struct MemorySize
  {
    readonly long _bytes;

    internal MemorySize(long bytes)
    {
      this._bytes = bytes;
    }

    public long TotalBytes { get { return this._bytes; } }
    public long TotalKiloBytes { get { return this._bytes / 1024; } }

    public static MemorySize FromBytes(long bytes)
    {
      return new MemorySize(bytes);
    }
  }
}
