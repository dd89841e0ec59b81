/*
 * Read-only user data: Guid, degree, first, last and full name, and the roles held.
 */
using System;
using System.Collections.Generic;

namespace Evvovik.Api.Common.V1.DomainModel
{
  public interface IUserSummary
  {
    Guid Guid { get; }

    string Degree { get; }

    string FirstName { get; }

    string LastName { get; }

    string FullName { get; }

    IReadOnlyCollection<UserRole> Roles { get; }
  }
}
