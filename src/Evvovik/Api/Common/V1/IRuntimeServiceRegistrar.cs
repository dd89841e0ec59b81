/*
 * Takes a delegate that receives an IServiceRegistrar in order to update registrations.
 */
using System;

namespace Evvovik.Api.Common.V1
{
  public interface IRuntimeServiceRegistrar
  {
    void UpdateRegistrations(Action<IServiceRegistrar> registrationDelegate);
  }
}
