/*
 * Helpers for entity synchronisation callbacks and change notifications. The RegisteredCallback
 * methods keep the KeepAlive flag and sync timestamps current, and they pick the callbacks that
 * are due for another notification, all measured against DateTime.UtcNow. Change notifications
 * become EntityContainer values, and SafeCast drops any that fail to convert. DTO types and
 * instances map to AvailableTypes by their simple type name.
 */
using System;
using System.Collections.Generic;

using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Management.Contracts;
using Evvovik.Api.AppServices.V5.Types.EntitySynchronisation;

namespace Evvovik.Api.AppServices.V5.EntitySynchronisation.Backend
{
    public static class Extensions
    {
        /// <summary>
        /// Recomputes KeepAlive for the current time without touching any timestamp, and returns
        /// the same instance.
        /// </summary>
        public static RegisteredCallback Refresh(this RegisteredCallback registeredCallback)
        {
            return RefreshKeepAlive(registeredCallback, DateTime.UtcNow);
        }

        /// <summary>
        /// Records an attempt now and moves LastSucceededSync to now only when succeeded is true.
        /// After a failed attempt the old success time stays, so the retention window keeps
        /// counting from it.
        /// </summary>
        public static RegisteredCallback RefreshAfterCallback(this RegisteredCallback registeredCallback, bool succeeded)
        {
            var nowUtc = DateTime.UtcNow;
            registeredCallback.LastSyncAttempt = nowUtc;
            registeredCallback.LastSucceededSync = succeeded ? nowUtc : registeredCallback.LastSucceededSync;

            // KeepAlive uses a second DateTime.UtcNow reading, taken a moment after nowUtc.
            return RefreshKeepAlive(registeredCallback, DateTime.UtcNow);
        }

        /// <summary>
        /// Counts from the last successful sync, or from registration if none has succeeded.
        /// Example: with RetentionTimeInMinutes 60, 59.5 elapsed minutes gives true, and exactly 60
        /// gives false because the comparison is strict.
        /// </summary>
        private static RegisteredCallback RefreshKeepAlive(this RegisteredCallback registeredCallback, DateTime utcNow)
        {
            var reference = registeredCallback.LastSucceededSync ?? registeredCallback.RegistrationTimestamp;

            // Check if registration has expired.
            registeredCallback.KeepAlive = (utcNow.Subtract(reference).TotalMinutes < registeredCallback.RetentionTimeInMinutes);

            return registeredCallback;
        }

        /// <summary>
        /// Lazy filter: utcNow is read when enumeration starts, not when this method is called, and
        /// that one instant is used for every callback. Null entries are skipped.
        /// </summary>
        public static IEnumerable<RegisteredCallback> WithPendingNotification(this IEnumerable<RegisteredCallback> callbacks)
        {
            var utcNow = DateTime.UtcNow;

            foreach (var callback in callbacks)
            {
                if (callback != null && callback.HasPendingNotification(utcNow))
                {
                    yield return callback;
                }
            }
        }

        /// <summary>
        /// A callback that has never been attempted is always due. Otherwise it is due once at
        /// least NotificationIntervalInMsec milliseconds have passed since LastSyncAttempt. For
        /// example, with an interval of 5000, 4999 ms elapsed gives false and 5000 gives true.
        /// </summary>
        public static bool HasPendingNotification(this RegisteredCallback registeredCallback, DateTime utcNow)
        {
            var reference = registeredCallback.LastSyncAttempt ?? registeredCallback.RegistrationTimestamp;

            // Check if last callback dates back enough.
            if ((registeredCallback.LastSyncAttempt == null) || (utcNow.Subtract(reference).TotalMilliseconds >= registeredCallback.NotificationIntervalInMsec))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// EntityType becomes its API name by simple type name and Operation becomes a
        /// ChangeOperationType, while the Guid and the timestamp are copied as they are.
        /// </summary>
        public static EntityContainer ToEntityContainer(this EntityChangedNotification notification)
        {
            return new EntityContainer(
                notification.Guid,
                notification.EntityType.ToApiName(),
                notification.Operation.ToChangeOperationType(),
                notification.TimeStampUtc);
        }

        /// <summary>
        /// Lazy and lenient: any notification whose conversion throws, a null entry included, is
        /// left out without notice, so the output can be shorter than the input.
        /// </summary>
        public static IEnumerable<EntityContainer> SafeCast(this IEnumerable<EntityChangedNotification> notifications)
        {
            foreach (var notification in notifications)
            {
                EntityContainer entityContainer = null;

                try
                {
                    entityContainer = notification.ToEntityContainer();
                }
                catch (Exception)
                {
                    entityContainer = null;
                }

                if (entityContainer != null)
                {
                    yield return entityContainer;
                }
            }
        }

        /// <summary>
        /// Unknown operation values fall back to Add instead of throwing.
        /// </summary>
        private static ChangeOperationType ToChangeOperationType(this Operation operation)
        {
            switch (operation)
            {
                case Operation.Created:
                {
                    return ChangeOperationType.Add;
                }
                case Operation.Deleted:
                {
                    return ChangeOperationType.Delete;
                }
                case Operation.Updated:
                {
                    return ChangeOperationType.Update;
                }
                case Operation.Finalize:
                {
                    return ChangeOperationType.Finalize;
                }
                default:
                {
                    return ChangeOperationType.Add;
                }
            }
        }

        /// <summary>
        /// Compares only the runtime type's simple name. A subclass of MediaBaseDto therefore maps
        /// to None, and same-named types in different namespaces map alike.
        /// </summary>
        internal static AvailableTypes ToApi<T>(this T typeInstance) where T : DtoBase
        {
            switch (typeInstance.GetType().Name)
            {
                case "PatientDto":
                {
                    return AvailableTypes.PatientType;
                }
                case "MediaBaseDto":
                {
                    return AvailableTypes.MediaType;
                }
                case "FindingDto":
                {
                    return AvailableTypes.FindingType;
                }
                case "OrderDto":
                {
                    return AvailableTypes.OrderType;
                }
                default:
                {
                    return AvailableTypes.None;
                }
            }
        }

        /// <summary>
        /// Same name table as ToApi, but for a Type, and it returns the enum member's name. A null
        /// type reaches the default case and gives the name of None.
        /// </summary>
        internal static string ToApiName(this Type typeInstance)
        {
            switch (typeInstance?.Name)
            {
                case "PatientDto":
                {
                    return AvailableTypes.PatientType.ToString();
                }
                case "MediaBaseDto":
                {
                    return AvailableTypes.MediaType.ToString();
                }
                case "FindingDto":
                {
                    return AvailableTypes.FindingType.ToString();
                }
                case "OrderDto":
                {
                    return AvailableTypes.OrderType.ToString();
                }
                default:
                {
                    return AvailableTypes.None.ToString();
                }
            }
        }

        /// <summary>
        /// Lazily yields each value's enum name, and Enum.GetName gives null for a value that is
        /// not a defined member.
        /// </summary>
        internal static IEnumerable<string> GetNames(this IEnumerable<AvailableTypes> availableTypes)
        {
            foreach (var type in availableTypes)
            {
                yield return Enum.GetName(typeof(AvailableTypes), type);
            }
        }
    }
}
