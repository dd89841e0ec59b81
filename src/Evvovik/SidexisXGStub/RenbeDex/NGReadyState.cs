namespace Evvovik.SidexisXGStub.RenbeDex
{
	/// <summary>
	/// Provides constants for application ready state values,
	/// </summary>
	public enum NGReadyState
	{		
		/// <summary>Ready, accepting all commands</summary>
		Ready		= 0,
		/// <summary>Macro proceedded</summary>
		Macro		= 1,
		/// <summary>Modal dialog box active (NOT Modeless) - therefore only non-modal commands are accepted</summary>
		Dialog		= 2,
		/// <summary>Saving/Closing - only status commands are accepted</summary>
		Saving		= 3,
		/// <summary>Current action/event is a scheme - ready</summary>
		Scheme		= 4,
	}
}
