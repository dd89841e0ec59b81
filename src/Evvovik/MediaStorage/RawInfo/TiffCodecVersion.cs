/*
 * Distinguishes TIFF codec versions. Before4_1_2 has the value zero, so it is the default.
 */
namespace Evvovik.MediaStorage.RawInfo
{
	public enum TiffCodecVersion
	{
		Before4_1_2,
		V4_1_2
	}
}
