using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.RawDataEraser.Client.ViewInterfaces
{
	/// <summary>
	/// The settings page of the raw data eraser.
	/// </summary>
	public interface IDeleteRawDataView : IView<IDeleteRawDataViewModel>
	{
	}
}
