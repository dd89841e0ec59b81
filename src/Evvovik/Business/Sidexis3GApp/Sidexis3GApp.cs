/*
 * Acts as the application's module: it fills the container with the app's models, workflows and
 * named workflow steps, puts logo and progress views into the layout, and registers help,
 * window-mode and close commands. The framework calls the lifecycle hooks in order
 * (pre-initialization, initialization, post-initialization, start-up), and each hook relies on
 * fields set by the one before it. Progress events are queued on the publisher's thread, and a
 * low-priority background thread drains the queue into a locked list that views read through a
 * copied snapshot. Main-window key presses are filtered to block Alt+F4 in some states and to
 * drive Enter, Backspace and F12 navigation.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Infrastructure.Core.Assertions;
using static VelnoLin.Presentation.Shell.Contracts.Events.ShellEvents;
using VelnoLin.Resources.Properties;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Tools;
using VelnoLin.Tools.Commands;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Commands.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using Evvovik.Business.Sidexis3GApp.Contracts;
using Evvovik.Business.Sidexis3GApp.Contracts.License;
using Evvovik.Business.Sidexis3GApp.Contracts.Settings;
using Evvovik.Business.Sidexis3GApp.License;
using Evvovik.Business.Sidexis3GApp.WorkspaceNavigation;
using Evvovik.Presentation.Sidexis3GApp.Contracts;
using Evvovik.Presentation.Sidexis3GApp.Contracts.ProgressMessages;
using static Evvovik.Sidexis.Business.Common.Contracts.CommonEvents;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.Sidexis.Business.Common.Contracts.Keyboard;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Business.Common.Viewsets;
using Evvovik.Sidexis.Common.Resources.Properties;
using Evvovik.Sidexis3GApp.Resources.Properties;
using UIResources = Evvovik.Sidexis.Common.Resources.Properties.UIResources;

namespace Evvovik.Business.Sidexis3GApp
{
    [FenterixModule(ModuleName = "Business.Sidexis3GApp", DependsOn = new[] { "Presentation.Sidexis3GApp" })]
    public class Sidexis3GApp : FenterixModuleBase, ISidexis3GAppModel, IProgressMessagesModel, INotifyPropertyChanged
    {
        // Index of the window's extended style, used with GetWindowLong in the key handler.
        private const int GWL_EXSTYLE      = -20;
        // Extended-style bit for a window that does not take activation; when it is set on the
        // main window, Alt+F4 is swallowed.
        private const int WS_EX_NOACTIVATE = 0x08000000;
        private const int WS_DISABLED_MASK = 0x7FFFFFF;

        // Queue of progress events waiting for the background thread, which is its only consumer;
        // event handlers on any thread add to it.
        private readonly BlockingCollection<ProgressMessageData> _progressMessages      = new BlockingCollection<ProgressMessageData>();
        // The current progress items, built only by the background thread; every read and write
        // locks on the list itself.
        private readonly IList<IProgressModel>                   _progresses;

        private IFenterixEventAggregator _eventAggregator;
        private ILayoutManager      _layoutManager;
        private IFenterixContainer       _container;
        private IFenterixCommandManager  _commandManager;
        private Thread              _thread;

        private LayoutableView _companyLogoView;
        private LayoutableView _productLogoView;
        private LayoutableView _homeView;

        private IHelpManager         _helpManager;
        private IConfirmMessageController         _confirmMessageController;
        private IWorkflowManager     _workflowManager;
        private IRegionMappingManager _regionMappingManager;

        private LayoutableView _progressView;

        private IKeyWorkflow _keyWorkflow;
        // Starts false and is flipped only in RegisterAppStandardCommands; the window-mode command
        // publishes its value.
        private bool         _isInWindowMode;



        // Hooks the main window's KeyDown here, so Application.Current.MainWindow must already
        // exist when the module is built.
        public Sidexis3GApp()
        {
            _progresses = new List<IProgressModel>();
            System.Windows.Application.Current.MainWindow.KeyDown += MainWindow_KeyDown;
        }



        #region Dll Imports

        [DllImport( "user32.dll", EntryPoint = "GetWindowLong", CharSet = CharSet.Auto )]
        private static extern IntPtr GetWindowLong32( IntPtr hWnd, Int32 nIndex );


        [DllImport( "user32.dll", EntryPoint = "GetWindowLongPtr", CharSet = CharSet.Auto )]
        private static extern IntPtr GetWindowLongPtr64( IntPtr hWnd, Int32 nIndex );

        #endregion



        // A pointer size of 4 means a 32-bit process, which uses the GetWindowLong entry point;
        // any other size uses GetWindowLongPtr. The result is the raw style value either way.
        private static IntPtr GetWindowLong( IntPtr hWnd, Int32 nIndex )
        {
            if( IntPtr.Size != 4 )
            {
                return GetWindowLongPtr64( hWnd, nIndex );
            }

            return GetWindowLong32( hWnd, nIndex );
        }



        #region IModule Implementation

        // _container must be set before ConfigureContainer runs, because that method registers
        // everything through the field. The services resolved here are cached for later hooks and
        // for the key handler.
        public override void OnPreInitialization( IFenterixContainer container )
        {
            // Cache container reference
            _container = container;

            // Register all settings and classes
            container.Register<IPresentationSettingsConfigModel, PresentationSettingsConfigModel>();

            // Register ViewsetScanModelFinder in container
            container.Register<ViewsetScanModelFinder>();

            // _eventAggregator, _commandManager and _helpManager are used by SubscribeToEvents,
            // CreateKeyCommands and the command lambdas during initialization, so they must be
            // resolved here first.
            _eventAggregator = container.Resolve<IFenterixEventAggregator>();
            _layoutManager   = container.Resolve<ILayoutManager>();
            _commandManager  = container.Resolve<IFenterixCommandManager>();
            _helpManager     = container.Resolve<IHelpManager>();
            _workflowManager = container.Resolve<IWorkflowManager>();


            // The shell shows this image as the application logo.
            ShellApplicationInfo.Logo = new BitmapImage( new Uri( UIResources.PackUri_ApplicationIcon ) );

            ConfigureContainer();
        }



        // Runs after pre-initialization, so the cached layout, command and help managers are
        // already available.
        public override void OnInitialization( IFenterixContainer container )
        {
            _confirmMessageController = container.Resolve<IConfirmMessageController>();
            _regionMappingManager     = _container.Resolve<IRegionMappingManager>();

            // The consumer thread starts before the event subscriptions, so it is already waiting
            // when the first progress event is queued. As a background thread it does not keep the
            // process alive on exit.
            _thread          = new Thread( TriggerProgressMessagesProcessing ) { Priority = ThreadPriority.Lowest, IsBackground = true, Name = "ProgressReporter" };
            _thread.Start();

            SubscribeToEvents();

            CreateKeyCommands();

            // Register the general settings section
            ISettingsManager settingsManager = container.Resolve<ISettingsManager>();

            // Creates the settings section that is passed to the presentation settings model's
            // constructor just below.
            ISection generalSettings = settingsManager.CreateSection( "UiWorkspaceSelect_General",
                VelnoLin.Resources.Properties.BasicResources.GeneralSettings,
                VelnoLin.Resources.Properties.BasicResources.GeneralSettings,
                new Uri( "pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/Big/IconSettings.png" ),
                1 );

            // Register Presentation Settings Section
            container.RegisterSingletonInstance<IPresentationSettingsConfigModel, PresentationSettingsConfigModel>( new FenterixInjectionConstructor( generalSettings,
                typeof( ILayoutManager ),
                typeof( IFenterixCategorizedConfiguration ),
                typeof( INotificationClient ) ) );

            // The settings manager is needed only to create the section, so it is handed back to
            // the container once that is done.
            container.Teardown( settingsManager );

            // Register layoutable views
            _layoutManager.RegisterView( CompanyLogoView );
            // Reading these properties creates the views lazily, so each view is built once, here,
            // and then given to the layout manager.
            _layoutManager.RegisterView( ProductLogoView );
            _layoutManager.RegisterView( ProgressMessagesView );

            // Needs the CloseApplicationWorkflow singleton, which ConfigureContainer registered in
            // pre-initialization.
            RegisterAppStandardCommands( container );
        }



        public override void OnPostInitialization( IFenterixContainer container )
        {
            // Adds the help file and the quick guide as global help items, each with its localized
            // title.
            _helpManager.RegisterGlobalHelpItem( Help.HelpFilename, Evvovik.Sidexis3GApp.Resources.Properties.Resources.HelpTitle );
            _helpManager.RegisterGlobalHelpItem( QuickGuide.QuickGuideFilename, Evvovik.Sidexis3GApp.Resources.Properties.Resources.QuickGuideTitle );

            // The key workflow resolved here is the one the Enter and Backspace handling calls.
            _keyWorkflow = container.Resolve<IKeyWorkflow>();
        }



        // Resolving the presentation settings model builds the singleton, which loads its settings
        // at start-up; the returned instance is not kept.
        public override void OnStartUp( IFenterixContainer container )
        {
            // Trigger registration multiple page service function to load settings on startup for all interested plugins
            container.Resolve<IPresentationSettingsConfigModel>();

            // Direct jump to home because main navigation is replaced by this implicit application function.
            container.Resolve<IWorkflowManager>().PerformWorkflowStep<HomeWorkflowStep>();
        }

        #endregion



        #region ISidexis3GAppModel Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        // A new Uri is built on each read; it points to the home image inside the application's
        // resources.
        public Uri ImageUri
        {
            get { return new Uri( "pack://application:,,,/Fenterix;component/Evvovik.Sidexis3GApp.Resources/Images/Sidexis3g_Home.png" ); }
        }

        private LayoutableView ProductLogoView
        {
            // Created on first read and kept; the product logo goes into the Overlay category and
            // the company logo into Overlay2.
            get { return _productLogoView ?? ( _productLogoView = new LayoutableView( _container.Resolve<IProductLogoView>(), ContextCategory.Overlay, null ) ); }
        }

        private LayoutableView CompanyLogoView
        {
            get { return _companyLogoView ?? ( _companyLogoView = new LayoutableView( _container.Resolve<ICompanyLogoView>(), ContextCategory.Overlay2, null ) ); }
        }

        private LayoutableView HomeView
        {
            // On first read this creates the home view with this object as its ISidexis3GAppModel
            // and attaches the application help file as its context help.
            get
            {
                if( _homeView == null )
                {
                    _homeView = _layoutManager.CreateLayoutableView<IHomeView, IHomeViewModel, ISidexis3GAppModel>( ContextCategory.Content, this, null );
                    _homeView.RegisterContextHelp( Help.HelpFilename, Evvovik.Sidexis3GApp.Resources.Properties.Resources.HelpTitle, "" );
                }

                return _homeView;
            }
        }

        private LayoutableView ProgressMessagesView
        {
            // Passes this object as the IProgressMessagesModel, so the view reads progress through
            // GetCurrentProgressesCopy and hears of changes through PropertyChanged.
            get { return _progressView ?? ( _progressView = _layoutManager.CreateLayoutableView<IProgressMessagesView, IProgressMessagesViewModel, IProgressMessagesModel>( ContextCategory.ProgressMessages, this, null ) ); }
        }

        // Takes a copy while holding the list lock, so the caller can enumerate it freely while
        // the background thread keeps adding and removing items.
        public IList<IProgressModel> GetCurrentProgressesCopy()
        {
            lock( _progresses )
            {
                return _progresses.ToList();
            }
        }

        #endregion



        #region Event Handling

        private void CreateKeyCommands()
        {
            var commandList = new List<IFenterixCommand>();
            // F1 opens context help for the current workspace; the command can always run.
            IFenterixCommand commandF1 = _commandManager.CreateCommand( "GlobalHelpF1", ContextCategory.ToolBar, OnF1HelpCommand, o => true );
            commandF1.Shortcuts = new IFenterixCommandShortcut[] { new FenterixCommandShortcut( Key.F1 ) };
            commandList.Add( commandF1 );

            _commandManager.RegisterCommands( commandList, Guid.Empty );
        }



        private void OnF1HelpCommand( Object obj )
        {
            // The current workspace's description is used as the key of the help item to show.
            _helpManager.ShowContextHelpItem( _layoutManager.CurrentWorkspace.Description, "" );
        }

        #endregion



        #region Container Configuration

        // The two interfaces this module implements are mapped to this instance, so views that
        // resolve them see the same progress list and events.
        private void ConfigureContainer()
        {
            // Register all singletons
            _container.RegisterSingletonInstance<ISidexis3GAppModel>( this );
            _container.RegisterSingletonInstance<IProgressMessagesModel>( this );
            _container.RegisterSingletonInstance<IRegNoLicenseModel, RegNoLicenseModel>();
            _container.RegisterSingletonInstance<IMainWorkflowPhaseModel, MainWorkflowPhaseModel>();
            _container.RegisterSingletonInstance<IMainWorkflowPhaseControl, MainWorkflowPhaseModel>();
            _container.RegisterSingletonInstance<CloseApplicationWorkflow, CloseApplicationWorkflow>();
            _container.RegisterSingletonInstance<OpenPatientAndShowMediaWorkflow, OpenPatientAndShowMediaWorkflow>();
            _container.RegisterSingletonInstance<Evvovik.Sidexis.Business.Common.Contracts.MediaManagement.IMediaEraserWorkflow, VelnoLin.Shell.MediaEraserWorkflow>();
            _container.RegisterSingletonInstance<Evvovik.Sidexis.Business.Common.Contracts.MediaManagement.IHideMediaWorkflow, VelnoLin.Shell.HideMediaWorkflow>();
            _container.RegisterSingletonInstance<Evvovik.Sidexis.Presentation.Common.Contracts.IOrderProcessor, Evvovik.Exposure.Client.OrderSource.OrderProcessor>();
            _container.RegisterSingletonInstance<IWorkflowStepTerminationInterruptor<ExaminationWorkflowStep>, ExaminationWorkflowStepTerminationInterruptor>();

            // Each workflow step is registered under a name. Steps are requested by type
            // elsewhere, for example HomeWorkflowStep at start-up and on F12.
            _container.RegisterSingletonInstance<IWorkflowStep, HomeWorkflowStep>( "Home" );
            _container.RegisterSingletonInstance<IWorkflowStep, PatientSelectionWorkflowStep>( "PatientSelection" );
            _container.RegisterSingletonInstance<IWorkflowStep, PatientRegistrationWorkflowStep>( "PatientRegistration" );
            _container.RegisterSingletonInstance<IWorkflowStep, MediaSelectionWorkflowStep>( "MediaSelection" );
            _container.RegisterSingletonInstance<IWorkflowStep, DisplayMediaWorkflowStep>( "DisplayMedia" );
            _container.RegisterSingletonInstance<IWorkflowStep, DeviceSelectionWorkflowStep>( "DeviceSelection" );
            _container.RegisterSingletonInstance<IWorkflowStep, IndicationWorkflowStep>( "Indication" );
            _container.RegisterSingletonInstance<IWorkflowStep, FmxContinueOrRetakeDeviceSelectionWorkflowStep>( "FmxContinueOrRetakeDeviceSelection" );
            _container.RegisterSingletonInstance<IWorkflowStep, FmxContinueOrRetakeAcquisitionWorkflowStep>( "FmxContinueOrRetakeAcquisition" );
            _container.RegisterSingletonInstance<IWorkflowStep, ExaminationWorkflowStep>( "Examination" );
            _container.RegisterSingletonInstance<IWorkflowStep, OutputOverviewWorkflowStep>( "OutputOverview" );
            _container.RegisterSingletonInstance<IWorkflowStep, CloseApplicationWorkflowStep>( "CloseApplication" );
            _container.RegisterSingletonInstance<IWorkflowStep, RasterImageExportWorkfowStep>( "RasterImageExport" );
            _container.RegisterSingletonInstance<IWorkflowStep, EMailExportWorkflowStep>( "EMailExport" );
        }

        #endregion



        #region Private Members

        // Handlers run on the publisher's thread. The progress handlers only queue a message, so
        // publishers never wait for list updates or view notifications.
        private void SubscribeToEvents()
        {
            _eventAggregator.GetEvent<ConfirmMessageEvent>().Subscribe( OnConfirmMessage, FenterixThreadOption.PublisherThread, true );
            _eventAggregator.GetEvent<ProgressStartEvent>().Subscribe( OnProgressStart, FenterixThreadOption.PublisherThread, true );
            _eventAggregator.GetEvent<ProgressEndEvent>().Subscribe( OnProgressEnd, FenterixThreadOption.PublisherThread, true );
            _eventAggregator.GetEvent<ProgressEvent>().Subscribe( OnProgress, FenterixThreadOption.PublisherThread, true );
        }



        // Nothing happens when there are no subscribers. When called from the progress thread,
        // subscribers receive the event on that thread, not on the UI thread.
        private void RaisePropertyChanged( String propertyName )
        {
            if( PropertyChanged != null )
            {
                PropertyChanged.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
            }
        }



        #region Progress handling

        // A null token is dropped. Otherwise a start message is queued for the progress thread, in
        // the order the events arrive.
        private void OnProgressStart( IProgressToken progress )
        {
            if( progress == null )
                return;

            lock( _progressMessages )
            {
                _progressMessages.Add( new ProgressMessageData( progress, ProgressMessageType.ProgressStart ) );
            }
        }



        // Queues an end message; the matching item is removed only when the progress thread
        // reaches it, so it can stay visible until every earlier message has been handled.
        private void OnProgressEnd( IProgressToken progress )
        {
            if( progress == null )
                return;

            lock( _progressMessages )
            {
                _progressMessages.Add( new ProgressMessageData( progress, ProgressMessageType.ProgressEnd ) );
            }
        }



        // Queues a change message; value and text are read from the token only when the message is
        // processed, not when it is queued.
        private void OnProgress( IProgressToken progress )
        {
            if( progress == null )
                return;

            lock( _progressMessages )
            {
                _progressMessages.Add( new ProgressMessageData( progress, ProgressMessageType.ProgressChanged ) );
            }
        }



        // Locks on the same list as its callers; Monitor locks can be re-entered by the thread
        // that holds them, so a call from inside ProcessProgressMessages does not deadlock.
        private IProgressModel GetExistingProgress( Guid id )
        {
            lock( _progresses )
            {
                return _progresses.FirstOrDefault( currentProgress => id == currentProgress.Id );
            }
        }

        #endregion



        // A null message fails the assertion before it reaches the confirm message controller.
        private void OnConfirmMessage( ConfirmMessage confirmMessage )
        {
            Assertion.NotNull( confirmMessage, () => confirmMessage );
            _confirmMessageController.Show( confirmMessage );
        }



        // GetConsumingEnumerable blocks while the queue is empty and yields messages in order.
        // CurrentProgresses is raised only once the queue is empty again. For example, if three
        // messages arrive together, the list is updated three times but the view is notified once,
        // after the third.
        private void TriggerProgressMessagesProcessing()
        {
            foreach( ProgressMessageData progressMessage in _progressMessages.GetConsumingEnumerable() )
            {
                // Process this progress message
                ProcessProgressMessages( progressMessage );

                if( _progressMessages.Count < 1 )
                {
                    // Update pending blocking progress items
                    RaisePropertyChanged( "CurrentProgresses" );
                }
            }
        }



        // Each branch holds the list lock across both the lookup and the change, so a snapshot
        // taken at the same time never shows a half-applied message.
        private void ProcessProgressMessages( ProgressMessageData progressMessage )
        {
            switch( progressMessage.MessageType )
            {
                // A change for an unknown id adds a new item, so progress still appears if a
                // change event comes before its start event.
                case ProgressMessageType.ProgressChanged:
                    lock( _progresses )
                    {
                        IProgressModel progress = GetExistingProgress( progressMessage.Progress.Id );

                        if( progress != null )
                        {
                            progress.ProgressValue = progressMessage.Progress.ProgressValue;
                            progress.Description = progressMessage.Progress.Description;
                            progress.LongDescription = progressMessage.Progress.LongDescription;
                        }
                        else
                        {
                            _progresses.Add( new ProgressModel( progressMessage.Progress ) );
                        }
                    }
                    break;
                // An end for an unknown id, such as a second end for the same token, is ignored.
                case ProgressMessageType.ProgressEnd:
                    lock( _progresses )
                    {
                        IProgressModel progress = GetExistingProgress( progressMessage.Progress.Id );

                        if( progress != null )
                        {
                            _progresses.Remove( progress );
                        }
                    }
                    break;
                // A start for an id already in the list is ignored, so a repeated start does not
                // create a duplicate item.
                case ProgressMessageType.ProgressStart:
                    lock( _progresses )
                    {
                        IProgressModel progress = GetExistingProgress( progressMessage.Progress.Id );

                        if( progress == null )
                        {
                            _progresses.Add( new ProgressModel( progressMessage.Progress ) );
                        }
                    }
                    break;
            }
        }



        // Any control on the focus path that brings its own keyboard handling turns off all the
        // rules below.
        private void MainWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (ContainsKeyboardNavigationOverrideBehavior(e.OriginalSource as FrameworkElement))
                return;

            // WPF reports Alt combinations as Key.System and puts the real key in SystemKey.
            // Alt+F4 is swallowed when the patient registration step with no patient cannot be
            // performed.
            if (!_workflowManager.CanPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(RegisterPatientPayload.NoPatient))
                if (e.Key == Key.System && e.SystemKey == Key.F4)
                    e.Handled = true;

            WindowInteropHelper helper = new WindowInteropHelper(System.Windows.Application.Current.MainWindow);

            // Alt+F4 is also swallowed when the main window has the no-activate extended style.
            if( ( GetWindowLong( helper.Handle, GWL_EXSTYLE ).ToInt32() & WS_EX_NOACTIVATE ) == WS_EX_NOACTIVATE )
                if (e.Key == Key.System && e.SystemKey == Key.F4)
                    e.Handled = true;

            // Navigation keys are ignored while modal content is shown, so Enter and Backspace act
            // on that content rather than the workflow.
            if (!_regionMappingManager.HasModalContent)
                HandleKeyboardNavigation(e);
        }



        // Walks up from the source element until it finds a marked element or runs out of parents.
        // Null input returns false, including any source that is not a FrameworkElement.
        private bool ContainsKeyboardNavigationOverrideBehavior( DependencyObject initial )
        {
            for( DependencyObject curr = initial; curr != null; )
            {
                if ( curr is IKeyboardNavigationOverrideBehavior )
                    return true;

                DependencyObject parent;

                // VisualTreeHelper accepts only visuals, so other objects such as content elements
                // are walked through their logical parent instead.
                if( curr is Visual || curr is Visual3D )
                    parent = VisualTreeHelper.GetParent( curr );
                else
                    parent = LogicalTreeHelper.GetParent( curr );

                curr = parent;
            }

            return false;
        }



        private void HandleKeyboardNavigation( KeyEventArgs e )
        {
            // SystemKey is None only when no Alt combination is involved; Enter moves forward, and
            // the key is marked handled only if the key workflow acts on it.
            if( e.Key == Key.Enter && e.SystemKey == Key.None )
            {
                if( _keyWorkflow.Next() )
                    e.Handled = true;
            }
            // Backspace moves back through the key workflow and, like Enter, stays unhandled when
            // nothing happens, so text boxes still receive it.
            if( e.Key == Key.Back && e.SystemKey == Key.None )
            {
                if( _keyWorkflow.Back() )
                    e.Handled = true;
            }
            // F12 goes to the home step when allowed; the key is marked handled even when the step
            // is refused.
            if( e.Key == Key.F12 && e.SystemKey == Key.None )
            {
                IWorkflowManager workflow = _container.Resolve<IWorkflowManager>();

                if( workflow.CanPerformWorkflowStep<HomeWorkflowStep>() )
                    workflow.PerformWorkflowStep<HomeWorkflowStep>();

                e.Handled = true;
            }
        }

        #endregion



        #region Registration of common stuff

        private void RegisterAppStandardCommands( IFenterixContainer container )
        {
            IFenterixCommandManager commandManager = container.Resolve<IFenterixCommandManager>();
            CloseApplicationWorkflow closeApplicationWorkflow = container.Resolve<CloseApplicationWorkflow>();

            // Help
            var helpCommand = commandManager.CreateCommand( "HelpChoice", ContextCategory.Controls, o =>
            {
                var helpItem = o as HelpItem;
                if( helpItem == null ) return;
                if( _helpManager != null )
                {
                    _helpManager.ShowGlobalHelpItem( helpItem );
                    _eventAggregator.GetEvent<HelpOpenedEvent>().Publish( string.Empty );
                }
            }, o => true );
            helpCommand.Title =  string.Empty;
            helpCommand.ImageUri = new Uri( "pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/IconHelp.png" );
            helpCommand.OrderHint = "100";
            helpCommand.Tooltip = Evvovik.Sidexis3GApp.Resources.Properties.Resources.HelpTitle;
            commandManager.RegisterCommand( helpCommand, Guid.Empty );

            // Window Mode
            _isInWindowMode = !_isInWindowMode;

            // The lambda reads the field on each run, so the value published is the one the field
            // holds when the command runs.
            var windowModeChoice = commandManager.CreateCommand( "Sidexis3GWindowModeToggle", ContextCategory.Controls, o =>
            {
                _eventAggregator.GetEvent<WindowModeChangeEvent>().Publish( _isInWindowMode );
            }, o => true );
            windowModeChoice.Title = string.Empty;
            windowModeChoice.ImageUri = new Uri( "pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/IconExit.png" );
            windowModeChoice.OrderHint = "999";
            windowModeChoice.Tooltip = Evvovik.Sidexis3GApp.Resources.Properties.Resources.Tooltip_WindowMode;
            commandManager.RegisterCommand( windowModeChoice, Guid.Empty );

            // Close Application
            var closeApplicationChoice = commandManager.CreateCommand( "Sidexis3GCloseApp", ContextCategory.Controls, o =>
            {
                closeApplicationWorkflow.ExecuteIfPossible();
            }, o => closeApplicationWorkflow.CanExecute );
            closeApplicationChoice.Title = string.Empty;
            closeApplicationChoice.ImageUri = new Uri( "pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/IconExit.png" );
            closeApplicationChoice.OrderHint = "9999";
            closeApplicationChoice.Tooltip = Evvovik.Sidexis3GApp.Resources.Properties.Resources.Tooltip_AppClose;
            commandManager.RegisterCommand( closeApplicationChoice, Guid.Empty );
        }

        #endregion
    }
}
