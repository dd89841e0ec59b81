/*
 * Event data that hands one rendered preview bitmap to event subscribers.
 */
using System;
using System.Windows.Media.Imaging;


namespace VelnoLin.Presentation.Scenes3D.Contracts
{
    public class FenterixPreviewRenderedEventArgs : EventArgs
    {
        readonly BitmapSource _preview;
        
        /// <summary>
        /// Keeps the given bitmap reference as is, with no null check.
        /// </summary>
        public FenterixPreviewRenderedEventArgs(BitmapSource preview) {
            _preview = preview;
           
        }

        public BitmapSource Preview {
            get { return _preview; }
        }
    }    
}
