/*
 * Base view model for media workspaces that adds context-menu entries to frame view models as the
 * frame factory creates them. The constructor registers two creation callbacks. Volume-projection
 * frames get a "change view" submenu built by a ChangeViewContextMenuHelper, whose items call the
 * abstract ExecuteChangeView and CanExecuteChangeView for that frame. Any frame with a rotatable
 * aspect gets clockwise and counter-clockwise 90 degree rotate items. IconUri is one value shared
 * by all frames; it is rewritten each time a change-view submenu is built, just before the parent
 * item reads it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using VelnoLin.Presentation.Common.Contracts.ContextMenu;
using VelnoLin.Presentation.Model.Contracts.MediaAspectes;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Common.Resources.Properties;


namespace Evvovik.Sidexis.Presentation.Common.MediaWorkspace
{
    public abstract class DynamicMediaWorkspaceViewModelBase<TModel> : SidexisMediaWorkspaceViewModelBase<TModel>, IDynamicMediaWorkspaceViewModelBase where TModel : class, ISidexisMediaWorkspaceModel
    {
        private readonly ChangeViewContextMenuHelper _changeViewContextMenuHelper;

        public abstract ICommand ChangeMediaViewCommand { get; }
        /// <summary>
        /// Called by a change-view submenu item with the frame whose menu it belongs to and the
        /// frame type that item stands for; CanExecuteChangeView is its guard with the same
        /// arguments.
        /// </summary>
        protected abstract void ExecuteChangeView(IMediaFrameViewModelVolProjection frame, MFType toType);
        protected abstract bool CanExecuteChangeView(IMediaFrameViewModelVolProjection frame, MFType toType);

        protected DynamicMediaWorkspaceViewModelBase(DynamicMediaWorkspaceViewModelBaseDIArgs args)
            : base(args.BaseArgs)
        {
            _changeViewContextMenuHelper = args.ChangeViewContextMenuHelper;
            // Default icon for the change-view item; CreateChangeFrameTypeItems replaces it
            // whenever a submenu item reports that it cannot run.
            IconUri = "pack://application:,,,/Fenterix;component/VelnoLin.Resources/Icons/IconCancel.png";

            MediaFrameViewModelFactory.RegisterOnCreated<IMediaFrameViewModelVolProjection>(CreateContextMenu);

            // Runs for every created frame but adds items only when the frame implements
            // IRotatableViewAspect; the signed angle in degrees picks the direction, +90 clockwise
            // and -90 counter-clockwise.
            MediaFrameViewModelFactory.RegisterOnCreated<IMediaFrameViewModel>(frame => frame.InvokeIfTypeIs<IRotatableViewAspect>(rotatable =>
            {
                frame.ContextMenuConfig.Children.Add
                (
                    new ContextMenuItem
                    (
                        VelnoLin.Resources.Properties.BasicResources.FrameRotateCommandCW90,
                        VelnoLin.Resources.Properties.BasicResources.FrameRotateCommandCW90,
                        () => rotatable.RotateCommand.Execute(90d),
                        () => rotatable.RotateCommand.CanExecute(90d),
                        VelnoLin.Resources.Properties.BasicResources.FrameRotateCommandCW90Tooltip,
                        "Fenterix;component/VelnoLin.Resources/Icons/IconRotate_cw.png",
                        null,
                        null,
                        null
                    )
                );
                frame.ContextMenuConfig.Children.Add
                (
                    new ContextMenuItem
                    (
                        VelnoLin.Resources.Properties.BasicResources.FrameRotateCommandCCW90,
                        VelnoLin.Resources.Properties.BasicResources.FrameRotateCommandCCW90,
                        () => rotatable.RotateCommand.Execute(-90d),
                        () => rotatable.RotateCommand.CanExecute(-90d),
                        VelnoLin.Resources.Properties.BasicResources.FrameRotateCommandCCW90Tooltip,
                        "Fenterix;component/VelnoLin.Resources/Icons/IconRotate_ccw.png",
                        null,
                        null,
                        null
                    )
                );
            }));
        }

        public string IconUri { get; set; }

        private void CreateContextMenu(IMediaFrameViewModelVolProjection frame)
        {
            // Built first because CreateChangeFrameTypeItems may rewrite IconUri, which the parent
            // item below then takes as its icon.
            var subContextMenuItems = CreateChangeFrameTypeItems(frame).ToList();
            // The parent is enabled if any sub item's command can execute for this frame; this is
            // computed once, when the menu is built.
            var contextMenuItem = new ContextMenuItem
            (
                Resources.Label_ChangeView,
                Resources.Label_ChangeView,
                subContextMenuItems,
                null,
                this.IconUri
            )
            {
                IsEnabled = subContextMenuItems.Any(item => item.Command.CanExecute(frame))
            };
            frame.ContextMenuConfig.Children.Add(contextMenuItem);
        }

        private IEnumerable<ContextMenuItem> CreateChangeFrameTypeItems(IMediaFrameViewModelVolProjection frame)
        {
            var items = _changeViewContextMenuHelper.CreateItems(frameType => ExecuteChangeView(frame, frameType), frameType => CanExecuteChangeView(frame, frameType));
            // Materialised once so the icon search below and the caller work on the same item
            // instances instead of running the helper's sequence again.
            var contextMenuItems = items as ContextMenuItem[] ?? items.ToArray();

            // The first item whose command refuses a null parameter lends its icon to the parent;
            // if none does, IconUri keeps the default or whatever a previous frame left.
            var first= contextMenuItems.FirstOrDefault(x => !x.Command.CanExecute(null));
            if (first != null)
            {
                IconUri = first.IconResourceKey;
            }
            return contextMenuItems;

        }
    }
}
