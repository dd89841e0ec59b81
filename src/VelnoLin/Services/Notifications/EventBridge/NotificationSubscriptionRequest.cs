using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Services.Notifications.Contract;

namespace VelnoLin.Services.Notifications.EventBridge
{
    /// <summary>
    /// Subscribes a handler to the notifications of one type, of the given categories (all when
    /// none are given) and of the given patient (all when null).
    /// </summary>
    public abstract class NotificationSubscriptionRequest<TNotification, TCategory>
    {
        protected NotificationSubscriptionRequest(string context, EventHandler<NotificationEventArgs<TNotification, TCategory>> handler,
            IEnumerable<TCategory> categories, Guid? patientGuid)
        {
            Context = context;
            Handler = handler ?? throw new ArgumentNullException(nameof(handler));
            Categories = (categories ?? Enumerable.Empty<TCategory>()).ToList();
            PatientGuid = patientGuid;
        }

        public string Context { get; }

        public EventHandler<NotificationEventArgs<TNotification, TCategory>> Handler { get; }

        public IReadOnlyCollection<TCategory> Categories { get; }

        public Guid? PatientGuid { get; }

        /// <summary>
        /// Whether a notification published with this category (as text) and patient fits the
        /// subscription; if so, gives the category.
        /// </summary>
        public bool Accepts(string publishedCategory, Guid? publishedPatientGuid, out TCategory category)
        {
            category = default(TCategory);
            if (PatientGuid.HasValue && PatientGuid != publishedPatientGuid)
                return false;
            if (publishedCategory != null)
            {
                if (typeof(TCategory) == typeof(string))
                    category = (TCategory)(object)publishedCategory;
                else if (typeof(TCategory).IsEnum && Enum.IsDefined(typeof(TCategory), publishedCategory))
                    category = (TCategory)Enum.Parse(typeof(TCategory), publishedCategory);
                else
                    return false;
            }
            else if (typeof(TCategory).IsEnum)
            {
                return false;
            }
            return Categories.Count == 0 || Categories.Contains(category);
        }
    }

    /// <summary>
    /// Subscribes to a notification type of a context, whatever its use case.
    /// </summary>
    public class CategoryNotificationSubscriptionRequest<TNotification> : NotificationSubscriptionRequest<TNotification, string>
    {
        public CategoryNotificationSubscriptionRequest(string context, EventHandler<NotificationEventArgs<TNotification, string>> handler, Guid? patientGuid = null)
            : base(context, handler, null, patientGuid)
        {
        }
    }

    /// <summary>
    /// Subscribes to the creation, change or deletion of entities: to the given categories, or to all.
    /// </summary>
    public class CrudNotificationSubscriptionRequest<TNotification> : NotificationSubscriptionRequest<TNotification, CrudCategory>
    {
        public CrudNotificationSubscriptionRequest(EventHandler<NotificationEventArgs<TNotification, CrudCategory>> handler, Guid? patientGuid = null)
            : base(NotificationContext.Global, handler, null, patientGuid)
        {
        }

        public CrudNotificationSubscriptionRequest(EventHandler<NotificationEventArgs<TNotification, CrudCategory>> handler, CrudCategory[] categories, Guid? patientGuid = null)
            : base(NotificationContext.Global, handler, categories, patientGuid)
        {
        }
    }
}
