/*
 * Reports through a single flag whether media frame views can be used.
 */
using System.Windows;

namespace VelnoLin.Presentation.Scenes3D.Contracts
{
    public interface IMediaFrameViewCapability
    {
        bool MediaFrameViewsAreAvailable { get; }
        
    }
}
