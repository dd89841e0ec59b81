using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel;

namespace VelnoLin.Presentation.PatientManagement.PatientList.ViewModel
{
	/// <summary>
	///     Shows the view focused depending on the argument <paramref name="focusBehaviour" />.
	/// </summary>
	/// <remarks>
	///     Current use case: Auto-selecting the first list item or keeping the current list item after a list refresh.
	/// </remarks>
	public delegate Task<bool> ApplyFocusAsyncDelegate(FocusBehaviour focusBehaviour,
	                                                   CancellationToken cancellationToken = default);
}
