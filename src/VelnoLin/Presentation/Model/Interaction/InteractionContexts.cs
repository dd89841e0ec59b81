/*
 * Exposes four named interaction contexts as static properties. Each read goes through the base
 * class's shared name cache, so repeated reads of one property return the same cached instance.
 */
namespace VelnoLin.Presentation.Model.Interaction {
    public class InteractionContexts : InteractionContextsBase {
        public static InteractionContext SelectContext => GetOrCreateContext( nameof( SelectContext ) );
        public static InteractionContext PanContext => GetOrCreateContext( nameof( PanContext ) );
        public static InteractionContext PreCreateObjectContext => GetOrCreateContext( nameof( PreCreateObjectContext ) );
        public static InteractionContext CreateObjectContext => GetOrCreateContext( nameof( CreateObjectContext ) );

        public InteractionContexts() {
        }
    }
}
