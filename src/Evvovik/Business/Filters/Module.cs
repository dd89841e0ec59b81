/*
 * Registers the image filters of this assembly, their factories and their toolbar command widgets
 * with the container, then runs one filter at startup. OnInitialization performs the three
 * registration steps. OnStartUp resolves the filter locator, obtains a median filter through it
 * and applies it to a pinned four-byte Gray8 image. Filters are registered under their class names
 * and factories under random GUID names, while the widgets all go into the same workspace category
 * and "AnalysisGroupFilter" group.
 */
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Shell.Widgets.Extensions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;
using System;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Tools.Extensions.Media;
using Evvovik.Filters.Resources.Properties;

namespace Evvovik.Business.Filters
{
    [FenterixModule(ModuleName = "Business.Filters")]
    public class Module : FenterixModuleBase
    {
        /// <inheritdoc />
        public override void OnInitialization([NotNull] IFenterixContainer container)
        {
            RegisterFilter(container);
            RegisterFilterFactories(container);
            RegisterWidgets(container);
        }
        
        
        /// <inheritdoc />
        public override void OnStartUp([NotNull] IFenterixContainer container)
        {
            base.OnStartUp(container);
            // Four bytes back a 4×1 Gray8 image with a stride of 4: one byte per pixel and no row
            // padding.
            var data = new byte[4];
            GCHandle pinData = default(GCHandle);
            try
            {
                // The array is pinned so the garbage collector cannot move it while its raw
                // address is handed to the native filter; AddrOfPinnedObject works only on a
                // pinned handle.
                pinData = GCHandle.Alloc(data, GCHandleType.Pinned);
                var filterLocator = container.Resolve<IFilterLocator>();
                // Looks up a view filter through the locator using MedianFilterParameters.
                var filter = filterLocator.TryGetViewFilterInstance(new MedianFilterParameters());

                // Width 4 × height 1 with stride 4 covers exactly the 4 pinned bytes, and
                // MaxGrayValue 255 is the full 8-bit range.
                var filterData = new FilterData2D
                {
                    Data = pinData.AddrOfPinnedObject(),
                    Format = PixelColorFormat.Gray8,
                    Height = 1,
                    MaxGrayValue = 255,
                    Stride = 4,
                    Width = 4,
                };
                // The same FilterData2D object serves as input and output, which satisfies Apply's
                // rule that both share one buffer.
                filter.SetInput(filterData);
                filter.SetOutput(filterData);
                filter.Apply();
            }
            finally
            {
                // IsAllocated is false when Alloc threw before the handle was assigned, so the
                // unpin runs only for a handle that exists.
                if (pinData.IsAllocated)
                {
                    pinData.Free();
                }
            }
        }

        /// <summary>
        /// Each filter is registered under its class name, so a named lookup such as "MedianFilter"
        /// resolves that filter type.
        /// </summary>
        private static void RegisterFilter(IFenterixContainer container)
        {
            container.Register<IFenterixViewFilter, CLAHEFilter>(typeof(CLAHEFilter).Name);
            container.Register<IFenterixViewFilter, DAKFilter>(typeof(DAKFilter).Name);
            container.Register<IFenterixViewFilter, LowPassFilter>(typeof(LowPassFilter).Name);
            container.Register<IFenterixViewFilter, MedianFilter>(typeof(MedianFilter).Name);
            container.Register<IFenterixViewFilter, ReliefFilter>(typeof(ReliefFilter).Name);
            container.Register<IFenterixViewFilter, UnsharpFilter>(typeof(UnsharpFilter).Name);
        }

        private static void RegisterFilterFactories(IFenterixContainer container)
        {
            // All factories share one service type, so each gets a fresh GUID name to keep the
            // registrations distinct; these names change on every run and cannot be known in
            // advance for a lookup by name. Five factories are registered here, and DAKFilter has
            // none.
            container.Register<IFenterixFilterFactory<IFenterixViewFilter>, UnsharpFilterFactory>(Guid.NewGuid().ToString());
            container.Register<IFenterixFilterFactory<IFenterixViewFilter>, MedianFilterFactory>(Guid.NewGuid().ToString());
            container.Register<IFenterixFilterFactory<IFenterixViewFilter>, CLAHEFilterFactory>(Guid.NewGuid().ToString());
            container.Register<IFenterixFilterFactory<IFenterixViewFilter>, ReliefFilterFactory>(Guid.NewGuid().ToString());
            container.Register<IFenterixFilterFactory<IFenterixViewFilter>, LowPassFilterFactory>(Guid.NewGuid().ToString());
        }

        private static void RegisterWidgets(IFenterixContainer container)
        {
            // Each widget is placed in all examination workspaces and on the image-window page,
            // with an icon, an enabled tooltip and a disabled tooltip; all six share the
            // "AnalysisGroupFilter" group.
            container.RegisterCommandWidget<ResetFilterCommandWidget>(ToolbarRegistrationCategory.AllExaminationWorkspaces,
                VelnoLin.Shell.Widgets.Contracts.WidgetCategories.ImageWindowPageImages,
                WidgetIcons.Icon_ResetFilterCommandWidget, WidgetResources.ToolTip_EnabledResetFilterCommandWidget,
                WidgetResources.ToolTip_NoFilterApplied_DisabledResetFilterCommandWidget,
                "AnalysisGroupFilter");

            container.RegisterCommandWidget<ReliefCommandWidget>(ToolbarRegistrationCategory.AllExaminationWorkspaces,
                VelnoLin.Shell.Widgets.Contracts.WidgetCategories.ImageWindowPageImages,
                WidgetIcons.Icon_ReliefCommandWidget, WidgetResources.ToolTip_EnabledReliefCommandWidget,
                WidgetResources.ToolTip_DisabledReliefCommandWidget,"AnalysisGroupFilter");
            container.RegisterCommandWidget<SharpenCommandWidget>(ToolbarRegistrationCategory.AllExaminationWorkspaces,
                VelnoLin.Shell.Widgets.Contracts.WidgetCategories.ImageWindowPageImages,
                WidgetIcons.Icon_SharpenCommandWidget, WidgetResources.ToolTip_EnabledSharpenCommandWidget,
                WidgetResources.ToolTip_DisabledSharpenCommandWidget,"AnalysisGroupFilter");
            container.RegisterCommandWidget<NoiseReductionCommandWidget>(ToolbarRegistrationCategory.AllExaminationWorkspaces,
                VelnoLin.Shell.Widgets.Contracts.WidgetCategories.ImageWindowPageImages,
                WidgetIcons.Icon_NoiseReductionCommandWidget, WidgetResources.ToolTip_EnabledNoiseReductionCommandWidget,
                WidgetResources.ToolTip_DisabledNoiseReductionCommandWidget,"AnalysisGroupFilter");
            container.RegisterCommandWidget<OptimizationContrastCommandWidget>(ToolbarRegistrationCategory.AllExaminationWorkspaces,
                VelnoLin.Shell.Widgets.Contracts.WidgetCategories.ImageWindowPageImages,
                WidgetIcons.Icon_OptimizationContrastCommandWidget,
                WidgetResources.ToolTip_EnabledOptimizationContrastCommandWidget,
                WidgetResources.ToolTip_DisabledOptimizationContrastCommandWidget,"AnalysisGroupFilter");
            container.RegisterCommandWidget<LowpassFilterCommandWidget>(ToolbarRegistrationCategory.AllExaminationWorkspaces,
                VelnoLin.Shell.Widgets.Contracts.WidgetCategories.ImageWindowPageImages,
                WidgetIcons.Icon_GaussianBlurCommandWidget, WidgetResources.ToolTip_EnabledLowpassCommandWidget,
                WidgetResources.ToolTip_DisabledLowpassCommandWidget,"AnalysisGroupFilter");
        }
    }
}
