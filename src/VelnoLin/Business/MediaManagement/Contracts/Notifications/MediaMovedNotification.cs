/*
 * Notification of media moved from one patient to another, with its arguments checked at
 * construction.
 */
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Assertions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Business.MediaManagement.Contracts.Notifications
{
    public sealed class MediaMovedNotification
    {
        public MediaMovedNotification(Guid previousPatient, Guid newPatient, IList<Guid> mediaBaseGuids)
        {
            // Both patient Guids must be non-empty before anything is stored.
            ArgumentAssert.NotEmptyGuid(previousPatient, "previousPatient");
            ArgumentAssert.NotEmptyGuid(newPatient, "newPatient");
            // A list passes as long as at least one Guid is non-empty, e.g. {Empty, A} passes
            // while {Empty} or an empty list fails.
            Assertion.IsTrue(mediaBaseGuids != null && mediaBaseGuids.Any() && mediaBaseGuids.Any(guid => guid != Guid.Empty), "The list of media Guids must not be NULL, empty, or containing only instances of the empty Guid.");

            PreviousPatient = previousPatient;
            NewPatient = newPatient;
            // Empty Guids are dropped, so {Empty, A, B} is stored as {A, B}; duplicates are kept.
            MediaBaseGuids = mediaBaseGuids.Where(guid => guid != Guid.Empty).ToList();
        }

        public Guid PreviousPatient { get; }
        public Guid NewPatient { get; }
        public IReadOnlyList<Guid> MediaBaseGuids { get; }
    }
}
