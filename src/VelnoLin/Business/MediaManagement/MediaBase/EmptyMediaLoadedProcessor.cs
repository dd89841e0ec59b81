/*
 * Media-loaded processor that does nothing: it reports no migration as needed or ongoing for any
 * model, and ignores the load notification.
 */
namespace VelnoLin.Business.MediaManagement.MediaBase
{
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Tools.Extensions.Mixins;

    public class EmptyMediaLoadedProcessor : IMediaLoadedProcessor
    {
        public bool IsMigrationNeeded(IMediaBaseModel mediaBaseModel)
        {
            return false;
        }

        public bool IsMigrationOngoing(IMediaBaseModel mediaBaseModel)
        {
            return false;
        }

        public void OnMediaLoaded(IMediaBaseModel mediaBaseModel)
        {
        }
    }
}
