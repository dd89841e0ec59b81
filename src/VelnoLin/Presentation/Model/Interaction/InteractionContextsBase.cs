/*
 * Caches interaction contexts by name in one static dictionary shared by every subclass, so each
 * name yields a single instance, created on its first request.
 */
using System.Collections.Generic;


namespace VelnoLin.Presentation.Model.Interaction {
    public abstract class InteractionContextsBase {
        private static Dictionary<string, InteractionContext> m_Contexts = new Dictionary<string, InteractionContext>();

        protected static InteractionContext GetOrCreateContext( string name ) {
            if (m_Contexts.ContainsKey( name ))
                return m_Contexts[name];

            m_Contexts.Add( key: name, value: new InteractionContext( name ) );
            return m_Contexts[name];
        }

        protected InteractionContextsBase() {
        }
    }
}
