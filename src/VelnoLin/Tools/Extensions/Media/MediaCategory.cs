using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VelnoLin.Tools.Extensions.Media
{
    /// <summary>
    /// Media category enum model
    /// </summary>
    [Serializable]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum MediaCategory
    {
        /// <summary>
        /// Marked Serializable and written as text by Json.NET; binary serialization keeps the
        /// numeric position, so append new members at the end.
        /// </summary>
        RasterImage, VectorImage, Scan, Volume, VolumeSequence, Extension, Mesh, TextureSequence,Report, VideoSequence
        , Audio, Protocol, Documentation, Blob, Surface, Order, CADCAM
        // The descriptors of the exposure's viewset editor.
        , Viewset

        /// <summary>
        /// Categories that the media manager asks for and that no descriptor here carries: a Cologne ODS medium
        /// (kept apart when media are hidden), a viewset item file (loaded as an unsupported extension) and the
        /// source of a questionnaire order.
        /// </summary>
        , CologneOds, KViewsetItemFile, Source
    };
}
