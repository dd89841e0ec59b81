using System;
using System.IO;
using log4net.Util;
using VelnoLin.Tools;

namespace VelnoLin.Tools.Extensions.Log4Net
{
	/// <summary>
	///     log4net pattern converter for MediaShare locations
	///     %media_share{option}
	///     Options are PData or SecurePData where PData.UncPath is default if no option is given.
	/// </summary>
	public class MediaSharePatternConverter : PatternConverter
	{
		/// <summary>
		/// Both paths are resolved once in the constructor, so every log line reuses them instead
		/// of creating share objects per call.
		/// </summary>
		private readonly string _mediaSharePath;
		private readonly string _secureMediaSharePath;

		private enum MediaShareOption
		{
			PData
			, SecurePData
		}

		/// <summary>
		///     ctor
		/// </summary>
		public MediaSharePatternConverter()
		{
			_mediaSharePath = new MediaShare().UncPath;
			_secureMediaSharePath = new SecureMediaShare().UncPath;
		}

		/// <summary>
		///     Write to string
		/// </summary>
		protected override void Convert(TextWriter writer, object state)
		{
			// A missing option falls back to PData; a name is matched case-insensitively, and an
			// unknown name makes Enum.Parse throw.
			var optionName = Option;
			object option = optionName == null
				? (object) MediaShareOption.PData
				: Enum.Parse(typeof(MediaShareOption), optionName, true);
			string path;
			if (!(option is MediaShareOption mediaShareOption))
				throw new ArgumentException("Option");
			if (mediaShareOption == MediaShareOption.PData)
				path = _mediaSharePath;
			else if (mediaShareOption == MediaShareOption.SecurePData)
				path = _secureMediaSharePath;
			else
				throw new ArgumentException("Option");
			writer.Write(path);
		}
	}
}
