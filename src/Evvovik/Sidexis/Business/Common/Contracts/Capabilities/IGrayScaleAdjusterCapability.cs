using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Types;

namespace Evvovik.Sidexis.Business.Common.Contracts.Capabilities
{
    /// <summary>
    /// Lets the user adjust the gray scale of a volume (e.g. a third-party volume before import); the
    /// adjusted volume comes back through the token.
    /// </summary>
    public interface IGrayScaleAdjusterCapability : ICapability<IVolumeModel, IVolumeModel>
    {
    }
}
