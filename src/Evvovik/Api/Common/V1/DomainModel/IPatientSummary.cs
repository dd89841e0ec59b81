/*
 * Read-only patient identity: Guid, names, card id, sex and a birth date that may be null.
 */
using System;

namespace Evvovik.Api.Common.V1.DomainModel
{
  public interface IPatientSummary
  {
    Guid Guid { get; }

    string FirstName { get; }

    string LastName { get; }

    string CardId { get; }

    Sex Sex { get; }

    DateTime? BirthDate { get; }
  }
}
