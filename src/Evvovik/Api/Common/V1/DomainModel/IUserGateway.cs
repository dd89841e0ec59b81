/*
 * Looks up one user by Guid, or lists the active users who hold a given role.
 */
using System;
using System.Collections.Generic;

namespace Evvovik.Api.Common.V1.DomainModel
{
  public interface IUserGateway
  {
    IUserSummary Get(Guid userGuid);

    IReadOnlyCollection<IUserSummary> FindActiveUsers(UserRole role);
  }
}
