/*
 * Declares an idle detector with a changeable timeout, an Active or Idle state, start and stop
 * control, and disposal.
 */
using System;

namespace VelnoLin.Business.Model.Contracts.UserIdleStateDetector
{
    public interface IUserIdleStateDetector : IDisposable
    {
        TimeSpan IdleTimeout { get; }

        UserIdleDetectionState DetectionState { get; }

        void ChangeIdleTimeout(TimeSpan timeout);
        void Start();
        void Start(TimeSpan timeout);
        void Stop();
    }
}
