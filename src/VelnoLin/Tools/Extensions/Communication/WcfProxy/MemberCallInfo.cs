/*
 * Records a dynamic member call as its member name, expected return type and arguments, with each
 * argument paired with its name if it was passed by name. FromInvokeMemberBinder builds that
 * argument list from the binder's CallInfo and passes it to the constructor.
 */
using System.Collections.Generic;
using System.Dynamic;
using System.ServiceModel;
using VelnoLin.Tools.Communication;

namespace VelnoLin.Tools.Extensions.Communication.WcfProxy
{
    internal class MemberCallInfo
    {
        private readonly string _name;
        private readonly System.Type _returnType;
        private readonly IEnumerable<ArgumentInfo> _arguments;

        public static MemberCallInfo FromInvokeMemberBinder(InvokeMemberBinder source, object[] args)
        {
            var argumentInfos = new List<ArgumentInfo>();
            // ArgumentNames covers only the trailing named arguments; positional ones get a null name.
            // Assumes args is at least ArgumentCount long; otherwise indexing throws.
            var positionalCount = source.CallInfo.ArgumentCount - source.CallInfo.ArgumentNames.Count;
            for (int i = 0; i < source.CallInfo.ArgumentCount; i++)
            {
                // Example: with ArgumentCount 3 and ArgumentNames ["b"], positionalCount is 2, so
                // arguments 0 and 1 get a null name and argument 2 gets "b".
                var name = i < positionalCount ? null : source.CallInfo.ArgumentNames[i - positionalCount];
                argumentInfos.Add(new ArgumentInfo(name, args[i]));
            }

            return new MemberCallInfo(source.Name, source.ReturnType, argumentInfos);
        }

        public MemberCallInfo(string name, System.Type returnType, IEnumerable<ArgumentInfo> arguments)
        {
            _name = name;
            _returnType = returnType;
            // The sequence reference is kept as given, so Arguments returns the same list the
            // factory built.
            _arguments = arguments;
        }

        public string Name => _name;

        public System.Type ReturnType => _returnType;
        
        public IEnumerable<ArgumentInfo> Arguments => _arguments;
    }
}
