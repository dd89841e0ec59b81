using System.Collections.Generic;
using System.Linq;
using VelnoLin.Tools;
using VelnoLin.Resources.Properties;

namespace VelnoLin.Business.Model.Contracts.Locking
{
    /// <summary>
    /// Provides common default settings for locks and locker.
    /// </summary>
    public static class LockerDefinitions
    {
        /// <summary>
        /// The default number of lock acquisition tries.
        /// </summary>
        public static int DefaultNumberOfLockAcquisitionTries { get; } = 3;

        /// <summary>
        /// The default number of milliseconds the client waits before requesting a lock again.
        /// </summary>
        public static int DefaultMillisecondsToWaitBeforeRetry { get; } = 100;

        /// <summary>
        /// Defines the default name pattern separator.
        /// </summary>
        public static string DefaultNamePatternSeparator { get; } = "::=";

        /// <summary>
        /// Defines the default name reference symbol.
        /// </summary>
        public static string DefaultNameReferenceSymbol { get; } = "=>";

        /// <summary>
        /// Defines the default first part of a service locker name.
        /// </summary>
        public static string DefaultFirstPartOfServiceName { get; } = "Service";

        /// <summary>
        /// Parses the formatted name of a locker.
        /// </summary>
        /// <param name="formattedName">The formatted name of a locker.</param>
        /// <param name="clientName">The identifier containing the client name of the locker.</param>
        /// <param name="processName">The identifier containing the process name of the locker.</param>
        /// <param name="lockManagerName">The identifier containing the lock manager name of the locker.</param>
        public static void ParseFormattedName(string formattedName, out string clientName, out string processName, out string lockManagerName)
        {
            // Null, empty or whitespace input yields three empty names instead of an exception.
            if (string.IsNullOrWhiteSpace(formattedName))
            {
                clientName = string.Empty;
                processName = string.Empty;
                lockManagerName = string.Empty;
                return;
            }

            // StringSplitOptions.None keeps empty segments, so positions stay fixed: "::=App"
            // gives an empty client and process "App". Extra segments past the third are ignored.
            var formattedNameParts = formattedName.Split(new[] {DefaultNamePatternSeparator}, System.StringSplitOptions.None);
            clientName = formattedNameParts.Length >= 1 ? formattedNameParts[0] : string.Empty;
            processName = formattedNameParts.Length >= 2 ? formattedNameParts[1] : string.Empty;
            lockManagerName = formattedNameParts.Length >= 3 ? formattedNameParts[2] : string.Empty;
        }

        /// <summary>
        /// Creates a message that informs the user, that a lock could not be acquired. This might be due to locks the operating station.
        /// </summary>
        /// <param name="lockerValidationState">The locker validation state that might have caused the <see cref="LockException"/> when acquiring a lock.</param>
        /// <param name="blockingLockInfos">A collection of lock infos that indicates which locks are blocking the operation.</param>
        /// <returns>The message for the user.</returns>
        public static string CreateLockFailedMessage(LockerValidationState lockerValidationState, IReadOnlyList<BlockingLockInfo> blockingLockInfos)
        {
            // Every overload checks the validation state first; any state other than NoError
            // returns its fixed message and ignores the objects and blocking infos.
            var reasonKey = EvaluateLockerFailedReasonKey(lockerValidationState);
            if (reasonKey != null)
            {
                return reasonKey;
            }

            if (blockingLockInfos == null)
            {
                return BasicResources.LockFailedInfoMessageNoObject;
            }

            // Null entries and empty ids are skipped and duplicates collapse, so two infos for the
            // same object produce the single-object message.
            var blockingClientObjectIds = blockingLockInfos.Where(blockingLockInfo => blockingLockInfo != null).Select(blockingLockInfo => blockingLockInfo.InstanceId).Distinct().Where(guid => guid != System.Guid.Empty).ToList();
            if (blockingClientObjectIds.Count == 0)
            {
                return BasicResources.LockFailedInfoMessageNoObject;
            }

            // Each id in the multi-object text is prefixed with a newline, giving ", " followed by
            // a line break between ids.
            var message = blockingClientObjectIds.Count == 1
                              ? string.Format(BasicResources.LockFailedInfoMessageNoExecutionDueToObjectBeingLocked, blockingClientObjectIds[0])
                              : string.Format(BasicResources.LockFailedInfoMessageNoExecutionDueToAnyObjectBeingLocked, string.Join(", ", blockingClientObjectIds.Select(blockingId => string.Format("{0}{1}", System.Environment.NewLine, blockingId))));

            return ExtendLockFailedMessage(message, blockingLockInfos);
        }

        /// <summary>
        /// Creates a message that informs the user, that a lock could not be acquired. This might be due to locks the operating station.
        /// </summary>
        /// <param name="lockerValidationState">The locker validation state that might have cause the <see cref="LockException"/> when acquiring a lock.</param>
        /// <param name="objectIdentifier">The identifier of the object, that can not be locked.</param>
        /// <param name="blockingLockInfos">A collection of lock infos that indicates which locks are blocking the operation.</param>
        /// <returns>The message for the user.</returns>
        public static string CreateLockFailedMessage(LockerValidationState lockerValidationState, System.Guid objectIdentifier, IReadOnlyList<BlockingLockInfo> blockingLockInfos)
        {
            var reasonKey = EvaluateLockerFailedReasonKey(lockerValidationState);
            if (reasonKey != null)
            {
                return reasonKey;
            }

            // An empty identifier falls back to the generic message, and blocking infos are then
            // not appended.
            return objectIdentifier == System.Guid.Empty
                       ? BasicResources.LockFailedInfoMessageNoObject
                       : ExtendLockFailedMessage(string.Format(BasicResources.LockFailedInfoMessageNoExecutionDueToObjectBeingLocked, objectIdentifier), blockingLockInfos);
        }

        /// <summary>
        /// Creates a message that informs the user, that a lock could not be acquired. This might be due to locks the operating station.
        /// </summary>
        /// <param name="lockerValidationState">The locker validation state that might have caused the <see cref="LockException"/> when acquiring a lock.</param>
        /// <param name="objectIdentifiers">Multiple identifiers that contain the lock without all of them.</param>
        /// <param name="blockingLockInfos">A collection of lock infos that indicates which locks are blocking the operation.</param>
        /// <returns>The message for the user.</returns>
        public static string CreateLockFailedMessage(LockerValidationState lockerValidationState, IReadOnlyList<System.Guid> objectIdentifiers, IReadOnlyList<BlockingLockInfo> blockingLockInfos)
        {
            var reasonKey = EvaluateLockerFailedReasonKey(lockerValidationState);
            if (reasonKey != null)
            {
                return reasonKey;
            }

            // A single empty Guid anywhere in the list makes the whole message fall back to the
            // generic text.
            if (objectIdentifiers == null || objectIdentifiers.Any(objectIdentifier => objectIdentifier == System.Guid.Empty))
            {
                return BasicResources.LockFailedInfoMessageNoObject;
            }

            var message = string.Format(BasicResources.LockFailedInfoMessageNoExecutionDueToAnyObjectBeingLocked, string.Join(", ", objectIdentifiers.Select(objectIdentifier => string.Format("{0}{1}", System.Environment.NewLine, objectIdentifier))));
            return ExtendLockFailedMessage(message, blockingLockInfos);
        }

        /// <summary>
        /// Creates a message that informs the user, that a lock could not be acquired. This might be due to locks the operating station.
        /// </summary>
        /// <param name="lockerValidationState">The locker validation state that might have caused the <see cref="LockException"/> when acquiring a lock.</param>
        /// <param name="identifiableObject">The identifiable object, that can not be locked.</param>
        /// <param name="blockingLockInfos">A collection of lock infos that indicates which locks are blocking the operation.</param>
        /// <returns>The message for the user.</returns>
        public static string CreateLockFailedMessage(LockerValidationState lockerValidationState, IIdentifyable identifiableObject, IReadOnlyList<BlockingLockInfo> blockingLockInfos)
        {
            var reasonKey = EvaluateLockerFailedReasonKey(lockerValidationState);
            if (reasonKey != null)
            {
                return reasonKey;
            }

            if (identifiableObject == null)
            {
                return BasicResources.LockFailedInfoMessageNoObject;
            }

            // Delegates to the Guid overload, which repeats the validation-state check; an object
            // with an empty Guid still ends in the generic message.
            return CreateLockFailedMessage(lockerValidationState, identifiableObject.Guid, blockingLockInfos);
        }

        /// <summary>
        /// Creates a message that informs the user, that a lock could not be acquired. This might be due to locks the operating station.
        /// </summary>
        /// <param name="lockerValidationState">The locker validation state that might have caused the <see cref="LockException"/> when acquiring a lock.</param>
        /// <param name="identifiableObjects">Some identifiable objects that can not be locked.</param>
        /// <param name="blockingLockInfos">A collection of lock infos that indicates which locks are blocking the operation.</param>
        /// <returns>The message for the user.</returns>
        public static string CreateLockFailedMessage(LockerValidationState lockerValidationState, IReadOnlyList<IIdentifyable> identifiableObjects, IReadOnlyList<BlockingLockInfo> blockingLockInfos)
        {
            var reasonKey = EvaluateLockerFailedReasonKey(lockerValidationState);
            if (reasonKey != null)
            {
                return reasonKey;
            }

            // One null object in the list switches to the generic message rather than skipping it.
            return identifiableObjects == null || identifiableObjects.Any(identifiableObject => identifiableObject == null)
                       ? BasicResources.LockFailedInfoMessageNoObject
                       : CreateLockFailedMessage(lockerValidationState, (IReadOnlyList<System.Guid>)identifiableObjects.Select(identifiableObject => identifiableObject.Guid).ToList(), blockingLockInfos);
        }

        /// <summary>
        /// Returns null only for NoError; any value not listed, including states added later, maps
        /// to the unknown-error text.
        /// </summary>
        private static string EvaluateLockerFailedReasonKey(LockerValidationState lockerValidationState)
        {
            switch (lockerValidationState)
            {
                case LockerValidationState.NoError:
                    return null;

                case LockerValidationState.NoLocker:
                    return BasicResources.LockerFailedNoLocker;

                case LockerValidationState.FailedManager:
                    return BasicResources.LockerFailedFailedManager;

                case LockerValidationState.FailedService:
                    return BasicResources.LockerFailedFailedService;

                case LockerValidationState.NotRegistered:
                    return BasicResources.LockerFailedNotRegistered;

                default:
                    return BasicResources.LockerFailedUnknownError;
            }
        }

        /// <summary>
        /// Appends the distinct client names, singular or plural label by count, and a retry hint
        /// when any blocking lock is Exclusive or Write. Null entries in the list are skipped
        /// here, as in the first overload.
        /// </summary>
        private static string ExtendLockFailedMessage(string message, IReadOnlyList<BlockingLockInfo> blockingLockInfos)
        {
            var blockingClientNames = blockingLockInfos?.Where(blockingLockInfo => blockingLockInfo != null).Select(blockingLockInfo => blockingLockInfo.ClientName).Distinct().ToList();
            if (blockingClientNames != null && blockingClientNames.Any())
            {
                // Empty client names still count as distinct entries, so an empty name can appear
                // in the station list.
                message += System.Environment.NewLine + System.Environment.NewLine + (blockingClientNames.Count == 1 ? BasicResources.Station : BasicResources.Stations) + ": " + string.Join(", ", blockingClientNames);
            }

            if (blockingLockInfos != null && blockingLockInfos.Where(blockingLockInfo => blockingLockInfo != null).Select(blockingLockInfo => blockingLockInfo.Level).Any(lockLevel => lockLevel == LockLevel.Exclusive || lockLevel == LockLevel.Write))
            {
                message += string.Format(BasicResources.LockFailedInfoMessageInformOnRetry, System.Environment.NewLine);
            }

            return message;
        }
    }
}
