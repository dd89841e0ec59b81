using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// Exposes both the adopted and the original acquisition data, with the unfiltered image.
    /// </summary>
    public interface IAcquisitionInfoSource
    {
        IAcquisitionInfo AcquisitionInfo { get; } // not the raw one, but adopted (legacy).
        FenterixRasterImage UnfilteredImage { get; }
        /// <summary>
        /// Kept unchanged so the adopted AcquisitionInfo can be rebuilt or compared against it.
        /// </summary>
        object RawAcquisitionInfo { get; } // the original not adopted one.
    }
}
