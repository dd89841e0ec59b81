/*
 * Wraps an EventHandler so the event source holds only a weak reference to the subscriber. The
 * callback's method becomes an open delegate that takes the target as an argument, and the target
 * itself is kept in a WeakReference. Create reuses a matching wrapper from the shared base-class
 * list, or builds and registers a new one. Handler calls the callback on the live target, or
 * unregisters the wrapper once the target has been collected.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Tools.Weak
{
	[DebuggerNonUserCode]
	public sealed class WeakEventHandler<TTarget, TEventArgs> : WeakEventHandlerBase 
		where TTarget : class 
		where TEventArgs : EventArgs
	{
		/// <summary>
		/// Set only for instance callbacks; the target is passed in on each call from the weak
		/// reference, so this delegate keeps no strong reference to it.
		/// </summary>
		private readonly OpenDelegate _instanceHandler;
		private readonly OpenStaticDelegate _staticHandler;

		private delegate void OpenDelegate(TTarget @this, object sender, TEventArgs args);
		private delegate void OpenStaticDelegate(object sender, TEventArgs args);

		private WeakEventHandler(EventHandler<TEventArgs> callback,
			Action<WeakEventHandler<TTarget, TEventArgs>> register, Action<WeakEventHandler<TTarget, TEventArgs>> unregister)
		{
			Assertion.IsTrue(callback != null, "Callback cannot be null");
			Assertion.IsTrue(register != null, "Register action cannot be null");
			Assertion.IsTrue(unregister != null, "Cleanup action cannot be null");
			CallbackMethod = callback.Method;
			TargetReference = new WeakReference(callback.Target);
			if (CallbackMethod.IsStatic)
			{
				_staticHandler = (OpenStaticDelegate)Delegate.CreateDelegate(typeof(OpenStaticDelegate), CallbackMethod);
			}
			else
			{
				_instanceHandler = (OpenDelegate)Delegate.CreateDelegate(typeof(OpenDelegate), CallbackMethod);
			}
			// The unregister action is stored as a weakly held target plus its method, and
			// Unregister rebinds the two when it runs.
			CleanupReference = new WeakReference(unregister.Target);
			CleanupMethod = unregister.Method;
			// Runs once per wrapper, because Create builds a new wrapper only when no matching one
			// is found.
			register(this);
		}

		public static implicit operator EventHandler<TEventArgs>(WeakEventHandler<TTarget, TEventArgs> weakEventHandler)
		{
			return weakEventHandler.Handler;
		}

		public static WeakEventHandler<TTarget, TEventArgs> Create(EventHandler<TEventArgs> callback)
		{
			return Create(callback, weh => { }, weh => { });
		}

		public static WeakEventHandler<TTarget, TEventArgs> Create(EventHandler<TEventArgs> callback, Action<WeakEventHandler<TTarget, TEventArgs>> unregister)
		{
			return Create(callback, weh => { }, unregister);
		}

		public static WeakEventHandler<TTarget, TEventArgs> Create(EventHandler<TEventArgs> callback, Action<WeakEventHandler<TTarget, TEventArgs>> register, Action<WeakEventHandler<TTarget, TEventArgs>> unregister)
		{
			WeakEventHandlerBase weakEventHandlerBase;
			lock (InstanceDictionary)
			{
				// A match needs the same method and the same live target, so a second Create for
				// one subscriber returns the existing wrapper and its new register and unregister
				// actions are not used.
				weakEventHandlerBase = InstanceDictionary.FirstOrDefault(handler => handler.CallbackMethod == callback.Method && handler.TargetReference.Target == callback.Target);
				if (weakEventHandlerBase == null)
				{
					weakEventHandlerBase = new WeakEventHandler<TTarget, TEventArgs>(callback, register, unregister);
					InstanceDictionary.Add(weakEventHandlerBase);
				}
				// ToList copies the dead entries first, because each Unregister call removes items
				// from this same list.
				InstanceDictionary.Where(item => item.TargetReference.Target == null).ToList().ForEach(item => item.Unregister());
			}
			return (WeakEventHandler<TTarget, TEventArgs>)weakEventHandlerBase;
		}

		[DebuggerNonUserCode]
		public void Handler(object sender, TEventArgs eventArgs)
		{
			if (CallbackMethod.IsStatic)
			{
				_staticHandler(sender, eventArgs);
			}
			else
			{
				TTarget target = (TTarget)TargetReference.Target;
				if (target != null)
				{
					_instanceHandler(target, sender, eventArgs);
				}
				else
				{
					Unregister();
				}
			}
		}

		public override void Unregister()
		{
			var cleanupTarget = CleanupReference.Target;
			// If an instance cleanup action's target has been collected, nothing runs and the
			// wrapper stays in the list.
			if (cleanupTarget == null && !CleanupMethod.IsStatic)
			{
				return;
			}
			var cleanupAction = (Action<WeakEventHandler<TTarget, TEventArgs>>)Delegate.CreateDelegate(typeof(Action<WeakEventHandler<TTarget, TEventArgs>>), cleanupTarget, CleanupMethod, true);
			if (cleanupAction != null)
			{
				cleanupAction(this);
			}
			base.Unregister();
		}
	}
}
