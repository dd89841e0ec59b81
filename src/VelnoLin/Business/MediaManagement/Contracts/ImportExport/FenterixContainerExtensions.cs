/*
 * Registers importer and exporter types in the container under their interface, each keyed by the
 * type's simple name.
 */
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport
{
	public static class FenterixContainerExtensions
	{
		public static void RegisterImporter<TDecoder>(this IFenterixContainer container) where TDecoder : IMediaFileImporter
		{
			// Type.Name holds no namespace, so two types sharing a simple name get the same key;
			// generic types carry an arity suffix such as "Importer`1".
			var decoderName = typeof(TDecoder).Name;
			container.Register<IMediaFileImporter, TDecoder>(decoderName, []);
		}

		public static void RegisterExporter<TEncoder>(this IFenterixContainer container) where TEncoder : IMediaFileExporter
		{
			var encoderName = typeof(TEncoder).Name;
			container.Register<IMediaFileExporter, TEncoder>(encoderName, []);
		}
	}
}
