/*
 * Write-only properties that forward values to the wrapped DicomFileWriter through SetTag, each
 * under a fixed group and element number. A null string skips the write, but the short sign value
 * is always written, including 0.
 */
using DicomFileWrapper;

namespace VelnoLin.Tools.MediaFileIO.DicomTagGroups
{
	public class DicomDxImageGroupWrite
	{
		private readonly DicomFileWriter _dcmAccess;

		public string PixelIntensityRelationship
		{
			set
			{
				if (value != null)
				{
					_dcmAccess.SetTag(40, 4160, value);
				}
			}
		}

		public short PixelIntensityRelationshipSign
		{
			set
			{
				_dcmAccess.SetTag(40, 4161, value);
			}
		}

		public string RescaleType
		{
			set
			{
				if (value != null)
				{
					_dcmAccess.SetTag(40, 4180, value);
				}
			}
		}

		public string LossyImageCompression
		{
			set
			{
				if (value != null)
				{
					_dcmAccess.SetTag(40, 8464, value);
				}
			}
		}

		public string BurnedInAnnotation
		{
			set
			{
				if (value != null)
				{
					_dcmAccess.SetTag(40, 769, value);
				}
			}
		}

		/// <summary>
		/// The writer is stored as given, with no null check, and every setter calls it.
		/// </summary>
		public DicomDxImageGroupWrite(DicomFileWriter dcmAccess)
		{
			_dcmAccess = dcmAccess;
		}
	}
}
