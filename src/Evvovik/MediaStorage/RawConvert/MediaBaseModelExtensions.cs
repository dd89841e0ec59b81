namespace Evvovik.MediaStorage.RawConvert
{
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Business.OrderManagement.Contracts;

    /// <summary>
    /// Provides Extensions for <see cref="IMediaBaseModel"/>
    /// </summary>
    public static class MediaBaseModelExtensions
    {
        /// <summary>
        /// Gets the raw acquisition information from the <see cref="IMediaBaseModel.AcquisitionInfoSource"/> object.
        /// </summary>
        /// <param name="mediaBaseModel">Represets the media based(document) model data.</param>
        /// <returns>RawInfo.</returns>
        public static object GetAcquisitionRawInfo(this IMediaBaseModel mediaBaseModel)
        {
            // The direct cast throws if the source is of another type; a null source gives null
            // raw info.
            var sourceInfo = (AcquisitionInfoSource)mediaBaseModel.AcquisitionInfoSource;

            return sourceInfo?.RawAcquisitionInfo;
        }
    }
}
