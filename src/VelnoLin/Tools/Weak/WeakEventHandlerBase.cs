/*
 * Holds the shared, lock-guarded list of weak handlers and the reflection data each one needs: a
 * weak reference and a method for the callback, and another pair for the cleanup action.
 * Unregister removes an instance from the list, and subclasses override it to run their cleanup
 * first.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace VelnoLin.Tools.Weak
{
	public abstract class WeakEventHandlerBase
	{
		#region Static members

		/// <summary>
		/// Every access to this list locks on the list itself.
		/// </summary>
		protected static readonly List<WeakEventHandlerBase> InstanceDictionary = new List<WeakEventHandlerBase>();

		#endregion

		#region Fields

		private WeakReference _targetReference;
		private MethodInfo _callbackMethod;
		private WeakReference _cleanupReference;
		private MethodInfo _cleanupMethod;

		#endregion

		#region Properties

		protected internal WeakReference TargetReference
		{
			get { return _targetReference; }
			set { _targetReference = value; }
		}

		protected internal MethodInfo CallbackMethod
		{
			get { return _callbackMethod; }
			set { _callbackMethod = value; }
		}

		protected internal WeakReference CleanupReference
		{
			get { return _cleanupReference; }
			set { _cleanupReference = value; }
		}

		protected internal MethodInfo CleanupMethod
		{
			get { return _cleanupMethod; }
			set { _cleanupMethod = value; }
		}

		#endregion

		public virtual void Unregister()
		{
			lock (InstanceDictionary)
			{
				InstanceDictionary.Remove(this);
			}
		}
	}
}
