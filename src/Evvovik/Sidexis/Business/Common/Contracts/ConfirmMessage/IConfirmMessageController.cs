namespace Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage
{
    public interface IConfirmMessageController
    {
        /// <summary>
        /// Shows the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        void Show(VelnoLin.Business.Model.Contracts.Events.ConfirmMessage message);
    }
}
