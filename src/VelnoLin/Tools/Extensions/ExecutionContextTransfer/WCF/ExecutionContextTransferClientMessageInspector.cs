using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;

namespace VelnoLin.Tools.Extensions.ExecutionContextTransfer.WCF
{
    /// <summary>
    /// The message handler called by WCF on the client side whenever a message is sent: it adds the
    /// captured execution context as the header that <see cref="ExecutionContextTransferDispatchMessageInspector"/> reads.
    /// </summary>
    internal sealed class ExecutionContextTransferClientMessageInspector : IClientMessageInspector
    {
        private const string HeaderName = "Execution-Context";
        private const string HeaderNamespace = "urn:uuid:ec0d409c-c563-4343-acfd-853840f24e8b";

        object IClientMessageInspector.BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            var data = ((IExecutionContextTransferManager)ExecutionContextTransferManager.Instance).CaptureValues();
            if (data != null && data.Any())
                request.Headers.Add(MessageHeader.CreateHeader(HeaderName, HeaderNamespace, data));

            return null;
        }

        void IClientMessageInspector.AfterReceiveReply(ref Message reply, object correlationState)
        {
        }
    }
}
