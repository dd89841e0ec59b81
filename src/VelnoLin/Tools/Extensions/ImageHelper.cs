using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Net;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.TextFormatting;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Tools.Extensions;

/// <summary>
/// A helper class that can be used to load <see cref="BitmapImage"/> objects.
/// </summary>
public abstract class ImageHelper
{
    /// <summary>
    /// Copies the given stream into memory and loads a BitmapImage from it.
    /// Returns null when the operation is cancelled.
    /// </summary>
    public static BitmapImage LoadFromRemoteStream(Stream stream, System.Threading.CancellationToken token)
    {
        Assertion.NotNull(stream, () => stream);
        if (token.IsCancellationRequested)
        {
            return null;
        }

        // The length is only a starting capacity; for a stream that cannot seek the memory stream
        // starts empty and grows as it is written.
        int capacity = stream.CanSeek ? (int)stream.Length : 0;
        if (token.IsCancellationRequested)
        {
            return null;
        }

        using (MemoryStream memoryStream = new MemoryStream(capacity))
        {
            if (stream.CanSeek)
            {
                // Rewinding means the whole content is copied even if the stream was already
                // partly read.
                stream.Position = 0;
            }

            byte[] buffer = new byte[32768];
            int bytesRead;
            while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                // Cancellation is checked after each chunk of up to 32768 bytes, so a cancelled
                // copy stops within one chunk and the partial data is dropped.
                if (token.IsCancellationRequested)
                {
                    return null;
                }

                memoryStream.Write(buffer, 0, bytesRead);
            }

            // Without this rewind the decoder would start reading at the end of the copied data.
            memoryStream.Position = 0;
            return memoryStream.ToBitmapImage();
        }
    }

    /// <summary>
    /// Loads a BitmapImage from the given URI.
    /// </summary>
    public static ImageSource LoadFromUri(Uri uri, ICredentials credentials = null)
    {
        Assertion.NotNull(uri, () => uri);

        try
        {
            // Only http and https go through a web request; file, pack and any other scheme are
            // left to BitmapImage to resolve.
            if (uri.Scheme.In(Uri.UriSchemeHttp, Uri.UriSchemeHttps))
            {
                return LoadFromUriUsingWebClient(uri, credentials);
            }
            else
            {
                return LoadFromUriUsingUriSource(uri);
            }
        }
        catch
        {
            // Happens when the stream could be returned but the image cannot be loaded from it.
            return null;
        }
    }

    /// <summary>
    /// Loads an ImageSource from the .g.resources file embedded in the assembly.
    /// </summary>
    public static ImageSource LoadFromResource(string path)
    {
        Assertion.NotNullOrEmpty(path, () => path);

        List<string> resourcesFileStreamNames = new List<string>();

        // get the resources out of the assembly, e.g. <AssemblyName>.g.resources
        var assembly = Assembly.GetExecutingAssembly();
        Stream resourcesFileStream = assembly.GetManifestResourceStream(assembly.GetName().Name + ".g.resources");

        if (resourcesFileStream == null)
        {
            return null;
        }

        using (ResourceReader reader = new ResourceReader(resourcesFileStream))
        {
            foreach (DictionaryEntry entry in reader)
            {
                resourcesFileStreamNames.Add(entry.Key.ToString());
                // Names are compared without regard to case. An entry whose value is not a stream
                // is skipped and the search goes on.
                if (entry.Key.ToString().Equals(path, StringComparison.InvariantCultureIgnoreCase))
                {
                    Stream entryStream = entry.Value as Stream;
                    if (entryStream != null)
                    {
                        // A .xaml entry is parsed as XAML; if its root is not an ImageSource, the
                        // result is null. Any other entry is decoded as a bitmap.
                        if (path.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
                        {
                            return XamlReader.Load(entryStream) as ImageSource;
                        }

                        return entryStream.ToBitmapImageViaMemoryStream();
                    }
                }
            }
        }

        return null;
    }

    private static BitmapImage LoadFromUriUsingUriSource(object uri)
    {
        var result = new BitmapImage();
        result.BeginInit();
        result.UriSource = (Uri)uri;
        // Caching on load decodes the whole image during EndInit, so the source is no longer
        // needed afterwards, and decoding errors are raised here, where LoadFromUri turns them
        // into null.
        result.CacheOption = BitmapCacheOption.OnLoad;
        result.EndInit();

        return result;
    }

    private static ImageSource LoadFromUriUsingWebClient(object uri, object credentials)
    {
        using (var stream = credentials == null ? new WebClient().OpenRead((Uri)uri) : new WebClient() { Credentials = (ICredentials)credentials }.OpenRead((Uri)uri))
        {
            return stream.ToBitmapImageViaMemoryStream();
        }
    }
}
