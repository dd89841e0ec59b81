/*
 * Describes a 2D pixel buffer for filtering by unmanaged pointer, row stride, dimensions, pixel
 * format and maximum gray value.
 */
using VelnoLin.Tools.Extensions.Media;
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.Filters
{
    public interface IFilterData2D : IFilterData
    {
        IntPtr Data { get; set; }

        uint Stride { get; set; }
        uint Width { get; set; }
        uint Height { get; set; }
        PixelColorFormat Format { get; set; }
        uint MaxGrayValue { get; set; }
    }
}
