/*
 * Registers a set of media frames: CanRegister is a synchronous check, and StartRegistration runs
 * as a task that takes a cancellation source.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace
{
    public interface IMediaFrameRegistrationAlgorithm
    {
        bool CanRegister(IEnumerable<IMediaFrameModel> framesToRegister);

        Task<MediaFrameRegistrationResult> StartRegistration(IEnumerable<IMediaFrameModel> framesToRegister,
            CancellationTokenSource cancelSource);
    }
}
