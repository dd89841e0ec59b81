/*
 * Pairs the result of a modification with the request that produced it. Unlike the request type,
 * both properties can be reassigned after construction.
 */
namespace VelnoLin.Data.DeviceManagement
{
    public class ModificationResult<TResult, TRequest>
    {
        private TResult _result;
        private TRequest _request;

        public ModificationResult(TResult result, TRequest request)
        {
            Result = result;
            Request = request;
        }

        public TResult Result { get => _result; set => _result = value; }
        public TRequest Request { get {
                return _request;
            }
        set {
                _request = value;
            }
        }
    }
}
