/*
 * A WPF control that holds the criteria of a detailed patient search: last name, first name, birth
 * date, card id and attending doctor. The constructor binds each child input two-way to a matching
 * dependency property on the control itself, so user input lands in those properties and values
 * set from outside show up in the inputs. The doctor list is not bound; OnPropertyChanged copies
 * each newly assigned list into the combo box's ItemsSource.
 */
namespace Evvovik.Presentation.PatientManagement
{
    using System;
    using System.Collections;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using VelnoLin.Presentation.Controls;
    using JetBrains.Annotations;
    using VelnoLin.Business.UserManagement.Contracts;

    /// <summary>
    /// Interaction logic for DetailedSearchControl.xaml
    /// </summary>
    public partial class DetailedSearchControl
    {
        /// <summary>
        /// The doctors offered in the combo box; the default is null, so the combo has no items
        /// until a collection is assigned.
        /// </summary>
        public static readonly DependencyProperty DoctorListItemSourceProperty = DependencyProperty.Register(
            "DoctorListItemSource",
            typeof(ObservableCollection<IUserModel>),
            typeof(DetailedSearchControl),
            new PropertyMetadata(null));

        /// <summary>
        /// The doctor chosen in the combo box, kept in step with its SelectedValue by the
        /// constructor's binding.
        /// </summary>
        public static readonly DependencyProperty AttendingDoctorModelDetailedSearchProperty = DependencyProperty.Register(
            "AttendingDoctorModelDetailedSearch",
            typeof(IUserModel),
            typeof(DetailedSearchControl),
            new PropertyMetadata(null));

        public static readonly DependencyProperty FirstNameSearchTextProperty = DependencyProperty.Register(
            "FirstNameSearchText",
            typeof(string),
            typeof(DetailedSearchControl),
            new PropertyMetadata(null));

        public static readonly DependencyProperty LastNameSearchTextProperty = DependencyProperty.Register(
            "LastNameSearchText",
            typeof(string),
            typeof(DetailedSearchControl),
            new PropertyMetadata(null));

        /// <summary>
        /// DateTime is a value type, so the default is DateTime.MinValue rather than null, and that
        /// value stands for "no date entered".
        /// </summary>
        public static readonly DependencyProperty BirthDateForSearchProperty = DependencyProperty.Register(
            "BirthDateForSearch",
            typeof(DateTime),
            typeof(DetailedSearchControl),
            new PropertyMetadata(default(DateTime)));

        public static readonly DependencyProperty CardIdSearchTextProperty = DependencyProperty.Register(
            "CardIdSearchText",
            typeof(string),
            typeof(DetailedSearchControl),
            new PropertyMetadata(null));

        /// <summary>
        /// Initializes a new instance of the <see cref="DetailedSearchControl"/> class.
        /// </summary>
        public DetailedSearchControl()
        {
            // Must run before the bindings below, because it creates the named child controls they
            // are set on.
            this.InitializeComponent();
            // Source = this binds to the control's own dependency property instead of the
            // inherited DataContext, and TwoWay writes typed text back into it.
            this.LastNameSearchTextBox.SetBinding(TextBox.TextProperty, new Binding("LastNameSearchText") { Source = this, Mode = BindingMode.TwoWay });
            this.FirstNameSearchTextBox.SetBinding(TextBox.TextProperty, new Binding("FirstNameSearchText") { Source = this, Mode = BindingMode.TwoWay });
            // The DateTime property is bound to a text property here, so the binding converts the
            // value to and from text in both directions.
            this.BirthDateForSearchDatePicker.SetBinding(TextBox.TextProperty, new Binding("BirthDateForSearch") { Source = this, Mode = BindingMode.TwoWay });
            this.CardIdSearchTextBox.SetBinding(TextBox.TextProperty, new Binding("CardIdSearchText") { Source = this, Mode = BindingMode.TwoWay });
            // Picking an entry stores it in AttendingDoctorModelDetailedSearch, and setting that
            // property from code changes the combo's selected value.
            this.DoctorComboDetailedSearch.SetBinding(ComboBox.SelectedValueProperty, new Binding("AttendingDoctorModelDetailedSearch") { Source = this, Mode = BindingMode.TwoWay });
        }
        
        /// <summary>
        /// Gets or sets the DoctorListItemSource
        /// </summary>
        public ObservableCollection<IUserModel> DoctorListItemSource
        {
            get
            {
                // The registration fixes the type, so the cast holds; the result is null until a
                // list is assigned.
                return (ObservableCollection<IUserModel>)this.GetValue(DoctorListItemSourceProperty);
            }

            set
            {
                this.SetValue(DoctorListItemSourceProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the AttendingDoctorModelDetailedSearch
        /// </summary>
        [UsedImplicitly]
        public IUserModel AttendingDoctorModelDetailedSearch
        {
            get
            {
                return (IUserModel)this.GetValue(AttendingDoctorModelDetailedSearchProperty);
            }

            set
            {
                this.SetValue(AttendingDoctorModelDetailedSearchProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the FirstNameSearchText
        /// </summary>
        public string FirstNameSearchText
        {
            get
            {
                return (string)this.GetValue(FirstNameSearchTextProperty);
            }

            set
            {
                this.SetValue(FirstNameSearchTextProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the LastNameSearchText
        /// </summary>
        public string LastNameSearchText
        {
            get
            {
                return (string)this.GetValue(LastNameSearchTextProperty);
            }

            set
            {
                this.SetValue(LastNameSearchTextProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the BirthDateForSearch
        /// </summary>
        public DateTime BirthDateForSearch
        {
            get
            {
                // The unboxing cannot meet null, because the registered default is a DateTime
                // value.
                return (DateTime)this.GetValue(BirthDateForSearchProperty);
            }

            set
            {
                this.SetValue(BirthDateForSearchProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the CardIdSearchText
        /// </summary>
        public string CardIdSearchText
        {
            get
            {
                return (string)this.GetValue(CardIdSearchTextProperty);
            }

            set
            {
                this.SetValue(CardIdSearchTextProperty, value);
            }
        }

        /// <summary>
        /// Called when a dependency property of the control changes
        /// </summary>
        /// <param name="e">The event argument</param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // The base call comes first so the normal dependency-property change handling runs
            // before the combo is touched.
            base.OnPropertyChanged(e);
            if (e.Property == DoctorListItemSourceProperty)
            {
                // A null list gives null here and empties the combo; because of this, each new
                // assignment replaces the combo's items.
                this.DoctorComboDetailedSearch.ItemsSource = e.NewValue as IEnumerable;
            }
        }
    }
}
