using System.Windows.Media.Media3D;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace
{
    /// <summary>
    /// Provides the current view direction for a given mediaworkspace and corresponding frame.
    /// </summary>
    public interface IViewDirectionProvider
    {
        /// <summary>
        /// Tries to get the current view direction for a given media workspace and its frame.
        /// </summary>
        /// <returns>Null in general of the view direction cannot be determined otherwise the <see cref="Vector3D"/>.
        /// It describes the highlighted voxels.</returns>
        Vector3D? TryGetRotationVector();
    }
}
