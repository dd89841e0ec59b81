/*
 * Represents an interaction context identified only by its name, so two contexts with equal names
 * compare equal.
 */
using System;


namespace VelnoLin.Presentation.Model.Interaction {
    public class InteractionContext : IEquatable<InteractionContext> {
        private string Name;

        internal InteractionContext( string name ) {
            Name = name;
        }

        public bool Equals( InteractionContext other ) => other != null && Name == other.Name;
    }
}
