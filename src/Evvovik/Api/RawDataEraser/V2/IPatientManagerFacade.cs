/*
 * Enumerates patient Guids, the keys that the media summary lookup accepts.
 */
using System;
using System.Collections.Generic;

namespace Evvovik.Api.RawDataEraser.V2 {

    public interface IPatientManagerFacade {
        IEnumerable<Guid> GetPatientGuids();
    }
}
