/*
 * Pairs settings content with a replaceable deletion view model.
 */
using VelnoLin.Shell.Contracts.Settings;

namespace Evvovik.RawDataEraser.Client.ViewInterfaces
{
	public interface IDeleteRawDataModel
	{
		IContent Content { get; }
		IDeleteRawDataViewModel ViewInstance { get; set; }
	}
}
