using System.Windows;

// ReSharper disable once CheckNamespace
namespace VelnoLin.Shell.Contracts.Layout
{
    /// <summary>
    /// Receives phasebar position updates from the layout.
    /// </summary>
    public interface ILayoutSink
    {
        /// <summary>
        /// New phasebar position that providers report through ILayoutInfoProvider.
        /// </summary>
        void UpdatePhasebarPosition(Point position);
    }
}
