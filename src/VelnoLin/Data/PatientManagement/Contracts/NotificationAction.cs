/*
 * Lists the change kinds that PatientNotification carries with a patient DTO; members get implicit
 * values 0 to 4 in declared order.
 */
using System.Diagnostics.CodeAnalysis;

namespace VelnoLin.Data.PatientManagement.Contracts;

[SuppressMessage("ReSharper", "ArrangeNamespaceBody")]
[SuppressMessage("ReSharper", "NamespaceStatementBraces")]
[SuppressMessage("ReSharper", "InconsistentNaming")]
public enum NotificationAction
{
    Created,
    Modified,
    Deleted,
    Restored,
    PermanentlyDeleted
}
