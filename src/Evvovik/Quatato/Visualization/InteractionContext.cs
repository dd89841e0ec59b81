/*
 * Identifies interaction contexts by name: subclasses of InteractionContextsBase obtain them
 * through GetOrCreateContext, which keeps one shared instance per name in a static dictionary
 * common to all subclasses.
 */
using System;
using System.Collections.Generic;

namespace Evvovik.Quatato.Visualization
{ 
	public class InteractionContext : IEquatable<InteractionContext>
	{
		internal InteractionContext(string name)
		{
			Name = name;
		}

		public bool Equals(InteractionContext other)
		{
			return Name == other.Name;
		}

		private string Name;
	}

	public abstract class InteractionContextsBase
	{
		/// <summary>
		/// The first call with a name creates the context, and later calls return that same object.
		/// </summary>
		protected static InteractionContext GetOrCreateContext(string name)
		{
			if (!m_Contexts.ContainsKey(name))
			{
				m_Contexts.Add(name, new InteractionContext(name));
			}
			return m_Contexts[name];
		}

		private static Dictionary<string, InteractionContext> m_Contexts = new Dictionary<string, InteractionContext>();
	}
}
