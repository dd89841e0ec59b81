/*
 * Builds WPF image sources from four kinds of input: a stream copied into memory with cancellation
 * checks, a URI fetched over HTTP(S) with optional credentials or else loaded through BitmapImage,
 * an entry of the assembly's compiled resources, and a raw 24-bit RGB pixel buffer written into a
 * WriteableBitmap. The URI path returns null instead of throwing on any failure, and the stream
 * path returns null once cancellation is seen.
 */
namespace VelnoLin.Presentation.Common
{
    using System;
    using System.IO;
    using System.Net;
    using System.Reflection;
    using System.Resources;
    using System.Threading;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Tools;
    using VelnoLin.Tools.Exceptions;
    using VelnoLin.Tools.Extensions;
    using VelnoLin.Tools.Extensions.Media;

    public static class ImageHelper
    {
        #region operations: public

        public static BitmapImage LoadFromRemoteStream(
            Stream stream,
            CancellationToken token)
        {
            Assertion.NotNull(stream, () => stream);

            if (token.IsCancellationRequested)
            {
                return null;
            }

            // The length only sizes the initial buffer; a non-seekable stream starts with capacity
            // 0 and the copy grows as chunks arrive.
            var streamLength = stream.CanSeek ? (int)stream.Length : 0;

            if (token.IsCancellationRequested)
            {
                return null;
            }

            using (var chunkStream = new MemoryStream(streamLength))
            {
                if (stream.CanSeek)
                {
                    // A seekable stream is rewound so the whole content is copied even if it was
                    // read from before.
                    stream.Position = 0;
                }

                var buffer = new byte[32768];

                int bytesRead;
                while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // Cancellation is polled after every chunk of up to 32768 bytes; the partial
                    // copy is then dropped and nothing is decoded.
                    if (token.IsCancellationRequested)
                    {
                        return null;
                    }

                    chunkStream.Write(buffer, 0, bytesRead);
                }

                // Rewinds the copy to its first byte before it is decoded.
                chunkStream.Position = 0;
                return chunkStream.ToBitmapImage();
            }
        }

        public static ImageSource LoadFromUri(
            this Uri uri,
            ICredentials credentials = null)
        {
            Assertion.NotNull(uri, () => uri);

            try
            {
                // For example an https URI goes through WebClient, while a file or pack URI goes
                // through BitmapImage.UriSource; any exception from either path is caught and
                // turned into null.
                return uri.Scheme.In(Uri.UriSchemeHttp, Uri.UriSchemeHttps)
                    ? ImageHelper.LoadFromUriUsingWebClient(uri, credentials)
                    : ImageHelper.LoadFromUriUsingUriSource(uri);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Searches the compiled ".g.resources" of this assembly for a case-insensitive key match
        /// and parses that entry as XAML where its name ends in ".xaml", else decodes it as a bitmap.
        /// The result is null when the resources are missing, nothing matches, or the XAML root is
        /// not an ImageSource.
        /// </summary>
        public static ImageSource LoadFromResource(string path)
        {
            Assertion.NotNullOrEmpty(path, () => path);

            Assembly assembly = Assembly.GetExecutingAssembly();
            // The compiled resource container is named after the assembly's simple name, for
            // example App.g.resources for an assembly named App.
            Stream resourcesStream = assembly.GetManifestResourceStream(assembly.GetName().Name + ".g.resources");
            if (resourcesStream == null)
            {
                return null;
            }

            using (ResourceReader reader = new ResourceReader(resourcesStream))
            {
                foreach (System.Collections.DictionaryEntry resource in reader)
                {
                    if (!resource.Key.ToString().Equals(path, StringComparison.InvariantCultureIgnoreCase))
                    {
                        continue;
                    }

                    Stream value = resource.Value as Stream;
                    // Matching entries that are not streams are skipped and the search goes on;
                    // the first matching stream ends it.
                    if (value == null)
                    {
                        continue;
                    }

                    if (!path.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
                    {
                        return value.ToBitmapImageViaMemoryStream();
                    }

                    object img = XamlReader.Load(value);
                    return img as ImageSource;
                }
            }

            return null;
        }

        public static unsafe ImageSource LoadFromRawData(
            byte[] pixels,
            int width, int height,
            PixelColorFormat colorFormat,
            double dpiX, double dpiY)
        {
            // Only Rgb24 input is supported; any other format throws before the bitmap is created.
            if (colorFormat != PixelColorFormat.Rgb24)
            {
                throw new FenterixNotSupportedException();
            }

            //Pixel Format must be 32bit for use as WritableBitmap BackBuffer
            System.Windows.Media.Imaging.WriteableBitmap wbm =
                new System.Windows.Media.Imaging.WriteableBitmap(width, height, dpiX, dpiY, PixelFormats.Bgr32, null/*no pallet*/);
            // The back buffer may only be written between Lock and Unlock; the dirty rect is added
            // before Unlock so the whole bitmap is redrawn.
            wbm.Lock();
            int rows = height;
            int cols = width;
            // Source rows are packed at 3 bytes per pixel and target rows at 4, so a width of 10
            // gives 30 source bytes and 40 target bytes per row; pixels must hold at least width
            // times height times 3 bytes.
            int stride = width * 3;
            int target_stride = wbm.PixelWidth * 4;
            fixed (byte* pSourceFix = pixels)
            {
                IntPtr intPtrSource = new IntPtr((void*)pSourceFix);
                IntPtr intPtrTarget = wbm.BackBuffer;
                byte* pSource = (byte*)intPtrSource.ToPointer();
                byte* pTarget = (byte*)intPtrTarget.ToPointer();

                for (int y = 0; y < rows; y++)
                {
                    byte* pSourceLinePtr = pSource;
                    byte* pTargetLinePtr = pTarget;

                    for (int x = 0; x < cols; x++)
                    {    //read one pixel
                        //RGB -> BGRA
                        *pTargetLinePtr++ = pSourceLinePtr[2];
                        *pTargetLinePtr++ = pSourceLinePtr[1];
                        *pTargetLinePtr++ = pSourceLinePtr[0];
                        *pTargetLinePtr++ = 255;
                        pSourceLinePtr += 3;
                    }
                    // Row starts advance by a full stride from the previous row start, independent
                    // of the inner loop's pointer.
                    pSource += stride;
                    pTarget += target_stride;
                }
            }
            wbm.AddDirtyRect(new System.Windows.Int32Rect(0, 0, width, height));
            wbm.Unlock();
            return wbm;
        }

        #endregion

        #region operations: private

        private static BitmapImage LoadFromUriUsingUriSource(Uri uri)
        {
            BitmapImage bitmapImage = new BitmapImage();

            bitmapImage.BeginInit();

            bitmapImage.UriSource = uri;
            // OnLoad reads the whole image into memory at EndInit instead of on demand.
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;

            bitmapImage.EndInit();

            return bitmapImage;
        }

        private static ImageSource LoadFromUriUsingWebClient(
            Uri uri,
            ICredentials credentials)
        {
            // Credentials are only set when the caller passes some; otherwise the client keeps its
            // defaults.
            WebClient webClient =
                credentials == null
                    ? new WebClient()
                    : new WebClient { Credentials = credentials };

            Stream stream = webClient.OpenRead(uri);
            using (stream)
            {
                return stream.ToBitmapImageViaMemoryStream();
            }
        }

        #endregion
    }
}
