/*
 * Describes one weak event subscription: checks the handler's shape, keeps its method, weakly held
 * target and whether it takes a sender, and forms the key WeakEvent uses to add, remove and purge
 * entries.
 */
using System.Reflection;
using System;

namespace VelnoLin.Infrastructure.Core.Weak
{
    class WeakEventInvocationInfo
    {
        private readonly int _targetHashCode;

        public WeakEventInvocationInfo(MethodInfo method, WeakReference reference, int targetHashCode)
        {
            var parameters = method.GetParameters();
            // Only handlers of the form (args) or (object sender, args) are accepted; any other
            // count throws.
            if (parameters.Length == 0 || parameters.Length > 2)
            {
                throw new Exception("WeakEvent handlers must have 1 or 2 arguments.");
            }
            else if (parameters.Length == 2 && parameters[0].ParameterType != typeof(object))
            {
                throw new Exception("The 1st argument of a WeakEvent handler with 2 arguments must be of type object.");
            }

            Method = method;
            Reference = reference;
            HasSender = parameters.Length == 2;
            _targetHashCode = targetHashCode;
        }

        public MethodInfo Method { get; private set; }

        public bool HasSender { get; private set; }

        public WeakReference Reference { get; private set; }

        public long Key => GenerateKey(Method, _targetHashCode);

        /// <summary>
        /// The cast to long keeps the sum from wrapping: hashes 5 and 7 give key 12.
        /// </summary>
        public static long GenerateKey(MethodInfo method, int targetHashCode)
            => (long)targetHashCode + method.GetHashCode();
    }
}
