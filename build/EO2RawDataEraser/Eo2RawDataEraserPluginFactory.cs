/*
 * Plugin entry point identified by EraserConfig.Eraser. It creates an EO2RawDataEraserClass for a
 * context, and returns null instead of throwing when the context or its logger is missing.
 */
using System;

namespace Evvovik.EO2RawDataEraser
{
    using Evvovik.Api.RawDataEraser.V2;

    public class Eo2RawDataEraserPluginFactory : IRawDataEraserPluginFactory
    {
        public Guid Guid
        {
            get { return EraserConfig.Eraser; }
        }

        public IRawDataEraser ProvideRawDataEraser(IRawDataEraserContext rawDataEraserContext)
        {
            if (rawDataEraserContext == null || rawDataEraserContext.LoggerService == null)
            {
                return null;
            }

            rawDataEraserContext.LoggerService.Debug("ProvideRawDataEraser called");

            return new EO2RawDataEraserClass(rawDataEraserContext);
        }
    }
}
