/*
 * Backs a patient editor control. It exposes its DataContext as a PatientEditorViewModel, scrolls
 * back to the top whenever the view's visibility changes, and focuses the last-name box when that
 * box appears. Both paste handlers cancel the built-in paste and splice the clipboard's Unicode
 * text into the target TextBox themselves, with control characters removed and MaxLength kept.
 * Typed input that contains control characters is dropped, and Alt+F4 is swallowed at preview
 * time.
 */
using VelnoLin.Presentation.Controls;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Evvovik.ImportModule
{
    /// <summary>
    /// Interaktionslogik für PatientEditorView.xaml
    /// </summary>
    public partial class PatientEditorView : UserControl
    {
        #region Ctor

        public PatientEditorView()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        public PatientEditorViewModel ViewModel
        {
            // A direct cast: a DataContext of another type throws InvalidCastException, and a null
            // DataContext gives null.
            get { return (PatientEditorViewModel)DataContext; }
            set { DataContext = value; }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Runs on every visibility change, both showing and hiding, so the form always reappears
        /// scrolled to its start.
        /// </summary>
        private void HandleVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            PART_ScrollViewer.ScrollToHome();
        }

        private void LasNameInputIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The new value is boxed bool, so the box gets keyboard focus only when it becomes
            // visible, not when it is hidden.
            if ((bool)e.NewValue)
            {
                Keyboard.Focus(LastNameInput);
            }
        }

        /// <summary>
        /// Treats any Unicode control character (tab, CR, LF and the like) as something that must
        /// not reach the text boxes.
        /// </summary>
        private bool IsEscapeSequence(char c)
        {
            return char.IsControl(c);
        }

        /// <summary>
        /// Replaces the default paste for a TextBox. Non-text or empty clipboard data falls through
        /// to normal handling; otherwise the built-in paste is cancelled and the text is inserted
        /// by hand.
        /// </summary>
        private void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (!e.SourceDataObject.GetDataPresent(DataFormats.UnicodeText))
            {
                return;
            }

            string text = e.SourceDataObject.GetData(DataFormats.UnicodeText) as string;

            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            var textbox = sender as TextBox;

            // Both calls are needed: Handled stops further routing and CancelCommand stops the
            // stock paste, so the text is not inserted twice.
            e.Handled = true;
            e.CancelCommand();

            char[] chars = text.ToCharArray();

            int caretValue = textbox.CaretIndex;

            string data = string.Join(string.Empty, chars.Where(c => !IsEscapeSequence(c))); // Avoid non writable chars!
            // Example: text "Mueller", caret 3, selection 2 ("le"), pasting "xx\r\n": data "xx",
            // start "Mue", end "r", result "Muexxr", caret ends at 5.
            if (caretValue > -1)
            {
                string start = textbox.Text.Substring(0, textbox.CaretIndex);
                int caretEnd = textbox.CaretIndex + textbox.SelectionLength;
                string end = string.Empty;
                // When the selection runs to the end of the text there is no tail, and end stays
                // empty.
                if (caretEnd < textbox.Text.Length)
                {
                    end = textbox.Text.Substring(textbox.CaretIndex + textbox.SelectionLength);
                }

                // Sicherstellen, dass MaxLength eingehalten wird
                if (textbox.MaxLength > 0 && start.Length + data.Length + end.Length > textbox.MaxLength)
                {
                    // The paste is cut to the room left around the kept text; e.g. MaxLength 6,
                    // start 3, end 1, data "abcd" gives "ab". If start and end already fill the
                    // box, Math.Max gives 0 and nothing is inserted.
                    data = data.Substring(0, Math.Max(textbox.MaxLength - start.Length - end.Length, 0));
                }

                textbox.Text = String.Join(
                    string.Empty,
                    new[]
                    {
                        start,
                        data,
                        end
                    });

                // Puts the caret just after the inserted text, using the caret value from before
                // Text was reassigned.
                textbox.CaretIndex = caretValue + data.Length;
            }
            else
            {
                // Sicherstellen, dass MaxLength eingehalten wird
                if (textbox.MaxLength > 0 && data.Length > textbox.MaxLength)
                {
                    // In this branch the paste replaces the whole text, cut to MaxLength from its
                    // front.
                    data = data.Substring(0, textbox.MaxLength);
                }

                textbox.Text = data;
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Reads the live keyboard state instead of e.Key, and marks the event handled only
            // while an Alt key and F4 are down together.
            if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
            {
                // No title bar buttons on presentation!
                if (Keyboard.IsKeyDown(Key.F4))
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Same splice as OnPasting, except that it leaves non-TextBox senders to the default paste
        /// and filters with char.IsControl directly.
        /// </summary>
        private void OnPastingOther(object sender, DataObjectPastingEventArgs e)
        {
            if (!e.SourceDataObject.GetDataPresent(DataFormats.UnicodeText))
            {
                return;
            }

            string text = e.SourceDataObject.GetData(DataFormats.UnicodeText) as string;
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            var textbox = sender as TextBox;
            if (textbox == null)
            {
                return;
            }

            e.Handled = true;
            e.CancelCommand();

            char[] chars = text.ToCharArray();

            int caretValue = textbox.CaretIndex;

            string data = string.Join(string.Empty, chars.Where(c => !char.IsControl(c))); // Avoid non writable chars!
            if (caretValue > -1)
            {
                string start = textbox.Text.Substring(0, textbox.CaretIndex);
                int caretEnd = textbox.CaretIndex + textbox.SelectionLength;
                string end = string.Empty;
                if (caretEnd < textbox.Text.Length)
                {
                    end = textbox.Text.Substring(textbox.CaretIndex + textbox.SelectionLength);
                }

                // Sicherstellen, dass MaxLength eingehalten wird
                if (textbox.MaxLength > 0 && start.Length + data.Length + end.Length > textbox.MaxLength)
                {
                    data = data.Substring(0, Math.Max(textbox.MaxLength - start.Length - end.Length, 0));
                }

                textbox.Text = String.Join(
                    string.Empty,
                    new[]
                    {
                        start,
                        data,
                        end
                    });

                textbox.CaretIndex = caretValue + data.Length;
            }
            else
            {
                // Sicherstellen, dass MaxLength eingehalten wird
                if (textbox.MaxLength > 0 && data.Length > textbox.MaxLength)
                {
                    data = data.Substring(0, textbox.MaxLength);
                }

                textbox.Text = data;
            }
        }

        /// <summary>
        /// Cancels the whole typed composition if any of its characters is a control character;
        /// ordinary characters pass untouched.
        /// </summary>
        private void HandlePreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (e.Text.ToCharArray().Any(IsEscapeSequence))
            {
                e.Handled = true;
            }
        }

        #endregion
    }
}
