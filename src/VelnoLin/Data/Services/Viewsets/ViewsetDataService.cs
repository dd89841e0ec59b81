/*
 * Keeps one viewset template configuration as XML under a fixed path in a chunk service, and
 * exposes loading and saving it through a service class. Loading opens the stored stream,
 * deserializes it with XmlSerializer and disposes the stream. Saving serializes the object into a
 * memory stream, rewinds it and hands it to the chunk service's Save.
 */
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Data.Services.Contracts.Viewsets;
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Xml;
using System.Xml.Serialization;

namespace VelnoLin.Data.Services.Viewsets
{
    public static class Extensions
    {
        public static ViewsetTemplateConfiguration LoadViewsetTemplateConfiguration(this IChunkService chunkService)
        {
            // The using block disposes the loaded stream once deserialization has finished, since
            // the returned object is fully built by then.
            using (var stream = chunkService.Load("Viewsets\\ViewsetTemplateConfiguration.xml"))
            {
                return stream.ToViewsetTemplateConfig();
            }
        }

        public static void SaveViewsetTemplateConfiguration(this IChunkService chunkService, ViewsetTemplateConfiguration viewsetTemplateConfiguration)
        {
            // The MemoryStream is handed to Save, and nothing in this method disposes it.
            var stream = ToStream(viewsetTemplateConfiguration);
            chunkService.Save("Viewsets\\ViewsetTemplateConfiguration.xml", stream);
        }

        public static ViewsetTemplateConfiguration ToViewsetTemplateConfig(this Stream stream)
        {
            using (var reader = XmlReader.Create(stream))
            {
                var serializer = new XmlSerializer(typeof(ViewsetTemplateConfiguration));
                return (ViewsetTemplateConfiguration)serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// This checks the same path that load and save use.
        /// </summary>
        public static bool ViewsetTemplateConfigExists(this IChunkService chunkService) => chunkService.Exists("Viewsets\\ViewsetTemplateConfiguration.xml");

        private static Stream ToStream(object viewsetTemplateConfiguration)
        {
            var serializer = new XmlSerializer(typeof(ViewsetTemplateConfiguration));
            var memoryStream = new MemoryStream();
            serializer.Serialize(memoryStream, viewsetTemplateConfiguration);
            // Rewinding is needed because serializing leaves the position at the end, so a reader
            // would otherwise see zero bytes.
            memoryStream.Position = 0;
            
            return memoryStream;
        }
    }

    /// <summary>
    /// In Single mode one service object handles every call, so all callers share the same
    /// _chunkService.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class ViewsetDataService : IViewsetDataService
    {
        private readonly IChunkService _chunkService;

        public ViewsetDataService(IChunkService chunkService)
        {
            _chunkService = chunkService;
        }

        public ViewsetTemplateConfiguration GetTemplateConfiguration() => _chunkService.LoadViewsetTemplateConfiguration();

        public void SaveTemplateConfiguration(ViewsetTemplateConfiguration viewsetTemplateConfiguration) => _chunkService.SaveViewsetTemplateConfiguration(viewsetTemplateConfiguration);
    }
}
