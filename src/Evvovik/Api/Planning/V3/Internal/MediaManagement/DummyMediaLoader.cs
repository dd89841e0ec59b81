/*
 * Loader for one file type that never reads the input stream. It builds the payload by passing the
 * target model's media info to a factory delegate and stores the result on the model.
 */
using System;
using System.IO;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using Evvovik.Api.Planning.V3.Internal.Framework;
using Evvovik.Api.Planning.V3.MediaModelTypes;

namespace Evvovik.Api.Planning.V3.Internal.MediaManagement
{
    internal class DummyMediaLoader : IMediaBaseModelLoader
    {
        private readonly Func<MediaInfo, object> _modelFactory;
        
        public DummyMediaLoader(string supportedFileType, Func<MediaInfo, object> modelFactory)
        {
            _modelFactory = modelFactory;
            SupportedFileType = supportedFileType;
        }

        public string SupportedFileType { get; private set; }

        public void Load(Stream inputStream, IMediaBaseModel outputModel, bool preferRawForImports = true)
        {
            // The cast throws InvalidCastException if the output model is not a
            // WrappingMediaBaseModel.
            var mbm = (WrappingMediaBaseModel) outputModel;

            // The payload comes only from the model's own info. The inputStream and
            // preferRawForImports arguments are not used.
            var payload = _modelFactory(mbm.ToMediaInfo());
            if (payload == null)
                throw new Exception("Error loading model: the model factory returned null.");

            mbm.Payload = payload;
        }
    }
}
