// Stand-in part of DCMTK's data dictionary: the value representation (VR) and keyword of the tags that the code
// writes, reads or names, so that those are encoded as DICOM defines them and named in sequence XML. Other public
// tags are written with VR LO (UT for long text) and named by their number; private creators are LO.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnmanagedDcmtk
{
    public static class DcmDictionary
    {
        private static readonly Dictionary<uint, Tuple<string, string>> ByTag = new Dictionary<uint, Tuple<string, string>>();
        private static readonly Dictionary<string, uint> ByKeyword = new Dictionary<string, uint>();

        static DcmDictionary()
        {
            const string table = @"
00020000 UL FileMetaInformationGroupLength|00020001 OB FileMetaInformationVersion|00020002 UI MediaStorageSOPClassUID
00020003 UI MediaStorageSOPInstanceUID|00020010 UI TransferSyntaxUID|00020012 UI ImplementationClassUID
00020013 SH ImplementationVersionName|00041200 UL OffsetOfTheFirstDirectoryRecordOfTheRootDirectoryEntity
00041202 UL OffsetOfTheLastDirectoryRecordOfTheRootDirectoryEntity|00041220 SQ DirectoryRecordSequence
00041400 UL OffsetOfTheNextDirectoryRecord|00041410 US RecordInUseFlag|00041420 UL OffsetOfReferencedLowerLevelDirectoryEntity
00041430 CS DirectoryRecordType|00041500 CS ReferencedFileID|00041510 UI ReferencedSOPClassUIDInFile
00041511 UI ReferencedSOPInstanceUIDInFile|00080005 CS SpecificCharacterSet|00080008 CS ImageType|00080016 UI SOPClassUID
00080018 UI SOPInstanceUID|00080020 DA StudyDate|00080021 DA SeriesDate|00080022 DA AcquisitionDate|00080023 DA ContentDate
0008002A DT AcquisitionDateTime|00080030 TM StudyTime|00080032 TM AcquisitionTime|00080033 TM ContentTime
00080050 SH AccessionNumber|00080060 CS Modality|00080068 CS PresentationIntentType|00080070 LO Manufacturer|00080080 LO InstitutionName
00080090 PN ReferringPhysicianName|00080100 SH CodeValue|00080102 SH CodingSchemeDesignator|00080104 LO CodeMeaning
00081030 LO StudyDescription|0008103E LO SeriesDescription|00081010 SH StationName|00081090 LO ManufacturerModelName
00081115 SQ ReferencedSeriesSequence|00082111 ST DerivationDescription|00082218 SQ AnatomicRegionSequence
00082228 SQ PrimaryAnatomicStructureSequence|00089007 CS FrameType|00089205 CS PixelPresentation
00089206 CS VolumetricProperties|00089207 CS VolumeBasedCalculationTechnique|00100010 PN PatientName|00100020 LO PatientID
00100030 DA PatientBirthDate|00100032 TM PatientBirthTime|00100040 CS PatientSex|00180050 DS SliceThickness|00180060 DS KVP
00181000 LO DeviceSerialNumber|00181020 LO SoftwareVersions|00181150 IS ExposureTime|00181151 IS XRayTubeCurrent
0018115E DS ImageAndFluoroscopyAreaDoseProduct|00181164 DS ImagerPixelSpacing|00181508 CS PositionerType
00187004 CS DetectorType|00189004 CS ContentQualification|00189504 SQ XRay3DFrameTypeSequence|0020000D UI StudyInstanceUID
0020000E UI SeriesInstanceUID|00200010 SH StudyID|00200011 IS SeriesNumber|00200013 IS InstanceNumber
00200020 CS PatientOrientation|00200032 DS ImagePositionPatient|00200037 DS ImageOrientationPatient|00200062 CS ImageLaterality
00201041 DS SliceLocation|00204000 LT ImageComments|00209056 SH StackID|00209057 UL InStackPositionNumber
00209071 SQ FrameAnatomySequence|00209072 CS FrameLaterality|00209111 SQ FrameContentSequence|00209113 SQ PlanePositionSequence
00209116 SQ PlaneOrientationSequence|00209157 UL DimensionIndexValues|00280002 US SamplesPerPixel
00280004 CS PhotometricInterpretation|00280006 US PlanarConfiguration|00280008 IS NumberOfFrames|00280010 US Rows
00280011 US Columns|00280030 DS PixelSpacing|00280100 US BitsAllocated|00280101 US BitsStored|00280102 US HighBit
00280103 US PixelRepresentation|00280301 CS BurnedInAnnotation|00281040 CS PixelIntensityRelationship
00281041 SS PixelIntensityRelationshipSign|00281050 DS WindowCenter|00281051 DS WindowWidth|00281052 DS RescaleIntercept
00281053 DS RescaleSlope|00281054 LO RescaleType|00282110 CS LossyImageCompression|00283010 SQ VOILUTSequence
00289110 SQ PixelMeasuresSequence|00289132 SQ FrameVOILUTSequence|20500020 CS PresentationLUTShape
52009229 SQ SharedFunctionalGroupsSequence|52009230 SQ PerFrameFunctionalGroupsSequence|7FE00010 OW PixelData";
            foreach (var entry in table.Split(new[] { '|', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = entry.Trim().Split(' ');
                var tag = uint.Parse(parts[0], NumberStyles.HexNumber);
                ByTag[tag] = Tuple.Create(parts[1], parts[2]);
                ByKeyword[parts[2]] = tag;
            }
        }

        public static uint Tag(ushort group, ushort element) => (uint)group << 16 | element;

        /// <summary>The VR of a tag, or null where the dictionary does not know it.</summary>
        public static string VR(uint tag)
        {
            if (ByTag.TryGetValue(tag, out var entry)) return entry.Item1;
            if ((tag >> 16) % 2 == 1 && (tag & 0xFFFF) >= 0x10 && (tag & 0xFFFF) <= 0xFF) return "LO";
            return null;
        }

        public static string Keyword(uint tag) => ByTag.TryGetValue(tag, out var entry) ? entry.Item2 : null;

        /// <summary>A tag from its keyword or from the form "gggg,eeee".</summary>
        public static uint Parse(string key)
        {
            if (ByKeyword.TryGetValue(key, out var tag)) return tag;
            var parts = key.Split(',');
            if (parts.Length == 2 && ushort.TryParse(parts[0], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var group)
                && ushort.TryParse(parts[1], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var element))
                return Tag(group, element);
            throw new ArgumentException("Unknown DICOM tag or keyword: " + key);
        }
    }
}
