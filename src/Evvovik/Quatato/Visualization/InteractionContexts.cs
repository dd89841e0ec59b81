/*
 * Exposes the named interaction contexts that interactors bind their initial states to; each
 * property asks the base class's GetOrCreateContext for the context under a fixed string key.
 */
namespace Evvovik.Quatato.Visualization
{
    public class InteractionContexts : InteractionContextsBase
    {
        public static InteractionContext SelectContext
        {
            get { return GetOrCreateContext("SelectContext"); }
        }

        public static InteractionContext PanContext
        {
            get { return GetOrCreateContext("PanContext"); }
        }

        public static InteractionContext PreCreateObjectContext
        {
            get { return GetOrCreateContext("PreCreateObjectContext"); }
        }

        public static InteractionContext CreateObjectContext
        {
            get { return GetOrCreateContext("CreateObjectContext"); }
        }
    }
}
