/*
 * Pairs an action to run on a member call with a predicate that decides whether that action
 * applies to the call.
 */
using System;

namespace VelnoLin.Tools.Extensions.Communication.WcfProxy
{
    internal class Interception
    {
        private readonly Action<MemberCallInfo> _intercept;
        private readonly Func<MemberCallInfo, bool> _predicate;

        public Interception(Action<MemberCallInfo> intercept, Func<MemberCallInfo, bool> predicate = null)
        {
            _intercept = intercept;
            // A missing predicate becomes one that accepts every call, so Predicate is never null.
            _predicate = predicate ?? (i => true);
        }

        public Action<MemberCallInfo> Intercept => _intercept;

        public Func<MemberCallInfo, bool> Predicate => _predicate;
    }
}
