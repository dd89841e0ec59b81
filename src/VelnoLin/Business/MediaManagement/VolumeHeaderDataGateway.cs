/*
 * Supplies volume headers by loading the whole volume metadata container through a privately built
 * VolumeMetadataGateway and returning only its header. It returns null when the load yields no
 * container.
 */
using System;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Business.MediaManagement.MediaBase;

namespace VelnoLin.Business.MediaManagement;

/// <inheritdoc />
public class VolumeHeaderDataGateway : Contracts.IVolumeHeaderDataGateway
{
    /// <summary>
    /// Built from the namespace repository passed to the constructor and owned by this gateway.
    /// </summary>
    private readonly VolumeMetadataGateway _volumeMetadataGateway;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="namespaceRepository">Namespace repository</param>
    public VolumeHeaderDataGateway(INamespaceRepository namespaceRepository) => _volumeMetadataGateway = new(namespaceRepository);

    /// <inheritdoc />
    public VolumeHeader? TryLoadVolumeHeader(Guid volumeGuid) =>
        _volumeMetadataGateway.TryLoadVolumeMetadataContainer(volumeGuid)?.VolumeHeader;
}
