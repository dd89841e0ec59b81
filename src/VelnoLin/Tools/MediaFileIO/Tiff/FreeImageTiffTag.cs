/*
 * Holds one TIFF tag as a plain value: numeric ID, key, type and value text. The constructor and
 * setters store values as given, with no checks.
 */
namespace VelnoLin.Tools.MediaFileIO.Tiff
{
	/// <summary>
	/// Value type, so copies do not share edits. ToString gives "[TagID]TagKey = TagValue", for
	/// example "[305]Software = X".
	/// </summary>
	public struct FreeImageTiffTag
	{
		/// <summary>
		/// Member order sets the underlying numbers, FreeImage_Byte = 0 through FreeImage_ASCII =
		/// 8, so reordering changes any cast or stored value.
		/// </summary>
		public enum FI_TagType
		{
			FreeImage_Byte,
			FreeImage_SByte,
			FreeImage_Short,
			FreeImage_SShort,
			FreeImage_Long,
			FreeImage_SLong,
			FreeImage_Rational,
			FreeImage_SRational,
			FreeImage_ASCII
		}

		/// <summary>
		/// The value is kept as text whatever tagType says; nothing checks that the two agree.
		/// </summary>
		public FreeImageTiffTag(ushort tagID, string tagKey, FI_TagType tagType, string tagValue)
		{
			this.tagID = tagID;
			this.tagKey = tagKey;
			this.tagType = tagType;
			this.tagValue = tagValue;
		}

		private ushort tagID;

		private string tagKey;

		private FI_TagType tagType;

		private string tagValue;

		public ushort TagID
		{
			get
			{
				return tagID;
			}
			set
			{
				tagID = value;
			}
		}

		public string TagKey
		{
			get
			{
				return tagKey;
			}
			set
			{
				tagKey = value;
			}
		}

		public FI_TagType TagType
		{
			get
			{
				return tagType;
			}
			set
			{
				tagType = value;
			}
		}

		public string TagValue
		{
			get
			{
				return tagValue;
			}
			set
			{
				tagValue = value;
			}
		}

		public override string ToString()
		{
			// A null key or value prints as empty, giving "[305] = ".
			return $"[{TagID}]{TagKey} = {TagValue}";
		}
	}
}
