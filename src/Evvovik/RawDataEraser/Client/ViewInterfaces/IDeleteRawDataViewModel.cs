/*
 * Defines the deletion view model: the interval and the global error and info text as settable
 * properties, loading and saving configuration, and deleting one category at once by its Guid.
 */
using System;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.RawDataEraser.ServiceContracts;

namespace Evvovik.RawDataEraser.Client.ViewInterfaces
{
	public interface IDeleteRawDataViewModel : IViewModel<IDeleteRawDataModel>
	{
		DeletionInterval Frequency { get; set; }
		string GlobalErrorString { get; set; }
		string GlobalInfoString { get; set; }
		void LoadConfiguration();
		void SaveConfiguration();
		void DeleteRawDataNow(Guid categoryGuid);
	}
}
