using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Evvovik.MediaStorage;
using Evvovik.MediaStorage.ExternalLegacyMetadata;
using Evvovik.MediaStorage.Load;
using Evvovik.MediaStorage.MediaService;
using Mono.Cecil;
using Mono.Cecil.Cil;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Tools;
using Xunit;

namespace Fenterix.Tests
{
    public class MediaStorageTests
    {
        /// <summary>
        /// The media loader service hands out an XG volume as one gzip stream of its slices, in
        /// the order of their PMNAME in desc.xml, whatever the file order.
        /// </summary>
        [Fact]
        public void LoadXGVolumeCompressesTheSlicesInDescOrder()
        {
            var folder = Path.Combine(MediaLayerTests.MediaShareFolder.Value, "fx-xgvolume-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var first = Enumerable.Range(0, 300000).Select(i => (byte)(i % 251)).ToArray();
                var second = Enumerable.Range(0, 100).Select(i => (byte)(255 - i)).ToArray();
                File.WriteAllBytes(Path.Combine(folder, "b.raw"), first);
                File.WriteAllBytes(Path.Combine(folder, "a.raw"), second);
                File.WriteAllText(Path.Combine(folder, "desc.xml"),
                    "<FOLDERDESC><BLOBs><BLOB PMNAME=\"2\" FILENAME=\"a.raw\"/><BLOB PMNAME=\"1\" FILENAME=\"b.raw\"/></BLOBs></FOLDERDESC>");

                var facade = new MediaLoaderServiceFacade(new MediaShare());
                var stream = facade.LoadXGVolume(folder, true);
                var unpacked = new MemoryStream();
                using (var gzip = new GZipStream(stream, CompressionMode.Decompress))
                    gzip.CopyTo(unpacked);

                Assert.Equal(first.Concat(second).ToArray(), unpacked.ToArray());
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// A device plug-in's take date and time are read in the Gregorian calendar also where the machine's culture uses another.
        /// </summary>
        [Fact]
        public void ADevicePluginsTakeDateIsReadInTheGregorianCalendar()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("th-TH");
            try
            {
                var data = new NgDevicePluginData("<DEVICEPLUGIN><IMAGEDESCRIPTION><IMAGE takedate=\"2020-05-17\" taketime=\"10:30:00\"/></IMAGEDESCRIPTION></DEVICEPLUGIN>");
                Assert.Equal(new DateTime(2020, 5, 17, 10, 30, 0), data.ParseAcquisitionDateTime());
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// A stored TIFF that FreeImage reads only with an error, such as one with old-style JPEG compression, is read
        /// again through LibTiff (CommonLoadSaveTools.GetFixedBitmap, VelnoLin.Tools.MediaFileIO.FreeImageReader.FixJpegCompression): its colours keep their
        /// places in FreeImage's blue, green, red order. An orange pixel of an RGB TIFF.
        /// </summary>
        [Fact]
        public void ATiffReadAgainThroughLibTiffKeepsItsColours()
        {
            var file = new MemoryStream();
            using (var tiff = BitMiracle.LibTiff.Classic.Tiff.ClientOpen("in-memory", "w", file, new BitMiracle.LibTiff.Classic.TiffStream()))
            {
                foreach (var (tag, value) in new[] { (BitMiracle.LibTiff.Classic.TiffTag.IMAGEWIDTH, 1), (BitMiracle.LibTiff.Classic.TiffTag.IMAGELENGTH, 1),
                    (BitMiracle.LibTiff.Classic.TiffTag.BITSPERSAMPLE, 8), (BitMiracle.LibTiff.Classic.TiffTag.SAMPLESPERPIXEL, 3),
                    (BitMiracle.LibTiff.Classic.TiffTag.PHOTOMETRIC, (int)BitMiracle.LibTiff.Classic.Photometric.RGB), (BitMiracle.LibTiff.Classic.TiffTag.PLANARCONFIG, 1) })
                    tiff.SetField(tag, value);
                tiff.WriteScanline(new byte[] { 200, 100, 0 }, 0);
            }

            using (var bitmap = VelnoLin.Tools.MediaFileIO.FreeImageReader.FixJpegCompression(new MemoryStream(file.ToArray())))
            {
                bitmap.ConvertColorDepth(FreeImageAPI.FREE_IMAGE_COLOR_DEPTH.FICD_24_BPP);
                var pixel = new byte[3];
                System.Runtime.InteropServices.Marshal.Copy(bitmap.Bits, pixel, 0, 3);

                Assert.Equal(new byte[] { 0, 100, 200 }, pixel);
            }
        }

        /// <summary>
        /// A detail XG volume (file type "XG.Volume.&lt;series&gt;", as the XG media migration names it) is loaded by
        /// the XG volume loader, which the locator finds by the exact "XG.Volume" and which reads the series from the
        /// model's file type: the media's load facade (VelnoLin.Business.MediaManagement.MediaBase.MediaBaseLoadFacade) asks the locator for the file type's
        /// class, the file type without its series. MediaBaseModel holds WPF types, so it is read with Cecil (Mono crashes on a
        /// stand-in of a volume model).
        /// </summary>
        [Fact]
        public void ADetailXGVolumesLoaderIsFoundByItsFileTypesClass()
        {
            var locator = new LoaderSaverLocator(new IMediaBaseModelSaver[0], new IMediaBaseModelLoader[0],
                new IVolumeLoader[] { new EvvovikVolumeLoader(null, null, Configuration()) }, new IVolumeSaver[0]);
            Assert.Null(locator.GetVolumeLoader("XG.Volume.3"));
            Assert.IsType<EvvovikVolumeLoader>(locator.GetVolumeLoader("XG.Volume"));

            var load = ExaminationViewsTests.Library.GetType("VelnoLin.Business.MediaManagement.MediaBase.MediaBaseLoadFacade").Methods
                .Single(m => m.Name == "Load" && m.Parameters.Count == 1 && m.Parameters[0].ParameterType.Name == "IVolumeModel").Body.Instructions;
            Assert.Equal(new[] { "GetFileFormatClass", "GetVolumeLoader", "Load" },
                load.Select(i => i.Operand).OfType<MethodReference>().Select(m => m.Name));
            var formatClass = ExaminationViewsTests.Library.GetType("VelnoLin.Business.MediaManagement.MediaBase.MediaBaseModel").Methods
                .Single(m => m.Name == "GetFileFormatClass").Body.Instructions;
            var replace = formatClass.Single(i => i.Operand is MethodReference m && m.DeclaringType.Name == "Regex" && m.Name == "Replace");
            var pattern = (string)formatClass.Last(i => i.Offset < replace.Offset && i.OpCode == OpCodes.Ldstr).Operand;
            Assert.Equal("XG.Volume", System.Text.RegularExpressions.Regex.Replace("XG.Volume.3", pattern, string.Empty));
            // A Planning V3 plug-in's loader is registered under its media descriptor's whole name, its media's file type.
            Assert.Equal("CADCAM.CadCamCase.Cerec", System.Text.RegularExpressions.Regex.Replace("CADCAM.CadCamCase.Cerec", pattern, string.Empty));
        }

        /// <summary>
        /// A legacy metadata property with a nested one comes back from the program's binary deep copy
        /// (ObjectExtensions.DeepClone) with its key, value and nested property.
        /// </summary>
        [Fact]
        public void ALegacyMetadataPropertyKeepsItsDataThroughABinaryCopy()
        {
            var property = new LegacyMetadataProperty("Tooth", "11");
            property.PropProps.Add(new LegacyMetadataProperty("Side", "left"));

            var copy = (LegacyMetadataProperty)ObjectExtensions.DeepClone(property);

            Assert.Equal(("Tooth", "11"), (copy.Key, copy.Value));
            Assert.Equal(("Side", "left"), (copy.PropProps.Single().Key, copy.PropProps.Single().Value));
        }

        private static IFenterixCategorizedConfiguration Configuration() =>
            TiltHeadTests.StandIn<IFenterixCategorizedConfiguration>(call => new MediaConfiguration());
    }
}
