namespace Evvovik.Acquisition.Common.Defines
{
    /// <summary>
    /// A struct, so reading a ROI set gives a copy. Its RoiBaseClass members are still shared
    /// references.
    /// </summary>
    public struct QualityCheck3D_ROIDefinitions
    {
        // size of ROI_1: n x n
        public RoiBaseClass Spatial_ROI1 { get; set; }
        // size of ROI_2: n x n
        public RoiBaseClass Spatial_ROI2 { get; set; }
        // Marks if a horizontal edge shall be used (true), or a vertical one (false)
        public bool HorizontalEdge { get; set; }

        // MTF ROI start, size of mtfROIs: n x n
        public RoiBaseClass MTF_ROI1 { get; set; }
        public RoiBaseClass MTF_ROI2 { get; set; }
        // MTF ROI end

        // CNR ROIs
        public RoiBaseClass CNR_ROI1 { get; set; }
        public RoiBaseClass CNR_ROI2 { get; set; }

        // Homogeneity ROIS
        public RoiBaseClass Homogeneity_ROICenter { get; set; }
        public RoiBaseClass Homogeneity_ROIUp { get; set; }
        public RoiBaseClass Homogeneity_ROIDown { get; set; }
        public RoiBaseClass Homogeneity_ROILeft { get; set; }
        public RoiBaseClass Homogeneity_ROIRight { get; set; }

        /// <summary>
        /// Uses float, unlike the double values in ParamBaseClass.
        /// </summary>
        public float VolumeDiameterMM { get; set; }
    }
}
