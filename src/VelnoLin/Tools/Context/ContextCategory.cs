namespace VelnoLin.Tools.Context
{
    /// <summary>
    /// A hierarchical list of possible contexts for the FENTERIX User interface
    /// </summary>
    public enum ContextCategory
    {
        /// <summary>
        /// Numbering starts at 1000, so every later member is 1000 or more, MediaCreation being
        /// 1001.
        /// </summary>
        Void = 1000,

        //Global Context
        MediaCreation, Filter, MouseSink,

        //GlobalCategories
        Program,

        //Exam Contexts
        ExamImportSingleFile, ExamExportSingleFile, ExamPrint, ExamInteractionMode,

        //Media Contexts
        MediaImport, MediaExport, MediaPrint, MediaInteractionMode,

        //UI Contexts

        UiCommandWorkspace, UiExamImport, UiExamExport,
        /// <summary>
        /// New members should be added at the end, because inserting one shifts every value after
        /// it.
        /// </summary>
        UiExamPrintPreview, UiMediaImport, UiMediaExport, UiMediaPrintPreview,
        UiPatientDisplay, UiWorkspaceMenu, UiWorkspaceNavigation, UiWorkspace,
        UiProductLogo, UiCompanyLogo, UiStatusBar, UiTitle,
        UiConfiguration, UiControlExam, UiControlWorkspace,
        UiControlMedia, UiControlFrame,

        UiWorkspacePopup,
        UiWorkspaceTop,
        UiPatientDisplayFS,

        /// <summary>
        /// Overlay layers above the main workspace, for topmost, modal and docked content.
        /// </summary>
        UiTopMostLayer,
        UiModalLayer,
        UiTransparentModalLayer,
        UiLeftDockLayer,
        UiRightDockLayer,
        UiBottomDockLayer,

        UiStaticMessage,
        UiStatusIndicator,

        /// <summary>
        /// Categories of the shell: the workspace view and the forms it shows above it.
        /// </summary>
        Workspace,
        ActiveForm,
        ModalForm,
        SystemModalForm,

        /// <summary>
        /// The command by which a view is reached in the workspace navigation.
        /// </summary>
        Navigation,

        //Sidexis common, export and reporting contexts
        GlobalContextCategory, Session, Important, MediaFrame, Presentation,
        Datasheet, EmailExport, EmailExportOptions, ExportImages, ExportImagesOptions,

        // A view that stands in every context, and the indicator that a floating window shows in the main window
        All,
        MainWindowIndicator,

        // The export view of image analysis, and the toolbox of a workspace
        ImageAnalysis,
        Toolbox,

        /// <summary>
        /// Categories of the media screens: the workspaces, the galleries, the editors shown above a workspace, and
        /// the thumbnail dock at the bottom (Dock2).
        /// </summary>
        Global,
        ActiveMediaDocument,
        Examination3D,
        LightDeskContext,
        Context7,
        MediaGallery,
        SessionGallery,
        MediaManagement,
        MediaWorkspaceNavigation,
        RelatedMediaSession,
        TransferFunctionEditor,
        VolumeAdjustment,
        VolumeGeneration,
        PanoramaExam,
        Dock2,

        // The application's own areas: its main view, content, overlays, tool and menu bars, progress messages,
        // settings, patient and diagnosis views
        Main,
        Content,
        ContentActive,
        ChildWorkspace,
        Overlay,
        Overlay2,
        ToolBar,
        Controls,
        ProgressMessages,
        FrontEnd,
        Settings,
        SettingsConfig,
        UserSettingsConfig,
        Patient,
        PatientView,
        PatientManagement,
        Diagnosis,

        // The workflow phase bar above the work area, and the menu bar
        WorkflowTopAreaView,
        MenuBar
    };
}
