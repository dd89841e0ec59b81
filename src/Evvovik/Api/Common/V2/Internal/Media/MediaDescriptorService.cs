/*
 * Reads every media descriptor from the data service and wraps each in a summary that keeps only
 * its logical name.
 */
using System.Collections.Generic;
using System.Linq;

using VelnoLin.Data.MediaManagement.Contracts;

using Evvovik.Api.Common.V2.Media;

namespace Evvovik.Api.Common.V2.Internal.Media
{
    internal class MediaDescriptorService : IMediaDescriptorService
    {
        private readonly IMediaBaseDescriptorDataService _fenterixDescriptorService;
        public MediaDescriptorService(IMediaBaseDescriptorDataService fenterixDescriptorService)
        {
            _fenterixDescriptorService = fenterixDescriptorService;
        }

        public IReadOnlyCollection<IMediaDescriptorSummary> GetDescriptors()
        {
            // ToList materializes the result, so the returned collection does not query the data
            // service again when it is enumerated.
            return _fenterixDescriptorService
                .GetAll(0, 0)
                .Select(it=>new MediaDescriptorSummary(it))
                .ToList();
        }
    }
}
