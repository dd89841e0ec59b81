/*
 * Error panel whose back button runs a callback set by its host; BrowserHostControl.OnLoadError
 * sets CanGoBack and OnGoBack.
 */
namespace Evvovik.Api.AppServices.CommonClientModule.WebView
{
  using System;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;

  public partial class ErrorView : UserControl
  {
    public static readonly DependencyProperty CanGoBackProperty = DependencyProperty.Register("CanGoBack", typeof(bool), typeof(ErrorView), new PropertyMetadata(false));

    public ErrorView()
    {
      // Reads OnGoBack when executed, so a callback assigned later is still used; with none set,
      // executing does nothing.
      BackCommand = new Command(() => OnGoBack?.Invoke());
      InitializeComponent();
    }

    public ICommand BackCommand { get; private set; }

    public Action OnGoBack { get; set; }

    public bool CanGoBack
    {
      get { return (bool)GetValue(CanGoBackProperty); }
      set { SetValue(CanGoBackProperty, value); }
    }

    /// <summary>
    /// Minimal ICommand that is always executable and never raises CanExecuteChanged.
    /// </summary>
    private class Command : ICommand
    {
      private readonly Action _action;

      public Command(Action action)
      {
        _action = action;
      }

      public bool CanExecute(object parameter)
      {
        return true;
      }

      public void Execute(object parameter)
      {
        _action.Invoke();
      }
#pragma warning disable CS0067

      public event EventHandler CanExecuteChanged;

#pragma warning restore CS0067
    }
  }
}
