namespace VelnoLin.Presentation.Model.Interaction {
    public class InteractionContexts : InteractionContextsBase {
        /// <summary>
        /// Each property returns the one shared instance for its name, created on first read and
        /// reused after.
        /// </summary>
        public static InteractionContext SelectContext => (InteractionContext) GetOrCreateContext( nameof( SelectContext ) );
        public static InteractionContext PanContext => (InteractionContext) GetOrCreateContext( nameof( PanContext ) );
        public static InteractionContext PreCreateObjectContext => (InteractionContext) GetOrCreateContext( nameof( PreCreateObjectContext ) );
        public static InteractionContext CreateObjectContext => (InteractionContext) GetOrCreateContext( nameof( CreateObjectContext ) );

        public InteractionContexts() {
        }
    }
}
