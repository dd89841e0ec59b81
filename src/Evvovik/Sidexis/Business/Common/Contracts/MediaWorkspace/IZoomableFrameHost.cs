namespace Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace
{
    /// <summary>
    /// The <see cref="IZoomableFrameHost"/> interface defines what a certain workspace needs to implement i.e. the
    /// zooming semantic of frame host.
    /// </summary>
    /// <remarks>This interface was introduced by SidexisTenTwo-Spitfire</remarks>
    public interface IZoomableFrameHost
    {
        /// <summary>
        /// Zooms the current mediaframe.
        /// </summary>
        /// <param name="deltaZoom">The zooming delta.</param>
        void ZoomCurrentMediaFrame(double deltaZoom);
    }
}
