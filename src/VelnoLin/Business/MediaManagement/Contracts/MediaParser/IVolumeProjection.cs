/*
 * Volume view settings holding only a panning vector and a decimal zoom.
 */
using System.Windows;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaParser
{
    public interface IVolumeProjection
    {
        Vector Panning { get; set; }

        decimal Zoom { get; set; }
    }
}
