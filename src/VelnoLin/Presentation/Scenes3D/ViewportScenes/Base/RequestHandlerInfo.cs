/*
 * Describes one request handler: the request type it accepts, the action to run, whether it is
 * buffered, and a guard predicate. Matches tests a request instance or a request type against the
 * handler type, and CanBeExecuted combines the type, predicate and buffering checks.
 */
using System;
using System.Diagnostics;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Callbacks.Contracts;

namespace VelnoLin.Presentation.Scenes3D.ViewportScenes.Base
{
    internal class RequestHandlerInfo
    {
        private Type _type;

        /// <summary>
        /// A null predicate becomes one that always returns true, so Predicate can be called
        /// without a null check, while IsPredicateDefined records whether a predicate was supplied.
        /// </summary>
        public RequestHandlerInfo(Type type, Action<IRequest> handler, bool isBuffered, Func<bool> predicate = null)
        {
            this.Type = type;
            this.Handler = handler;
            this.IsBuffered = isBuffered;
            IsPredicateDefined = predicate != null;

            Predicate = predicate ?? (() => true);
        }

        public Type Type
        {
            get => _type;
            private set
            {
                _type = value;
                Debug.Assert(Type != null);
            }
        }

        public Action<IRequest> Handler { get; private set; }

        public Func<bool> Predicate { get; private set; }

        public bool IsPredicateDefined { get; private set; }

        public bool IsBuffered { get; private set; }

        public bool Matches(IRequest request) => Type.IsInstanceOfType(request);

        /// <summary>
        /// Matching works in both directions: a query for a base type matches a handler for a
        /// derived type, and the reverse also holds.
        /// </summary>
        public bool Matches(Type requestType)
        {
            if (requestType.IsAssignableFrom(Type))
            {
                return true;
            }

            if (Type.IsAssignableFrom(requestType))
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Checks run in order, so the predicate is invoked only for a matching request. A buffered
        /// handler passes only when isInArrange is true; an unbuffered one only when it is false.
        /// </summary>
        public bool CanBeExecuted(IRequest request, bool isInArrange)
        {
            if (!Matches(request))            
                return false;

            if (!Predicate())
                return false;

            if (isInArrange != IsBuffered)
                return false;

            return true;
        }
    }
}
