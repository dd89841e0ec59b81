/*
 * Wraps a framework view in an IndicatorControlWrapper, places that in a LayoutableView under a
 * fixed context category and registers it with the layout manager. IsOpen passes straight through
 * to the wrapper, and Dispose closes the wrapper before unregistering the view.
 */
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Context;
using Evvovik.Api.Common.V2.Shell;
using System;
using System.Windows;

namespace Evvovik.Api.Common.V2.Internal.Shell
{
    /// <summary>
    /// Registers the view with the layout manager when constructed and unregisters it on Dispose.
    /// After that, every member throws.
    /// </summary>
    internal class FloatingWindowController : IFloatingWindowController, IDisposable
    {
        /// <summary>
        /// Every instance registers its view under this one context category.
        /// </summary>
        private const ContextCategory FloatingWindowContextCategory = ContextCategory.UiStaticMessage;

        private readonly ILayoutManager _layoutManager;
        private readonly LayoutableView _layoutableView;
        private readonly IndicatorControlWrapper _indicatorControlWrapper;
        /// <summary>
        /// Set only by Dispose and never reset, so disposal is permanent.
        /// </summary>
        private bool _isDisposed;

        public FloatingWindowController(ILayoutManager layoutManager, IFenterixCategorizedConfiguration categorizedConfiguration,
            FrameworkElement view, string title, DefaultFloatingWindowConfiguration defaultFloatingWindowConfiguration)
        {
            _layoutManager = layoutManager;
         
            // The open state lives in this wrapper, not in the controller.
            _indicatorControlWrapper = new IndicatorControlWrapper(categorizedConfiguration, view, title, defaultFloatingWindowConfiguration);
            _layoutableView = new LayoutableView(_indicatorControlWrapper, FloatingWindowContextCategory, null);
            _layoutManager.TryRegisterView(_layoutableView);
        }

        public void Dispose()
        {
            // A second Dispose throws instead of being ignored.
            AssertNotDisposed();

            // The flag is set first, so any IsOpen access from here on throws.
            _isDisposed = true;
            // The window is closed before its view is unregistered.
            _indicatorControlWrapper.IsOpen = false;
            _layoutManager.TryUnregisterView(_layoutableView);
        }

        public bool IsOpen
        {
            get
            {
                AssertNotDisposed();
                // Nothing is cached here; the value is read from the wrapper each time.
                return _indicatorControlWrapper.IsOpen;
            }
            set
            {
                AssertNotDisposed();
                _indicatorControlWrapper.IsOpen = value;
            }
        }

        private void AssertNotDisposed()
        {
            if (_isDisposed)
            {
                // This is a plain Exception, not an ObjectDisposedException.
                throw new Exception("FloatingWindowController is already disposed.");
            }
        }
    }
}
