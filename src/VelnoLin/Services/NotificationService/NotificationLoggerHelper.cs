/*
 * Builds a short log summary of a notification by splitting its text on double quotes and reading
 * the token two places after known key names, without parsing it as JSON. A null notification
 * gives an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Services.NotificationService
{
    internal abstract class NotificationLoggerHelper
    {
        internal static string GetNotificationInfoForLog(string notification)
        {
            if (notification == null)
            {
                return string.Empty;
            }
            // Splitting on quotes puts each key's value two tokens after the key: {"Guid":"abc"}
            // becomes {, Guid, :, abc, }, so Guid at index 1 yields abc at index 3.
            List<string> returnedSplits = notification.Split('"').ToList<string>();
            // The type key is found by Contains, so the first token that merely includes the text
            // wins, while Guid and PatientGuid need exact matches.
            int typeIndex = returnedSplits.FindIndex((string item) => item.Contains("type"));
            int guidIndex = returnedSplits.FindIndex((string item) => item == "Guid");
            int patientGuidIndex = returnedSplits.FindIndex((string item) => item == "PatientGuid");
            // A key that is missing or too near the end falls back to unknown for the type and to
            // empty for the ids, and empty ids are left out of the summary.
            string type = typeIndex < 0 || typeIndex + 2 >= returnedSplits.Count ? "unknown" : returnedSplits[typeIndex + 2];
            string guid = guidIndex < 0 || guidIndex + 2 >= returnedSplits.Count ? string.Empty : returnedSplits[guidIndex + 2];
            string patientGuid = patientGuidIndex < 0 || patientGuidIndex + 2 >= returnedSplits.Count ? string.Empty : returnedSplits[patientGuidIndex + 2];
            string detail = "Type " + type;
            if (!string.IsNullOrEmpty(guid))
            {
                detail = detail + ", Guid '" + guid + "'";
            }
            if (!string.IsNullOrEmpty(patientGuid))
            {
                detail = detail + ", PatientGuid '" + patientGuid + "'";
            }
            return detail;
        }
    }
}
