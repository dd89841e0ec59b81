/*
 * Extension that copies a stream into a new MemoryStream in 100000-byte chunks until Read returns
 * 0, closes and disposes the source, and returns the copy rewound to position 0.
 */
using System;
using System.IO;

namespace VelnoLin.Tools.MediaFileIO
{
	public static class StreamTools
	{
		public static MemoryStream LoadIntoMemoryStream(this Stream inputStream)
		{
			MemoryStream memoryStream = new MemoryStream(100000);
			byte[] buffer = new byte[100000];
			int count;
			while (true)
			{
				if ((count = inputStream.Read(buffer, 0, buffer.Length)) <= 0)
				{
					break;
				}
				memoryStream.Write(buffer, 0, count);
			}
			inputStream.Close();
			inputStream.Dispose();
			GC.Collect();
			memoryStream.Position = 0L;
			return memoryStream;
		}
	}
}
