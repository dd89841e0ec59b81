/*
 * Shell window that hosts one view at a time in ContentHolder and takes part in the app's closing
 * query. A view, either resolved from the container by type or passed in, is placed on the
 * dispatcher thread; the window is then shown, its native handle registered in the container as
 * IShellProperties, and activated. The public Show does nothing, so the window appears only once a
 * view is shown. Closing through the window is always cancelled and handed to the model once the
 * app reports it may close. LockScreen disables the content, which makes CanCloseQuery object
 * until the next view is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using VelnoLin.Presentation.Shell.Contracts;
using VelnoLin.Shell.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Types;
using WELVEZA.Business;
using WELVEZA.Properties;
using System.Windows.Interop;
using VelnoLin.Presentation.Shell.Contracts;
using VelnoLin.Shell;


namespace WELVEZA
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IShell, IViewConductor, IClosable
    {
        private readonly VelnoLin.Tools.Extensions.Container.Contracts.IFenterixContainer _container;
        private readonly IAppClosable _appClosable;
        private readonly Func<WelvezaModel> _lazyWelvezaModel;

        public MainWindow(VelnoLin.Tools.Extensions.Container.Contracts.IFenterixContainer container, IAppClosable appClosable, Func<WelvezaModel> lazyWelvezaModel)
        {
            _container = container;
            _appClosable = appClosable;
            _lazyWelvezaModel = lazyWelvezaModel;
            // The window is its own binding source, set before InitializeComponent so the XAML
            // bindings resolve against it.
            DataContext = this;
            InitializeComponent();
            UpdateTitle();
            appClosable.AttachAppClosingStakeholder(this);
        }

        /// <summary>
        /// Because this hides Window.Show with new, it only applies to calls made through a
        /// MainWindow reference; ShowAndActivate uses base.Show to really display the window.
        /// </summary>
        public new void Show()
        {
            /* do nothing to prevent activation */
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // The close is always cancelled here, so the window never closes itself this way; even
            // when the app is closable, the close is left to the model's OnClosing.
            e.Cancel = true;
            if (!_appClosable.IsAppClosable())
                return;
            // The model is fetched from the factory only at this point, not in the constructor.
            _lazyWelvezaModel().OnClosing();
        }

        public void ShowViewForModelType<TViewModel>()
        {
            ShowViewFor(_container.Resolve<TViewModel>());
        }

        public void ShowViewFor(object view)
        {
            // Invoke runs synchronously on the UI thread, so background threads can call this and
            // return only after the view is in place.
            Dispatcher.Invoke(() =>
            {
                ContentHolder.Content = view;
                // Re-enabling here undoes LockScreen, clearing the objection CanCloseQuery raises
                // for disabled content.
                ContentHolder.IsEnabled = true;
                UpdateTitle();
                ShowAndActivate();
            });
        }

        public void RegisterWindowHandle()
        {
            RegisterWindowHandleImpl();
        }

        private void RegisterWindowHandleImpl()
        {
            var handle = new WindowInteropHelper(this).Handle;
            // The handle is nonzero only after the window has been shown, which is why
            // ShowAndActivate calls this after base.Show; every call registers a fresh singleton.
            _container.RegisterSingletonInstance<IShellProperties, WelvezaShellProperties>(new FenterixInjectionConstructor(handle.ToString()));
        }

        private void ShowAndActivate()
        {
            base.Show();
            RegisterWindowHandleImpl();
            Activate();
        }

        private void UpdateTitle()
        {
            var viewWithTitle = ContentHolder.Content as IViewWithTitle;
            // A view implementing IViewWithTitle with Title "Scan" makes the window title "Scan";
            // any other content falls back to the resource WindowTitle.
            Title = viewWithTitle == null ? global::WELVEZA.Properties.Resources.WindowTitle : viewWithTitle.Title;
            
        }

        public void LockScreen()
        {
            Dispatcher.Invoke(() =>
            {
                ContentHolder.IsEnabled = false;
                // The false return value is discarded.
                return false;
            });
        }

        public IEnumerable<QueryObjection> CanCloseQuery()
        {
            // After LockScreen, IsEnabled is false, so this yields one "Acquisition in Progress"
            // objection until ShowViewFor enables the content again.
            if (!ContentHolder.IsEnabled || ViewHasObjection())
            {
                return new QueryObjection("Acquisition in Progress").AsEnumerable();
            }
            return Enumerable.Empty<QueryObjection>();
        }

        private bool ViewHasObjection()
        {
            var result = false;
            // Views that do not implement IViewWithCloseQueryObjection never object.
            if (ContentHolder.Content is IViewWithCloseQueryObjection viewAsCloseQueryObjection)
                result = viewAsCloseQueryObjection.HasObjection();
            return result;
        }

        public void OnClosing()
        {
            /* Do nothing but that might change in the future */
        }

        public void OnClosed()
        {
            /* Do nothing but that might change in the future */
        }
    }
}
