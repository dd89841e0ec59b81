/*
 * Collects the outcome of one import: the files and media guids that were imported, and the files
 * skipped as duplicates or because of import errors. The constructor creates all four lists, so
 * none is null, and each property returns that live list for callers to fill and read.
 */
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using System;
using System.Collections.Generic;

namespace Evvovik.Business.Import
{
    public class ImportResult : IImportResult
    {
        private readonly List<string> _importedFiles;
        private readonly List<Guid> _importedMediaGuids;
        private readonly List<string> _notImportedDuplicates;
        private readonly List<string> _notImportedFilesDueToImportError;

        public ImportResult()
        {
            _importedFiles = new List<string>();
            _importedMediaGuids = new List<Guid>();
            _notImportedDuplicates = new List<string>();
            _notImportedFilesDueToImportError = new List<string>();
        }

        public List<string> ImportedFiles => _importedFiles;
        public List<Guid> ImportedMediaGuids => _importedMediaGuids;
        public List<string> NotImportedDuplicates => _notImportedDuplicates;
        public List<string> NotImportedFilesDueToImportError => _notImportedFilesDueToImportError;
    }
}
