/*
 * Combines a search text box and a doctor combo box into one WPF control whose values screens bind
 * through dependency properties. Search text flows both ways. A change to the SearchText property
 * is normalized and written into the text box on the control's thread, and each edit in the box is
 * written back into the property. The constructor binds the combo's selection and item list to
 * SelectedDoctor and DoctorItemsSource, so screens bind those properties rather than the combo
 * itself.
 */
namespace VelnoLin.Presentation.PatientManagement
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Threading;

    using VelnoLin.Business.PatientManagement;
    using VelnoLin.Business.UserManagement.Contracts;
    using VelnoLin.Tools.Extensions;

    /// <summary>
    /// Interaction logic for PatientSearchControl.xaml
    /// </summary>
    public sealed partial class PatientSearchControl
    {
        /// <summary>
        /// Registered as an attached property but used through the instance wrapper below. The
        /// constructor binds the combo's SelectedItem to it two-way, so a screen bound to
        /// SelectedDoctor follows the combo choice and can set it.
        /// </summary>
        public static readonly DependencyProperty SelectedDoctorProperty = DependencyProperty.RegisterAttached(
            SELECTED_DOCTOR_ATTACHED_PROPERTY_NAME,
            typeof(IUserModel),
            typeof(PatientSearchControl),
            new FrameworkPropertyMetadata() { BindsTwoWayByDefault = true });

        /// <summary>
        /// One-way only: the constructor's binding copies this collection into the combo, never
        /// back.
        /// </summary>
        public static readonly DependencyProperty DoctorItemsSourceProperty = DependencyProperty.RegisterAttached(
            DOCTOR_ITEMS_SOURCE_ATTACHED_PROPERTY_NAME,
            typeof(ObservableCollection<IUserModel>),
            typeof(PatientSearchControl),
            new FrameworkPropertyMetadata() { BindsTwoWayByDefault = false });

        /// <summary>
        /// The change callback pushes each new value into the text box. The CLR SearchText property
        /// below reads and writes the box, not this property, so the two can differ while a
        /// dispatched update is pending.
        /// </summary>
        public static readonly DependencyProperty SearchTextProperty = DependencyProperty.Register(
            SEARCH_TEXT_ATTACHED_PROPERTY_NAME,
            typeof(string),
            typeof(PatientSearchControl),
            new FrameworkPropertyMetadata(string.Empty, HandleSearchTextPropertyChanged)
            {
                BindsTwoWayByDefault = true
            });

        private const string SELECTED_DOCTOR_ATTACHED_PROPERTY_NAME = "SelectedDoctor";

        private const string DOCTOR_ITEMS_SOURCE_ATTACHED_PROPERTY_NAME = "DoctorItemsSource";

        private const string SEARCH_TEXT_ATTACHED_PROPERTY_NAME = "SearchText";

        public ObservableCollection<IUserModel> DesignDoctors { get; } = new ObservableCollection<IUserModel>();

        public PatientSearchControl()
        {
            this.InitializeComponent();

            var selectedDoctorBinding = new Binding(SELECTED_DOCTOR_ATTACHED_PROPERTY_NAME) { Source = this, Mode = BindingMode.TwoWay };
            this.DoctorCombo.SetBinding(Selector.SelectedItemProperty, selectedDoctorBinding);

            var doctorItemsSourceBinding = new Binding(DOCTOR_ITEMS_SOURCE_ATTACHED_PROPERTY_NAME) { Source = this, Mode = BindingMode.OneWay };
            this.DoctorCombo.SetBinding(ItemsControl.ItemsSourceProperty, doctorItemsSourceBinding);
        }

        public string GhostText
        {
            get => this.SearchTextBox.GhostText;

            set => this.SearchTextBox.GhostText = value;
        }

        /// <summary>
        /// The doctor chosen in the combo, as the screens bind it.
        /// </summary>
        public IUserModel SelectedDoctor
        {
            get => (IUserModel)this.GetValue(SelectedDoctorProperty);

            set => this.SetValue(SelectedDoctorProperty, value);
        }

        public ObservableCollection<IUserModel> DoctorItemsSource
        {
            get => (ObservableCollection<IUserModel>)this.GetValue(DoctorItemsSourceProperty);

            set => this.SetValue(DoctorItemsSourceProperty, value);
        }

        /// <summary>
        /// Writes the combo directly. Because SelectedItem is bound two-way to SelectedDoctor, a
        /// value set here also reaches SelectedDoctor.
        /// </summary>
        public IUserModel SelectedItem
        {
            get => (IUserModel)this.DoctorCombo.SelectedItem;

            set => this.DoctorCombo.SelectedItem = value;
        }

        /// <summary>
        /// Assigning here sets the combo's ItemsSource as a local value, which in WPF replaces the
        /// one-way binding to DoctorItemsSource. The getter's cast throws if the source is not an
        /// IList&lt;IUserModel&gt;.
        /// </summary>
        public IList<IUserModel> ItemsSource
        {
            get => (IList<IUserModel>)this.DoctorCombo.ItemsSource;

            set => this.DoctorCombo.ItemsSource = value;
        }

        public string SearchText
        {
            get => this.SearchTextBox.Text;

            set => this.SearchTextBox.Text = value;
        }

        public string DisplayMemberPath
        {
            get => this.DoctorCombo.DisplayMemberPath;

            set => this.DoctorCombo.DisplayMemberPath = value;
        }

        /// <summary>
        /// Raises no change notification, so bindings see a new value only when they read it again.
        /// </summary>
        public bool SearchResetVisible => this.SearchText.IsNotNullOrWhiteSpace();

        public IUserModel DesignAttendingDoctorModel { get; set; }

        public bool HasInputFocus => this.SearchTextBox.IsFocused;

        public void SetInputFocus()
        {
            void SetFocus()
            {
                Keyboard.Focus(this.SearchTextBox);
            }

            // Background priority runs below layout and render, so focus lands after pending
            // layout work; HasInputFocus can still be false right after this call.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)SetFocus);
        }

        private static void HandleSearchTextPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            if (!(dependencyObject is PatientSearchControl instance))
            {
                return;
            }

            var newSearchText = eventArgs.NewValue as string;
            // Null, whitespace and PatientListDefinitions.DefaultSearchText all become empty, so a
            // bound value of "  " clears the box.
            if (string.IsNullOrWhiteSpace(newSearchText) || newSearchText == PatientListDefinitions.DefaultSearchText)
            {
                newSearchText = string.Empty;
            }

            // A missing dispatcher counts as access and the update runs inline; otherwise it is
            // posted to the control's thread.
            if (instance.Dispatcher?.CheckAccess() ?? true)
            {
                instance.SetSearchTextConditionally(newSearchText);
            }
            else
            {
                var action = (Action)(() => instance.SetSearchTextConditionally(newSearchText));

                instance.Dispatcher.BeginInvoke(action);
            }
        }

        private void SetSearchTextConditionally(string value)
        {
            // This check ends the round trip with HandleSearchTextBoxTextChanged: writing the box
            // sets the property to the same text, and the callback then finds nothing to change.
            if (SearchText != value)
            {
                SearchText = value;
            }
        }

        private void HandleSearchTextBoxTextChanged(object sender, RoutedEventArgs eventArgs)
        {
            var searchText = this.SearchTextBox.Text;
            this.SetValue(SearchTextProperty, searchText);
            eventArgs.Handled = true;
        }
    }
}
