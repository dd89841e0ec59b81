/*
 * Finds a public method of a type by name and caches each match by name. FindMethod first scans
 * the type's own methods and then searches its interfaces recursively. One lock is held for the
 * whole search, and the recursion re-enters it on the same thread, which Monitor allows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VelnoLin.Tools.Extensions.Communication.WcfProxy
{
    public class MethodResolver
    {
        private readonly Type _instanceType;
        /// <summary>
        /// The key is the name alone, and only matches are stored, so an unknown name is searched
        /// again on every call.
        /// </summary>
        private readonly Dictionary<string, MethodInvocationInfo> _methodCache;

        public MethodResolver(Type instanceType)
        {
            _instanceType = instanceType;
            _methodCache = new Dictionary<string, MethodInvocationInfo>();
        }

        public MethodInvocationInfo FindMethod(string methodName)
        {
            return FindMethod(_instanceType, methodName);
        }

        private MethodInvocationInfo FindMethod(Type currentType, string methodName)
        {
            lock (_methodCache)
            {
                if (_methodCache.ContainsKey(methodName))
                {
                    return _methodCache[methodName];
                }

                // GetMethods on an interface ignores inherited interfaces; for overloaded names
                // the first one found is taken.
                MethodInfo methodInfo = currentType.GetMethods().FirstOrDefault(m => m.Name == methodName);
                MethodInvocationInfo invocationInfo;

                if (methodInfo != null)
                {
                    invocationInfo = new MethodInvocationInfo(methodInfo);
                    _methodCache[methodName] = invocationInfo;

                    return invocationInfo;
                }

                // Select is lazy, so the search stops at the first interface that resolves the
                // name, and that recursive match is cached under the same key.
                var invocationInfos = currentType.GetInterfaces().Select(typeInterface => FindMethod(typeInterface, methodName));
                return invocationInfos.FirstOrDefault(info => info != null);
            }
        }
    }
}
