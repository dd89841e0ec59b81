/*
 * Read-only set of display settings for a media frame: a lookup table, view filter handles,
 * optional brightness and contrast, the inversion and pseudo-color flags, and whether legacy
 * post-processing info exists.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.Filters;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base
{
    public interface IMediaFrameConfiguration
    {
        ushort[] LUT { get; }

        IEnumerable<IFilterHandle> ViewFilterParameter { get; }
        
        double? Brightness { get; }

        double? Contrast { get; }

        bool ApplyInversion { get; }

        bool ApplyPseudoColors { get; }

        /// <summary>
        /// Checks whether post processing info is present.
        /// </summary>
        bool AreLegacyPostProcInfoPresent { get; }
    }
}
