/*
 * Shows one media session's summary with a renamable title, on top of the fading SummaryDisplay
 * base. All state lives in a SessionSummaryDisplayViewModel that the control creates itself and
 * uses as its DataContext. Services set through the three dependency properties are passed on to
 * that view model, and each new summary reaches it through Display. The keyboard and focus
 * handlers decide whether an edit is committed through the view model's rename command or
 * reverted. The view model's rename event is raised again as OnRenameSession once focus has left
 * the rename box.
 */
#pragma warning disable

using System;
using System.Windows;
using System.Windows.Input;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Tools;

using Key = System.Windows.Input.Key;
using TextBox = System.Windows.Controls.TextBox;

namespace Evvovik.Presentation.MediaManagement
{
    /// <summary>
    /// Interaction logic for SessionSummaryDisplay.xaml
    /// </summary>
    public partial class SessionSummaryDisplay : SummaryDisplay<MediaSessionSummary>
    {
        #region Fields

        /// <summary>
        /// Created once in the constructor and never replaced, so the property callbacks and the
        /// handlers all act on the same instance that XAML binds to.
        /// </summary>
        private readonly SessionSummaryDisplayViewModel _viewModel;

        #endregion Fields        
        
        #region Events

        /// <summary>
        ///     Raised when the user hits ENTER on any Rename-TextBox
        /// </summary>
        public event EventHandler<RenameSessionEventArgs> OnRenameSession = (sender, args) => { };

        #endregion Events

        #region Constructors

        /// <summary>
        /// This is a blank constructor. We must have it because it is called at design-time.
        /// </summary>
        public SessionSummaryDisplay()
        {
            InitializeComponent();
            // The parameterless view model constructor is used, so its rename command raises
            // RenameSessionEvent instead of writing to the gateway; the two subscriptions below
            // turn that event into OnRenameSession and into focus release.
            _viewModel = new SessionSummaryDisplayViewModel();
            _viewModel.RenameSessionEvent += OnRenameSessionEvent;
            _viewModel.ReleaseRenameFocusEvent += OnReleaseRenameFocusEvent;
            // Bindings in the XAML view resolve against this view model.
            this.DataContext = _viewModel;
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        ///     Contains the <see cref="SessionSummaryDisplay.MediaSessionPersistenceGateway" />-Property
        /// </summary>
        public static readonly DependencyProperty MediaSessionPersistenceGatewayProperty =
            DependencyPropertyUtil.Register<IMediaSessionPersistenceGateway, SessionSummaryDisplay>(
                display => display.MediaSessionPersistenceGateway,
                MediaSessionPersistenceGatewayPropertyChangedCallback);

        /// <summary>
        /// Values set here, including by bindings, reach the view model only through the changed
        /// callback, which drops nulls.
        /// </summary>
        public IMediaSessionPersistenceGateway MediaSessionPersistenceGateway
        {
            get { return (IMediaSessionPersistenceGateway)GetValue(MediaSessionPersistenceGatewayProperty); }
            set { SetValue(MediaSessionPersistenceGatewayProperty, value); }
        }
        /// <summary>
        /// Gets or sets the media session manager.
        /// </summary>
        /// <value>The media session manager.</value>
        public IMediaSessionManager MediaSessionManager
        {
            get { return (IMediaSessionManager)GetValue(MediaSessionManagerProperty); }
            set { SetValue(MediaSessionManagerProperty, value); }
        }
        /// <summary>
        /// Gets or sets the media session icon registrar.
        /// </summary>
        /// <value>The media session icon registrar.</value>
        public IMediaSessionIconRegistrar MediaSessionIconRegistrar
        {
            get { return (IMediaSessionIconRegistrar)GetValue(MediaSessionIconRegistrarProperty); }
            set { SetValue(MediaSessionIconRegistrarProperty, value); }
        }

        #endregion Public Properties

        #region Private Method

        /// <summary>
        /// A null value is ignored, so clearing the property leaves the view model with the
        /// previous gateway.
        /// </summary>
        private static void MediaSessionPersistenceGatewayPropertyChangedCallback(SessionSummaryDisplay sessionSummaryDisplay, IMediaSessionPersistenceGateway mediaSessionPersistenceGateway, IMediaSessionPersistenceGateway newMediaSessionPersistenceGateway)
        {
            if (newMediaSessionPersistenceGateway != null)
                sessionSummaryDisplay._viewModel.MediaSessionPersistenceGateway = newMediaSessionPersistenceGateway;
        }

        public static readonly DependencyProperty MediaSessionManagerProperty = DependencyPropertyUtil.Register<IMediaSessionManager, SessionSummaryDisplay>(display => display.MediaSessionManager, MediaSessionManagerpropertyChangedCallback);
        public static readonly DependencyProperty MediaSessionIconRegistrarProperty = DependencyPropertyUtil.Register<IMediaSessionIconRegistrar, SessionSummaryDisplay>(display => display.MediaSessionIconRegistrar, MediaSessionIconRegistrarpropertyChangedCallback);


        /// <summary>
        /// As with the gateway, a null manager is not passed on. The view model's SessionOpenedHint
        /// reads the manager whenever a summary is set, so a manager is needed before Display is
        /// called.
        /// </summary>
        private static void MediaSessionManagerpropertyChangedCallback(SessionSummaryDisplay sessionSummaryDisplay, IMediaSessionManager mediaSessionManager, IMediaSessionManager newMediaSessionManager)
        {
            if (newMediaSessionManager != null)
                sessionSummaryDisplay._viewModel.MediaSessionManager = newMediaSessionManager;
        }

        /// <summary>
        /// Unlike the other two callbacks, this one passes null on; the view model then reports an
        /// empty WorkSpaces dictionary.
        /// </summary>
        private static void MediaSessionIconRegistrarpropertyChangedCallback(SessionSummaryDisplay sessionSummaryDisplay, IMediaSessionIconRegistrar oldValue, IMediaSessionIconRegistrar newValue)
        {
            if (sessionSummaryDisplay == null)
                return;

            sessionSummaryDisplay._viewModel.MediaSessionIconRegistrar = newValue;
        }

        /// <summary>
        ///     Passing the event through
        /// </summary>
        private void OnRenameSessionEvent(object sender, RenameSessionEventArgs renameSessionEventArgs)
        {
            // Focus moves off the rename box before listeners are notified, so the box is no
            // longer being edited when they react.
            TextboxRename.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
            OnRenameSession(sender, renameSessionEventArgs);
        }

        /// <summary>
        /// On losing focus, the edit is committed when the rename command allows it (the name
        /// differs from the last committed one, there is no validation error and the session is not
        /// open). Otherwise the text goes back to that committed name, so a disallowed or invalid
        /// edit is not kept.
        /// </summary>
        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (_viewModel.RenameSessionCommand.CanExecute(null))
            {
                _viewModel.RenameSessionCommand.Execute(null);
            }
            else
            {
                _viewModel.RevertChanges();
            }
        }

        private void HandleKeyDown(object sender, KeyEventArgs e)
        {
            var textbox = sender as TextBox;
            if (textbox == null)
            {
                return;
            }

            // The revert happens before focus moves, so any lost-focus handling then sees the
            // original name and the rename command cannot run. Setting Handled stops the key from
            // being processed further.
            if (e.Key == Key.Escape)
            {   
                _viewModel.RevertChanges();
                textbox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                e.Handled = true;    
            }
            else if (e.Key == Key.Return || e.Key == Key.Return)
            {
                // Return does not rename directly; it only moves focus away and leaves the commit
                // or revert to the lost-focus handling.
                textbox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                e.Handled = true;
            }
        }

        /// <summary>
        /// Raised by the view model after each new summary is loaded, so the rename box does not
        /// keep focus while another session's data replaces its text.
        /// </summary>
        private void OnReleaseRenameFocusEvent()
        {
            TextboxRename.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
        }

        /// <summary>
        /// Called by the base class when it shows, hides or freezes the view. Handing the summary
        /// to the view model may first commit a pending rename of the session shown before.
        /// </summary>
        protected override void Display(MediaSessionSummary info)
        {
            _viewModel.MediaSessionSummary = info;
        }

        #endregion Private Method
    }
}
