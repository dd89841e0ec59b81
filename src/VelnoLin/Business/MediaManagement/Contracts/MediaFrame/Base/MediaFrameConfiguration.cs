/*
 * Holds the view settings applied to a frame: filter handles, a lookup table, optional brightness
 * and contrast, inversion and pseudo-color flags, and a flag for legacy post-processing info.
 * Every constructor passes its values on to the seven-argument one, and only the LUT can be
 * changed afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Filters;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base
{
	public class MediaFrameConfiguration : IMediaFrameConfiguration
	{
		public MediaFrameConfiguration(IEnumerable<IFilterHandle> filterParameter, ushort[] lut, double? brightness, double? contrast, bool applyInversion, bool applyPseudoColors, bool areLegacyPostProcInfoPresent)
		{
			// A null filter sequence becomes an empty one, so ViewFilterParameter is never null,
			// while LUT, brightness and contrast simply stay null when not given.
			ViewFilterParameter = filterParameter ?? Enumerable.Empty<IFilterHandle>();
			LUT = lut;
			Brightness = brightness;
			Contrast = contrast;
			ApplyInversion = applyInversion;
			ApplyPseudoColors = applyPseudoColors;
			AreLegacyPostProcInfoPresent = areLegacyPostProcInfoPresent;
		}

		/// <summary>
		/// The form of the raw acquisition converters: filters, LUT, brightness and contrast, and whether legacy
		/// post-processing info was present; neither inversion nor pseudo colors are applied.
		/// </summary>
		public MediaFrameConfiguration(IEnumerable<IFilterHandle> filterParameter, ushort[] lut, double? brightness, double? contrast, bool areLegacyPostProcInfoPresent)
			: this(filterParameter, lut, brightness, contrast, false, false, areLegacyPostProcInfoPresent)
		{
		}

		/// <summary>
		/// Gives no filters, no LUT, no brightness or contrast, and all three flags false.
		/// </summary>
		public MediaFrameConfiguration() : this(new List<IFilterHandle>(), null, null, null, false, false, false)
		{
		}

		public ushort[] LUT { get; set; }
		public IEnumerable<IFilterHandle> ViewFilterParameter { get; }

		public double? Brightness { get; }
		public double? Contrast { get; }
		public bool ApplyInversion { get; }
		public bool ApplyPseudoColors { get; }
		public bool AreLegacyPostProcInfoPresent { get; }
	}
}
