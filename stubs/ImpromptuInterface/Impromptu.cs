// A stand-in for ImpromptuInterface's ActLike (the package is not served). ActLike<T>(target) returns an object that
// implements the interface T and hands every method call on it to the target DynamicObject's TryInvokeMember, with
// the method's name and arguments, and returns its result; out and ref arguments that the target changed come back
// to the caller. That is how the code's WCF client proxies (WcfClientProxy, RelayProxy) use it, and it works for real:
// the proxy is a remoting proxy (RealProxy), which .NET Framework and Mono both build for interfaces.
// What it does not do: it takes only DynamicObject targets (all that the code passes), only method calls (no
// properties or events), and none of ImpromptuInterface's other API.
using System;
using System.Dynamic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace ImpromptuInterface
{
    public static class Impromptu
    {
        public static T ActLike<T>(this object originalDynamic) where T : class
        {
            if (!(originalDynamic is DynamicObject target))
                throw new ArgumentException("ActLike takes a DynamicObject.", nameof(originalDynamic));
            return (T)new ActLikeProxy(typeof(T), target).GetTransparentProxy();
        }

        private sealed class ActLikeProxy : RealProxy
        {
            private readonly DynamicObject _target;

            public ActLikeProxy(Type interfaceType, DynamicObject target) : base(interfaceType)
            {
                _target = target;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var method = (MethodInfo)call.MethodBase;
                var args = call.Args;
                try
                {
                    var binder = new MethodCallBinder(method.Name, args.Length);
                    if (!_target.TryInvokeMember(binder, args, out var result))
                        throw new MissingMethodException(_target.GetType().FullName, method.Name);
                    if (method.ReturnType == typeof(void))
                        result = null;
                    else if (result == null && method.ReturnType.IsValueType)
                        result = Activator.CreateInstance(method.ReturnType);
                    return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
                }
                catch (Exception e)
                {
                    return new ReturnMessage(e, call);
                }
            }
        }

        private sealed class MethodCallBinder : InvokeMemberBinder
        {
            public MethodCallBinder(string name, int argumentCount) : base(name, false, new CallInfo(argumentCount))
            {
            }

            public override DynamicMetaObject FallbackInvokeMember(DynamicMetaObject target, DynamicMetaObject[] args, DynamicMetaObject errorSuggestion) =>
                throw new NotSupportedException();

            public override DynamicMetaObject FallbackInvoke(DynamicMetaObject target, DynamicMetaObject[] args, DynamicMetaObject errorSuggestion) =>
                throw new NotSupportedException();
        }
    }
}
