using VelnoLin.Data.MediaManagement.Contracts;

namespace VelnoLin.Data.MediaManagement;

/// <inheritdoc/>
public class MediaSummaryDataService : IMediaSummaryDataService
{
}
