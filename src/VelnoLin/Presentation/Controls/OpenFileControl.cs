/*
 * Wraps the Win32 open-file dialog as a WPF control whose settings live in properties, so callers
 * can bind them and receive the outcome through a callback. The constructor seeds the properties
 * from a fresh dialog's defaults and takes the application's main window as owner. Launch stores
 * the callback and starts a timer. The timer's tick builds a new dialog from the properties, shows
 * it modally, copies the chosen values back and then invokes the callback with the dialog result.
 */
using Microsoft.Win32;
using VelnoLin.Presentation.Controls.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace VelnoLin.Presentation.Controls
{
    /// <summary>
    /// Declares a template part named PART_Workspace, but OnApplyTemplate only calls the base and
    /// never looks the part up.
    /// </summary>
    [TemplatePart(Name = "PART_Workspace", Type = typeof(Border))]
    public class OpenFileControl : ContentControl, IOpenFileControl
    {

        public static readonly DependencyProperty ContainerProperty = DependencyProperty.Register("Container", typeof (IFenterixContainer), typeof (OpenFileControl));
        public static readonly DependencyProperty DefaultExtProperty = DependencyProperty.Register("DefaultExt", typeof (string), typeof (OpenFileControl));
        public static readonly DependencyProperty FileNameProperty = DependencyProperty.Register("FileName", typeof (string), typeof (OpenFileControl));
        public static readonly DependencyProperty FilterProperty = DependencyProperty.Register("Filter", typeof (string), typeof (OpenFileControl));
        public static readonly DependencyProperty InitialDirectoryProperty = DependencyProperty.Register("InitialDirectory", typeof (string), typeof (OpenFileControl));
        public static readonly DependencyProperty OpenFileProperty = DependencyProperty.Register("OpenFile", typeof (Stream), typeof (OpenFileControl));
        public static readonly DependencyProperty OpenFilesProperty = DependencyProperty.Register("OpenFiles", typeof (Stream[]), typeof (OpenFileControl));
        public static readonly DependencyProperty OwnerProperty = DependencyProperty.Register("Owner", typeof (Window), typeof (OpenFileControl));
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof (string), typeof (OpenFileControl));

        /// <summary>
        /// Callback saved by Launch and invoked once the dialog closes; a second Launch before the
        /// tick replaces it, so only the latest caller is notified.
        /// </summary>
        private Action<bool?> _onReady;
        /// <summary>
        /// Defers the dialog: with its default zero interval the tick runs on a later dispatcher
        /// pass, so Launch returns before the modal dialog appears.
        /// </summary>
        private DispatcherTimer _loadTimer;

        public OpenFileControl()
        {
            // A throwaway dialog whose defaults become the initial property values, so an
            // unconfigured control behaves like a plain dialog.
            OpenFileDialog newDialog = new OpenFileDialog();
            Filter = newDialog.Filter;
            DefaultExt = newDialog.DefaultExt;
            InitialDirectory = newDialog.InitialDirectory;
            Title = newDialog.Title;
            Multiselect = newDialog.Multiselect;
            CheckFileExists = newDialog.CheckFileExists;
            CheckPathExists = newDialog.CheckPathExists;
            ShowReadOnly = newDialog.ShowReadOnly;
            ValidateNames = newDialog.ValidateNames;
            // Needs a running Application; if it has no main window yet, Owner stays null and the
            // dialog is later shown unowned.
            Owner = Application.Current.MainWindow;
            _loadTimer = new DispatcherTimer();
        }

        #region Properties

        public string DefaultExt
        {
            get { return (string)GetValue(DefaultExtProperty); }
            set { SetValue(DefaultExtProperty, value); }
        }

        public string FileName
        {
            get { return (string)GetValue(FileNameProperty); }
            set { SetValue(FileNameProperty, value); }
        }

        /// <summary>
        /// Filled only after a dialog closes, so it is null until the first launch completes.
        /// </summary>
        public List<string> FileNames { get; private set; }

        public string Filter
        {
            get { return (string)GetValue(FilterProperty); }
            set { SetValue(FilterProperty, value); }
        }

        public string InitialDirectory
        {
            get { return (string)GetValue(InitialDirectoryProperty); }
            set { SetValue(InitialDirectoryProperty, value); }
        }

        public object Owner
        {
            get { return GetValue(OwnerProperty); }
            set { SetValue(OwnerProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// These flags are plain properties rather than dependency properties, so they can be set
        /// but cannot be binding targets.
        /// </summary>
        public bool AddExtension { get; set; }
        public bool Multiselect { get; set; }
        public bool CheckFileExists { get; set; }
        public bool CheckPathExists { get; set; }
        public bool ShowReadOnly { get; set; }
        public bool ValidateNames { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// The result arrives later through onReady, which receives the nullable value ShowDialog
        /// returned: true when the user confirms, false on cancel.
        /// </summary>
        public void Launch(Action<bool?> onReady)
        {
            _onReady = onReady;
            // The handler is removed before it is added and again in the tick, so repeated launches
            // never stack handlers.
            _loadTimer.Tick -= _loadTimer_Tick;
            _loadTimer.Tick += _loadTimer_Tick;
            _loadTimer.Start();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        #endregion

        private void _loadTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first keeps the timer from ticking again while the modal dialog pumps its
            // own message loop.
            _loadTimer.Stop();
            _loadTimer.Tick -= _loadTimer_Tick;
            WrapMicrosoftWin32OpenFileDialog();
        }

        private void WrapMicrosoftWin32OpenFileDialog()
        {
            // Create a new dialog...
            OpenFileDialog dialog = new OpenFileDialog();

            // ...and map the properties between the two instances.
            dialog.Filter = Filter;
            dialog.DefaultExt = DefaultExt;
            dialog.InitialDirectory = InitialDirectory;
            dialog.FileName = FileName;
            dialog.Title = Title;
            dialog.Multiselect = Multiselect;
            dialog.CheckFileExists = CheckFileExists;
            dialog.CheckPathExists = CheckPathExists;
            dialog.ShowReadOnly = ShowReadOnly;
            dialog.ValidateNames = ValidateNames;

            // Spawn the dialog 
            bool? result = null;
            if (Owner != null)
            {
                result = dialog.ShowDialog(Owner as Window);
            }
            else
            {
                result = dialog.ShowDialog();
            }

            // Push the selections
            Filter = dialog.Filter;
            // Values are copied back whatever the result, so a cancelled dialog still overwrites
            // FileName and the other bound properties with what the dialog held.
            DefaultExt = dialog.DefaultExt;
            InitialDirectory = dialog.InitialDirectory;
            Title = dialog.Title;
            FileName = dialog.FileName;
            // FileNames lists every selected path, while FileName holds the first.
            FileNames = dialog.FileNames.ToList();

            // The callback runs last, so it sees the updated properties.
            if (_onReady != null)
            {
                _onReady(result);
            }
        }
    }
}
