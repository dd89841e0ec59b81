using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Evvovik.MediaStorage.MediaService;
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
    }
}
