/*
 * Enumerates the kinds of DICOM header. DHT_UNKNOWN comes first, so it has the value zero and is
 * the default.
 */
namespace Evvovik.MediaStorage.RawInfo
{
	public enum DicomHeaderType
	{
		DHT_UNKNOWN,
		DHT_RASTERIMAGE,
		DHT_VOLUME,
		DHT_REPRESENTSVOLUME
	}
}
