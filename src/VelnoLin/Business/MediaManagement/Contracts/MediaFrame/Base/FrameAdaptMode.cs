namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base
{
    /// <summary>
    /// Describes how to adapt the frame's width/height and output resolution.
    /// </summary>
    public enum FrameAdaptMode
    {
        /// <summary>
        /// Enlarges the ROI to fit the aspect ratio, emptying the content's space outside the ROI.
        /// Keeps the output resolution.
        /// </summary>
        CropOutsideRoi,

        /// <summary>
        /// Enlarges the ROI to fit the aspect ratio, emptying the content's space outside the ROI.
        /// Keeps the output resolution.
        /// </summary>
        FitRoi,

        /// <summary>
        ///  Keeps the output resolution.
        ///  Changes output width to the desired aspect ratio.
        /// </summary>
        AnchoredFitWidth,

        /// <summary>
        /// Shrinks the ROI to fit the aspect ratio, trimming the content.
        /// Keeps the output resolution.
        /// </summary>
        ShrinkToFitRoi,

        /// <summary>
        ///  Keeps the output resolution.
        ///  Shrinks the ROI to fit the aspect ratio, trimming the content.
        ///  Anchored left and top.
        /// </summary>
        TopLeftAnchoredShrinkToFitRoi,

        /// <summary>
        /// Shrinks the ROI to fit the aspect ratio and changes zoom accordingly.
        /// Changes output width to the desired aspect ratio.
        /// </summary>
        ZoomToFitRoi,

        /// <summary>
        /// Shrinks the ROI to fit the aspect ratio and
        /// anchors right-center of ROI to right-center and keeps old center of ROI.
        /// Changes output width to the desired aspect ratio.
        /// </summary>
        AlignRightToRoi,

        /// <summary>
        /// Keeps the output height.
        /// Changes output width to the desired aspect ratio.
        /// </summary>
        SetWidthToFitRoiAR,

        /// <summary>
        /// Shrinks the ROI to fit the aspect ratio and changes zoom accordingly.
        /// Keeps the output resolution.
        /// </summary>
        SetWidthToFitRoiARAndZoomToFitRoi,

        /// <summary>
        /// Fits the frame to the extent of its data; only frames that know that extent (the
        /// panorama fitted to its volume) handle it.
        /// </summary>
        ToData
    }
}
