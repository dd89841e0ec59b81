/*
 * Keeps a singly linked chain of subscriptions that reach their targets only through weak
 * references, so subscribing does not keep a target alive. The static Combine, CombineUnique and
 * Remove accept a null chain or null delegate and return the chain the caller must store back.
 * Invoke and InvokeSafe walk the chain through _previous, call each method by reflection, and
 * splice out dead nodes they pass.
 */
using System;
using System.Diagnostics;
using System.Reflection;

namespace VelnoLin.Tools.Weak
{
    /// <summary>
    /// The self-referencing constraint lets _previous and every return value be the concrete
    /// derived node type.
    /// </summary>
    public abstract class WeakMulticastDelegateOfType<TDelegate> where TDelegate : WeakMulticastDelegateOfType<TDelegate>
    {
        private readonly WeakReference _weakRef;
        private readonly MethodInfo _methodInfo;
        /// <summary>
        /// Despite its name this is the next node to call; null ends the chain.
        /// </summary>
        private TDelegate _previous;

        protected WeakMulticastDelegateOfType(Delegate realDelegate)
        {
            // A static method has a null Target, so its weak reference stays empty and IsStatic
            // alone keeps it callable.
            _weakRef = new WeakReference(realDelegate.Target);
            _methodInfo = realDelegate.Method;
        }

        public static TDelegate Combine(TDelegate weakDelegate, Delegate realDelegate)
        {
            if (realDelegate == null)
                return weakDelegate;

            return weakDelegate == null ? Create(realDelegate) : weakDelegate.Combine(realDelegate);
        }

        public static TDelegate CombineUnique(TDelegate weakDelegate, Delegate realDelegate)
        {
            if (realDelegate == null)
                return weakDelegate;

            return weakDelegate == null ? Create(realDelegate) : weakDelegate.CombineUnique(realDelegate);
        }

        public static TDelegate Remove(TDelegate weakDelegate, Delegate realDelegate)
        {
            if (realDelegate == null || weakDelegate == null)
                return weakDelegate;

            return weakDelegate.Remove(realDelegate);
        }

        [DebuggerNonUserCode]
        public void Invoke(params object[] args)
        {
            var saveDelegate = (TDelegate)this;
            TDelegate prevDel = default(TDelegate);

            do
            {
                var del = saveDelegate;
                var delTarget = del._weakRef.Target;

                // MethodInfo.Invoke wraps a handler's exception in TargetInvocationException,
                // which escapes here and skips the remaining nodes.
                if (delTarget != null || del._methodInfo.IsStatic)
                {
                    del._methodInfo.Invoke(delTarget, args);
                    // prevDel advances only on live nodes, so a run of consecutive dead nodes is
                    // spliced out one by one behind the same live node.
                    prevDel = del;
                }
                else if (prevDel != null)
                {
                    // A dead head is never removed, because prevDel is still null when the head is
                    // checked.
                    prevDel._previous = del._previous;
                }

                saveDelegate = saveDelegate._previous;
            }
            while (saveDelegate != null);
        }

        [DebuggerNonUserCode]
        public void InvokeSafe(params object[] args)
        {
            var saveDelegate = (TDelegate)this;
            TDelegate prevDel = default(TDelegate);

            do
            {
                var del = saveDelegate;
                var delTarget = del._weakRef.Target;

                if (delTarget != null || del._methodInfo.IsStatic)
                {
                    try
                    {
                        del._methodInfo.Invoke(delTarget, args);
                    }
                    catch (Exception ex)
                    {
                        // Unlike Invoke, a failing handler is traced and the walk continues to the
                        // rest of the chain.
                        Trace.WriteLine(ex.ToString());
                    }

                    prevDel = del;
                }
                else if (prevDel != null)
                {
                    prevDel._previous = del._previous;
                }

                saveDelegate = saveDelegate._previous;
            }
            while (saveDelegate != null);
        }

        /// <summary>
        /// Requires TDelegate to declare an instance constructor taking exactly one Delegate;
        /// without it GetConstructor returns null and the call throws.
        /// </summary>
        private static TDelegate Create(Delegate realDelegate) =>
            (TDelegate)typeof(TDelegate).GetConstructor(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance, null, new Type[] { typeof(Delegate) }, null).Invoke(new object[] { realDelegate });

        private TDelegate Combine(Delegate realDelegate)
        {
            // The new node goes directly after the head, so the head never changes: adding A, then
            // B, then C gives the call order A, C, B.
            var newDelegate = Create(realDelegate);
            newDelegate._previous = _previous;
            _previous = newDelegate;
            return (TDelegate)this;
        }

        private TDelegate CombineUnique(Delegate realDelegate)
        {
            var add = false;
            var live = _weakRef.Target;
            // add means an equal node already exists: same target reference and same MethodInfo; a
            // node whose target has been collected never matches.
            if ((live != null || _methodInfo.IsStatic) && live == realDelegate.Target && _methodInfo == realDelegate.Method)
                add = true;

            if (add == false && _previous != null)
            {
                var lastdel = _previous;
                while (add == false && lastdel != null)
                {
                    live = lastdel._weakRef.Target;
                    if ((live != null || lastdel._methodInfo.IsStatic) && live == realDelegate.Target && lastdel._methodInfo == realDelegate.Method)
                        add = true;
                    else lastdel = lastdel._previous;
                }
            }

            // On a match the chain comes back unchanged, otherwise the delegate is appended as in
            // Combine.
            return (TDelegate)(add ? (object)this : Combine(realDelegate));
        }

        private TDelegate Remove(Delegate realDelegate)
        {
            var live = _weakRef.Target;
            // Removing the head returns the second node as the new head, or null when it was the
            // only node.
            if ((live != null || _methodInfo.IsStatic) && live == realDelegate.Target && _methodInfo == realDelegate.Method)
                return _previous;

            var prevDel = _previous;
            var del = (TDelegate)this;
            while (prevDel != null)
            {
                var target = prevDel._weakRef.Target;
                if ((target != null || prevDel._methodInfo.IsStatic) && target == realDelegate.Target && prevDel._methodInfo == realDelegate.Method)
                {
                    // Only the first matching node is unlinked; clearing its _previous detaches it
                    // from the rest of the chain.
                    del._previous = prevDel._previous;
                    prevDel._previous = default(TDelegate);
                    break;
                }
                else
                {
                    del = prevDel;
                    prevDel = prevDel._previous;
                }
            }
            return (TDelegate)this;
        }
    }
}
