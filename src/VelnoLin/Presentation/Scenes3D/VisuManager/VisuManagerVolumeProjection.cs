/*
 * Adds volume loading to the 2D visualisation manager contract.
 */
using Evvovik.Quatato.Domain;

namespace VelnoLin.Presentation.Scenes3D.VisuManager
{
    internal abstract class VisuManagerVolumeProjection
        : VisuManager2D
    {
        internal abstract void SetVolume(VolumeScan volScan);
    }
}
