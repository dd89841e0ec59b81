using System;
using System.IO;
using VelnoLin.Data.MediaManagement.Contracts;


namespace VelnoLin.Data.MediaManagement;

/// <summary>
/// Media data
/// </summary>
public sealed class MediaData:
    IMediaData
{
    /// <summary>
    /// CTOR
    /// </summary>
    /// <param name="data"></param>
    /// <param name="extension"></param>
    public MediaData(Stream data, string extension)
    {
        this.Data = data ?? throw new ArgumentNullException(nameof(data));
        // An empty or whitespace extension is rejected; the data stream is checked first.
        if(string.IsNullOrWhiteSpace(extension)) throw new ArgumentException("Value cannot be null or whitespace.", nameof(extension));

        this.Extension = extension;
    }

    /// <summary>
    /// Media as stream
    /// </summary>
    public Stream Data { get; }

    /// <summary>
    /// The original extension
    /// </summary>
    public string Extension { get; }

    /// <summary>
    /// Dispose the data steam
    /// </summary>
    public void Dispose()
    {
        // Disposing closes the stream the caller passed in, so the caller must not use it after
        // this.
        this.Data?.Dispose();
    }
}
