/*
 * Concrete lock helper that declares no members of its own, so all of its behaviour comes from
 * MediaLockHelperBase.
 */
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Services.LockingService.Contracts.Client;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Business.MediaManagement.Locking
{
    public class StandardMediaLockHelper : MediaLockHelperBase
    {
        /// <summary>
        /// Passes all four dependencies to the base constructor in the same order, with no checks
        /// or extra setup here.
        /// </summary>
        public StandardMediaLockHelper(ILockManager lockManager, ILoggerService loggerService, IMediaSummaryGateway mediaSummaryGateway, IMediaSummaryTreeBuilder mediaSummaryTreeBuilder) : 
            base(lockManager, loggerService, mediaSummaryGateway, mediaSummaryTreeBuilder)
        {

        }
    }
}
