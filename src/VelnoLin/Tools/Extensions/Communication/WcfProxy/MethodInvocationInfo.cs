/*
 * Wraps a reflected method so a caller can check whether it carries StreamedAttribute and then
 * invoke it through reflection.
 */
using System.Linq;
using System.Reflection;
using VelnoLin.Tools.Communication;

namespace VelnoLin.Tools.Extensions.Communication.WcfProxy
{
    public class MethodInvocationInfo
    {
        private readonly MethodInfo _methodInfo;
        private readonly bool _isStreamed;

        public MethodInvocationInfo(MethodInfo methodInfo)
        {
            _methodInfo = methodInfo;
            // The check runs once here, so IsStreamed is just a field read on later calls.
            _isStreamed = methodInfo.GetCustomAttributes(typeof(StreamedAttribute), true).Any();
        }

        public bool IsStreamed => _isStreamed;
        
        public object Invoke(object instance, object[] args)
        {
            return _methodInfo.Invoke(instance, args);
        }
    }
}
