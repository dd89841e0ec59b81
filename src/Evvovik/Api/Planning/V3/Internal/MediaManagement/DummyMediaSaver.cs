/*
 * Saver for one file type whose Save ignores the model and returns a new, empty MemoryStream, so
 * saving writes no bytes.
 */
using System.IO;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace Evvovik.Api.Planning.V3.Internal.MediaManagement
{
    internal class DummyMediaSaver : IMediaBaseModelSaver
    {
        public DummyMediaSaver(string supportedFileType)
        {
            SupportedFileType = supportedFileType;
        }

        public string SupportedFileType { get; private set; }

        public Stream Save(IMediaBaseModel model)
        {
            // A separate stream is created on each call.
            return new MemoryStream();
        }
    }
}
