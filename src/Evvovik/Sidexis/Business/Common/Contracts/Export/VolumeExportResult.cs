/*
 * Reports the outcome of one volume export: the export's Guid, a success flag, the written file
 * name and an error text, all fixed at construction.
 */
using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Export
{
    public class VolumeExportResult
    {
        private readonly Guid _exportUId;
        private readonly bool _exportedSuccessfully;
        private readonly string _fileName;
        private readonly string _exportError;

        public VolumeExportResult(Guid exportUId, bool exportedSuccessfully, string fileName, string exportError = null)
        {
            _exportUId = exportUId;
            _exportedSuccessfully = exportedSuccessfully;
            _fileName = fileName;
            // A null or omitted error becomes an empty string, so ExportError is never null and
            // callers can check its length directly.
            _exportError = exportError ?? string.Empty;
        }

        public Guid ExportUId
        {
            get { return _exportUId; }
        }

        public bool ExportedSuccessfully
        {
            get { return _exportedSuccessfully; }
        }

        public string FileName
        {
            get { return _fileName; }
        }

        public string ExportError
        {
            get { return _exportError; }
        }
    }
}
