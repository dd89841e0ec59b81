/*
 * Changes the mouse override cursor for the lifetime of a using block and restores the earlier
 * cursor on Dispose. Both changes run through the application dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Input;


namespace Evvovik.Galdedor.PasswordTool.Helpers
{
  internal class OverrideCursor : IDisposable {
  private readonly Cursor _originalCursor;
  public OverrideCursor(Cursor changeToCursor) {
    _originalCursor = Mouse.OverrideCursor;
    Application.Current.Dispatcher.Invoke(() => Mouse.OverrideCursor = changeToCursor);
  }
  public void Dispose() {
    Application.Current.Dispatcher.Invoke(() => Mouse.OverrideCursor = _originalCursor);
  }
}

}
