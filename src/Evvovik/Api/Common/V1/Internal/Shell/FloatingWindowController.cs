/*
 * Wraps a WPF view in an indicator control wrapper and registers it with the layout manager as a
 * main-window indicator view as soon as the controller is built. IsOpen reads and writes the
 * wrapper's open state. Dispose closes the wrapper and unregisters the view. After Dispose, every
 * member throws.
 */
using System;
using System.Windows;

using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Shell.Contracts.Layout;

using Evvovik.Api.Common.V1.Shell;

using LayoutableView = VelnoLin.Shell.Contracts.Layout.LayoutableView;
using VelnoLin.Tools.Context;


namespace Evvovik.Api.Common.V1.Internal.Shell
{
    internal class FloatingWindowController : IFloatingWindowController
    {
        private readonly ILayoutManager _layoutManager;
        private readonly IndicatorControlWrapper _indicatorControlWrapper;
        private readonly LayoutableView _layoutableView;
        /// <summary>
        /// Set once by Dispose and never cleared; AssertNotDisposed checks it.
        /// </summary>
        private bool _isDisposed;

        public FloatingWindowController(ILayoutManager layoutManager, IFenterixCategorizedConfiguration categorizedConfiguration, FrameworkElement view, string title,
            DefaultFloatingWindowConfiguration defaultFloatingWindowConfiguration)
        {
            _layoutManager = layoutManager;
            _indicatorControlWrapper = new IndicatorControlWrapper(categorizedConfiguration, view, title, defaultFloatingWindowConfiguration);
            _layoutableView = new LayoutableView(_indicatorControlWrapper, ContextCategory.MainWindowIndicator);
            // Registration happens in the constructor, so the view is known to the layout from
            // creation, not from the first open.
            _layoutManager.TryRegisterView(_layoutableView);
        }

        public void Dispose()
        {
            // A second Dispose throws rather than being ignored.
            AssertNotDisposed();
            _isDisposed = true;
            // The window is closed before its view is removed from the layout.
            _indicatorControlWrapper.IsOpen = false;
            _layoutManager.TryUnregisterView(_layoutableView);
        }

        private void AssertNotDisposed()
        {
            if (_isDisposed)
            {
                throw new Exception("FloatingWindowController is already disposed.");
            }
        }

        public bool IsOpen
        {
            get
            {
                AssertNotDisposed();
                return _indicatorControlWrapper.IsOpen;
            }
            set
            {
                AssertNotDisposed();
                _indicatorControlWrapper.IsOpen = value;
            }
        }
    }
}
