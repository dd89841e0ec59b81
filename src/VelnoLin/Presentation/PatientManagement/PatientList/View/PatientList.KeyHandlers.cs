/*
 * Keyboard handling for the patient list control, split between a bubbling key-down handler and a
 * tunneling preview handler. The key-down handler first runs the first matching input binding
 * whose command can execute, then moves focus for paging and arrow keys, delegates to
 * HandleSpecialKeysAsync, and sends typed characters or a text paste to the search box. The
 * preview handler also calls HandleSpecialKeysAsync first, then refocuses the selected item for
 * paging, Home, End and arrow keys. Both are async void, so event routing carries on as soon as
 * the first unfinished await yields.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Answer.Dtos;
using VelnoLin.Business.PatientManagement.Contracts.Question.Business;
using VelnoLin.Business.PatientManagement.Contracts.Question.Dtos;
using VelnoLin.Data.Dto;
using VelnoLin.Presentation.PatientManagement.Contracts.View;
using VelnoLin.Presentation.PatientManagement.Contracts.ViewModel;
using VelnoLin.Tools;
using VelnoLin.Business.PatientManagement.Contracts.PatientMedicationPlan;
using VelnoLin.Data.Dto.Enums;
using VelnoLin.Presentation.PatientManagement.PatientList.ViewModel;

namespace VelnoLin.Presentation.PatientManagement.PatientList.View
{
    using System.Runtime.CompilerServices;
    using VelnoLin.Resources.Resources.Strings;

    /// <summary>
    ///     Логика взаимодействия для PatientList.xaml
    /// </summary>
    public partial class PatientList : UserControl
    {
        private async void OnKeyDownHandlerAsync(object sender, KeyEventArgs eventArgs)
        {
            foreach (InputBinding binding in InputBindings)
            {
                // Only bindings whose gesture matches this key event count; the first whose
                // command can execute runs, marks the event handled and ends the loop.
                if (!binding.Gesture.Matches(this, eventArgs)) continue;

                var command = binding.Command;
                if (command is null) continue;

                var canExecute = command.CanExecute(binding.CommandParameter);
                if (!canExecute) continue;

                command.Execute(binding.CommandParameter);
                eventArgs.Handled = true;

                break;
            }

            // A binding consumed the key, so no default or search handling follows.
            if (eventArgs.Handled) return;

            switch (eventArgs.Key)
            {
                // Back, Return and Tab leave the event unhandled, so the control's own behaviour
                // applies.
                case Key.Back:
                case Key.Return:
                case Key.Tab:
                    return;
                case Key.PageUp:
                case Key.PageDown:
                    // Page keys pass 150 to SetFocusedItem, while arrow keys pass 75.
                    SetFocusedItem(eventArgs, 150);
                    return;
                case Key.Up:
                case Key.Down:
                    SetFocusedItem(eventArgs, 75);
                    return;
            }

            // ConfigureAwait(true) resumes on the UI thread, which the later reads of
            // Keyboard.Modifiers and the Clipboard and the focus change need.
            await this.HandleSpecialKeysAsync(eventArgs).ConfigureAwait(true);

            if (eventArgs.Handled) return;
            // Holding a key down does not refocus the search box again for each repeat.
            if (eventArgs.IsRepeat) return;

            // Any key that maps to a non-empty character moves focus to the search box, unless
            // Control is the only modifier held.
            if (!string.IsNullOrEmpty(VelnoLin.Tools.KeyHelper.VirtualKeyCodeToUnicode(KeyInterop.VirtualKeyFromKey(eventArgs.Key))) && Keyboard.Modifiers != ModifierKeys.Control)
            {
                FocusSearchBox();
                return;
            }

            // Ctrl+V moves focus to the search box only when the clipboard has text and no file
            // drop list.
            if (eventArgs.Key == Key.V && Keyboard.Modifiers == ModifierKeys.Control)
            {
                if (!System.Windows.Clipboard.ContainsText())
                {
                    return;
                }

                if (System.Windows.Clipboard.ContainsFileDropList())
                {
                    return;
                }

                FocusSearchBox();
            }
        }

        private async void OnPreviewKeyDownHandlerAsync(object sender, KeyEventArgs eventArgs)
        {
            await this.HandleSpecialKeysAsync(eventArgs);

            if (eventArgs.Handled) return;

            switch (eventArgs.Key)
            {
                //PageUp, PageDown, End, Home, Left, Right, Up, and Down
                case Key.PageUp:
                case Key.PageDown:
                case Key.End:
                case Key.Home:
                    // The focus result is discarded and the event stays unhandled.
                    _ = await FocusSelectedItemAsync(true).ConfigureAwait(false);
                    eventArgs.Handled = false;
                    break;
                case Key.Left:
                case Key.Right:
                    break;
                case Key.Up:
                case Key.Down:
                    // Up and Down stop here only when focusing the selected item succeeded; while
                    // that is still pending they go on, because routing cannot wait for the result.
                    var focusTask = FocusSelectedItemAsync(true);
                    if (focusTask.IsCompleted)
                    {
                        // Reading Result does not block here, because the task has already
                        // completed.
                        eventArgs.Handled = focusTask.Result;
                        break;
                    }

                    _ = await focusTask.ConfigureAwait(false);
                    break;
            }
        }
    }
}
