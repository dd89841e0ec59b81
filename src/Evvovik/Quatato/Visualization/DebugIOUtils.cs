/*
 * Writes debug snapshots of 16-bit grayscale images and spline data to files named from a
 * caller-supplied prefix, reads such TIFF snapshots back, and compares two images pixel by pixel.
 * Every method that opens a file holds the static lock while doing so, so only one file operation
 * from this class runs at a time. ComputeDifferences and ToBitmap take no lock. DumpAsTiff goes
 * through ToBitmap to wrap an image's pixel memory as a Gray16 WPF bitmap. RestoreFromTiff
 * reverses this by copying decoded TIFF bytes into a new image's native buffer.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using VelnoLin.Tools.CppCliLib;
using System.Windows.Media.Media3D;


namespace Evvovik.Quatato.Visualization
{
    public class DebugIOUtils
    {
        /// <summary>
        /// Shared by the dump and restore methods so that their file operations never overlap, even
        /// when called from different threads.
        /// </summary>
        private static object _fileLock = new Object();

        /// <summary>
        /// Writes three sections, each made of a header line, a count line and one ToString line
        /// per element. For example, two control points give "Control Points", "2" and then two
        /// point lines, followed by the same layout for the sampled points and then the sampled
        /// normals.
        /// </summary>
        public static void DumpSplineToFile(SplineBase spline, string titlePrefix)
        {
            lock (_fileLock)
            {
                string fileName = string.Format("{0}_spline.txt", titlePrefix);
                Console.WriteLine("Dumping image: " + fileName);

                // FileMode.Create truncates any existing file of the same name, so repeated dumps
                // with one prefix keep only the last one.
                using (var fs = new StreamWriter(new FileStream(fileName, FileMode.Create)))
                {
                    fs.WriteLine("Control Points");
                    fs.WriteLine(spline.ControlPoints.Count);
                    foreach (var p in spline.ControlPoints)
                    {
                        fs.WriteLine(p);
                    }

                    fs.WriteLine("SampledPoints");
                    fs.WriteLine(spline.SampledPoints.Count);
                    foreach (var p in spline.SampledPoints)
                    {
                        fs.WriteLine(p);
                    }

                    fs.WriteLine("SampledNormals");
                    fs.WriteLine(spline.SampledNormals.Count);
                    foreach (var p in spline.SampledNormals)
                    {
                        fs.WriteLine(p);
                    }

                    fs.Flush();
                    fs.Close();
                }
            }
        }

        /// <summary>
        /// Binary layout: the width bytes, then the height bytes, both from BitConverter, then two
        /// bytes per pixel. A 3x2 image goes to "prefix_3_2.bin" with a 12-byte pixel block after
        /// the header. Byte order is the machine's, as BitConverter produces it.
        /// </summary>
        public static unsafe void Dump(Image2DUShortCli image, string titlePrefix)
        {
            lock (_fileLock)
            {
                string fileName = string.Format("{0}_{1}_{2}.bin",titlePrefix,image.Width, image.Height);
                Console.WriteLine("Dumping image: " + fileName);
                var fs = new FileStream(fileName, FileMode.Create);

                // Reads Width*Height consecutive ushort values from the start of the native buffer
                // and splits each into two bytes in BitConverter order.
                var data = new byte[image.Width*image.Height*2];
                ushort* buf = (ushort*) image.ImageDataPtr.ToPointer();
                for (int i = 0; i < image.Width*image.Height; i++)
                {
                    byte[] bin = BitConverter.GetBytes(buf[i]);
                    data[i*2] = bin[0];
                    data[i*2 + 1] = bin[1];
                }

                byte[] binWidth = BitConverter.GetBytes(image.Width);
                fs.Write(binWidth, 0, binWidth.Length);
                byte[] binHeight = BitConverter.GetBytes(image.Height);
                fs.Write(binHeight, 0, binHeight.Length);

                fs.Write(data, 0, data.Length);
                fs.Flush();
                fs.Close();
            }
        }


        /// <summary>
        /// Saves one uncompressed TIFF frame built by ToBitmap. The console message is written
        /// before the lock is taken, so it can appear while another dump is still writing.
        /// </summary>
        public static void DumpAsTiff(Image2DUShortCli image, string name)
        {
            string fileName = string.Format("{0}.tif", name);
            Console.WriteLine("Dumping image: " + fileName);
            lock (_fileLock)
            {
                var fs = new FileStream(fileName, FileMode.Create);
                var imgSrc = ToBitmap(image);

                var encoder = new TiffBitmapEncoder()
                                     {
                                         Compression = TiffCompressOption.None,
                                         Frames = {BitmapFrame.Create(imgSrc)}
                                     };

                encoder.Save(fs);
                fs.Close();
            }
        }

        /// <summary>
        /// Opens "name.tif", decodes its first frame and copies the raw bytes into a new image of
        /// the frame's size. PreservePixelFormat stops any conversion, so the bytes land as stored,
        /// which matches a Gray16 file written by DumpAsTiff. OnLoad decodes everything before the
        /// stream is closed. First() throws if the file has no frames.
        /// </summary>
        public static Image2DUShortCli RestoreFromTiff(string name)
        {
            string fileName = string.Format("{0}.tif", name);
            Console.WriteLine("Restoring image: " + fileName);

            Image2DUShortCli img;
            lock (_fileLock)
            {
                var fs = new FileStream(fileName, FileMode.Open);
                var decoder = new TiffBitmapDecoder(fs, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                var bmpFrame = decoder.Frames.First();

                img = new Image2DUShortCli(bmpFrame.PixelWidth, bmpFrame.PixelHeight);

                // The buffer is sized by the new image's own Stride, and CopyPixels lays rows out
                // with that same stride, so Marshal.Copy fills the native buffer exactly.
                var buffer = new byte[img.Stride * img.Height];
                bmpFrame.CopyPixels(buffer, img.Stride, 0);
                Marshal.Copy(buffer, 0, img.ImageDataPtr, buffer.Length);
                fs.Close();
            }
            return img;
        }


        /// <summary>
        /// Returns a mask image that holds ushort.MaxValue where the pixels differ and 0 where they
        /// match, and logs each mismatch. Example: two 2x2 images that differ only at index 3 give
        /// differences = 1 and the mask 0, 0, 0, 65535. If the dimensions differ, the method
        /// returns null with differences = 1, so callers must check for null as well as for a zero
        /// count.
        /// </summary>
        public static unsafe Image2DUShortCli ComputeDifferences(Image2DUShortCli candidate, Image2DUShortCli correctResult, out int differences)
        {
            if (candidate.Width != correctResult.Width || candidate.Height != correctResult.Height)
            {
                Console.WriteLine("Dimensions do not agree");
                differences = 1;
                return null;
            }
            differences = 0;

            int numElements = candidate.Width*candidate.Height;
            var returnImage = new Image2DUShortCli(candidate.Width, candidate.Height);

            var candidateImage = (ushort*) candidate.ImageDataPtr.ToPointer();
            var correctImage = (ushort*)correctResult.ImageDataPtr.ToPointer();
            var differenceImage = (ushort*)returnImage.ImageDataPtr.ToPointer();

            for (int i = 0; i < numElements; i++)
            {
                ushort cand = candidateImage[i];
                ushort truth = correctImage[i];
                if (cand != truth)
                {
                    Console.WriteLine("!Difference at {0}: Candidate val {1}, true val {2}", i, cand, truth);
                    differenceImage[i] = ushort.MaxValue;
                    differences++;
                }
                else
                {
                    differenceImage[i] = 0;
                }
            }
            return returnImage;
        }

        /// <summary>
        /// Copies Stride*Height bytes out of native memory into a managed array. It then writes
        /// them into a new 96-DPI Gray16 WriteableBitmap using the same stride, so the bitmap does
        /// not depend on the image's memory afterwards.
        /// </summary>
        public static BitmapSource ToBitmap(Image2DUShortCli image)
        {
            var data = new byte[image.Stride*image.Height];
            Marshal.Copy(image.ImageDataPtr, data, 0, data.Length);

            var bmp = new WriteableBitmap(image.Width, image.Height, 96, 96, PixelFormats.Gray16, null);
            bmp.WritePixels(new System.Windows.Int32Rect(0, 0, image.Width, image.Height), data, image.Stride, 0);
            return bmp;
        }

    }
}
