namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// Predefined widget categories.
    /// </summary>
    public enum WidgetCategories
    {
        /// <summary>
        /// Category for widgets outside the predefined groups.
        /// </summary>
        UserDefined,
        FrameManipulation,
        WorkspaceManipulation,
        Info,
        Layout,
        Analysis,
        Printing,
        /// <summary>
        /// No predefined category: the display name alone identifies it.
        /// </summary>
        None,
        /// <summary>
        /// A category given by display name when a command widget is registered.
        /// </summary>
        Custom,
        /// <summary>
        /// The category the catalog records for widgets registered under a display name.
        /// </summary>
        Undefined,
        Main,
        Startup,
        Generic,
        Editing,
        Context,
        Utility,
        Comparing,
        ViewAssist,
        Overlay,
        AnatomicSetting,
        ImageWindowPageImages,
        MeasurementLines,
        MeasurementAngle,
        MeasurementProbe,
        MeasurementEllipse,
        MeasurementRectangle,
        MeasurementTools,
        MeasurementSensor,
        BrushButton,
        BrushButtonOutputModifier,
        BrushControllable,
        BrushNon,
        BrushPresentationOutputModifier,
        BrushPresetButton,
        BrushPresetButtonOutputModifier
    }
}
