/*
 * Holds one listener registration: a weak reference to the source, the watched property name and
 * the action to run. Pin takes a GC handle on the source so it cannot be collected until Unpin
 * releases it.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using VelnoLin.Infrastructure.Core.Weak;

namespace VelnoLin.Tools.Extensions.NotifyPropertyChanged
{
  internal class NotifyPropertyChangedInfo
  {
    #region Data Members

    private GCHandle _gcHandle;

    #endregion Data Members

    #region Ctor

    public NotifyPropertyChangedInfo(INotifyPropertyChanged source, String propertyName, Action handler)
    {
      Source = new FenterixWeakReference<INotifyPropertyChanged>(source);
      PropertyName = propertyName;
      Handler = handler;
    }

    #endregion Ctor

    #region Public Properties

    public FenterixWeakReference<INotifyPropertyChanged> Source { get; private set; }
    public String PropertyName { get; private set; }
    public Action Handler { get; private set; }

    #endregion Public Properties

    #region Methods

    public void Pin()
    {
      var target = Source.Target;
      if (target == null) return;

      _gcHandle = GCHandle.Alloc(target);
    }

    public void Unpin()
    {
      if (_gcHandle.IsAllocated)
      {
        _gcHandle.Free();
      }

      // Resetting to a default handle makes IsAllocated false, so a second Unpin does nothing.
      _gcHandle = new GCHandle();
    }

    #endregion Methods
  }
}
