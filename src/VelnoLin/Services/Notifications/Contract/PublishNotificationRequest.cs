using System;

namespace VelnoLin.Services.Notifications.Contract
{
    /// <summary>
    /// A notification to publish, with the category that subscribers filter on and the patient it
    /// concerns (null when it concerns no single patient).
    /// </summary>
    public abstract class PublishNotificationRequest
    {
        protected PublishNotificationRequest(object notification, string category, Guid? patientGuid)
        {
            Notification = notification ?? throw new ArgumentNullException(nameof(notification));
            Category = category;
            PatientGuid = patientGuid;
        }

        public object Notification { get; }

        public string Category { get; }

        public Guid? PatientGuid { get; }
    }

    /// <summary>
    /// Publishes a notification of a use case; the category names the use case (e.g. "Hide"), if any.
    /// </summary>
    public class PublishUseCaseNotificationRequest : PublishNotificationRequest
    {
        public PublishUseCaseNotificationRequest(object notification, Guid? patientGuid = null)
            : base(notification, null, patientGuid)
        {
        }

        public PublishUseCaseNotificationRequest(object notification, string useCase, Guid? patientGuid = null)
            : base(notification, useCase, patientGuid)
        {
        }
    }

    /// <summary>
    /// Publishes the creation, change or deletion of an entity.
    /// </summary>
    public class PublishCrudNotificationRequest : PublishNotificationRequest
    {
        public PublishCrudNotificationRequest(object notification, CrudCategory category, Guid? patientGuid = null)
            : base(notification, category.ToString(), patientGuid)
        {
        }
    }
}
