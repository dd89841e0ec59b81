using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;
using VelnoLin.Infrastructure.Core.Assertions;


/// <summary>
///  Extension methods for streams
/// </summary>
public static class StreamExtensions
{
	/// <summary>
	///     Create a new instance of <see cref="BitmapImage" /> from a stream.
	/// </summary>
	/// <param name="imageStream" >Stream containing the image data.</param>
	/// <returns>A new instance of <see cref="BitmapImage" />.</returns>
	/// <remarks>
	///     Resets the stream position to zero, creates a new BitmapImage,
	///     disposes the stream and returns the image.
	/// </remarks>
	public static BitmapImage ToBitmapImage(this Stream imageStream)
	{
		Assertion.NotNull(imageStream, () => imageStream);

		// The caller's stream is disposed when this method returns, on success or failure.
		using var stream = imageStream;

		// Requires a seekable stream; setting Position on a forward-only stream throws.
		imageStream.Position = 0;

		var image = new BitmapImage();

		image.BeginInit();
		image.StreamSource = imageStream;
		// OnLoad decodes all pixels during EndInit, which is what allows the stream to be disposed
		// right after.
		image.CacheOption = BitmapCacheOption.OnLoad;
		image.EndInit();

		// Freezing makes the image usable from threads other than the one that created it.
		image.Freeze();

		return image;
	}

	/// <summary>
	///     Create a new instance of <see cref="BitmapImage" /> from a stream.
	/// </summary>
	/// <param name="imageStream" >Stream containing the image data.</param>
	/// <returns>A new instance of <see cref="BitmapImage" />.</returns>
	/// <remarks>
	///     Does not dispose or close the provided stream upon completion.
	/// </remarks>
	public static BitmapImage LoadBitmapImageWithoutClosingStream(this Stream imageStream)
	{
		Assertion.NotNull(imageStream, () => imageStream);

		// The whole stream is read during EndInit and the caller keeps ownership; its position is
		// left wherever decoding stopped.
		imageStream.Position = 0;

		var image = new BitmapImage();

		image.BeginInit();
		image.StreamSource = imageStream;
		image.CacheOption = BitmapCacheOption.OnLoad;
		image.EndInit();

		image.Freeze();

		return image;
	}


	/// <summary>
	///     Converts image data from a stream into a <see cref="BitmapImage"/> via a <see cref="Bitmap"/> and a memory stream.
	/// </summary>
	/// <param name="stream">The source image.</param>
	public static BitmapImage ToBitmapImageViaMemoryStream(this Stream stream)
	{
		using var image = new Bitmap(stream);
		using var memoryStream = new MemoryStream();

		// Re-encoding as PNG gives WPF a format it can decode regardless of the source format that
		// GDI+ accepted.
		image.Save(memoryStream, ImageFormat.Png);

		memoryStream.Position = 0;

		// ToBitmapImage disposes memoryStream; the using above disposes it again, which
		// MemoryStream tolerates.
		return ToBitmapImage(memoryStream);
	}

	/// <summary>
	/// Checks if stream is null or empty
	/// </summary>
	public static bool IsNullOrEmpty(this Stream stream)
	{
		return stream is null || stream == Stream.Null || stream.IsEmpty();
	}

	/// <summary>
	/// Checks if stream is empty (length == 0)
	/// </summary>
	public static bool IsEmpty(this Stream stream)
	{
		if (stream.CanSeek)
		{
			return stream.Length == 0;
		}
		// A non-seekable stream is never reported as empty because its length cannot be read.
		return false;
	}

	/// <summary>
	/// Converts given stream to array
	/// </summary>
	/// <param name="stream">Stream to convert</param>
	public static byte[] ToArray(this Stream stream)
	{
		long position = default;
		if (stream.CanSeek)
		{
			position = stream.Position;
			stream.Position = 0;
		}
		try
		{
			const int internalBufferSize = 4096;
			var buffer = new byte[internalBufferSize];
			var readCount = 0;
			var result = new byte[readCount];
			while (true)
			{
				// Reads fill the buffer from readCount, so every byte read so far stays contiguous
				// at the front.
				var read = stream.Read(buffer, readCount, buffer.Length - readCount);
				if (read <= 0)
				{
					break;
				}
				readCount += read;
				if (readCount == buffer.Length)
				{
					// A full buffer may mean exactly the end of data; probing one byte avoids
					// doubling when nothing follows.
					var nextByte = stream.ReadByte();
					if (nextByte == -1)
					{
						break;
					}
					{
						// Capacity doubles: 4096, 8192, 16384 bytes, so the copy cost stays linear
						// in total length.
						var newBuffer = new byte[buffer.Length * 2];
						Buffer.BlockCopy(buffer, 0, newBuffer, 0, buffer.Length);
						Buffer.SetByte(newBuffer, readCount, (byte)nextByte);
						buffer = newBuffer;
						readCount++;
					}
				}
			}
			// Trims to the bytes actually read, e.g. 5000 bytes in an 8192 buffer gives a
			// 5000-byte array.
			result = new byte[readCount];
			Buffer.BlockCopy(buffer, 0, result, 0, readCount);
			return result;
		}
		finally
		{
			if (stream.CanSeek)
			{
				// Restores the caller's position so reading the whole stream has no visible side
				// effect on seekable streams.
				stream.Position = position;
			}
		}
	}

	/// <summary>
	/// Reads the next <paramref name="length"/> bytes of the stream into an array; a stream that ends
	/// before gives only the bytes up to its end.
	/// </summary>
	/// <param name="stream">Stream to read</param>
	/// <param name="length">The number of bytes to read</param>
	public static byte[] ToArray(this Stream stream, int length)
	{
		var result = new byte[length];
		var readCount = 0;
		while (readCount < length)
		{
			var read = stream.Read(result, readCount, length - readCount);
			if (read <= 0)
			{
				Array.Resize(ref result, readCount);
				break;
			}
			readCount += read;
		}
		return result;
	}
}
