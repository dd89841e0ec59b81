/*
 * Turns diagnosis data of a DICOM image into finding import records. Findings come from DIAGNOSIS
 * children of the image XML, each holding an embedded XML text whose first APPEARANCE/TEXTBOX text
 * attribute is the description. When none yields text, the study's image comment becomes a single
 * finding without anatomic region. All findings share one doctor record built from the referring
 * physician and are linked to the given media Guid.
 */
namespace Evvovik.MediaImExport.FileImport.DicomDir
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
    using VelnoLin.Business.UserManagement.Contracts;
    using VelnoLin.Tools;
    using VelnoLin.Tools.MediaFileIO;
    using VelnoLin.Tools.Xml;

    public static class DicomFindingTools
    {
        public static IReadOnlyCollection<FindingImportInfo>? GetFindings(DicomReader dicomReader, Guid mediaBaseModelGuid)
        {
            // The image XML is tried first; the comment is used only when it yields no finding, so
            // both sources are never merged.
            var diagnosisList = RetrieveDiagnosisText(dicomReader.ImageXml()) ?? GetFromFallback(dicomReader.DicomStudy.ImageComments);

            if (diagnosisList == null)
            {
                return null;
            }

            // A blank or whitespace-only name is replaced by a fixed placeholder so every finding
            // has a responsible doctor.
            string referringPhysiciansName = dicomReader.DicomMediaInfo.ReferringPhysiciansName;
            if (String.IsNullOrWhiteSpace(referringPhysiciansName))
            {
                referringPhysiciansName = "Unknown Doctor";
            }

            // One instance is shared by all findings of this call.
            var doctor = new UserImportInfo { Degree = "Dr.", FirstName = string.Empty, LastName = referringPhysiciansName };

            return diagnosisList.Select(it => CreateFinding(it.Item1, it.Item2, doctor, mediaBaseModelGuid)).ToList();
        }

        private static List<Tuple<string, string>>? GetFromFallback(string fallBackComment)
        {
            if (!String.IsNullOrWhiteSpace(fallBackComment))
            {
                // A non-blank comment becomes one finding with an empty anatomic region.
                return new List<Tuple<string, string>> { Tuple.Create(fallBackComment, string.Empty) };
            }

            return null;
        }

        private static List<Tuple<string, string>>? RetrieveDiagnosisText(XContainer xmlElement)
        {
            var findingsAndAnatomicRegions = new List<Tuple<string, string>>();
            // Only direct DIAGNOSIS children are read, not deeper descendants.
            foreach (var diagnosisElement in xmlElement.Elements("DIAGNOSIS"))
            {
                var anatomicRegion = diagnosisElement.SaveAttribute("anatomicRegions").Value;
                var findingContent = diagnosisElement.Value;
                // The element's text is itself XML; when parsing gives null the element is skipped
                // without error.
                var xDocument = XDocumentUtil.SaveParse(findingContent);
                if (xDocument != null)
                {
                    // The embedded root must be APPEARANCE; only the first TEXTBOX is used, and
                    // one without a text attribute adds nothing.
                    var textBoxElements = xDocument.Elements("APPEARANCE").Elements("TEXTBOX");
                    if (textBoxElements.Any())
                    {
                        var textBoxAttribute = textBoxElements.First().Attribute("text");
                        if (textBoxAttribute != null)
                        {
                            findingsAndAnatomicRegions.Add(Tuple.Create(textBoxAttribute.Value, anatomicRegion));
                        }
                    }
                }
            }

            // Null rather than an empty list tells GetFindings to try the fallback.
            if (!findingsAndAnatomicRegions.Any())
            {
                return null;
            }

            return findingsAndAnatomicRegions;
        }

        private static FindingImportInfo CreateFinding(string findingString, string anatomicRegionString, UserImportInfo doctor, Guid mediaBaseModelGuid)
        {
            var finding = new FindingImportInfo
                          {
                              Description = findingString,
                              AnatomicRegions = anatomicRegionString,
                              ResponsibleDoctor = doctor,
                              AssociatedMedia = mediaBaseModelGuid,
                              CreationTimeStamp = DateTime.Now
                          };
            return finding;
        }
    }
}
