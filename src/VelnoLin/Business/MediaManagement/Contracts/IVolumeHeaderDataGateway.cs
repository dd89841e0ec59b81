/*
 * Loads a volume header by volume Guid and returns a nullable VolumeHeader.
 */
using VelnoLin.Tools.Extensions.Media.Contracts;
using System;

namespace VelnoLin.Business.MediaManagement.Contracts
{
    public interface IVolumeHeaderDataGateway
    {
        VolumeHeader? TryLoadVolumeHeader(Guid volumeGuid);
    }
}
