/*
 * Hosts the editor's view model as its DataContext and gives the locked, administration and edit
 * sub-views their child view models from it. The parameterless constructor exists only for the
 * designer and throws outside design mode. Close asks the view model to check its mode first and
 * then to save and close.
 */
namespace Evvovik.Exposure.Client.Viewsets.Editor.Views
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using ViewModels;

    /// <summary>
    /// Interaction logic for EditorView.xaml
    /// </summary>
    public partial class EditorView : UserControl
    {
        public EditorViewModel ViewModel
        {
            get { return (EditorViewModel) DataContext; }
            set { DataContext = value; }
        }

        /// <summary>
        /// Only to be used for designer support!
        /// </summary>
        public EditorView()
            : this(null)
        {
            // The chained call has already run InitializeComponent with a null view model, so the
            // exception comes after the view is built.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                throw new InvalidOperationException("This constructor must only be used by the designer! Use a different constructor for coding!");
            }
        }

        /// <summary>
        /// Creates a new instance of a <see cref="EditorView"/>.
        /// </summary>
        public EditorView(EditorViewModel editorViewModel)
        {
            ViewModel = editorViewModel;
            InitializeComponent();

            // Passing null leaves the sub-views without their own DataContext, which is how the
            // designer path ends here.
            if (ViewModel == null)
            {
                return;
            }

            _ucrLockedView.DataContext = ViewModel.LockedViewModel;
            _ucrAdministrationView.DataContext = ViewModel.AdministrationViewModel;
            _ucrEditView.DataContext = ViewModel.EditViewModel;
        }

        public void Close()
        {
            // The mode check runs before saving, and both calls need a non-null ViewModel, so
            // Close throws on a designer-built view.
            ViewModel.CheckAndHandleModeBeforeClosing();
            ViewModel.SaveAndClose();
        }
    }
}
