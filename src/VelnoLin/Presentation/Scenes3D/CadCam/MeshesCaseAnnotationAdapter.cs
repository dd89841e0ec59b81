/*
 * Holds a property-changed listener and, on disposal, calls DetachAll on it and releases it
 * through the standard dispose pattern.
 */
using System;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace VelnoLin.Presentation.Scenes3D.CadCam
{
    public class MeshesCaseAnnotationAdapter : IDisposable
    {
        #region Private Members

        private INotifyPropertyChangedListener _listener;

        #endregion

        #region Construction Destruction

        protected virtual void Dispose(bool disposing)
        {
            // The field is nulled after the first disposal, so repeated Dispose calls return here
            // without detaching again.
            if (_listener == null)
                return;

            _listener.DetachAll();
            _listener = null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
