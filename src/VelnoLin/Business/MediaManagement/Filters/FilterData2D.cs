/*
 * Describes a two-dimensional pixel buffer for filters as a raw memory pointer plus stride, width,
 * height, pixel format and maximum gray value. Each property reads and writes its own field
 * without checks, so the values are not validated against each other.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.MediaManagement.Filters
{
  public class FilterData2D : IFilterData2D
  {
    /// <summary>
    /// Only the address is stored; this class neither allocates nor frees the memory behind it.
    /// </summary>
    private IntPtr data;
    /// <inheritdoc />
    public IntPtr Data
    {
      get
      {
        return this.data;
      }
      set
      {
        this.data = value;
      }
    }
    /// <summary>
    /// Nothing here checks stride against width or format.
    /// </summary>
    private uint stride;
    /// <inheritdoc />
    public uint Stride
    {
      get
      {
        return this.stride;
      }
      set
      {
        this.stride = value;
      }
    }
    private uint width;
    /// <inheritdoc cref="IFilterData2D.Width" />
    public uint Width
    {
      get
      {
        return this.width;
      }
      set
      {
        this.width = value;
      }
    }
    private uint height;
    /// <inheritdoc cref="IFilterData2D.Height" />
    public uint Height
    {
      get
      {
        return this.height;
      }
      set
      {
        this.height = value;
      }
    }
    private PixelColorFormat format;
    /// <inheritdoc cref="IFilterData2D.Format" />
    public PixelColorFormat Format
    {
      get
      {
        return this.format;
      }
      set
      {
        this.format = value;
      }
    }
    /// <summary>
    /// Stored as given, with no check against Format.
    /// </summary>
    private uint maxGrayValue;
    /// <inheritdoc cref="IFilterData2D.MaxGrayValue" />
    public uint MaxGrayValue
    {
      get
      {
        return this.maxGrayValue;
      }
      set
      {
        this.maxGrayValue = value;
      }
    }
  }
}
