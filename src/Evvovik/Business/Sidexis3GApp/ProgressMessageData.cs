/*
 * Immutable pair of a progress token and a message type, both fixed in the constructor and only
 * readable afterwards.
 */
using VelnoLin.Tools.Extensions.Progress.Contracts;

namespace Evvovik.Business.Sidexis3GApp
{
    public class ProgressMessageData
    {
        private readonly IProgressToken _progress;
        private readonly ProgressMessageType _messageType;
        /// <summary>
        /// Neither argument is checked, so a null token is stored and returned as given.
        /// </summary>
        public ProgressMessageData(IProgressToken progress, ProgressMessageType messageType)
        {
            _progress = progress;
            _messageType = messageType;
        }

        public ProgressMessageType MessageType
        {
            get { return _messageType; }
        }

        public IProgressToken Progress
        {
            get { return _progress; }
        }
    }
}
