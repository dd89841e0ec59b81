/*
 * Switches a light desk workspace between layout templates on request. The side-by-side and
 * tooth-state requests both install a template from the zone factory, and the overlapped request
 * installs one from the stack factory. Each arrange method casts the workspace to the light desk
 * model, sets the template and then asks for a layout pass. IsLayoutableFrameHost tells which
 * workspaces that cast applies to.
 */
namespace Evvovik.Business.MediaDisplay
{
    using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
    using Evvovik.Business.MediaDisplay.Contracts;
    using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
    using System;

    /// <summary>
    /// Adapter for setting the layout in the Lightdesk from the workspace.
    /// </summary>
    public class LightdeskLayoutableFrameAdapter : ILayoutableFrameAdapter
    {
        #region Fields
        
        /// <summary>
        /// Invoked on each arrange request rather than cached, so every layout change gets whatever
        /// the factory returns at that moment.
        /// </summary>
        private readonly Func<IZoneLayoutTemplate> _zoneLayoutTemplateFactory;
        private readonly Func<IStackLayoutTemplate> _stackLayoutTemplateFactory;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LightdeskLayoutableFrameAdapter"/> class.
        /// </summary>
        public LightdeskLayoutableFrameAdapter(Func<IZoneLayoutTemplate> zoneLayoutTemplateFactory, Func<IStackLayoutTemplate> stackLayoutTemplateFactory)
        {
            _zoneLayoutTemplateFactory = zoneLayoutTemplateFactory;
            _stackLayoutTemplateFactory = stackLayoutTemplateFactory;
        }

        #endregion
        
        #region ILayoutableFrameAdapter Members

        /// <inheritdoc />
        public bool IsLayoutableFrameHost(IMediaWorkspaceBase workspace)
        {
            return workspace is ILightDeskWorkspaceModel;
        }

        /// <inheritdoc />
        public void TryArrangeFramesSideBySide(IMediaWorkspaceBase workspace)
        {
            // The template is set before RequestLayout so that the requested pass runs with the
            // new template.
            workspace.Cast<ILightDeskWorkspaceModel>().SetLayout(_zoneLayoutTemplateFactory());
            workspace.Cast<ILightDeskWorkspaceModel>().RequestLayout();
        }

        /// <inheritdoc />
        public void TryArrangeFramesByToothState(IMediaWorkspaceBase workspace)
        {
            // Uses the same zone factory as TryArrangeFramesSideBySide.
            workspace.Cast<ILightDeskWorkspaceModel>().SetLayout(_zoneLayoutTemplateFactory());
            workspace.Cast<ILightDeskWorkspaceModel>().RequestLayout();
        }

        /// <inheritdoc />
        public void TryArrangeFramesOverlapped(IMediaWorkspaceBase workspace)
        {
            // Same set-then-request order, but with the stack factory.
            workspace.Cast<ILightDeskWorkspaceModel>().SetLayout(_stackLayoutTemplateFactory());
            workspace.Cast<ILightDeskWorkspaceModel>().RequestLayout();
        }

        #endregion
    }
}
