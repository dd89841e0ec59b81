/*
 * Hook run on loaded media, with queries for whether migration is needed or still ongoing.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    public interface IMediaLoadedProcessor
    {
        bool IsMigrationNeeded(IMediaBaseModel mediaBaseModel);
        bool IsMigrationOngoing(IMediaBaseModel mediaBaseModel);
        void OnMediaLoaded(IMediaBaseModel mediaBaseModel);
    }
}
