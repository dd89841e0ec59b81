/*
 * Reads generic-import data from a DICOMDIR import. BuildGenxDto takes the MedicalDataXml property
 * from the composite XML, finds the component whose id names the series holding the binary parts,
 * and loads each file of that series into a dictionary keyed by its private object-model place.
 * When no usable XML is present it returns null before any file is touched. When the XML is
 * present but the component is missing, it throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Evvovik.MediaImExport.FileImport.Directory;
using Evvovik.MediaImExport.FileImport.DicomDir;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts;
using VelnoLin.Resources.Properties;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.MediaFileIO;
using SeriesPathsHolder = Evvovik.MediaImExport.FileImport.Directory.SeriesPathsHolder;

namespace Evvovik.MediaImExport.GenericImExport
{
    public static class DicomDirGenxReader
    {
        internal static GenericImExportDto BuildGenxDto(SeriesPathsHolder seriesPathsHolder,
                                                        Func<IProgressSequence> progressSequenceFactory,
                                                        XDocument compositeXml)
        {
            // Checked first, so an import without medical data reads no blob files and yields
            // null.
            string genx = TryGetMedicalDataXml(compositeXml);
            if (genx == null)
                return null;

            var paths = GetBlobPaths(seriesPathsHolder, compositeXml);
            var buffers = LoadBuffers(paths, progressSequenceFactory);

            return new GenericImExportDto(genx, buffers);
        }

        private static string TryGetMedicalDataXml(XNode compositeXml)
        {
            var property = compositeXml.XPathSelectElement("//PROPERTY[@name='MedicalDataXml']");
            string medicalXml = (string)property?.Attribute("value");
            const string s4AnalyseDefault =
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><AnalyseParams><Filters></Filters></AnalyseParams>";
            // The literal is the default document with an empty Filters element, so it is treated
            // like a missing property and BuildGenxDto returns null.
            if ((medicalXml == null) || (medicalXml == s4AnalyseDefault))
                return null;
            return medicalXml;
        }

        private static IList<string> GetBlobPaths(SeriesPathsHolder seriesPathsHolder, XNode compositeXml)
        {
            const string MedicalDataComponent = @"//COMPONENT[@name='S4MedicalComponent']";
            var medicalDataComponent = compositeXml.XPathSelectElement(MedicalDataComponent);
            string medicalDataUid = (string)medicalDataComponent?.Attribute("id");
            if (medicalDataUid == null)
                throw new InvalidDataException("GENX BLOBs missing");
            // The component id is passed through GUIDtoUID, and the result is the key given to
            // GetAllPathsBySeries.
            string medicalDataSeriesUid = DicomDirTools.GUIDtoUID(medicalDataUid);
            return seriesPathsHolder.GetAllPathsBySeries(medicalDataSeriesUid);
        }

        private static IDictionary<string, byte[]> LoadBuffers(IList<string> paths,
                                                               Func<IProgressSequence> progressSequenceFactory)
        {
            var result = new Dictionary<string, byte[]>();
            // Starts at 1 and is published before each file is read, so the last file reports
            // paths.Count, the total given to PublishStart.
            int progress = 1;
            using (var sequence = progressSequenceFactory())
            {
                sequence.PublishStart(BasicResources.ProgressGenericImportBinary, 0, 0,
                    paths.Count);
                foreach (string path in paths)
                {
                    sequence.PublishProgress(progress);
                    progress++;
                    using (var buffer = new DicomReader(File.OpenRead(path)))
                    {
                        string objectModelPlace = buffer.PrivObjectModelPlace();
                        // Files without an object-model place are skipped but were already counted
                        // in the progress.
                        if (objectModelPlace == null)
                            continue;
                        // Replace removes every occurrence of the prefix, so "S4MedicalData//7"
                        // becomes key "7".
                        string index = objectModelPlace.Replace("S4MedicalData//", string.Empty);
                        if (result.ContainsKey(index))
                            throw new InvalidDataException("Duplicate buffer indices");
                        // A file with no raw data is kept with an empty array, so its key still
                        // reaches the DTO.
                        byte[] data = buffer.PrivRawDataArray() ?? new byte[0];
                        result.Add(index, data);
                    }
                }
            }
            return result;
        }
    }
}
