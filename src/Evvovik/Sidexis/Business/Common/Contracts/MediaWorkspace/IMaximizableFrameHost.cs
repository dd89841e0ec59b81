using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace
{
    /// <summary>
    /// The <see cref="IMaximizableFrameHost"/> interface defines what a certain workspace needs to implement in terms
    /// of maximizing and demaximizing a frame.
    /// </summary>
    /// <remarks>This interface was introduced by SidexisTenTwo-Spitfire</remarks>
    public interface IMaximizableFrameHost
    {
        /// <summary>
        /// Is executed when the <see cref="IMediaFrameModel"/> is maximized by the user. The execution must define all
        /// nessessary task in order to satisfy the expectation of the producer and the consumer of this interface.
        /// </summary>
        /// <param name="frame">The <see cref="IMediaFrameModel"/>, the maximized one, to work with.</param>
        void MaximizeFrame(IMediaFrameModel frame);

        /// <summary>
        /// Is executed when the <see cref="IMediaFrameModel"/> is demaximized by the user. The execution must define all
        /// nessessary task in order to satisfy the expectation of the producer and the consumer of this interface.
        /// </summary>
        void DemaximizeFrame();

        /// <summary>
        /// Gets the currently maximized <see cref="IMediaFrameModel"/> or null if there is no maximized one.
        /// </summary>
        IMediaFrameModel MaximizedFrame { get; }
    }
}
