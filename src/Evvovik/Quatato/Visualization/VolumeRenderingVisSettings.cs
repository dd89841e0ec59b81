/*
 * Volume-rendering settings that add a surface on/off switch with a change event, plus a
 * transfer-function invalidation flag, to the base settings. SurfaceChanged is raised only when
 * SurfaceEnabled actually changes value. Bone rendering subscribes to color LUT updates and marks
 * the transfer function invalid, so each later LUT update sets the flag again. The flag stays set
 * until something assigns false to IsTransferFunctionInvalidated.
 */
using System;
using Evvovik.Quatato.Domain;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// SurfaceChanged events provide information, if the visualized surface was changed, EventArgs for specialized events.
    /// </summary>
    public class SurfaceChangedEventArgs : EventArgs
    {
        public SurfaceChangedEventArgs(bool isEnabled)
        {
            IsSurfaceEnabled = isEnabled;
        }
        #region properties
        public bool IsSurfaceEnabled { get; set; }
        #endregion
    }

    public class VolumeRenderingVisSettings : VolumeRenderingVisSettingsBase
    {
        #region events

        public event EventHandler<SurfaceChangedEventArgs> SurfaceChanged;

        #endregion

        #region constructors
        public VolumeRenderingVisSettings(VolumeDataProperties volProps)
            : base(volProps)
        {
        }
        #endregion


        #region properties


        private bool m_SurfaceEnabled;
        public bool SurfaceEnabled
        {
            get { return m_SurfaceEnabled; }
            set
            {
                if (m_SurfaceEnabled != value)
                {
                    m_SurfaceEnabled = value;
                    raise_SurfaceChanged(this, new SurfaceChangedEventArgs(value));
                }
            }
        }

        public override void InvalidateTransferFunction()
        {
            IsTransferFunctionInvalidated = true;
        }

        private bool m_invalidateTransferFunction;
        public bool IsTransferFunctionInvalidated
        {
            get { return m_invalidateTransferFunction; }
            set { m_invalidateTransferFunction = value; }
        }


        #endregion
        #region methods

        protected void raise_SurfaceChanged(object sender, SurfaceChangedEventArgs args)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // check and the call cannot cause a null invocation.
            EventHandler<SurfaceChangedEventArgs> handler = SurfaceChanged;
            if (handler != null)
            {
                handler(sender, args);
            }
        }

        protected override void OnSetBoneRendering()
        {
            // The subscription is added on every call, and each extra subscription only sets the
            // same flag again.
            LutProviderColor.LutUpdatedEvent += this.LutUpdated;
            InvalidateTransferFunction();
        }

        /// <summary>
        /// These settings hold no gradient LUT for contours, so the contour mode shows bone as SetBoneRendering does.
        /// </summary>
        protected override void OnSetBoneRenderingWithContours()
        {
            SetBoneRendering();
        }

        /// <summary>
        /// A LUT update only marks the transfer function invalid. The rebuild is left to whatever
        /// reads the flag.
        /// </summary>
        private void LutUpdated(object sender, EventArgs e)
        {
            InvalidateTransferFunction();
        }

        #endregion
    }
}
