/*
 * A WPF user control that asks for a session title and decides whether saving creates a new
 * session or overwrites an existing one. The constructor stores two uniqueness checks from the
 * caller, builds the save and cancel commands, and picks the cancel label from the dialog mode.
 * Each real title change reruns SetSaveButtonText, which uses the pre-check to switch the button
 * between save and overwrite and to show or hide a hint. The caller registers outcome callbacks
 * through Yes and No. HandleSaveCommand then consults the second check and may ask for a second
 * click before it reports the title.
 */
namespace Evvovik.Sidexis.Presentation.Common.PatientSession
{
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Business.Common.Contracts.ConfirmMessage;
    using VelnoLin.Presentation.Common.Commands;
    using VelnoLin.Tools;
    using VelnoLin.Tools.Extensions;
    using Properties = Evvovik.Sidexis.Common.Resources.Properties;

    /// <summary>
    /// Interaction logic for SaveSessionUserDialog.xaml
    /// </summary>
    public partial class SaveSessionUserDialog : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Both callbacks start as no-op delegates, so a command run before Yes or No is registered
        /// does nothing instead of throwing.
        /// </summary>
        private Action<SaveSessionInteractionResult> _yes = m => { };
        private Action _no = () => { };
        private string _title;
        private Func<string, bool> _preCheckIsSessionTitleUnique;
        private Func<string, bool> _isSessionTitleUnique;
        private Func<bool> _isSessionTitleTooLong;
        private string _saveButtonText;
        private Visibility _overwriteHintVisibility = Visibility.Collapsed;
        private readonly string _overWriteString;
        private readonly string _saveString;
        private readonly string _longTextHint;
        private readonly string _overwriteHint;
        private readonly string _cancelString;
        private bool _isInitial;
        private string _hintText;
        private string _noTextHint;

        public SaveSessionUserDialog(DialogMode mode, string currentTitle,
            Func<string, bool> preCheckIsSessionTitleUnique, Func<string, bool> isSessionTitleUnique)
        {
            // The 350-character limit is repeated in CanExecuteSaveCommand, so changing it here
            // alone would let the two checks disagree.
            _isSessionTitleTooLong = () => Title.Length > 350;
            _preCheckIsSessionTitleUnique = preCheckIsSessionTitleUnique;
            _isSessionTitleUnique = isSessionTitleUnique;

            SaveCommand = new FenterixUICommand(HandleSaveCommand, CanExecuteSaveCommand);
            CancelCommand = new FenterixUICommand(HandleCancelCommand, CanExecuteCancelCommand);

            _overWriteString = Properties.Resources.Label_Overwrite;
            _saveString = Properties.Resources.Label_Save;
            _overwriteHint = Properties.Resources.Label_OverwriteHint;
            _longTextHint = Properties.Resources.Label_LongTextHint;
            _noTextHint = Properties.Resources.SaveSession_NoSessionNameHint;


            switch (mode)
            {
                case DialogMode.SaveAsNew:
                    _cancelString = Properties.Resources.Label_Cancel;
                    break;
                case DialogMode.UnsavedChanges:
                    _cancelString = Properties.Resources.Label_Discard;
                    break;
                default:
                    _cancelString = Properties.Resources.Label_Cancel;
                    break;
            }

            // A null title becomes empty so the length check and the pre-check always get a
            // string. The initial flag keeps the overwrite hint hidden for the title the dialog
            // opens with, even when that title already exists.
            _title = currentTitle ?? string.Empty;
            _isInitial = true;
            SetSaveButtonText();

            InitializeComponent();
        }

        #region INTERFACE

        public ICommand SaveCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public string Title
        {
            get { return _title; }
            set
            {
                if (_title == value)
                    return;

                _title = value;
                // Any real edit clears the initial flag, so from now on a non-unique title shows
                // the overwrite hint.
                _isInitial = false;
                OnPropertyChanged();

                SetSaveButtonText();
            }
        }

        public string HintText
        {
            get { return _hintText; }
            set
            {
                _hintText = value;
                OnPropertyChanged();
            }
        }

        public Visibility OverwriteHintVisibility
        {
            get { return _overwriteHintVisibility; }
            // HintText is recomputed on every assignment, even when the visibility does not
            // change, so the text follows the current title: a blank title gives the no-name hint,
            // a 351-character title gives the too-long hint, and anything else gives the overwrite
            // hint.
            set
            {
                if (Title.IsNotNullOrWhiteSpace())
                {
                    HintText = _isSessionTitleTooLong()
                        ? _longTextHint
                        : _overwriteHint;
                }
                else
                {
                    HintText = _noTextHint;
                }

                if (_overwriteHintVisibility == value)
                    return;

                _overwriteHintVisibility = value;
                OnPropertyChanged();
            }
        }

        public string CancelButtonString
        {
            get { return _cancelString; }
            // no setter
        }

        public string SaveButtonText
        {
            get { return _saveButtonText; }
            set
            {
                if (_saveButtonText == value)
                    return;

                _saveButtonText = value;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Each call replaces the previous callback, so only the last registered delegate runs.
        /// </summary>
        public void Yes(Action<SaveSessionInteractionResult> del)
        {
            _yes = del;
        }

        public void No(Action del)
        {
            _no = del;
        }
        #endregion


        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion


        private void SetSaveButtonText()
        {
            if (_isSessionTitleTooLong())
            {
                OverwriteHintVisibility = Visibility.Visible;
                // Assigning the field to its own property is stopped by the equality check, so the
                // button keeps whichever label it last had.
                SaveButtonText = _saveButtonText; // keep value
            }
            else if (_preCheckIsSessionTitleUnique(Title))
            {
                SaveButtonText = _saveString;
                OverwriteHintVisibility = Visibility.Collapsed;
            }
            else
            {
                SaveButtonText = _overWriteString;
                // For example, a dialog opened with an existing title shows Overwrite with no
                // hint. If the user edits the title and then types the same existing name back,
                // the hint appears.
                if (_isInitial)
                {
                    OverwriteHintVisibility = Visibility.Collapsed;
                }
                else
                {
                    OverwriteHintVisibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Save is disabled for a blank or whitespace-only title and for one over 350 characters.
        /// </summary>
        private bool CanExecuteSaveCommand()
        {
            if (string.IsNullOrEmpty(Title) ||
                string.IsNullOrWhiteSpace(Title) ||
                Title.Length > 350)
            {
                return false;
            }
            return true;
        }

        private bool CanExecuteCancelCommand()
        {
            return true;
        }

        /// <summary>
        /// In UnsavedChanges mode this button is labelled Discard, but it still just runs the No
        /// callback.
        /// </summary>
        private void HandleCancelCommand()
        {
            _no();
        }

        /// <summary>
        /// If the pre-check passed but this final check finds the title taken, the first click only
        /// switches the button to Overwrite and shows the hint. A second click then reports the
        /// title through the Yes callback.
        /// </summary>
        private void HandleSaveCommand()
        {
            if (_isSessionTitleTooLong())
            {
                OverwriteHintVisibility = Visibility.Visible;
                SaveButtonText = _saveButtonText; // keep value
            }
            else if (_isSessionTitleUnique(Title))
            {
                _yes(new SaveSessionInteractionResult(Title));
            }
            else if (SaveButtonText == _overWriteString)
            {
                _yes(new SaveSessionInteractionResult(Title));
            }
            else
            {
                SaveButtonText = _overWriteString;
                OverwriteHintVisibility = Visibility.Visible;
            }
        }
    }
}
