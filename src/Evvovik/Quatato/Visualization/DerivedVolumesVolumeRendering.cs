/*
 * Keeps gray-value and gradient volumes, each in a large and a small size, next to the VolumeScan
 * handed to the base class, and exposes them read-only. Disposal follows the usual dispose
 * pattern. The public Dispose and the finalizer both go through Dispose(bool). The managed path
 * also runs the native release, so either path reaches it once per call.
 */
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using VelnoLin.Tools.CppCliLib;
using log4net;
using System;

namespace Evvovik.Quatato.Visualization
{
    public class DerivedVolumesVolumeRendering : DerivedVolumesBase, IDisposable
    {

        #region fields


        private SliceImage3DUCharCli m_GrayValuesLarge;
        private SliceImage3DUCharCli m_GrayValuesSmall;

        private SliceImage3DUIntCli m_GradientVolumeLarge;
        private SliceImage3DUIntCli m_GradientVolumeSmall;

        #endregion
        #region constructor
        public DerivedVolumesVolumeRendering(VolumeScan source)
            : base(source)
        {
        }
        #endregion
        #region properties
        public SliceImage3DUCharCli GrayValuesLarge
        {
            get { return m_GrayValuesLarge; }
        }
        public SliceImage3DUCharCli GrayValuesSmall
        {
            get { return m_GrayValuesSmall; }
        }

        public SliceImage3DUIntCli GradientVolumeLarge
        {
            get { return m_GradientVolumeLarge; }
        }
        public SliceImage3DUIntCli GradientVolumeSmall
        {
            get { return m_GradientVolumeSmall; }
        }
        #endregion
        #region methods

        #region IDisposable Members
        /// <summary>
        /// Runs only if Dispose() was never called, because Dispose() suppresses finalization. It
        /// passes false so that only native cleanup runs, since other managed objects may already
        /// be finalized at this point.
        /// </summary>
        ~DerivedVolumesVolumeRendering()
        {
            Dispose(false);
        }
        protected virtual void Dispose(bool disposing)
        {

            if (disposing)
            {
                dispose_ManagedResources();
            } // if disposing

            else
            {
                dispose_NativeResources();
            }
        }

        /// <summary>
        /// Sealed, so subclasses add cleanup by overriding Dispose(bool) instead. Finalization is
        /// suppressed after cleanup so the finalizer does not repeat it.
        /// </summary>
        public sealed override void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        void dispose_ManagedResources()
        {
            dispose_NativeResources();
        }

        void dispose_NativeResources()
        {
        }

        #endregion





        #endregion
    } // class DerivedVolumesVolumeRendering
} // namespace Evvovik.Quatato.Visualization
