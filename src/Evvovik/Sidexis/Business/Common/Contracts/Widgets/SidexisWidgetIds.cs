namespace Evvovik.Sidexis.Business.Common.Contracts.Widgets
{
    /// <summary>
    /// String keys that identify the Sidexis widgets, beside FenterixWidgetIds; producers and
    /// consumers must use the same values.
    /// </summary>
    public static class SidexisWidgetIds
    {
        #region Public Fields

        public static readonly string AutoLayout = "AutoLayout";

        public static readonly string ChangeMediaFrameType = "ChangeMediaFrameType";

        public static readonly string ChangeViewMode = "ChangeViewMode";

        public static readonly string MultipleImagePrint = "MultipleImagePrint";

        public static readonly string ObjectBrowser = "ObjectBrowser";

        public static readonly string OpenGrayscaleEditor = "OpenGrayscaleEditor";

        public static readonly string OpenMedia = "OpenMedia";

        public static readonly string OpenPanoramaRegionEditor = "OpenPanoramaRegionEditor";

        public static readonly string OpenTransferFunctionEditor = "OpenTransferFunctionEditor";

        public static readonly string PrintPreview_AnonymizePatientInfo = "PrintPreview_AnonymizePatientInfo";

        public static readonly string PrintPreview_FitToWholePage = "PrintPreview_FitToWholePage";

        public static readonly string PrintPreview_FitToWidth = "PrintPreview_FitToWidth";

        public static readonly string PrintPreview_PrinterSelection = "PrintPreview_PrinterSelection";

        public static readonly string PrintPreview_PrinterSettings = "PrintPreview_PrinterSettings";

        public static readonly string PrintPreview_ShowActualSize = "PrintPreview_ShowActualSize";

        public static readonly string PrintPreview_ZoomIn = "PrintPreview_ZoomIn";

        public static readonly string PrintPreview_ZoomOut = "PrintPreview_ZoomOut";

        public static readonly string SingleImagePrint = "SingleImagePrint";

        public static readonly string TogglePositionGuide = "TogglePositionGuide";

        public static readonly string TokenWriter = "TokenWriter";

        public static readonly string ViewFilter_AddLowpass = "ViewFilter_AddLowpassFilter";

        public static readonly string ViewFilter_AddNoiseReduction = "ViewFilter_AddNoiseReduction";

        public static readonly string ViewFilter_AddOptimizeContrast = "ViewFilter_AddOptimizeContrast";

        public static readonly string ViewFilter_AddRelief = "ViewFilter_AddRelief";

        public static readonly string ViewFilter_AddSharpen = "ViewFilter_AddSharpen";

        public static readonly string ViewFilter_Reset = "ViewFilter_Reset";

        #endregion Public Fields
    }
}
