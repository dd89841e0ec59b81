namespace VelnoLin.Shell.Resources.Properties
{
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Von der StronglyTypedResourceBuilder-Klasse
    // über ein Werkzeug wie ResGen oder Visual Studio automatisch generiert.
    // Zum Hinzufügen oder Entfernen eines Members die .ResX-Datei bearbeiten und dann ResGen
    // mit der /str-Option erneut ausführen oder das VS-Projekt neu generieren.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class WidgetResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal WidgetResources() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VelnoLin.Shell.Resources.Properties.WidgetResources", typeof(WidgetResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Setzt die Thread.CurrentUICulture-Eigenschaft aller
        ///   Ressourcenzuordnungen, die mithilfe dieser stark typisierten Ressourcenklasse durchgeführt werden.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string ColorPicker_Apply {
            get {
                return ResourceManager.GetString("ColorPicker_Apply", resourceCulture);
            }
        }
        
        public static string ColorPicker_Cancel {
            get {
                return ResourceManager.GetString("ColorPicker_Cancel", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_Acquisition {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_Acquisition", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_AcquisitionDate {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_AcquisitionDate", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_acquisitionDriver {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_acquisitionDriver", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_AcquisitionTitle {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_AcquisitionTitle", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_acquisitionVersion {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_acquisitionVersion", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_AditionalInfoTitle {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_AditionalInfoTitle", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_aec {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_aec", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_AnatomicRegions {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_AnatomicRegions", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_angular {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_angular", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_anomaly {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_anomaly", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_Dap {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_Dap", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_Details {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_Details", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_DeviceSerial {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_DeviceSerial", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_DiaphragmSerial {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_DiaphragmSerial", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_dimensions {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_dimensions", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_ExecutingUser {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_ExecutingUser", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_fastScan {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_fastScan", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_forheadSupport {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_forheadSupport", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_hardware {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_hardware", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_ImageBrightness {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_ImageBrightness", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_ImageContrast {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_ImageContrast", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_ImageProcessingVersion {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_ImageProcessingVersion", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_ImageSettings {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_ImageSettings", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_IndicationReason {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_IndicationReason", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_jawForm {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_jawForm", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_large {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_large", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_location {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_location", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_MediaName {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_MediaName", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_medium {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_medium", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_off {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_off", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_on {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_on", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_PatientAge {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_PatientAge", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_pointed {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_pointed", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_producer {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_producer", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_ProgrammBaseName {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_ProgrammBaseName", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_programNumber {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_programNumber", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_RadiationDuration {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_RadiationDuration", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_regular {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_regular", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_scanSpeed {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_scanSpeed", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_SequenceID {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_SequenceID", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_small {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_small", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_SoftwareVersion {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_SoftwareVersion", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_TakeTime {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_TakeTime", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_templeWidth {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_templeWidth", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_tripodHeight {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_tripodHeight", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_TubeSerial {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_TubeSerial", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_XRayDetectorSerialNo {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_XRayDetectorSerialNo", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_XRayTubeCurrent {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_XRayTubeCurrent", resourceCulture);
            }
        }
        
        public static string Label_MediaFrameInfoWidgetView_XRayTubeVoltage {
            get {
                return ResourceManager.GetString("Label_MediaFrameInfoWidgetView_XRayTubeVoltage", resourceCulture);
            }
        }
        
        public static string Label_PercentageCharacter {
            get {
                return ResourceManager.GetString("Label_PercentageCharacter", resourceCulture);
            }
        }
        
        public static string LockHelper_MediaIsLockedNotification {
            get {
                return ResourceManager.GetString("LockHelper_MediaIsLockedNotification", resourceCulture);
            }
        }
        
        public static string MediaDeleteDialog_CannotDeleteDueToAlreadyDeleted {
            get {
                return ResourceManager.GetString("MediaDeleteDialog_CannotDeleteDueToAlreadyDeleted", resourceCulture);
            }
        }
        
        public static string MediaDeleteDialog_CannotDeleteDueToBeingPartOfAFMXSeries {
            get {
                return ResourceManager.GetString("MediaDeleteDialog_CannotDeleteDueToBeingPartOfAFMXSeries", resourceCulture);
            }
        }
        
        public static string MediaDeleteDialog_CannotDeleteDueToFailedLock {
            get {
                return ResourceManager.GetString("MediaDeleteDialog_CannotDeleteDueToFailedLock", resourceCulture);
            }
        }
        
        public static string MediaDeleteDialog_CannotDeleteDueToInvalidOpenCount {
            get {
                return ResourceManager.GetString("MediaDeleteDialog_CannotDeleteDueToInvalidOpenCount", resourceCulture);
            }
        }
        
        public static string MediaDeleteDialog_CannotHideDueToAlreadyHidden {
            get {
                return ResourceManager.GetString("MediaDeleteDialog_CannotHideDueToAlreadyHidden", resourceCulture);
            }
        }
        
        public static string MediaDeleteDialog_CannotHideDueToBeingPartOfAFMXSeries {
            get {
                return ResourceManager.GetString("MediaDeleteDialog_CannotHideDueToBeingPartOfAFMXSeries", resourceCulture);
            }
        }
        
        public static string MediaDeleteDialog_CannotHideDueToFailedLock {
            get {
                return ResourceManager.GetString("MediaDeleteDialog_CannotHideDueToFailedLock", resourceCulture);
            }
        }
        
        public static string MediaDeleteDialog_CannotHideDueToInvalidOpenCount {
            get {
                return ResourceManager.GetString("MediaDeleteDialog_CannotHideDueToInvalidOpenCount", resourceCulture);
            }
        }
        
        public static string MediaDeleteDialog_NotAuthenticated {
            get {
                return ResourceManager.GetString("MediaDeleteDialog_NotAuthenticated", resourceCulture);
            }
        }
        
        public static string MediaEraser_MediaNotDeleted {
            get {
                return ResourceManager.GetString("MediaEraser_MediaNotDeleted", resourceCulture);
            }
        }
        
        public static string MediaEraser_MediaNotHidden {
            get {
                return ResourceManager.GetString("MediaEraser_MediaNotHidden", resourceCulture);
            }
        }
        
        public static string MediaRestoreDialog_MediaRestoreNotPossible {
            get {
                return ResourceManager.GetString("MediaRestoreDialog_MediaRestoreNotPossible", resourceCulture);
            }
        }
        
        public static string MediaRestoreDialog_MediaUnHideNotPossible {
            get {
                return ResourceManager.GetString("MediaRestoreDialog_MediaUnHideNotPossible", resourceCulture);
            }
        }
        
        public static string MediaRestoreDialog_QuestionRestoreMedia {
            get {
                return ResourceManager.GetString("MediaRestoreDialog_QuestionRestoreMedia", resourceCulture);
            }
        }
        
        public static string MediaRestoreDialog_QuestionUnHideMedia {
            get {
                return ResourceManager.GetString("MediaRestoreDialog_QuestionUnHideMedia", resourceCulture);
            }
        }
        
        public static string MediaRestoreDialog_RestoreMedia {
            get {
                return ResourceManager.GetString("MediaRestoreDialog_RestoreMedia", resourceCulture);
            }
        }
        
        public static string MediaRestoreDialog_UnHideMedia {
            get {
                return ResourceManager.GetString("MediaRestoreDialog_UnHideMedia", resourceCulture);
            }
        }
        
        public static string MoveMediaDialog_NotAuthenticated {
            get {
                return ResourceManager.GetString("MoveMediaDialog_NotAuthenticated", resourceCulture);
            }
        }
        
        public static string PatientDeleteDialog_NotAuthenticated {
            get {
                return ResourceManager.GetString("PatientDeleteDialog_NotAuthenticated", resourceCulture);
            }
        }
        
        public static string ToolTip_DisabledMultipleImagePrintCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_DisabledMultipleImagePrintCommandWidget", resourceCulture);
            }
        }
        
        public static string ToolTip_DisabledResetBrightnessContrastCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_DisabledResetBrightnessContrastCommandWidget", resourceCulture);
            }
        }
        
        public static string ToolTip_DisabledSingleImagePrintCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_DisabledSingleImagePrintCommandWidget", resourceCulture);
            }
        }
        
        public static string ToolTip_DisabledToggleAdjustmentModeCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_DisabledToggleAdjustmentModeCommandWidget", resourceCulture);
            }
        }
        
        public static string ToolTip_DisabledToggleAngleMeasurementCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_DisabledToggleAngleMeasurementCommandWidget", resourceCulture);
            }
        }
        
        public static string ToolTip_DisabledToggleClipping3DCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_DisabledToggleClipping3DCommandWidget", resourceCulture);
            }
        }
        
        public static string ToolTip_DisabledToggleDensityMeasurementCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_DisabledToggleDensityMeasurementCommandWidget", resourceCulture);
            }
        }
        
        public static string ToolTip_DisabledToggleDistanceMeasurementCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_DisabledToggleDistanceMeasurementCommandWidget", resourceCulture);
            }
        }
        
        public static string ToolTip_DisabledToggleFreeLineDrawingCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_DisabledToggleFreeLineDrawingCommandWidget", resourceCulture);
            }
        }
        
        public static string ToolTip_DisabledToggleFreeTextCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_DisabledToggleFreeTextCommandWidget", resourceCulture);
            }
        }
        
        public static string ToolTip_DisabledToggleReferenceMeasurementCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_DisabledToggleReferenceMeasurementCommandWidget", resourceCulture);
            }
        }
        
        public static string ToolTip_DisabledViewInLightBox {
            get {
                return ResourceManager.GetString("ToolTip_DisabledViewInLightBox", resourceCulture);
            }
        }
        
        public static string ToolTip_EnabledMultipleImagePrintCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_EnabledMultipleImagePrintCommandWidget", resourceCulture);
            }
        }
        
        public static string ToolTip_EnabledOpenAnatomicRegionEditor {
            get {
                return ResourceManager.GetString("ToolTip_EnabledOpenAnatomicRegionEditor", resourceCulture);
            }
        }
        
        public static string ToolTip_EnabledResetBrightnessContrastCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_EnabledResetBrightnessContrastCommandWidget", resourceCulture);
            }
        }
        
        public static string ToolTip_EnabledSingleImagePrintCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_EnabledSingleImagePrintCommandWidget", resourceCulture);
            }
        }
        
        public static string ToolTip_EnabledToggleAdjustmentModeCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_EnabledToggleAdjustmentModeCommandWidget", resourceCulture);
            }
        }
        
        public static string ToolTip_EnabledToggleAngleMeasurementCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_EnabledToggleAngleMeasurementCommandWidget", resourceCulture);
            }
        }
        
        public static string ToolTip_EnabledToggleClipping3DCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_EnabledToggleClipping3DCommandWidget", resourceCulture);
            }
        }
        
        public static string ToolTip_EnabledToggleDensityMeasurementCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_EnabledToggleDensityMeasurementCommandWidget", resourceCulture);
            }
        }
        
        public static string ToolTip_EnabledToggleDistanceMeasurementCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_EnabledToggleDistanceMeasurementCommandWidget", resourceCulture);
            }
        }
        
        public static string ToolTip_EnabledToggleFreeLineDrawingCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_EnabledToggleFreeLineDrawingCommandWidget", resourceCulture);
            }
        }
        
        public static string ToolTip_EnabledToggleFreeTextCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_EnabledToggleFreeTextCommandWidget", resourceCulture);
            }
        }
        
        public static string ToolTip_EnabledToggleReferenceMeasurementCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_EnabledToggleReferenceMeasurementCommandWidget", resourceCulture);
            }
        }
        
        public static string ToolTip_EnabledViewInLightBox {
            get {
                return ResourceManager.GetString("ToolTip_EnabledViewInLightBox", resourceCulture);
            }
        }
        
        public static string ToolTip_Pin {
            get {
                return ResourceManager.GetString("ToolTip_Pin", resourceCulture);
            }
        }
        
        public static string Units_MediaFrameInfoWidgetView_Dap {
            get {
                return ResourceManager.GetString("Units_MediaFrameInfoWidgetView_Dap", resourceCulture);
            }
        }
        
        public static string Units_MediaFrameInfoWidgetView_dimensions {
            get {
                return ResourceManager.GetString("Units_MediaFrameInfoWidgetView_dimensions", resourceCulture);
            }
        }
        
        public static string Units_MediaFrameInfoWidgetView_forheadSupport {
            get {
                return ResourceManager.GetString("Units_MediaFrameInfoWidgetView_forheadSupport", resourceCulture);
            }
        }
        
        public static string Units_MediaFrameInfoWidgetView_PatientAge {
            get {
                return ResourceManager.GetString("Units_MediaFrameInfoWidgetView_PatientAge", resourceCulture);
            }
        }
        
        public static string Units_MediaFrameInfoWidgetView_RadiationDuration {
            get {
                return ResourceManager.GetString("Units_MediaFrameInfoWidgetView_RadiationDuration", resourceCulture);
            }
        }
        
        public static string Units_MediaFrameInfoWidgetView_tripodHeight {
            get {
                return ResourceManager.GetString("Units_MediaFrameInfoWidgetView_tripodHeight", resourceCulture);
            }
        }
        
        public static string Units_MediaFrameInfoWidgetView_XRayTubeCurrent {
            get {
                return ResourceManager.GetString("Units_MediaFrameInfoWidgetView_XRayTubeCurrent", resourceCulture);
            }
        }
        
        public static string Units_MediaFrameInfoWidgetView_XRayTubeVoltage {
            get {
                return ResourceManager.GetString("Units_MediaFrameInfoWidgetView_XRayTubeVoltage", resourceCulture);
            }
        }
        
        public static string WidgetCategories_Analysis {
            get {
                return ResourceManager.GetString("WidgetCategories_Analysis", resourceCulture);
            }
        }
        
        public static string WidgetCategories_FrameManipulation {
            get {
                return ResourceManager.GetString("WidgetCategories_FrameManipulation", resourceCulture);
            }
        }
        
        public static string WidgetCategories_Info {
            get {
                return ResourceManager.GetString("WidgetCategories_Info", resourceCulture);
            }
        }
        
        public static string WidgetCategories_Layout {
            get {
                return ResourceManager.GetString("WidgetCategories_Layout", resourceCulture);
            }
        }
        
        public static string WidgetCategories_Printing {
            get {
                return ResourceManager.GetString("WidgetCategories_Printing", resourceCulture);
            }
        }
        
        public static string WidgetCategories_UserDefined {
            get {
                return ResourceManager.GetString("WidgetCategories_UserDefined", resourceCulture);
            }
        }
        
        public static string WidgetCategories_WorkspaceManipulation {
            get {
                return ResourceManager.GetString("WidgetCategories_WorkspaceManipulation", resourceCulture);
            }
        }
    }
}
