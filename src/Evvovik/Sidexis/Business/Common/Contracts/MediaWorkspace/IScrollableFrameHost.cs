namespace Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace
{
    /// <summary>
    /// The <see cref="IScrollableFrameHost"/> interface defines what a certain workspace needs to implement in terms
    /// of scrolling intensity of a frame contents.
    /// </summary>
    /// <remarks>This interface was introduced by SidexisTenTwo-Spitfire</remarks>
    public interface IScrollableFrameHost
    {
        /// <summary>
        /// Scrolls the current mediaframe
        /// </summary>
        /// <param name="delta">Scroll amount in double [-1,1]</param>
        void ScrollCurrentMediaFrame(double delta);
    }
}
