using System.Windows;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace
{
    /// <summary>
    /// The <see cref="IPanableFrameHost"/> interface defines what a certain workspace needs to implement in terms
    /// of panningsemantic of frame contents.
    /// </summary>
    /// <remarks>This interface was introduced by SidexisTenTwo-Spitfire</remarks>
    public interface IPanableFrameHost
    {
        /// <summary>
        /// Pans current mediaframe.
        /// </summary>
        /// <param name="deltaPan">The panning movement.</param>
        void PanCurrentMediaFrame(Vector deltaPan);
    }
}
