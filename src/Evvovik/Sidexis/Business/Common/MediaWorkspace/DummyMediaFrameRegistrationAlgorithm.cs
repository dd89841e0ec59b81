/*
 * Frame registration algorithm that never registers anything: it reports every input as
 * unregistrable and refuses to start a registration.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;

namespace Evvovik.Sidexis.Business.Common.MediaWorkspace
{
  public class DummyMediaFrameRegistrationAlgorithm : IMediaFrameRegistrationAlgorithm
  {
    public bool CanRegister(IEnumerable<IMediaFrameModel> framesToRegister)
    {
      // Always false, whatever frames are passed, including an empty or null sequence.
      return false;
    }

    public Task<MediaFrameRegistrationResult> StartRegistration(IEnumerable<IMediaFrameModel> framesToRegister, CancellationTokenSource cancelSource)
    {
      // Throws NotSupportedException for any input and never returns a task.
      throw new NotSupportedException();
    }
  }
}
