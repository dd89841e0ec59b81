using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Converters;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Layout;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Commands.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Business.MediaManagement.Contracts;
using Evvovik.Presentation.MediaManagement.Contracts;
using Evvovik.MediaManagement.Resources.Properties;

namespace Evvovik.Business.MediaManagement
{
    /// <summary>
    /// Controls the media gallery pane and registers its open shortcut only while the active view
    /// accepts media summaries.
    /// </summary>
    public class MediaGalleryVisibilityController : DockableViewVisibiltyControllerBase, IMediaGalleryVisibilityController
    {
        private readonly IMediaGalleryModel _mediaGalleryModel;
        private readonly IFenterixCommandManager _commandManager;

        private LayoutableView _mediaGalleryView;
        private IFenterixCommand _openMediaGalleryCommand;

        public MediaGalleryVisibilityController(IMediaGalleryModel mediaGalleryModel,
                                                IFenterixEventAggregator eventAggregator,
                                                ILayoutManager layoutManager,
                                                IFenterixCommandManager commandManager) : base(eventAggregator, layoutManager)

        {
            _mediaGalleryModel = mediaGalleryModel;
            _commandManager = commandManager;

            // The command is always executable; availability is controlled by registering and
            // unregistering it in IsVisible.
            _openMediaGalleryCommand = _commandManager.CreateCommand(
                "MediaGalleryVisibilityController_OpenMediaGalleryCommand", ContextCategory.Global, p => OnOpenCommand(),
                p => true);
            _openMediaGalleryCommand.Shortcuts = FenterixKeyGestureConverter.GetFenterixCommandShortcutsFromString(Shortcuts.MediaGalery_Shortcut);
        }

        /// <summary>
        /// The gallery view is created lazily on first access and then reused for every later show.
        /// </summary>
        protected override LayoutableView LayoutableView => _mediaGalleryView ?? (_mediaGalleryView = LayoutManager.CreateLayoutableView<IMediaGallery, IMediaGalleryViewModel, IMediaGalleryModel>(ContextCategory.MediaGallery, _mediaGalleryModel));

        protected override bool IsVisible(LayoutableView layoutableView)
        {
            // A view not implementing IView<>, or whose view model is not an IDataTarget, hides the gallery.
            var isIDataTarget = MediaGalleryModel.GetDataTarget(layoutableView) != null;

            if (isIDataTarget)
            {
                // Checks registration first so the command is never registered twice under
                // Guid.Empty.
                if (_commandManager.GetRegisteredCommands(Guid.Empty).All(c => c != _openMediaGalleryCommand))
                    _commandManager.RegisterCommand(_openMediaGalleryCommand, Guid.Empty);
            }
            else
            {
                if (_commandManager.GetRegisteredCommands(Guid.Empty).Any(c => c == _openMediaGalleryCommand))
                    _commandManager.UnregisterCommand(_openMediaGalleryCommand.Key, Guid.Empty);
            }
            return isIDataTarget;
        }

        private void OnOpenCommand()
        {
            LayoutManager.ShowView(LayoutableView);
            // Focus is moved from a background task so ShowView can finish laying out the pane
            // first.
            Task.Factory.StartNew(SetFocus);
        }

        private void SetFocus()
        {
            // Waits 0.1 seconds for the shown view before focusing it; the focus move itself is
            // posted back to the view's dispatcher thread.
            Thread.Sleep(TimeSpan.FromSeconds(0.1));
            if (LayoutableView != null && LayoutableView.View is UIElement uiItem)
                uiItem.Dispatcher.BeginInvoke(new Action(() =>
                    uiItem.MoveFocus(new TraversalRequest(FocusNavigationDirection.First))));
        }
    }
}
