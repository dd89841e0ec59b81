namespace Evvovik.Api.Common.V1.Shell
{
  /// <summary>
  /// Widget IDs. Most equal their own field name through nameof, so renaming a field changes its
  /// ID.
  /// </summary>
  public class SystemBuiltinWidgets
  {
		public static readonly string MultipleImagePrint = nameof(MultipleImagePrint);
		public static readonly string SingleImagePrint = nameof(SingleImagePrint);

		public static readonly string OpenTransferFunctionEditor = nameof(OpenTransferFunctionEditor);

		public static readonly string OpenPanoramaRegionEditor = nameof(OpenPanoramaRegionEditor);

		public static readonly string TokenWriter = nameof(TokenWriter);

		public static readonly string TogglePositionGuide = nameof(TogglePositionGuide);

		/// <summary>
		/// <para>Widget ID to permit URL invocation with parameter "search" to search for a file.</para>
		/// </summary>
		public static readonly string OpenMedia = nameof(OpenMedia);

		public static readonly string ObjectBrowser = nameof(ObjectBrowser);

		public static readonly string ChangeMediaFrameType = nameof(ChangeMediaFrameType);

		public static readonly string AutoLayout = nameof(AutoLayout);

		/// <remarks>API v4.3-FIX25</remarks>
		public static readonly string ChangeViewMode = nameof(ChangeViewMode);
		
    /// <summary>
    /// <para>Toggles option on whether to anonymize patient info brefore starting print process.</para>
    /// </summary>
    /// <remarks>API v4.4-FIX190</remarks>
    public static readonly string PrintPreview_AnonymizePatientInfo = nameof(PrintPreview_AnonymizePatientInfo);

		/// <summary>
		/// <para>Opens the printer selection screen.</para>
		/// </summary>
		/// <remarks>API v4.4-FIX190</remarks>
		public static readonly string PrintPreview_PrinterSelection = nameof(PrintPreview_PrinterSelection);

		/// <summary>
		/// <para>Opens the printer settings screen.</para>
		/// </summary>
		/// <remarks>API v4.4-FIX190</remarks>
		public static readonly string PrintPreview_PrinterSettings = nameof(PrintPreview_PrinterSettings);

		/// <summary>
		/// <para>Zoom in.</para>
		/// </summary>
		/// <remarks>API v4.4-FIX190</remarks>
		public static readonly string PrintPreview_ZoomIn = nameof(PrintPreview_ZoomIn);

		/// <summary>
		/// <para>Zoom out.</para>
		/// </summary>
		/// <remarks>API v4.4-FIX190</remarks>
		public static readonly string PrintPreview_ZoomOut = nameof(PrintPreview_ZoomOut);

		/// <summary>
		/// <para>Zoom to 100%.</para>
		/// </summary>
		/// <remarks>API v4.4-FIX190</remarks>
		public static readonly string PrintPreview_ShowActualSize = nameof(PrintPreview_ShowActualSize);

		/// <summary>
		/// <para>Zoom 100% or 50% depending on selected print format.</para>
		/// </summary>
		/// <remarks>API v4.4-FIX190</remarks>
		public static readonly string PrintPreview_FitToWidth = nameof(PrintPreview_FitToWidth);

		/// <summary>
		/// <para>Zoom out to show entire preview in window.</para>
		/// </summary>
		/// <remarks>API v4.4-FIX190</remarks>
    public static readonly string PrintPreview_FitToWholePage = nameof(PrintPreview_FitToWholePage);

    // view filter
    public static readonly string ViewFilter_AddSharpen = nameof(ViewFilter_AddSharpen);

    public static readonly string ViewFilter_AddRelief = nameof(ViewFilter_AddRelief);

    public static readonly string ViewFilter_AddOptimizeContrast = nameof(ViewFilter_AddOptimizeContrast);

    public static readonly string ViewFilter_AddNoiseReduction = nameof(ViewFilter_AddNoiseReduction);

    /// <summary>
    /// This ID is a literal that differs from the field name, so renaming the field does not change
    /// it.
    /// </summary>
    public static readonly string ViewFilter_AddLowpass = "ViewFilter_AddLowpassFilter";

    public static readonly string ViewFilter_Reset = nameof(ViewFilter_Reset);
  }
}
