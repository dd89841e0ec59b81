namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// Scan media whose preview is regenerated only when marked dirty.
    /// </summary>
    public interface IScanModel : IMediaBaseModel
    {
        /// <summary>
        /// Returns true if the media needs a new preview image, false if the existing image needs not to be modified.
        /// </summary>
        bool IsPreviewDirty { get; }

        /// <summary>
        /// Called when parts/all of the media has been modified. Useful if a preview image needs update for example.
        /// </summary>
        void InvalidatePreviewImage();

        /// <summary>
        /// If a model's preview is not up to date, this method will create and set a new one.
        /// </summary>
        void CreateOrRefreshViewsetPreview();
    }
}
