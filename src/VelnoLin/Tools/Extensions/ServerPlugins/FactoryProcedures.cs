/*
 * Uses reflection to turn a plugin factory class into factory entries, one per factory interface.
 * ImplementedFactories picks the candidate interfaces a type can be assigned to. Build creates a
 * single instance, and for each interface it finds the "Provide" method, reads the Guid and wraps
 * a delegate that invokes that method on the shared instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VelnoLin.Tools.Extensions.ServerPlugins
{
    internal abstract class FactoryProcedures
    {
        internal static IEnumerable<Type> ImplementedFactories(Type implementation, IEnumerable<Type> factoryInterfaces)
        {
            return factoryInterfaces.Where(type => type.IsAssignableFrom(implementation));
        }

        internal static IEnumerable<FactoryEntry> Build(Type factoryType, IEnumerable<Type> factoryInterfaces, IReadOnlyDictionary<Type, Func<object>> contextTypes)
        {
            var factory = Activator.CreateInstance(factoryType);

            // Select is deferred, so entries are rebuilt on every enumeration, but all of them
            // reuse the one instance created above.
            return factoryInterfaces.Select(factoryInterface => BuildFactoryEntry(factory, factoryInterface, contextTypes));
        }

        private static FactoryEntry BuildFactoryEntry(object factoryInstance, Type factoryInterface, IReadOnlyDictionary<Type, Func<object>> contextTypes)
        {
            var factoryMethod = GetFactoryMethod(factoryInterface);

            var factoryType = factoryMethod.ReturnType;

            var factoryGuid = GetGuid(factoryInstance, factoryInterface);

            var contextType = GetContextInterface(factoryMethod);

            // An interface whose context type has no key here throws on lookup. contextFactory
            // runs on every call of the delegate, not once.
            var contextFactory = contextTypes[contextType];
            var factory = new Func<object>(() => factoryMethod.Invoke(factoryInstance, new[] { contextFactory() }));

            return new FactoryEntry(factoryType, factoryGuid, factory);
        }

        private static Guid GetGuid(object factoryInstance, Type factoryInterface)
        {
            // The Guid property is read from the interface and evaluated on the instance.
            return (Guid)factoryInterface.GetProperty("Guid").GetValue(factoryInstance);
        }

        private static MethodInfo GetFactoryMethod(Type factoryInterface)
        {
            // Gets the interface implementation's factory method which should be the only method beginning
            // with the word 'Provide' while permitting any return type.
            return factoryInterface.GetMethods().Single(methodInfo => methodInfo.Name.StartsWith("Provide"));
        }

        private static Type GetContextInterface(MethodInfo factoryMethod)
        {
            // The factory method needs at least one parameter. Only the first is used, and the
            // context is passed as the only argument.
            return factoryMethod.GetParameters()[0].ParameterType;
        }
    }
}
