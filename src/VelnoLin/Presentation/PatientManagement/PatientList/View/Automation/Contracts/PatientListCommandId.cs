namespace VelnoLin.Presentation.PatientManagement.PatientList.View.Automation.Contracts
{
	/// <summary>
	/// The command id of the patient list view.
	/// </summary>
	internal enum PatientListCommandId
	{
		/// <summary>
		/// The command id of the SelectPatientByIndex command.
		/// </summary>
		SelectPatientByIndex,

		/// <summary>
		/// The command id of the SelectPatientByGuid command.
		/// </summary>
		SelectPatientByGuid,

		/// <summary>
		/// The command id of the SelectPatientByData command.
		/// </summary>
		SelectPatientByData,

		/// <summary>
		/// The command id of the SetSort command.
		/// </summary>
		SetSort,

		/// <summary>
		/// The command id of the SetConstraint command.
		/// </summary>
		SetConstraint,

		/// <summary>
		/// The command id of the Refresh command.
		/// </summary>
		Refresh
	}
}
