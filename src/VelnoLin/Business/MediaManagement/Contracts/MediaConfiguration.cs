/*
 * Versionable media configuration holding only a compression mode; every instance reports the
 * fixed identifier "MediaConfiguration".
 */
using System.IO.Compression;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace VelnoLin.Business.MediaManagement.Contracts
{
	public class MediaConfiguration : IVersionableConfiguration
	{
		public CompressionMode CompressionMode { get; set; }

		public string TypeIdentifier => "MediaConfiguration";
	}
}
