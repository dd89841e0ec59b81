/*
 * A plugin identifies itself by Guid and builds an eraser from a context.
 */
using System;

namespace Evvovik.Api.RawDataEraser.V2 {

    public interface IRawDataEraserPluginFactory {

        Guid Guid { get; }

        IRawDataEraser ProvideRawDataEraser(IRawDataEraserContext rawDataEraserContext);
    }
}
