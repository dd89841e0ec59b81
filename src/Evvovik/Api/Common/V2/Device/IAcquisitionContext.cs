using System;
using System.Windows;

namespace Evvovik.Api.Common.V2.Device
{
  /// <summary>
  /// Context for one acquisition session. It is disposable, so whoever creates it through the
  /// factory must dispose it.
  /// </summary>
  public interface IAcquisitionContext : IDisposable
  {
    /// <summary>
    /// Raised when IsAcquisitionInProgress changes, so listeners should read that property again.
    /// </summary>
    event Action OnIsAcquisitionInProgressChanged;

    bool IsAcquisitionInProgress { get; }

    UIElement CreateAcquisitionView();

    void HideAcquisitionView();

    void UnhideAcquisitionView();
  }
}
