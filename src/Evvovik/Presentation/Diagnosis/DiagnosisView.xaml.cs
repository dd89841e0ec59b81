/*
 * Code-behind for the dockable diagnosis panel. It exposes its DataContext as the view model and
 * turns grid double-clicks and text box focus events into view model calls. A double-click on a
 * finding restores the viewer state saved with it. Losing keyboard focus commits the finding being
 * edited.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JetBrains.Annotations;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Layout;
using Evvovik.Diagnosis.Resources.Properties;
using Evvovik.Presentation.Diagnosis.Contracts;

namespace Evvovik.Presentation.Diagnosis
{
    /// <summary>
    /// Interaction logic for DiagnosisView.xaml
    /// </summary>
    [ViewSortHint("100")]
    [UsedImplicitly]
    public partial class DiagnosisView : DockAbleView, IDiagnosisView
    {
        private readonly IFenterixCategorizedConfiguration _categorizedConfiguration;

        /// <summary />
        public DiagnosisView(IFenterixCategorizedConfiguration categorizedConfiguration)
        {
            // Builds the XAML tree first; the configuration is then kept for the base class's
            // CategorizedConfiguration override.
            this.InitializeComponent();
            _categorizedConfiguration = categorizedConfiguration;
        }

        /// <summary>
        /// Gets/sets the ViewModel for this view.
        /// </summary>
        public IDiagnosisViewModel ViewModel
        {
            // Returns null if the DataContext is not an IDiagnosisViewModel.
            get => DataContext as IDiagnosisViewModel;
            set => DataContext = value;
        }

        /// <inheritdoc/>
        protected override IFenterixCategorizedConfiguration CategorizedConfiguration => _categorizedConfiguration;

        /// <inheritdoc/>
        public override string ViewTitle => Evvovik.Diagnosis.Resources.Properties.Resources.ToolbarTitle;

        private void GridMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only double-clicks whose current grid item is a finding restore view state; other
            // rows or empty space do nothing.
            if (((DataGrid)sender).CurrentItem is not FindingViewModel)
                return;

            ViewModel.RestoreViewStateFromSelectedModel();
        }

        private void TextBox_Loaded(object sender, RoutedEventArgs e)
        {
            var textbox = (TextBox)sender;
            // Puts the caret after the existing text, so typing appends instead of replacing.
            textbox.SelectionStart = textbox.Text.Length;
            // Sets logical focus within this view and also real keyboard focus, so the newly
            // loaded box can accept input at once.
            FocusManager.SetFocusedElement(this, textbox);
            Keyboard.Focus(textbox);
        }

        /// <summary>
        /// Every focus loss saves the selected finding; CommitCurrentItem does nothing unless it
        /// was edited.
        /// </summary>
        private void HandleTextBoxOnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) => ViewModel.CommitCurrentItem();
    }
}
