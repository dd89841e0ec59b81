/*
 * Reports the outcome of restoring one frame: either the frame or the exception that stopped it.
 * HasError tests only the exception, so a result built from a null exception reads as success with
 * a null frame.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence
{
    public class FrameRestorationResult
    {
        private readonly IMediaFrameModel _frame;
        private readonly Exception _exception;

        public FrameRestorationResult(IMediaFrameModel frame)
        {
            _frame = frame;
            _exception = null;
        }
        public FrameRestorationResult(Exception exception)
        {
            _frame = null;
            _exception = exception;
        }

        public IMediaFrameModel Frame => _frame;
        public Exception Exception => _exception;
        public bool HasError => Exception != null;
    }
}
