namespace Evvovik.Sidexis.Common.Resources.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources
    {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Evvovik.Sidexis.Common.Resources.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        public static string CloseApplicationFailed {
            get {
                return ResourceManager.GetString("CloseApplicationFailed", resourceCulture);
            }
        }

        public static string CommandLineParamNotSupported {
            get {
                return ResourceManager.GetString("CommandLineParamNotSupported", resourceCulture);
            }
        }

        public static string ComparePlusAdjustmentFailed {
            get {
                return ResourceManager.GetString("ComparePlusAdjustmentFailed", resourceCulture);
            }
        }

        public static string ContextMenu_3DAdjust {
            get {
                return ResourceManager.GetString("ContextMenu_3DAdjust", resourceCulture);
            }
        }

        public static string ContextMenu_CadCamEditor {
            get {
                return ResourceManager.GetString("ContextMenu_CadCamEditor", resourceCulture);
            }
        }

        public static string ContextMenu_CopyToClipboard {
            get {
                return ResourceManager.GetString("ContextMenu_CopyToClipboard", resourceCulture);
            }
        }

        public static string ContextMenu_PanoramaEditor {
            get {
                return ResourceManager.GetString("ContextMenu_PanoramaEditor", resourceCulture);
            }
        }

        public static string ContextMenu_ResetSliceRotations {
            get {
                return ResourceManager.GetString("ContextMenu_ResetSliceRotations", resourceCulture);
            }
        }

        public static string ContextMenu_TransferFunctionEditor {
            get {
                return ResourceManager.GetString("ContextMenu_TransferFunctionEditor", resourceCulture);
            }
        }

        public static string DeviceAquisitionStartNotPossible {
            get {
                return ResourceManager.GetString("DeviceAquisitionStartNotPossible", resourceCulture);
            }
        }

        public static string EntryCanNotBeEmpty {
            get {
                return ResourceManager.GetString("EntryCanNotBeEmpty", resourceCulture);
            }
        }

        public static string ErrorExecutingCommandLineParam {
            get {
                return ResourceManager.GetString("ErrorExecutingCommandLineParam", resourceCulture);
            }
        }

        public static string Examination_Phase_Name {
            get {
                return ResourceManager.GetString("Examination_Phase_Name", resourceCulture);
            }
        }
        
        public static string ExposureSettings {
            get {
                return ResourceManager.GetString("ExposureSettings", resourceCulture);
            }
        }
        
        public static string FileSelection_AllFiles {
            get {
                return ResourceManager.GetString("FileSelection_AllFiles", resourceCulture);
            }
        }
        
        public static string FileSelection_IconFiles {
            get {
                return ResourceManager.GetString("FileSelection_IconFiles", resourceCulture);
            }
        }
        
        public static string FileSelection_ImageFiles {
            get {
                return ResourceManager.GetString("FileSelection_ImageFiles", resourceCulture);
            }
        }

        public static string FolderDoesNotExist {
            get {
                return ResourceManager.GetString("FolderDoesNotExist", resourceCulture);
            }
        }

        public static string GhostText_PatientSearch {
            get {
                return ResourceManager.GetString("GhostText_PatientSearch", resourceCulture);
            }
        }
        
        public static string GitterSwitch {
            get {
                return ResourceManager.GetString("GitterSwitch", resourceCulture);
            }
        }
        
        public static string HelpTitle {
            get {
                return ResourceManager.GetString("HelpTitle", resourceCulture);
            }
        }

        public static string HourString {
            get {
                return ResourceManager.GetString("HourString", resourceCulture);
            }
        }

        public static string Label_3DView {
            get {
                return ResourceManager.GetString("Label_3DView", resourceCulture);
            }
        }

        public static string Label_AxialSliceView {
            get {
                return ResourceManager.GetString("Label_AxialSliceView", resourceCulture);
            }
        }

        public static string Label_Cancel {
            get {
                return ResourceManager.GetString("Label_Cancel", resourceCulture);
            }
        }

        public static string Label_CancelRestore {
            get {
                return ResourceManager.GetString("Label_CancelRestore", resourceCulture);
            }
        }

        public static string Label_CephAPView {
            get {
                return ResourceManager.GetString("Label_CephAPView", resourceCulture);
            }
        }

        public static string Label_CephLateralView {
            get {
                return ResourceManager.GetString("Label_CephLateralView", resourceCulture);
            }
        }

        public static string Label_CephPAView {
            get {
                return ResourceManager.GetString("Label_CephPAView", resourceCulture);
            }
        }

        public static string Label_ChangeView {
            get {
                return ResourceManager.GetString("Label_ChangeView", resourceCulture);
            }
        }

        public static string Label_CoronalSliceView {
            get {
                return ResourceManager.GetString("Label_CoronalSliceView", resourceCulture);
            }
        }

        public static string Label_CreationTime {
            get {
                return ResourceManager.GetString("Label_CreationTime", resourceCulture);
            }
        }

        public static string Label_Discard {
            get {
                return ResourceManager.GetString("Label_Discard", resourceCulture);
            }
        }

        public static string Label_Info {
            get {
                return ResourceManager.GetString("Label_Info", resourceCulture);
            }
        }

        public static string Label_LastChangedTime {
            get {
                return ResourceManager.GetString("Label_LastChangedTime", resourceCulture);
            }
        }

        public static string Label_LongTextHint {
            get {
                return ResourceManager.GetString("Label_LongTextHint", resourceCulture);
            }
        }

        public static string Label_LSAView {
            get {
                return ResourceManager.GetString("Label_LSAView", resourceCulture);
            }
        }

        public static string Label_Name {
            get {
                return ResourceManager.GetString("Label_Name", resourceCulture);
            }
        }

        public static string Label_Overwrite {
            get {
                return ResourceManager.GetString("Label_Overwrite", resourceCulture);
            }
        }

        public static string Label_OverwriteHint {
            get {
                return ResourceManager.GetString("Label_OverwriteHint", resourceCulture);
            }
        }

        public static string Label_OverwriteHintLock {
            get {
                return ResourceManager.GetString("Label_OverwriteHintLock", resourceCulture);
            }
        }

        public static string Label_PanoramaView {
            get {
                return ResourceManager.GetString("Label_PanoramaView", resourceCulture);
            }
        }

        public static string Label_SagittalSliceView {
            get {
                return ResourceManager.GetString("Label_SagittalSliceView", resourceCulture);
            }
        }

        public static string Label_Save {
            get {
                return ResourceManager.GetString("Label_Save", resourceCulture);
            }
        }

        public static string Label_SaveSessionAs {
            get {
                return ResourceManager.GetString("Label_SaveSessionAs", resourceCulture);
            }
        }

        public static string Label_TSAView {
            get {
                return ResourceManager.GetString("Label_TSAView", resourceCulture);
            }
        }

        public static string Label_Warning {
            get {
                return ResourceManager.GetString("Label_Warning", resourceCulture);
            }
        }
        
        public static string MediaFrame_IsOblique {
            get {
                return ResourceManager.GetString("MediaFrame_IsOblique", resourceCulture);
            }
        }
        
        public static string Menuheader_About {
            get {
                return ResourceManager.GetString("Menuheader_About", resourceCulture);
            }
        }

        public static string MenuItem_DeleteSession {
            get {
                return ResourceManager.GetString("MenuItem_DeleteSession", resourceCulture);
            }
        }
        
        public static string MeshDescriptor_Buccal_Text {
            get {
                return ResourceManager.GetString("MeshDescriptor_Buccal_Text", resourceCulture);
            }
        }
        
        public static string MeshDescriptor_LowerJaw_Text {
            get {
                return ResourceManager.GetString("MeshDescriptor_LowerJaw_Text", resourceCulture);
            }
        }
        
        public static string MeshDescriptor_Object_Text {
            get {
                return ResourceManager.GetString("MeshDescriptor_Object_Text", resourceCulture);
            }
        }
        
        public static string MeshDescriptor_Other_Text {
            get {
                return ResourceManager.GetString("MeshDescriptor_Other_Text", resourceCulture);
            }
        }
        
        public static string MeshDescriptor_UpperJaw_Text {
            get {
                return ResourceManager.GetString("MeshDescriptor_UpperJaw_Text", resourceCulture);
            }
        }
        
        public static string MinuteString {
            get {
                return ResourceManager.GetString("MinuteString", resourceCulture);
            }
        }
        
        public static string MirrorImageCurrent {
            get {
                return ResourceManager.GetString("MirrorImageCurrent", resourceCulture);
            }
        }
        
        public static string MirrorImageMessage {
            get {
                return ResourceManager.GetString("MirrorImageMessage", resourceCulture);
            }
        }
        
        public static string MirrorImagePreview {
            get {
                return ResourceManager.GetString("MirrorImagePreview", resourceCulture);
            }
        }
        
        public static string MirrorImageQuestion {
            get {
                return ResourceManager.GetString("MirrorImageQuestion", resourceCulture);
            }
        }
        
        public static string MirrorImageTitle {
            get {
                return ResourceManager.GetString("MirrorImageTitle", resourceCulture);
            }
        }

        public static string ModuleInitializationIsRunning {
            get {
                return ResourceManager.GetString("ModuleInitializationIsRunning", resourceCulture);
            }
        }
        
		
        public static string MoveMediaContextMenu {
            get {
                return ResourceManager.GetString("MoveMediaContextMenu", resourceCulture);
            }
        }
        
        public static string MoveMediaContextMenuTooltip {
            get {
                return ResourceManager.GetString("MoveMediaContextMenuTooltip", resourceCulture);
            }
        }
        
        public static string MoveMediaDisabledContextMenuTooltip {
            get {
                return ResourceManager.GetString("MoveMediaDisabledContextMenuTooltip", resourceCulture);
            }
        }

        public static string NameCanNotBeEmpty {
            get {
                return ResourceManager.GetString("NameCanNotBeEmpty", resourceCulture);
            }
        }

        public static string NoWritePermission {
            get {
                return ResourceManager.GetString("NoWritePermission", resourceCulture);
            }
        }

        public static string ObjectBrowserWidgetView_BoneValueShift {
            get {
                return ResourceManager.GetString("ObjectBrowserWidgetView_BoneValueShift", resourceCulture);
            }
        }

        public static string Output_Phase_Name {
            get {
                return ResourceManager.GetString("Output_Phase_Name", resourceCulture);
            }
        }

        public static string Plan_Phase_Name {
            get {
                return ResourceManager.GetString("Plan_Phase_Name", resourceCulture);
            }
        }
        
        public static string PresentationConfigurationTitle {
            get {
                return ResourceManager.GetString("PresentationConfigurationTitle", resourceCulture);
            }
        }

        public static string Progress_Overall {
            get {
                return ResourceManager.GetString("Progress_Overall", resourceCulture);
            }
        }

        public static string Progress_PreparingDisplay {
            get {
                return ResourceManager.GetString("Progress_PreparingDisplay", resourceCulture);
            }
        }

        public static string ResetConfiguration {
            get {
                return ResourceManager.GetString("ResetConfiguration", resourceCulture);
            }
        }

        public static string RestartRequiredContinueOption {
            get {
                return ResourceManager.GetString("RestartRequiredContinueOption", resourceCulture);
            }
        }

        public static string RestartRequiredMessage {
            get {
                return ResourceManager.GetString("RestartRequiredMessage", resourceCulture);
            }
        }

        public static string SaveSession_NoSessionNameHint {
            get {
                return ResourceManager.GetString("SaveSession_NoSessionNameHint", resourceCulture);
            }
        }

        public static string SaveSessionHeadline {
            get {
                return ResourceManager.GetString("SaveSessionHeadline", resourceCulture);
            }
        }

        public static string SecondString {
            get {
                return ResourceManager.GetString("SecondString", resourceCulture);
            }
        }

      public static string SplashScreen_Label_Loading {
            get {
                return ResourceManager.GetString("SplashScreen_Label_Loading", resourceCulture);
            }
        }
        
        public static string SplashScreen_Label_Rights {
            get {
                return ResourceManager.GetString("SplashScreen_Label_Rights", resourceCulture);
            }
        }

        public static string StartupDialog_NoD3DRendering {
            get {
                return ResourceManager.GetString("StartupDialog_NoD3DRendering", resourceCulture);
            }
        }
        
        public static string StartupMessage_ModulesNotLoaded {
            get {
                return ResourceManager.GetString("StartupMessage_ModulesNotLoaded", resourceCulture);
            }
        }

        public static string Timeline_ClassificationLabel_3D {
            get {
                return ResourceManager.GetString("Timeline_ClassificationLabel_3D", resourceCulture);
            }
        }

        public static string Timeline_ClassificationLabel_CadCam {
            get {
                return ResourceManager.GetString("Timeline_ClassificationLabel_CadCam", resourceCulture);
            }
        }

        public static string Timeline_ClassificationLabel_Ceph {
            get {
                return ResourceManager.GetString("Timeline_ClassificationLabel_Ceph", resourceCulture);
            }
        }

        public static string Timeline_ClassificationLabel_IO {
            get {
                return ResourceManager.GetString("Timeline_ClassificationLabel_IO", resourceCulture);
            }
        }

        public static string Timeline_ClassificationLabel_Other {
            get {
                return ResourceManager.GetString("Timeline_ClassificationLabel_Other", resourceCulture);
            }
        }

        public static string Timeline_ClassificationLabel_Pan {
            get {
                return ResourceManager.GetString("Timeline_ClassificationLabel_Pan", resourceCulture);
            }
        }

        public static string Timeline_ClassificationLabel_Photo {
            get {
                return ResourceManager.GetString("Timeline_ClassificationLabel_Photo", resourceCulture);
            }
        }

        public static string Timeline_ClassificationLabel_Plan {
            get {
                return ResourceManager.GetString("Timeline_ClassificationLabel_Plan", resourceCulture);
            }
        }

        public static string Timeline_ClassificationLabel_ViewSet {
            get {
                return ResourceManager.GetString("Timeline_ClassificationLabel_ViewSet", resourceCulture);
            }
        }

        public static string Title_Session {
            get {
                return ResourceManager.GetString("Title_Session", resourceCulture);
            }
        }

        public static string Title_Session_Copy {
            get {
                return ResourceManager.GetString("Title_Session_Copy", resourceCulture);
            }
        }

        public static string Title_Untitled {
            get {
                return ResourceManager.GetString("Title_Untitled", resourceCulture);
            }
        }

        public static string ToolTip_3DView {
            get {
                return ResourceManager.GetString("ToolTip_3DView", resourceCulture);
            }
        }

        public static string ToolTip_AxialSliceView {
            get {
                return ResourceManager.GetString("ToolTip_AxialSliceView", resourceCulture);
            }
        }

        public static string ToolTip_CadCamEditor {
            get {
                return ResourceManager.GetString("ToolTip_CadCamEditor", resourceCulture);
            }
        }

        public static string ToolTip_CadCamEditor_Disabled {
            get {
                return ResourceManager.GetString("ToolTip_CadCamEditor_Disabled", resourceCulture);
            }
        }

        public static string ToolTip_CanNotSignOffCurrentPatient {
            get {
                return ResourceManager.GetString("ToolTip_CanNotSignOffCurrentPatient", resourceCulture);
            }
        }

        public static string ToolTip_CephAPView {
            get {
                return ResourceManager.GetString("ToolTip_CephAPView", resourceCulture);
            }
        }

        public static string ToolTip_CephLateralView {
            get {
                return ResourceManager.GetString("ToolTip_CephLateralView", resourceCulture);
            }
        }

        public static string ToolTip_CephPAView {
            get {
                return ResourceManager.GetString("ToolTip_CephPAView", resourceCulture);
            }
        }

        public static string ToolTip_CopyToClipboard {
            get {
                return ResourceManager.GetString("ToolTip_CopyToClipboard", resourceCulture);
            }
        }

        public static string ToolTip_CoronalSliceView {
            get {
                return ResourceManager.GetString("ToolTip_CoronalSliceView", resourceCulture);
            }
        }

        public static string ToolTip_DeleteCurrentSession {
            get {
                return ResourceManager.GetString("ToolTip_DeleteCurrentSession", resourceCulture);
            }
        }

        public static string ToolTip_LSAView {
            get {
                return ResourceManager.GetString("ToolTip_LSAView", resourceCulture);
            }
        }

        public static string ToolTip_PanoramaEditor {
            get {
                return ResourceManager.GetString("ToolTip_PanoramaEditor", resourceCulture);
            }
        }

        public static string ToolTip_PanoramaView {
            get {
                return ResourceManager.GetString("ToolTip_PanoramaView", resourceCulture);
            }
        }

        public static string ToolTip_ResetSliceRotations {
            get {
                return ResourceManager.GetString("ToolTip_ResetSliceRotations", resourceCulture);
            }
        }

        public static string ToolTip_ResetSliceRotations_Disabled {
            get {
                return ResourceManager.GetString("ToolTip_ResetSliceRotations_Disabled", resourceCulture);
            }
        }

        public static string ToolTip_SagittalSliceView {
            get {
                return ResourceManager.GetString("ToolTip_SagittalSliceView", resourceCulture);
            }
        }

        public static string ToolTip_SessionCannotBeSavedDueToSaveAtOtherStation {
            get {
                return ResourceManager.GetString("ToolTip_SessionCannotBeSavedDueToSaveAtOtherStation", resourceCulture);
            }
        }

        public static string ToolTip_TransferFunctionEditor {
            get {
                return ResourceManager.GetString("ToolTip_TransferFunctionEditor", resourceCulture);
            }
        }

        public static string ToolTip_TransferFunctionEditor_Disabled {
            get {
                return ResourceManager.GetString("ToolTip_TransferFunctionEditor_Disabled", resourceCulture);
            }
        }

        public static string ToolTip_TSAView {
            get {
                return ResourceManager.GetString("ToolTip_TSAView", resourceCulture);
            }
        }

        public static string UnobservedTaskException {
            get {
                return ResourceManager.GetString("UnobservedTaskException", resourceCulture);
            }
        }

        public static string Viewset_Message_Retake_Failed {
            get {
                return ResourceManager.GetString("Viewset_Message_Retake_Failed", resourceCulture);
            }
        }

        public static string Viewset_Tooltip_Button_Play {
            get {
                return ResourceManager.GetString("Viewset_Tooltip_Button_Play", resourceCulture);
            }
        }

        public static string Viewset_Tooltip_Button_Retake_Disabled {
            get {
                return ResourceManager.GetString("Viewset_Tooltip_Button_Retake_Disabled", resourceCulture);
            }
        }

        public static string Viewset_Tooltip_Button_Retake_Enabled {
            get {
                return ResourceManager.GetString("Viewset_Tooltip_Button_Retake_Enabled", resourceCulture);
            }
        }

        public static string WaitOverlayMoreInformation {
            get {
                return ResourceManager.GetString("WaitOverlayMoreInformation", resourceCulture);
            }
        }
        
        public static string Warning_ErroneousMedia {
            get {
                return ResourceManager.GetString("Warning_ErroneousMedia", resourceCulture);
            }
        }
        
        public static string Warning_IncompleteVolumeDisplayed {
            get {
                return ResourceManager.GetString("Warning_IncompleteVolumeDisplayed", resourceCulture);
            }
        }

        public static string Warning_IsOutsourced {
            get {
                return ResourceManager.GetString("Warning_IsOutsourced", resourceCulture);
            }
        }

        public static string Warning_LowSpaceInPDATA {
            get {
                return ResourceManager.GetString("Warning_LowSpaceInPDATA", resourceCulture);
            }
        }

        public static string Warning_MediaHasMoved {
            get {
                return ResourceManager.GetString("Warning_MediaHasMoved", resourceCulture);
            }
        }

        public static string Warning_MediatypeNotSupported {
            get {
                return ResourceManager.GetString("Warning_MediatypeNotSupported", resourceCulture);
            }
        }

        public static string Warning_NotAvailableOn32Bit {
            get {
                return ResourceManager.GetString("Warning_NotAvailableOn32Bit", resourceCulture);
            }
        }
        
        public static string Warning_OpenMediaFailed {
            get {
                return ResourceManager.GetString("Warning_OpenMediaFailed", resourceCulture);
            }
        }
    }
}
