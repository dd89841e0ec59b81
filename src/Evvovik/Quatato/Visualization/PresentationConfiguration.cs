namespace Evvovik.Quatato.Visualization
{
    using System.Windows;
    using System.Configuration;

    /// <summary>
    /// Static holder for display and export limits read once from the "PresentationConfiguration"
    /// section; every getter returns values fixed when the type is first touched, except the View3D
    /// properties, which stay settable at run time.
    /// </summary>
    public static class PresentationConfiguration
    {
        /// <summary>
        /// Shared fallback of 2048 x 2048 for the render, panorama and ceph sizes when the section
        /// gives no value.
        /// </summary>
        private static readonly Size _defaultSize = new Size(2048, 2048);
        private static readonly int _annotationFontSize;
        private static readonly bool _isLightning;
        private static readonly bool _isSurfaceClippingEnabled;
        private static readonly bool _isWireframeRendering;
        private static readonly int _radiusXrayMouse;
        private static readonly bool _optimizeSlices;
        private static readonly Size _maximumRenderSizeFromConfig;
        private static readonly Size _interactionRenderSize;
        private static readonly Size _maximumPanoramaSize;
        private static readonly Size _maximumCephSize;
        /// <summary>
        /// Makes the definition of the bounding box visible.
        /// Only for test and analysis purposes
        /// </summary>
        private static readonly bool _renderBoundingBox;
        private static readonly int _configuredView3DMaximumVoxelCount;
        private static readonly int _configuredView3DSlices;

        static PresentationConfiguration()
        {
            // The cast yields null when the section is absent or not a NameValueCollection;
            // GetConfigurationValue is an extension method, so it is called even on a null section
            // and has to return the default in that case.
            var section = ConfigurationManager.GetSection("PresentationConfiguration") as System.Collections.Specialized.NameValueCollection;

            // Each key falls back to the given default, so a missing entry never leaves a field at
            // its type default.
            _maximumRenderSizeFromConfig = section.GetConfigurationValue("MaximumRenderSize", _defaultSize);
            _maximumPanoramaSize = section.GetConfigurationValue("MaximumPanoramaSize", _defaultSize);
            _maximumCephSize = section.GetConfigurationValue("MaximumCephSize", _defaultSize);
            _annotationFontSize = section.GetConfigurationValue("AnnotationFontSize", 12);
            // One configured number sets both sides of a square interaction size; the default of
            // 64 gives 64 x 64.
            var val = section.GetConfigurationValue("InteractionResolution", 64);
            _interactionRenderSize = new Size(val, val);
            _isLightning = section.GetConfigurationValue("IsLightning", false);
            _isSurfaceClippingEnabled = section.GetConfigurationValue("IsSurfaceClippingEnabled", true);
            _isWireframeRendering = section.GetConfigurationValue("IsWireframeRendering", false);
            _optimizeSlices = section.GetConfigurationValue("OptimizeSlices", true);
            _radiusXrayMouse = section.GetConfigurationValue("RadiusXrayMouse", 65);
            // These View3D values are assigned through their public setters here, so later code
            // can overwrite what the config supplied.
            View3DMaximumVoxelCount = section.GetConfigurationValue("View3DMaximumVoxelCount", 256);
            View3DSlices = section.GetConfigurationValue("View3DSlices", 260);
            View3DLoresMode = section.GetConfigurationValue("View3DLoresMode", false);
            View3DLoresMaximumVoxelCount = section.GetConfigurationValue("View3DLoresMaximumVoxelCount", 256);
            View3DLoresSlices = section.GetConfigurationValue("View3DLoresSlices", 260);
            _configuredView3DMaximumVoxelCount = View3DMaximumVoxelCount;
            _configuredView3DSlices = View3DSlices;
            // Last field read; like the others it cannot change after the static constructor has
            // run.
            _renderBoundingBox = section.GetConfigurationValue("RenderBoundingBox", false);
        }

        public static int AnnotationFontSize
        {
            get { return _annotationFontSize; }
        }

        public static bool IsLightning
        {
            get { return _isLightning; }
        }

        public static bool IsSurfaceClippingEnabled
        {
            get { return _isSurfaceClippingEnabled; }
        }

        public static bool IsWireframeRendering
        {
            get { return _isWireframeRendering; }
        }

        public static int RadiusXrayMouse
        {
            get { return _radiusXrayMouse; }
        }

        /// <summary>
        /// Gets a value indicating whether to use optimized slices (e.g. slice images instead of raytracing the slices).
        /// The actual default for this value is defined in the applications configs.
        /// </summary>
        public static bool OptimizeSlices
        {
            get { return _optimizeSlices; }
        }

        public static Size MaximumRenderSizeFromConfig
        {
            get { return _maximumRenderSizeFromConfig; }
        }

        /// <summary>
        /// Square size built from the single "InteractionResolution" value.
        /// </summary>
        public static Size InteractionRenderSize
        {
            get { return _interactionRenderSize; }
        }

        /// <summary>
        /// Maximum size/resolution for producing exports for the panorama image
        /// </summary>
        public static Size MaximumPanoramaSize
        {
            get { return _maximumPanoramaSize; }
        }

        /// <summary>
        /// Maximum size/resolution for producing exports for the ceph image
        /// </summary>
        public static Size MaximumCephSize
        {
            get { return _maximumCephSize; }
        }

        /// <summary>
        /// Amount of voxels is calculated by width * height * (Slices - 1) of the dataset. New volume "datasets" that are
        /// displayed in view3d are resized accordingly
        /// </summary>
        public static int View3DMaximumVoxelCount { get; set; }

        /// <summary>
        /// Max amount of slices (depth of the dataset displayed in the view 3d scene)
        /// </summary>
        public static int View3DSlices { get; set; }

        /// <summary>
        /// Do we need a low res mode?
        /// This should only be necessary in combination with model tracking - as the position of the model is calculated based on the volumescan
        /// and the rendering is just for visual feedback to the user: a change in hires/lowres mode will not be visible as we're not changing the model position
        /// </summary>
        public static bool View3DLoresMode { get; set; }

        /// <summary>
        /// Amount of voxels is calculated by width * height * (Slices - 1) of the dataset. Lowres versions of the dataset are needed when there are performance issues with
        /// situations where switching to lowres is not a performance issue (e.g. model tracking)
        /// </summary>
        public static int View3DLoresMaximumVoxelCount { get; set; }

        /// <summary>
        /// Max amount of slices (depth of the dataset displayed in the view 3d scene) to display in low res mode
        /// </summary>
        public static int View3DLoresSlices { get; set; }

        /// <summary>
        /// Makes the definition of the bounding box visible.
        /// Usefull for analysis.
        /// </summary>
        public static bool RenderBoundingBox
        {
            get { return _renderBoundingBox; }
        }

        /// <summary>
        /// The 3D view renders its volume at the low-resolution size of the section.
        /// </summary>
        public static void SetToLowPerformance() => SetView3DSize(View3DLoresMaximumVoxelCount, View3DLoresSlices);

        /// <summary>
        /// The 3D view renders its volume halfway between the low-resolution and the configured size.
        /// </summary>
        public static void SetToMidPerformance() =>
            SetView3DSize((View3DLoresMaximumVoxelCount + _configuredView3DMaximumVoxelCount) / 2, (View3DLoresSlices + _configuredView3DSlices) / 2);

        /// <summary>
        /// The 3D view renders its volume at the size the section configures.
        /// </summary>
        public static void SetToHighPerformance() => SetView3DSize(_configuredView3DMaximumVoxelCount, _configuredView3DSlices);

        private static void SetView3DSize(int maximumVoxelCount, int slices)
        {
            View3DMaximumVoxelCount = maximumVoxelCount;
            View3DSlices = slices;
        }
    }
}
