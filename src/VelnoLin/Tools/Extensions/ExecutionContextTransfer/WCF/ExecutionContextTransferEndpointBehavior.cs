/*
 * Endpoint behavior whose only effect is on the client side: applying it registers a client
 * message inspector for the endpoint. It leaves binding parameters, dispatch and validation
 * untouched.
 */
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace VelnoLin.Tools.Extensions.ExecutionContextTransfer.WCF
{
    public sealed class ExecutionContextTransferEndpointBehavior : IEndpointBehavior
    {
        #region IEndpointBehavior

        public void AddBindingParameters(System.ServiceModel.Description.ServiceEndpoint endpoint, System.ServiceModel.Channels.BindingParameterCollection bindingParameters) { }

        public void ApplyClientBehavior(System.ServiceModel.Description.ServiceEndpoint endpoint, System.ServiceModel.Dispatcher.ClientRuntime clientRuntime)
        {
            // A new inspector instance is created for each client runtime this behavior is applied
            // to, so runtimes share no inspector.
            clientRuntime.MessageInspectors.Add(new ExecutionContextTransferClientMessageInspector());
        }

        public void ApplyDispatchBehavior(System.ServiceModel.Description.ServiceEndpoint endpoint, System.ServiceModel.Dispatcher.EndpointDispatcher endpointDispatcher) { }

        public void Validate(System.ServiceModel.Description.ServiceEndpoint endpoint) { }

        #endregion
    }
}
