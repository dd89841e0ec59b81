/*
 * Adds ILogger extensions that write one info line naming a patient's key and Guid, prefixed by a
 * caller-given origin label.
 */
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Data.MediaManagement;

internal static class LoggerExtensions
{
	public static void LogPatient(this ILogger logger, string patientOrigin, PatientDto patient)
	{
		logger.Info($"{patientOrigin} patient: ID {patient.Key}, Guid: {patient.Guid}");
	}

	/// <summary>
	/// Gives the same message for compact records.
	/// </summary>
	public static void LogPatient(this ILogger logger, string patientOrigin, PatientCompactDto patient)
	{
		logger.Info($"{patientOrigin} patient: ID {patient.Key}, Guid: {patient.Guid}");
	}
}
