using System;
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Fundamentals.UI.Controls.Dialog;
using VelnoLin.Fundamentals.UI.Controls.OptionsControl;
using VelnoLin.Resources.Properties;
using VelnoLin.Shell.Contracts.Dialog;

namespace VelnoLin.Shell.Dialog
{
    /// <summary>
    /// The shell's dialogs: options dialogs (with a checkbox and a time limit where asked for), user messages, the
    /// password dialog and modal dialogs around a given control, each a window over the shell.
    /// </summary>
    public class DialogServiceModel : IDialogService
    {
        private readonly Func<IOptionsDialog> _optionsDialogFactory;
        private readonly Func<IOptionsDialogViewModel> _optionsDialogViewModelFactory;

        public DialogServiceModel(Func<IOptionsDialog> optionsDialogFactory, Func<IOptionsDialogViewModel> optionsDialogViewModelFactory)
        {
            _optionsDialogFactory = optionsDialogFactory;
            _optionsDialogViewModelFactory = optionsDialogViewModelFactory;
        }

        public Option ShowOptionsDialog(OptionsDialogData dialogData)
        {
            return ShowOptionsDialog(dialogData, false, 0, null, null).ChosenOption;
        }

        public TimedDialogResult ShowOptionsDialog(OptionsDialogData dialogData, bool isTimerEnabled, int timeout, string id, string checkboxLabel)
        {
            var viewModel = _optionsDialogViewModelFactory();
            viewModel.Initialize(dialogData, checkboxLabel, isTimerEnabled ? timeout : 0);
            // On the UI thread, whose windows the dialog joins, also when asked from a worker (the folder export's overwrite).
            Application.Current.Dispatcher.Invoke(() => _optionsDialogFactory().ShowDialog(viewModel));
            return new TimedDialogResult(viewModel.ChosenOption, viewModel.IsChecked);
        }

        public IDialog CreateModalDialog(UIElement dialogContent, string caption = null, Action onClickToBackground = null, bool useTransparentBackground = false)
        {
            return new ModalDialog(dialogContent, caption);
        }

        /// <summary>
        /// The entered password is applied when the data's check passes (without one, when it is the data's password);
        /// otherwise the dialog stays open. True when applied, false when aborted.
        /// </summary>
        public bool? ShowPasswordDialog(PasswordDialogData dialogData)
        {
            var window = DialogWindows.Create(dialogData.Caption);
            var panel = new StackPanel { Margin = new Thickness(16), MinWidth = 300 };
            foreach (var text in new[] { dialogData.Remarks, dialogData.Question, dialogData.PasswordDescription })
            {
                if (!string.IsNullOrEmpty(text))
                {
                    panel.Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 8) });
                }
            }

            var passwordBox = new PasswordBox { Margin = new Thickness(0, 0, 0, 12) };
            panel.Children.Add(passwordBox);
            var apply = new Button { Content = dialogData.ApplyOption?.Description, IsDefault = true, MinWidth = 80 };
            var abort = new Button { Content = dialogData.AbortOption?.Description, IsCancel = true, MinWidth = 80, Margin = new Thickness(8, 0, 0, 0) };
            apply.Click += (sender, e) =>
            {
                var entered = passwordBox.Password;
                if (dialogData.IsPasswordValid?.Invoke(entered) ?? entered == dialogData.Password)
                {
                    dialogData.EnteredPassword = entered;
                    window.DialogResult = true;
                }
                else
                {
                    passwordBox.Clear();
                }
            };
            panel.Children.Add(new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Children = { apply, abort } });
            window.Content = panel;

            return window.ShowDialog() == true;
        }

        public void ShowUserMessage(string caption, string message, OptionsIcon icon = OptionsIcon.Information)
        {
            ShowOptionsDialog(new OptionsDialogData(caption, message, new[] { new Option(BasicResources.Ok) }, icon));
        }

        public void ShowUserMessage(string caption, string message)
        {
            ShowUserMessage(caption, message, OptionsIcon.Information);
        }

        /// <summary>
        /// A modal window around the given control: shown until it is closed.
        /// </summary>
        private class ModalDialog : IDialog
        {
            private readonly Window _window;

            public ModalDialog(UIElement content, string caption)
            {
                _window = DialogWindows.Create(caption);
                _window.Content = content;
            }

            public void Close()
            {
                _window.Close();
            }

            public void Show()
            {
                _window.ShowDialog();
            }
        }
    }
}
