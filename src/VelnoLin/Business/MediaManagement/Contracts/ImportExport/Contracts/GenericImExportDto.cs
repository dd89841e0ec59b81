/*
 * Pairs the medical data XML with named binary file contents and checks the names on construction.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts
{
    public class GenericImExportDto
    {

        public GenericImExportDto(string medicalDataXml, IDictionary<string, byte[]> fileContents)
        {
            // Every key must be non-empty and free of slashes, so a key like a/b is refused with
            // FenterixInvalidDataException; a null dictionary makes Any throw first.
            if (fileContents.Any(it => string.IsNullOrEmpty(it.Key) || it.Key.Contains("/")))
            {
                throw new FenterixInvalidDataException("GenericImExportDto key has invalid key");
            }

            MedicalDataXml = medicalDataXml;
            FileContents = fileContents;
        }

        public string MedicalDataXml { get; private set; }
        public IDictionary<string, byte[]> FileContents { get; private set; }
    }
}
