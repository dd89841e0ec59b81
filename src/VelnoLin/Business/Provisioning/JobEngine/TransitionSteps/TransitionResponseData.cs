/*
 * Response payload holding the request it answers. The constructor runs request.Assert() before
 * storing the request, so invalid requests are rejected at construction.
 */
namespace VelnoLin.Business.Provisioning.JobEngine.TransitionSteps
{
    public class TransitionResponseData
    {
        public TransitionResponseData(TransitionRequest request)
        {
            request.Assert();

            Request = request;
        }

        public TransitionRequest Request { get; private set; }
    }
}
