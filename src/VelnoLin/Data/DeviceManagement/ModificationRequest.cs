/*
 * Bundles a context with the modification to apply to it; both are fixed by the constructor and
 * only readable afterwards.
 */
namespace VelnoLin.Data.DeviceManagement
{
    public class ModificationRequest<TContext, TModification>
    {
        private readonly TContext _context;
        private readonly TModification _modification;

        public ModificationRequest(TContext context, TModification modification)
        {
            _context = context;
            _modification = modification;
        }

        public TContext Context => _context;

        public TModification Modification => _modification;
    }
}
