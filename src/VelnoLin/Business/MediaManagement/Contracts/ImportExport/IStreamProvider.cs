/*
 * Pairs a file path with a method that supplies a stream.
 */
using System.IO;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport
{
	public interface IStreamProvider
	{
		string Filepath { get; }

		Stream ProvideStream();
	}
}
