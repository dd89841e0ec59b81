/*
 * Blocks user interaction by stacking overlay layers in a modal layout view and hands callers a
 * handle for each lock. Lock creates the handle on the calling thread and queues ShowOverlay on
 * the UI dispatcher. ShowOverlay can stop the main window from being activated, using a shared
 * counter for this. It registers the modal view when the first layer arrives and keeps only the
 * newest progress view active. It also attaches a remove action to the handle that undoes these
 * steps. As a closing stakeholder, it objects to app shutdown while any layer was added as not
 * closable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using VelnoLin.Shell.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Shell.UserInput
{
    /// <summary>
    /// Lockes the Ui and displays an arbitrary user interface.
    /// </summary>
    public class UserInputController : IUserInputController, IClosable
    {
        private readonly ILayoutManager _layoutManager;
        private readonly IUIDispatcherContext _dispatcherContext;
        private readonly Func<IProgressOverlayView> _progressOverlayViewFactory;
        private readonly ILogger _logger;

        /// <summary>
        /// Wraps the visual stack's view in the modal-input category; it is registered with the
        /// layout manager only while the stack holds at least one layer.
        /// </summary>
        private readonly LayoutableView _overlayView;
        private readonly VisualStack _visualStack;
        /// <summary>
        /// Number of live layers that asked to deactivate the main window; it is changed only
        /// inside dispatcher actions.
        /// </summary>
        private int _disableMainWindowCount;
        /// <summary>
        /// Pre-incremented in Lock, so the first handle gets id 1.
        /// </summary>
        private int _incrementalHandleId;


        public UserInputController(ILayoutManager layoutManager,
                                   ILoggerService loggingService,
                                   IUIDispatcherContext dispatcherContext,
                                   Func<IProgressOverlayView> progressOverlayViewFactory,
                                   IAppClosable appClosable)
        {
            _layoutManager = layoutManager;
            _dispatcherContext = dispatcherContext;
            _progressOverlayViewFactory = progressOverlayViewFactory;
            _logger = loggingService.GetLogger(GetType());
            _visualStack = new VisualStack();
            _overlayView = new LayoutableView(_visualStack.View, ContextCategories.ModalUserInput);
            // Registering here makes CanCloseQuery part of the app-closing check.
            appClosable.AttachAppClosingStakeholder(this);
        }

        public IDisposable LockWithNotActivatableMainWindow()
        {
            // A null factory makes ShowOverlay use a plain UserInputWaitOverlay.
            return Lock(null, true);
        }

        public IDisposable LockWithProgress()
        {
            // The factory result takes the ProgressViewHolder path in ShowOverlay when it
            // implements IProgressOverlayView.
            return Lock(CreateDefaultWaitOverlay);
        }

        public IDisposable Lock(Func<IDisposable, object> viewFactory = null, bool deactivateMainWindow = false, bool isAppClosable = false)
        {
            // The handle is returned at once, while the overlay appears later when the dispatcher
            // runs ShowOverlay.
            var lockHandle = new UserInputHandle(++_incrementalHandleId);
            _dispatcherContext.BeginInvoke(() => ShowOverlay(lockHandle, viewFactory, deactivateMainWindow, isAppClosable));
            return lockHandle;
        }

        public bool IsUiLocked()
        {
            bool isUiLocked = false;
            // Invoke blocks until the UI thread has read the stack, so the captured flag is set
            // before it is returned.
            _dispatcherContext.Invoke(() => isUiLocked = _visualStack.HasViews());
            return isUiLocked;
        }

        private IEnumerable<ProgressViewHolder> GetProgressHolders()
        {
            // Bottom-up order means LastOrDefault on this snapshot is the topmost holder; ToList
            // keeps later releases from changing the sequence being read.
            return _visualStack.GetBottomUpLayers().OfType<ProgressViewHolder>().ToList();
        }

        private void ShowOverlay(UserInputHandle handle, Func<IDisposable, object> viewFactory, bool deactivateMainWindow, bool isAppClosable)
        {
            if (deactivateMainWindow)
            {
                SetMainWindowNotActivatable();
                _disableMainWindowCount++;
            }

            // The logged count adds one because the new layer has not been added yet.
            _logger.DebugFormat("Registering UserInputWaitOverlay in UI modal layer. Handle: {0} - Count: {1} - DisableCount: {2}", handle.Id, _visualStack.ElementCount() + 1, _disableMainWindowCount);

            // The factory receives the handle, so a custom view can end its own lock.
            var waitOverlay = viewFactory == null
                ? (object)new UserInputWaitOverlay { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch }
                : viewFactory(handle);

            // This is taken before a possible wrap into a ProgressViewHolder, so on removal the
            // original view is disposed, not the holder.
            var disposable = waitOverlay as IDisposable;

            // The modal view is registered only on the empty-to-non-empty step and is paired with
            // the unregister in the remove action.
            if (!_visualStack.HasViews())
            {
                _layoutManager.RegisterView(_overlayView);
            }

            var progressViewHolder = waitOverlay as IProgressOverlayView;
            ProgressViewHolder newProgress = null;

            if (progressViewHolder != null)
            {
                // Releasing every existing holder leaves only the new progress view active. With
                // two progress locks, the first is released here and is reactivated when the
                // second is removed.
                foreach (ProgressViewHolder holder in GetProgressHolders())
                    holder.Release();

                newProgress = new ProgressViewHolder(progressViewHolder);
                newProgress.Activate();
                waitOverlay = newProgress;
            }

            _visualStack.AddLayer(waitOverlay, isAppClosable);

            // The remove action is dispatched to the UI thread again, so it shares the counter and
            // stack with ShowOverlay without running beside it.
            handle.SetRemoveAction(() => _dispatcherContext.BeginInvoke(() =>
            {
                if (deactivateMainWindow)
                {
                    _disableMainWindowCount--;

                    // The window becomes activatable again only when the last deactivating lock
                    // goes. With two such locks, the count goes from 2 to 1 with no change, then
                    // from 1 to 0 and the flag is cleared.
                    if (_disableMainWindowCount == 0)
                    {
                        SetMainWindowActivatable();
                    }
                }

                _logger.DebugFormat("Deregistering UserInputWaitOverlay in UI modal layer. Handle: {0} - Count: {1} - DisableCount: {2}", handle.Id, _visualStack.ElementCount() - 1, _disableMainWindowCount);
                // This removes the same object that was added, which is the holder when the view
                // was wrapped.
                _visualStack.RemoveLayer(waitOverlay);

                if (newProgress != null)
                {
                    newProgress.Release();

                    // After this lock's holder is released, the topmost remaining holder, if any,
                    // becomes active again.
                    var lastProgressControl = GetProgressHolders().LastOrDefault();
                    lastProgressControl?.Activate();
                }

                if (!_visualStack.HasViews())
                {
                    _layoutManager.UnregisterView(_overlayView);
                }

                disposable?.Dispose();
            }));
        }


        /// <summary>
        /// Returns without effect when there is no application or main window, or when the flag bit
        /// is already clear; otherwise it writes back the style value with that bit removed.
        /// </summary>
        private static void SetMainWindowActivatable()
        {
            if (Application.Current == null || Application.Current.MainWindow == null)
            {
                return;
            }

            var windowHandle = new WindowInteropHelper(Application.Current.MainWindow).Handle;
            var extendedStyle = GetWindowLong(windowHandle, -20).ToInt32();

            if ((extendedStyle & 0x08000000) != 0x08000000)
            {
                return;
            }

            SetWindowLong(windowHandle, -20, (extendedStyle & ~0x08000000));
        }

        /// <summary>
        /// Mirrors SetMainWindowActivatable: it sets the same bit, and only when it is not already
        /// set.
        /// </summary>
        private static void SetMainWindowNotActivatable()
        {
            if (Application.Current == null || Application.Current.MainWindow == null)
            {
                return;
            }

            var windowHandle = new WindowInteropHelper(Application.Current.MainWindow).Handle;
            var extendedStyle = GetWindowLong(windowHandle, -20).ToInt32();

            if ((extendedStyle & 0x08000000) == 0x08000000)
            {
                return;
            }

            SetWindowLong(windowHandle, -20, extendedStyle | 0x08000000);
        }

        [DllImport("user32.dll", EntryPoint = "SetWindowLong", CharSet = CharSet.Auto)]
        private static extern IntPtr SetWindowLong32(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr", CharSet = CharSet.Auto)]
        private static extern IntPtr SetWindowLongPtr64(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", EntryPoint = "GetWindowLong", CharSet = CharSet.Auto)]
        private static extern IntPtr GetWindowLong32(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "GetWindowLongPtr", CharSet = CharSet.Auto)]
        private static extern IntPtr GetWindowLongPtr64(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowPos")]
        private static extern IntPtr SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int x, int Y, int cx, int cy, int wFlags);

        /// <summary>
        /// Win32 API wrapper to work in 32bit and 64bit mode.
        /// </summary>
        private static IntPtr GetWindowLong(IntPtr hWnd, int nIndex)
        {
            // A pointer size of 4 means a 32-bit process, which selects the 32-bit entry point.
            if (IntPtr.Size == 4)
                return GetWindowLong32(hWnd, nIndex);

            return GetWindowLongPtr64(hWnd, nIndex);
        }

        /// <summary>
        /// Win32 API wrapper to work in 32bit and 64bit mode.
        /// </summary>
        private static void SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong)
        {
            if (IntPtr.Size == 4)
            {
                SetWindowLong32(hWnd, nIndex, dwNewLong);
            }
            else
            {
                SetWindowLongPtr64(hWnd, nIndex, dwNewLong);
            }

            // This runs after the style write on both the 32-bit and 64-bit paths, with a fixed
            // flag set and zero position and size arguments.
            SetWindowPos(hWnd, 0, 0, 0, 0, 0, 0x0020 + 0x0002 + 0x0001 + 0x0004 + 0x0010 + 0x0200);
        }

        #region IClosable

        public IEnumerable<QueryObjection> CanCloseQuery()
        {
            // An empty stack raises no objection; a single layer added with isAppClosable false is
            // enough to object.
            if (_visualStack.GetElements().Any(visualStackElement => !visualStackElement.IsApplicationClosable))
            {
                return new QueryObjection("UserInputController has views").AsEnumerable();
            }

            return Enumerable.Empty<QueryObjection>();
        }

        public void OnClosing()
        {

        }

        public void OnClosed()
        {
        }

        #endregion

        /// <summary>
        /// The handle argument is ignored; the view comes from the injected factory.
        /// </summary>
        private object CreateDefaultWaitOverlay(IDisposable handle)
            => _progressOverlayViewFactory();
    }
}
