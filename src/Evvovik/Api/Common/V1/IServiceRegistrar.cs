/*
 * Registers instances, types or factories. Each call returns an IComponentRegistration, which sets
 * the lifetime and the exposed supertypes.
 */
using System;

namespace Evvovik.Api.Common.V1
{
  public interface IServiceRegistrar
  {
    IComponentRegistration RegisterSingletonInstance(object instance);
    IComponentRegistration RegisterType<T>();
    IComponentRegistration RegisterType(Type t);
    IComponentRegistration Register<T>(Func<T> factory);
  }
}
