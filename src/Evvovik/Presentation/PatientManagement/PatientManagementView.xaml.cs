/*
 * Code-behind for a WPF patient list control that binds an IPatientManagementViewModel through
 * DataContext and moves keyboard focus between a search box and a data grid. Setting ViewModel
 * hands the grid to the view model and raises PropertyChanged. Visibility changes register or
 * unregister the view model's event handlers. Initial focus is requested by hooking per-frame
 * rendering until the search box reports focus.
 */
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Shell.Contracts.Settings;
using Evvovik.Presentation.PatientManagement.Contracts;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Label = System.Windows.Controls.Label;
using VelnoLin.Presentation.Controls;
using TabControl = System.Windows.Controls.TabControl;
using TabItem = System.Windows.Controls.TabItem;
using UserControl = System.Windows.Controls.UserControl;

namespace Evvovik.Presentation.PatientManagement
{
  /// <summary>
  ///  Implementation of <see cref="IPatientManagementView" />.
  /// </summary>
  public partial class PatientManagementView : UserControl, IPatientManagementView
  {
    public PatientManagementView()
    {
      InitializeComponent();

      IsVisibleChanged += OnIsVisibleChanged;
    }

    #region Implementation of INotifyPropertyChanged
    public event PropertyChangedEventHandler PropertyChanged;

    #endregion


    #region Implementation of IView<IPatientManagementViewModel>

    public IPatientManagementViewModel ViewModel
    {
      get { return DataContext as IPatientManagementViewModel; }
      set
      {
        // Null is rejected before the identity check, and assigning the instance already in
        // DataContext returns without raising PropertyChanged.
        Assertion.NotNull(value, () => value);

        if (value == DataContext)
        {
          return;
        }

        DataContext = value;

        var vm = DataContext as IPatientManagementViewModel;

        // We need this for automatic selection detection. Needed for hippa specific detection.
        if (vm != null)
        {
          vm.PatientListView = PatientListDataGrid;
        }

        NotifyPropertyChanged("ViewModel");
      }
    }

    #endregion

    #region Implementation of IPatientManagementView

    /// <inheritdoc />
    public void SetInitalFocus()
    {
      // Removing before adding keeps a single subscription however often this is called.
      CompositionTarget.Rendering -= OnRendering;
      CompositionTarget.Rendering += OnRendering;
    }

    #endregion

    #region Implementation of IPreferredSettings

    /// <inheritdoc />
    public string PreferredCategory()
    {
      return HippaConfigSection.UiWorkspaceSelect_Patient.ToString();
    }

    #endregion

    /// <summary>
    /// Runs on every rendered frame, calling SetInputFocus until HasInputFocus is true and only
    /// then detaching itself.
    /// </summary>
    private void OnRendering(object sender, EventArgs e)
    {
      if (PatientSearch.HasInputFocus)
      {
        CompositionTarget.Rendering -= OnRendering;
      }
      else
      {
        PatientSearch.SetInputFocus();
      }
    }
    private void NotifyPropertyChanged(String name)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(name));
      }
    }

    private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
      // The grid takes focus on every visibility change, whether the control is being shown or
      // hidden.
      PatientListDataGrid.Focus();

      if (IsVisible)
      {
        ViewModel.RegisterEventHandlers();
        return;
      }

      ViewModel.UnregisterEventHandlers();
    }

    private void PatientList_OnKeyDown(object sender, KeyEventArgs e)
    {
      // Key presses from senders that are not FrameworkElements are marked handled and go no
      // further.
      if (sender is FrameworkElement == false)
      {
        e.Handled = true;
        return;
      }

      var senderAsFrameworkElement = sender as FrameworkElement;

      // Down pressed within the element named PatientList moves focus into the grid if the grid
      // does not already hold it.
      if (senderAsFrameworkElement.Name == "PatientList" && e.Key == Key.Down && PatientListDataGrid.IsKeyboardFocusWithin == false)
      {
        PatientListDataGrid.Focus();
        e.Handled = true;
      }

      // Up on the first row (SelectedIndex 0) sends focus back to the search box, so Down and Up
      // let the user move between search and list.
      if (senderAsFrameworkElement.Name == "PatientList" && e.Key == Key.Up && PatientListDataGrid.IsKeyboardFocusWithin && PatientListDataGrid.SelectedIndex == 0)
      {
        PatientSearch.SetInputFocus();
        e.Handled = true;
      }
    }
  }
}
