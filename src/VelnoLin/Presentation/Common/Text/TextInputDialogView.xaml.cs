namespace VelnoLin.Presentation.Common.Text;

using System.Windows;
using System.Windows.Controls;

/// <summary>
/// Interaction logic for TextInputDialogView.xaml
/// </summary>
public partial class TextInputDialogView : UserControl
{
    /// <summary>
    /// Creates an instance of <see cref="TextInputDialogView"/>.
    /// </summary>
    public TextInputDialogView(TextInputDialogViewModel viewModel)
    {
        // Runs before the view model is assigned, so the Text binding in the markup has no source
        // until the next line sets the DataContext.
        InitializeComponent();
        ViewModel = viewModel;
    }

    /// <summary>
    /// Get's or sets the <see cref="ViewModel"/> to be shown in the view.
    /// </summary>
    public TextInputDialogViewModel? ViewModel
    {
        get => DataContext as TextInputDialogViewModel;
        set => DataContext = value;
    }
    private void HandleLoaded(object sender, RoutedEventArgs args)
    {
        // Focus first so typing goes straight to the box; the caret then sits after the existing
        // text, e.g. index 5 for "hello".
        TextBox.Focus();
        TextBox.CaretIndex = TextBox.Text.Length;
    }
}
