using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Business.FindingManagement.Contracts
{
    public interface IFindingManager
    {
        /// <summary>
        /// Returns all findings for a mediaModel
        /// </summary>
        IEnumerable<IFindingModel> GetFindingsOfMedia(IMediaBaseModel mediaBaseModel);

        /// <summary>
        /// Top level save and update routine for findingModel(s). Global Transaction manager and raises the respective events.
        /// </summary>
        void SaveFindings(IEnumerable<IFindingModel> findings);

        /// <summary>
        /// Top level delete routine for findings. Calls the appropriate manager(s) in a transaction. Also raises the appropriate events.
        /// </summary>
        /// <param name="finding"></param>
        void DeleteFinding(IFindingModel finding);

        /// <summary>
        /// returns whether or not this mediaModel has a findingModel
        /// </summary>
        bool HasFinding(int mediaId);

        /// <summary>
        /// Read locks are taken per finding; each lock should be matched by a ReleaseFinding or
        /// ReleaseFindings call.
        /// </summary>
        void ReadLockFinding(IFindingModel finding);
        void ReadLockFindings(IEnumerable<IFindingModel> findings);

        /// <summary>
        /// Despite the parameter name, this takes the finding model, not a guid.
        /// </summary>
        void ReleaseFinding(IFindingModel findingGuid);

        void ReleaseFindings(IEnumerable<IFindingModel> findings);

        /// <summary>
        /// return the amount of findings found for a mediaItem.
        /// </summary>
        Task<int> CountFindingsAsync(int mediaId, CancellationToken cancellationToken);
    }
}
