using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;
using DicomFileWrapper;
using DicomWrapper;
using Mono.Cecil;
using Mono.Cecil.Cil;
using VelnoLin.Business.Model.MediaBaseDescriptor;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.DicomTagGroups;
using Xunit;

namespace Fenterix.Tests
{
    public class DicomFileTests
    {
        private static DicomFileReader Read(byte[] file)
        {
            // The reader takes the pinned memory as DicomReader gives it.
            var handle = GCHandle.Alloc(file, GCHandleType.Pinned);
            try
            {
                return new DicomFileReader(handle.AddrOfPinnedObject(), (uint)file.Length);
            }
            finally
            {
                handle.Free();
            }
        }

        private static byte[] WriteTwoFrameImage()
        {
            using (var writer = new DicomFileWriter())
            {
                new DicomImagingGroupWrite(writer)
                {
                    Rows = 2, Columns = 3, SamplesPerPixel = 1, BitsAllocated = 16, BitsStored = 12, NumberOfFrames = 2,
                    PhotometricInterpretation = "MONOCHROME2", PixelSpacing = new[] { 0.1, 0.25 }
                };
                new DicomDxImageGroupWrite(writer) { PixelIntensityRelationshipSign = -1 };
                new DicomEvvovikGroupWrite(writer).PrivImageXmlDump = "<IMAGE id=\"70\"/>";
                new DicomStudyGroupWrite(writer).StudyInstanceUID = "1.2.3";
                writer.SetTag(0x0020, 0x000E, "1.2.3.4");
                writer.SetSequenceTags(0x5200, 0x9229, 0, new[]
                {
                    new SequenceGroup { _key = "PixelMeasuresSequence", _value = new[] { new DicomTag { key = "PixelSpacing", value = "0.1\\0.25" } } }
                });
                writer.SetPixelDataTagAsWords(Enumerable.Range(0, 24).Select(i => (byte)i).ToArray());
                return (byte[])writer.SaveAsBuffer();
            }
        }

        [Fact]
        public void TagsFramesAndSequencesThatTheTagGroupsWriteReadBackFromTheSavedFile()
        {
            var file = WriteTwoFrameImage();

            Assert.Equal("DICM", Encoding.ASCII.GetString(file, 128, 4));
            using (var reader = Read(file))
            {
                Assert.True(reader.IsDicomFile());
                Assert.Equal("2", reader.GetTag(0x0028, 0x0010));
                Assert.Equal("3", reader.GetTag(0x0028, 0x0011));
                Assert.Equal("2", reader.GetTag(0x0028, 0x0008));
                Assert.Equal("0.1\\0.25", reader.GetTag(0x0028, 0x0030));
                Assert.Equal("1.2.3.4", new DicomStudyGroup(reader).SeriesInstanceUID);
                Assert.Equal((short)-1, new DicomDxImageGroup(reader).PixelIntensityRelationshipSign);
                Assert.NotNull(new DicomImplementationGroup(reader).ImplementationClassUID);
                Assert.Null(reader.GetTag(0x0010, 0x0010));

                var dump = (byte[])reader.GetTagAsByteArray(0x8003, 0x1030);
                Assert.Equal("<IMAGE id=\"70\"/>", Encoding.Default.GetString(dump));
                Assert.Equal(dump.Length.ToString(), reader.GetTag(0x8003, 0x1020));

                var spacing = XDocument.Parse(reader.GetSequenceTag(0x5200, 0x9229)).Descendants("element")
                    .Single(e => (string)e.Attribute("name") == "PixelSpacing");
                Assert.Equal("0.1\\0.25", spacing.Value);

                Assert.Equal(Enumerable.Range(12, 12).Select(i => (byte)i), reader.GetImageSlices(1, 1, false));
                Assert.Equal(24, reader.GetImageSlices(0, 2, true).Length);
                Assert.Null(reader.GetImageSlices(2, 1, false));
            }
        }

        /// <summary>
        /// The media storage's general DICOM modules (Evvovik.MediaStorage.Tools.DicomModuleWriterGeneral) for the descriptors that the program's
        /// media carry: a raster image of an OPG, a ceph, an intraoral and an extraoral photo descriptor and a volume get a
        /// modality and a SOP Class UID from the writer's table and their series numbers, the volume its 3D tags. A medium's
        /// contract holds WPF types, which Mono lacks: the writer's tables are called, its 3D branch is read.
        /// </summary>
        [Fact]
        public void AnOpgACephAnIntraoralImageAPhotoAndAVolumeAreWrittenWithAModalityAndASopClass()
        {
            var writer = typeof(DicomWriter).Assembly.GetType("Evvovik.MediaStorage.Tools.DicomModuleWriterGeneral", true);
            string Call(string name, object argument) => (string)writer.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new[] { argument });
            string Written(MediaCategory category, MediaClassification classification, string takeType) =>
                $"{Call("GetDicomModalityForMediaClassification", classification)} {Call("GetDicomSopClassForForMediaClassification", classification)} " +
                Call("GetSeriesNumberForClassicTakeType", new MediaBaseDescriptorModel(new MediaBaseDescriptorDto { Category = category, Classification = classification,
                    ClassicTakeType = takeType }, LoggerService.GetInstance()));

            Assert.Equal("DX 1.2.840.10008.5.1.4.1.1.1.1 2", Written(MediaCategory.RasterImage, MediaClassification.ExtraoralXRayOPG, "XP"));
            Assert.Equal("DX 1.2.840.10008.5.1.4.1.1.1.1 3", Written(MediaCategory.RasterImage, MediaClassification.ExtraoralXRayCephLateral, "XC"));
            Assert.Equal("DX 1.2.840.10008.5.1.4.1.1.1.1 1", Written(MediaCategory.RasterImage, MediaClassification.IntraoralXRay, "XI"));
            Assert.Equal("XC 1.2.840.10008.5.1.4.1.1.77.1.4 0", Written(MediaCategory.RasterImage, MediaClassification.ExtraoralPhoto, null));
            Assert.Equal("DX 1.2.840.10008.5.1.4.1.1.13.1.2 100", Written(MediaCategory.Volume, MediaClassification.ExtraoralXRayVolume, null));
            var threeD = ExaminationViewsTests.Library.GetType(writer.FullName).Methods.Single(m => m.Name == "SetGeneralSeriesModuleAttributes").Body.Instructions
                .First(i => i.Operand is MethodReference m && m.Name == "get_Category").Next;
            Assert.Equal((int)MediaCategory.Volume, threeD.Operand is sbyte value ? value : threeD.OpCode.Code - Code.Ldc_I4_0);
        }

        /// <summary>
        /// An imported single frame's pixels for display take its rescale slope and intercept, also where the slope alone
        /// is 1, and a value that falls below zero stays zero.
        /// </summary>
        [Fact]
        public void PixelsForDisplayAreRescaledByTheInterceptAndStopAtZero()
        {
            using (var writer = new DicomFileWriter())
            {
                new DicomImagingGroupWrite(writer)
                {
                    Rows = 1, Columns = 3, SamplesPerPixel = 1, BitsAllocated = 16, BitsStored = 16,
                    PhotometricInterpretation = "MONOCHROME2", RescaleSlope = 1, RescaleIntersept = -2
                };
                writer.SetPixelDataTagAsWords(new byte[] { 1, 0, 2, 0, 7, 0 });
                using (var reader = new DicomReader(new System.IO.MemoryStream((byte[])writer.SaveAsBuffer())))
                    Assert.Equal(new byte[] { 0, 0, 0, 0, 5, 0 }, reader.PixelDataForDisplay(false));
            }
        }

        [Fact]
        public void TheHeaderLeavesThePixelsOutAndThePrivateTagsCarryIntoANewFile()
        {
            byte[] header, privateTags;
            using (var reader = Read(WriteTwoFrameImage()))
            {
                header = reader.SaveHeaderAsBuffer();
                privateTags = reader.SavePrivateTagsAsBuffer();
            }
            using (var headerReader = Read(header))
            {
                Assert.Equal("2", headerReader.GetTag(0x0028, 0x0010));
                Assert.Null(headerReader.GetImageSlices(0, 1, false));
            }

            byte[] saved;
            using (var writer = new DicomFileWriter(privateTags))
            {
                new DicomImagingGroupWrite(writer) { Rows = 1, Columns = 1, BitsAllocated = 8 };
                writer.SetPixelDataTagAsBytes(new byte[] { 9 });
                saved = (byte[])writer.SaveAsBuffer();
            }
            using (var reader = Read(saved))
            {
                Assert.Equal("<IMAGE id=\"70\"/>", Encoding.Default.GetString((byte[])reader.GetTagAsByteArray(0x8003, 0x1030)));
                Assert.Null(reader.GetTag(0x0028, 0x0030));
                Assert.Null(reader.GetTag(0x0020, 0x000E));
                Assert.Equal(9, reader.GetImageSlices(0, 1, false)[0]);
            }
        }
    }
}
