/*
 * Carries the case, workflow and patient identifiers and event name of one notification.
 */
using System;

namespace Evvovik.DSHub.Notifications
{
    public class CadCamNotification
    {
        public Guid? CaseId { get; set; }
        public string Event { get; set; }
        public string PatientId { get; set; }
        public Guid? WorkflowId { get; set; }
    }
}
