/*
 * Creates raw data erasers for the host. The factory reports the eraser GUID, and for a given
 * context it builds a RawDataEraser from the context's patient manager, media summary gateway,
 * namespace repository and logger.
 */
using Evvovik.Api.RawDataEraser.V2;
using System;

namespace Evvovik.SidexisXGIntegration.RawDataEraser
{
    public class EraserFactory : IRawDataEraserPluginFactory
    {        
        public Guid Guid { get; private set; }

        public EraserFactory()
        {
            Guid = EraserGuids.Eraser;
        }

        public IRawDataEraser ProvideRawDataEraser(IRawDataEraserContext rawDataEraserContext)
        {
            // If any of the four services is null, this returns null rather than throwing, so the
            // caller gets no eraser.
            if (!CheckEraserContext(rawDataEraserContext))
            {
                return null;
            }

          return new RawDataEraser(rawDataEraserContext.PatientManager, rawDataEraserContext.MediaSummaryGateway, rawDataEraserContext.NamespaceRepository, rawDataEraserContext.LoggerService);
        }

        private static bool CheckEraserContext(IRawDataEraserContext rawDataEraserContext)
        {
            return
                rawDataEraserContext.PatientManager != null
                && rawDataEraserContext.MediaSummaryGateway != null
                && rawDataEraserContext.NamespaceRepository != null
                && rawDataEraserContext.LoggerService != null;
        }
    }
}
