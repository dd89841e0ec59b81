/*
 * Exposes a single lookup by patient Guid that returns media summaries, each with an integer id, a
 * Guid, an optional parent Guid, a descriptor name, a name and a creation time.
 */
using System;
using System.Collections.Generic;

namespace Evvovik.Api.RawDataEraser.V2 {
    public interface IMediaSummaryFacade {
        int Id { get; }
        Guid Guid { get; }
        /// <summary>
        /// Nullable, so a summary can have no parent.
        /// </summary>
        Guid? ParentGuid { get; }
        string DescriptorLogicalName { get; }
        string Name { get; }
        DateTime CreationTimeStamp { get; }
    }

    public interface IMediaSummaryGatewayFacade {
        IList<IMediaSummaryFacade> GetMediaSummariesByPatientGuid(Guid patient);
    }
}
