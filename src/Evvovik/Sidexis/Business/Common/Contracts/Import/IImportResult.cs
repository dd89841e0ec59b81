/*
 * Import outcome contracts: a three-state result for storing one media item, and an interface
 * listing imported, duplicate and failed files plus the imported media Guids.
 */
using System;
using System.Collections.Generic;

namespace Evvovik.Sidexis.Business.Common.Contracts.Import
{
    public enum StoreMTokenMediaResult
    {
        Success = 0,
        Duplicate = 1,
        Error = 2
    }

    public interface IImportResult
    {
        List<string> ImportedFiles { get; }

        List<string> NotImportedDuplicates { get; }

        List<string> NotImportedFilesDueToImportError { get; }

        List<Guid> ImportedMediaGuids { get; }
    }
}
