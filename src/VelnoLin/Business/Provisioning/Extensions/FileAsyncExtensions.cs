/*
 * Reads and writes text files asynchronously, one line at a time, checking a cancellation token
 * between lines.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Business.Provisioning.Extensions
{
	internal static class FileAsyncExtensions
	{
		public static async Task<string> ReadAllTextAsync(this string filePath, Encoding encoding, CancellationToken cancellationToken)
		{
			var sb = new StringBuilder();

			using (var sourceStream = File.OpenRead(filePath))
			using (var streamReader = new StreamReader(sourceStream, encoding))
			{
				string line;

				// Reading by line turns every line ending into Environment.NewLine and adds one
				// after the last line, so a file holding "a" comes back as "a" plus a newline,
				// while an empty file yields "".
				while (null != (line = await streamReader.ReadLineAsync().ConfigureAwait(false)))
				{
					cancellationToken.ThrowIfCancellationRequested();
					sb.AppendLine(line);
				}
			}

			return sb.ToString();
		}

		public static async Task WriteAllTextAsync(string filePath, ICollection<string> lines, Encoding encoding, CancellationToken cancellationToken)
		{
			// File.Create overwrites any existing file; on cancellation, disposing the writer
			// flushes the lines already written, so they stay.
			using (var writer = new StreamWriter(File.Create(filePath), encoding))
				foreach (var line in lines)
				{
					cancellationToken.ThrowIfCancellationRequested();
					await writer.WriteLineAsync(line);
				}
		}
	}
}
