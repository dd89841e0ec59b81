/*
 * Controls the dockable media gallery view and the global command that opens it. The view is built
 * lazily once, with the shared gallery model, and cached. `IsVisible` finds the `IView<>`
 * interface on a layoutable view and reads its view model by reflection. It treats the view as a
 * gallery host only when that model is an `IDataTarget` of media summary containers. It also
 * registers the open command under `Guid.Empty` in that case and unregisters it otherwise.
 * `GetDataTarget` repeats that lookup for the gallery model. The open command shows the view and
 * then moves keyboard focus into it from a background task.
 */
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

            // The command always reports it can run. It is only created here; `IsVisible` adds or
            // removes its registration.
            _openMediaGalleryCommand = _commandManager.CreateCommand(
                "MediaGalleryVisibilityController_OpenMediaGalleryCommand", ContextCategory.Global, p => OnOpenCommand(),
                p => true);
            _openMediaGalleryCommand.Shortcuts = FenterixKeyGestureConverter.GetFenterixCommandShortcutsFromString(Shortcuts.MediaGalery_Shortcut);
        }

        /// <summary>
        /// Builds the view on first access and caches it, so every later `ShowView` and focus call
        /// gets the same instance.
        /// </summary>
        protected override LayoutableView LayoutableView => _mediaGalleryView ?? (_mediaGalleryView = LayoutManager.CreateLayoutableView<IMediaGallery, IMediaGalleryViewModel, IMediaGalleryModel>(ContextCategory.MediaGallery, _mediaGalleryModel));

        protected override bool IsVisible(LayoutableView layoutableView)
        {
            // The view model type is known only as the generic argument of the view's `IView<>`
            // interface, so it is found by reflection.
            var interfaceType = layoutableView.View.GetType().GetInterfaces().FirstOrDefault(i =>
                                                                i.IsGenericType &&
                                                                i.GetGenericTypeDefinition() ==
                                                                typeof(IView<>));
            if (interfaceType == null)
            {
                // A view that implements no `IView<>` cannot host media, so the command is
                // withdrawn if it was registered.
                if (_commandManager.GetRegisteredCommands(Guid.Empty).Any(c => c == _openMediaGalleryCommand))
                    _commandManager.UnregisterCommand(_openMediaGalleryCommand.Key, Guid.Empty);

                return false;
            }

            // Calls `GetViewModel` closed over the found view model type. A view model that is not
            // an `IDataTarget` of summary containers gives null, which counts as not visible.
            var isIDataTarget = this.CallGenericMethod<MediaGalleryVisibilityController, IDataTarget<IMediaSummaryContainer>>(nameof(GetViewModel), new object[] { layoutableView }, interfaceType.GetGenericArguments()) != null;

            if (isIDataTarget)
            {
                // Each check is made before the change, so repeated `IsVisible` calls neither
                // register the command twice nor unregister one that is absent.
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

        private static TViewModel GetViewModel<TViewModel>(VelnoLin.Shell.Contracts.Layout.LayoutableView layoutableView) where TViewModel : class
        {
            // Null when the view is not an `IView` of that exact view model type.
            return (layoutableView.View as IView<TViewModel>)?.ViewModel;
        }

        /// <summary>
        /// The view's view model as a data target, by the lookup of IsVisible (null where the view is no IView&lt;&gt; or its
        /// view model takes no media): the gallery's model hands the media to it.
        /// </summary>
        internal static IDataTarget<IMediaSummaryContainer> GetDataTarget(LayoutableView layoutableView)
        {
            var interfaceType = layoutableView.View?.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IView<>));
            // Unlike `IsVisible`, a null `View` gives null here instead of throwing.
            return interfaceType == null ? null : typeof(MediaGalleryVisibilityController).GetMethod(nameof(GetViewModel), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .MakeGenericMethod(interfaceType.GetGenericArguments()).Invoke(null, new object[] { layoutableView }) as IDataTarget<IMediaSummaryContainer>;
        }

        private void OnOpenCommand()
        {
            LayoutManager.ShowView(LayoutableView);
            // Returns at once; focus is set later on a background task.
            Task.Factory.StartNew(SetFocus);
        }

        private void SetFocus()
        {
            // Waits a tenth of a second off the UI thread. `MoveFocus` is then queued on the
            // element's own dispatcher, because the task does not run on the UI thread.
            Thread.Sleep(TimeSpan.FromSeconds(0.1));
            if (LayoutableView != null && LayoutableView.View is UIElement uiItem)
                uiItem.Dispatcher.BeginInvoke(new Action(() =>
                    uiItem.MoveFocus(new TraversalRequest(FocusNavigationDirection.First))));
        }
    }
}
