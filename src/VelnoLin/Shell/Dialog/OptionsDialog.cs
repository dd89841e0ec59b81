using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using VelnoLin.Shell.Contracts.Dialog;

namespace VelnoLin.Shell.Dialog
{
    /// <summary>
    /// The plain window of an options dialog over the shell: the question, the checkbox where one is asked for, and a
    /// button per option that chooses it and closes the window. With a time limit, the cancellation option is chosen
    /// when the time is up.
    /// </summary>
    public class OptionsDialog : IOptionsDialog
    {
        public void ShowDialog(IOptionsDialogViewModel viewModel)
        {
            var data = viewModel.DialogData;
            var window = DialogWindows.Create(data.Caption);
            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(new TextBlock { Text = data.Question, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 12) });

            CheckBox checkBox = null;
            if (!string.IsNullOrEmpty(viewModel.CheckboxLabel))
            {
                checkBox = new CheckBox { Content = viewModel.CheckboxLabel, IsChecked = viewModel.IsChecked, Margin = new Thickness(0, 0, 0, 12) };
                panel.Children.Add(checkBox);
            }

            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            foreach (var option in data.Options)
            {
                var button = new Button { Content = option.Description, IsCancel = option.IsCancellation, MinWidth = 80, Margin = new Thickness(8, 0, 0, 0) };
                button.Click += (sender, e) =>
                {
                    viewModel.Choose(option);
                    window.Close();
                };
                buttons.Children.Add(button);
            }

            panel.Children.Add(buttons);
            window.Content = panel;

            DispatcherTimer timer = null;
            if (viewModel.TimeoutInSeconds > 0)
            {
                timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(viewModel.TimeoutInSeconds) };
                timer.Tick += (sender, e) =>
                {
                    viewModel.Choose(data.Options.FirstOrDefault(option => option.IsCancellation));
                    window.Close();
                };
                timer.Start();
            }

            window.ShowDialog();
            timer?.Stop();
            if (checkBox != null)
            {
                viewModel.IsChecked = checkBox.IsChecked == true;
            }
        }
    }
}
