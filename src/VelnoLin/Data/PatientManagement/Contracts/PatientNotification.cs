/*
 * Pairs one patient DTO with the NotificationAction describing what happened to it; the
 * constructor sets both values, exposed through get-only properties.
 */
using System.Diagnostics.CodeAnalysis;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.PatientManagement.Contracts;

[SuppressMessage("ReSharper", "ArrangeNamespaceBody")]
[SuppressMessage("ReSharper", "NamespaceStatementBraces")]
public class PatientNotification
{
    public PatientNotification(PatientDto dto, NotificationAction notificationAction)
    {
        Dto = dto;
        NotificationAction = notificationAction;
    }

    public PatientDto Dto { get; }
    public NotificationAction NotificationAction { get; }
}
