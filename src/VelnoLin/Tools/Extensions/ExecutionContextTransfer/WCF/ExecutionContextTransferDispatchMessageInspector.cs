/*
 * Installs the caller's execution context values on the server for the duration of one WCF
 * operation. On receipt it saves and clears the shared transfer manager's values, then loads the
 * byte array from the namespaced header if one is present. It returns a restoring handle as
 * correlation state. WCF passes that state to BeforeSendReply, and disposing it there reassigns
 * the saved values.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using VelnoLin.Tools;

namespace VelnoLin.Tools.Extensions.ExecutionContextTransfer.WCF
{
    /// <summary>
    /// The message handler called by WCF on the server side whenever a message is received.
    /// </summary>
    internal sealed class ExecutionContextTransferDispatchMessageInspector : IDispatchMessageInspector
    {
        private const string HeaderName = "Execution-Context";
        private const string HeaderNamespace = "urn:uuid:ec0d409c-c563-4343-acfd-853840f24e8b";

        // Inspect and parse the message sent by the client
        object IDispatchMessageInspector.AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            var transferManager = (IExecutionContextTransferManager)ExecutionContextTransferManager.Instance;

            // Perform common execution context assignment cycle
            var oldData = transferManager.CaptureValues();
            transferManager.ClearValues();

            // De-serializer the local-storage data from the optional message header
            if (request.Headers.Any(header => header.Name == HeaderName && header.Namespace == HeaderNamespace))
            {
                var executionContexts = request.Headers.GetHeader<byte[]>(HeaderName, HeaderNamespace);
                transferManager.AssignValues(executionContexts);
            }

            // The handle clears before reassigning so that values set during the operation do not
            // outlive it.
            var handle = new DisposableHandle(() =>
            {
                transferManager.ClearValues();
                transferManager.AssignValues(oldData);
            });
            GC.SuppressFinalize(handle);
            return handle;
        }

        // Called after the operation has returned but before the reply message
        // is sent.
        void IDispatchMessageInspector.BeforeSendReply(ref Message reply,
            object correlationState)
        {
            ((IDisposable)correlationState)?.Dispose();
        }
    }
}
